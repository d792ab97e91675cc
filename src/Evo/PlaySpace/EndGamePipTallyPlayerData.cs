using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// One player's row data in the final tally; PlayerIndex is the player's seat.
    /// </summary>
    public class EndGamePipTallyPlayerData
    {
        public int PlayerIndex;
        public string PlayerName;
        public Sprite AvatarPicture;
        public Color AvatarColorPrimary;
        public Color AvatarColorSecondary;
        public int TotalTraits;
        public int TotalPopulation;
        public int TotalMeatFood;
        public int TotalPlantFood;
        public int PlayerTotalScore;
    }
}
