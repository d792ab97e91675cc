using System.Collections.Generic;
using Core.API;
using TMPro;

namespace Evo.PlaySpace
{
    /// <summary>
    /// The overlay that names the players when the game is over; it starts hidden.
    /// </summary>
    public class GameOverView : EvoBehavior
    {
        public TextMeshProUGUI[] PlayerNames;

        public void InitializeView(List<PlayerState> players)
        {
            for (int i = 0; i < PlayerNames.Length; i++)
            {
                PlayerNames[i].gameObject.SetActive(i < players.Count);
                if (i < players.Count)
                {
                    PlayerNames[i].text = players[i].Name;
                }
            }
            gameObject.SetActive(false);
        }
    }
}
