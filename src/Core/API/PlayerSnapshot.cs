using System;
using System.Collections.Generic;

namespace Core.API
{
    /// <summary>
    /// A player in a GameSnapshot. FoodCard is -1 for a player who had nothing to put down.
    /// </summary>
    [Serializable]
    public class PlayerSnapshot
    {
        public AIDifficulty Difficulty;
        public AIPersonality Personality;
        public int MeatFood;
        public int PlantFood;
        public bool HasPassed;
        public bool PlayedFoodCard;
        public int FoodCard = -1;
        public List<int> Hand = new List<int>();
        public List<SpeciesSnapshot> Species = new List<SpeciesSnapshot>();
    }
}
