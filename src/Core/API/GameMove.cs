using System;

namespace Core.API
{
    /// <summary>
    /// One accepted action as it travels between the clients of a match: the seat, the round and
    /// phase it was made in, the EvoApi action's name, the card by its index, and each species as
    /// its owner's seat and its place among the owner's species (-1 for none).
    /// </summary>
    [Serializable]
    public class GameMove
    {
        public int Round;
        public Phase Phase;
        public int Seat;
        public string Action;
        public int Card = -1;
        public int Species = -1;
        public int TargetSeat = -1;
        public int TargetSpecies = -1;
    }
}
