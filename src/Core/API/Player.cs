/*
 * Holds one seat's identity, hand, species and food totals, and derives counts, score and feeding
 * checks from them. Species and Hand are fixed list objects that other code fills. The two feeding
 * checks ask the EvoApi passed in at construction about each species.
 */
using System.Collections.Generic;

namespace Core.API
{
    public class Player : IPlayer
    {
        private readonly EvoApi _evoApi;

        public Player(int playerNum, PlayerType playerType, OriginalPlayerType originalType, string name, EvoApi evoApi)
        {
            PlayerNum = playerNum;
            PlayerType = playerType;
            OriginalType = originalType;
            PlayerName = name;
            _evoApi = evoApi;
        }

        public int PlayerNum { get; private set; }
        public string PlayerName { get; private set; }
        /// <summary>
        /// PlayerType and the food totals have internal setters, so code in the same assembly can
        /// change them after construction. PlayerNum, PlayerName and OriginalType keep their
        /// constructed values.
        /// </summary>
        public PlayerType PlayerType { get; internal set; }
        public OriginalPlayerType OriginalType { get; private set; }
        public List<ISpecies> Species { get; } = new List<ISpecies>();
        public List<Card> Hand { get; } = new List<Card>();
        public int MeatFood { get; internal set; }
        public int PlantFood { get; internal set; }

        public bool IsAI()
        {
            return PlayerType == PlayerType.AI;
        }

        public bool IsLocalPlayer()
        {
            return PlayerType == PlayerType.Local;
        }

        public int GetTraitCount()
        {
            int count = 0;
            foreach (ISpecies species in Species)
            {
                count += species.Traits.Count;
            }
            return count;
        }

        public int GetPopulationCount()
        {
            int count = 0;
            foreach (ISpecies species in Species)
            {
                count += species.Population;
            }
            return count;
        }

        public int GetScore()
        {
            // Example: 3 meat and 2 plant food, with two species of population 2 and 1 carrying 1
            // and 2 traits, gives 3 + 2 + 3 + 3 = 11.
            return MeatFood + PlantFood + GetPopulationCount() + GetTraitCount();
        }

        /// <summary>
        /// True when intelligence is the only way left to feed: no species can eat from the watering
        /// hole or attack, but a hungry intelligent non-carnivore can still take food for a discard.
        /// </summary>
        public bool HasOnlyHungryIntelligentOmnivoresToFeed()
        {
            // The first species that EvoApi says can feed without intelligence returns false at
            // once. With no species at all, this loop and the check below both pass over nothing,
            // so the result is false.
            foreach (ISpecies species in Species)
            {
                if (_evoApi.CanFeedWithoutIntelligence(species))
                {
                    return false;
                }
            }
            return HasHungryOmnivoresWithAvailableIntelligenceFood();
        }

        public bool HasHungryOmnivoresWithAvailableIntelligenceFood()
        {
            foreach (ISpecies species in Species)
            {
                // Stops at the first species for which EvoApi allows intelligence food.
                if (_evoApi.CanUseIntelligenceFood(species))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
