using System.Collections.Generic;
using Core.API;
using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// The mobile layout's player pieces, one per seat in play.
    /// </summary>
    public class MobileUI : EvoBehavior
    {
        public GameObject[] PlayerPieces;

        public void PopulatePlayers(List<PlayerState> players, bool showPieces)
        {
            for (int i = 0; i < PlayerPieces.Length; i++)
            {
                PlayerPieces[i].SetActive(showPieces && i < players.Count);
            }
        }
    }
}
