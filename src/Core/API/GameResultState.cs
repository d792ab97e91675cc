using System;

namespace Core.API
{
    /// <summary>
    /// Outcome of a finished single player game, registered with the backend or cached offline.
    /// </summary>
    [Serializable]
    public class GameResultState
    {
        public bool Won;
        public int Score;
        public int PlayerCount;
        /// <summary>The player's rank and points after this game's progression.</summary>
        public int Ranking;
        public int Points;
    }
}
