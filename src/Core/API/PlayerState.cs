using System;

namespace Core.API
{
    /// <summary>
    /// What the screens show of a player: Type is the PlayerType's name ("AI" for the computer), and
    /// Difficulty and Personality are their enums' names for an AI.
    /// </summary>
    [Serializable]
    public class PlayerState
    {
        public string Name;
        public string Type;
        public string Difficulty;
        public string Personality;
        public int PlayerAvatar;
        public int PlayerColor;
        public int Wins;
        public int Elo;
    }
}
