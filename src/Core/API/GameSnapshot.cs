using System;
using System.Collections.Generic;

namespace Core.API
{
    /// <summary>
    /// A game in progress as the save keeps it: the rules state with every card as its deck index,
    /// the sequence step and the history log.
    /// </summary>
    [Serializable]
    public class GameSnapshot
    {
        public int Round;
        public Phase Phase;
        public int Turn;
        public int FirstPlayer;
        public bool IsLastRound;
        public int WateringHole;
        public int Step;
        public string History;
        public List<int> Deck = new List<int>();
        public List<int> Discards = new List<int>();
        public List<PlayerSnapshot> Players = new List<PlayerSnapshot>();
    }
}
