using System;
using System.Collections.Generic;
using System.Linq;
using Core.API;

namespace AI
{
    /// <summary>
    /// A computer player. Difficulty is how many cards it plays in a trait turn (Beginner one,
    /// Expert four) and whether it picks its food card and prey with care or at random; an
    /// Aggressive personality makes carnivores, a Defensive one favours Hard Shell and Climbing.
    /// </summary>
    public class AIController : IAIController
    {
        private readonly Random _random;

        public AIController(int seed)
        {
            _random = new Random(seed);
        }

        public void TakeTurn(EvoApi evoApi, AIPlayer player)
        {
            switch (evoApi.ActivePhase)
            {
                case Phase.FOOD_CARD:
                    evoApi.PlayFoodCard(player, ChooseFoodCard(player));
                    break;
                case Phase.TRAIT_PLAY:
                    PlayTraits(evoApi, player);
                    evoApi.EndTraitsPlayTurn(player);
                    break;
                case Phase.FEEDING:
                    if (!FeedOnce(evoApi, player))
                    {
                        evoApi.SkipFeedingTurn(player);
                    }
                    break;
            }
        }

        private bool IsCareful(AIPlayer player)
        {
            return player.Difficulty > AIDifficulty.Beginner;
        }

        /// <summary>
        /// Careful players give up the most food when they eat plants and the least when they hunt.
        /// </summary>
        private Card ChooseFoodCard(AIPlayer player)
        {
            if (!IsCareful(player))
            {
                return player.Hand[_random.Next(player.Hand.Count)];
            }
            bool hunts = player.Species.Any(species => species.HasTrait(CardType.Carnivore));
            return hunts ? LeastFood(player.Hand) : player.Hand.OrderByDescending(card => card.FoodValue).First();
        }

        private bool WantsTrait(AIPlayer player, string trait)
        {
            if (trait == CardType.Carnivore)
            {
                return player.Personality == AIPersonality.Aggressive;
            }
            return true;
        }

        private void PlayTraits(EvoApi evoApi, AIPlayer player)
        {
            int plays = (int)player.Difficulty + 1;
            while (plays-- > 0 && player.Hand.Count > 0)
            {
                if (!PlayOneCard(evoApi, player))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Tries, in order: a wanted trait on a species with room, a new species while there are
        /// fewer than two, population where body size allows it, body size; the spent discard is
        /// the card with the least food.
        /// </summary>
        private bool PlayOneCard(EvoApi evoApi, AIPlayer player)
        {
            List<Card> cards = player.Hand.OrderByDescending(card => Preference(player, card.CardType)).ToList();
            foreach (Card card in cards)
            {
                if (!WantsTrait(player, card.CardType))
                {
                    continue;
                }
                // A carnivore goes only on a species without traits: the first one gets a new
                // species for it.
                if (card.CardType == CardType.Carnivore && player.Hand.Count > 1 && !player.Species.Any(s => s.Traits.Count == 0 || s.HasTrait(CardType.Carnivore)))
                {
                    evoApi.AddSpecies(player, LeastFood(player.Hand.Where(c => c != card)));
                }
                foreach (ISpecies species in player.Species)
                {
                    if (card.CardType == CardType.Carnivore && species.Traits.Count > 0)
                    {
                        continue;
                    }
                    if (evoApi.PlayTrait(player, card, species))
                    {
                        return true;
                    }
                }
            }
            Card discard = LeastFood(player.Hand);
            if (player.Species.Count < 2)
            {
                return evoApi.AddSpecies(player, discard);
            }
            foreach (ISpecies species in player.Species.OrderBy(s => s.Population))
            {
                if (species.Population <= species.BodySize && evoApi.IncreasePopulation(player, discard, species))
                {
                    return true;
                }
            }
            foreach (ISpecies species in player.Species.OrderBy(s => s.BodySize))
            {
                if (evoApi.IncreaseBodySize(player, discard, species))
                {
                    return true;
                }
            }
            return false;
        }

        private int Preference(AIPlayer player, string trait)
        {
            if (player.Personality == AIPersonality.Defensive && (trait == CardType.HardShell || trait == CardType.Climbing))
            {
                return 2;
            }
            if (player.Personality == AIPersonality.Aggressive && (trait == CardType.Carnivore || trait == CardType.PackHunting))
            {
                return 2;
            }
            return trait == CardType.Foraging || trait == CardType.LongNeck || trait == CardType.Fertile ? 1 : 0;
        }

        /// <summary>
        /// Feeds the hungriest plant eater, else uses intelligence for food, else hunts (careful
        /// players take the biggest prey of another player); false when it found nothing to do.
        /// </summary>
        private bool FeedOnce(EvoApi evoApi, AIPlayer player)
        {
            ISpecies eater = player.Species.Where(evoApi.CanEatFromWateringHole).OrderBy(s => s.GetFood() - s.Population).FirstOrDefault();
            if (eater != null)
            {
                return evoApi.Feed(player, eater);
            }
            ISpecies thinker = player.Species.FirstOrDefault(evoApi.CanUseIntelligenceFood);
            if (thinker != null)
            {
                return evoApi.IntelligenceFeed(player, thinker, LeastFood(player.Hand));
            }
            foreach (ISpecies carnivore in player.Species)
            {
                List<ISpecies> targets = evoApi.GetTargets(carnivore, false);
                bool useIntelligence = targets.Count == 0;
                if (useIntelligence)
                {
                    targets = evoApi.GetTargets(carnivore, true);
                }
                if (targets.Count == 0)
                {
                    continue;
                }
                ISpecies target = IsCareful(player)
                    ? targets.OrderBy(t => t.Owner == player ? 1 : 0).ThenByDescending(t => t.BodySize).First()
                    : targets[_random.Next(targets.Count)];
                return evoApi.Attack(player, carnivore, target, useIntelligence ? LeastFood(player.Hand) : null);
            }
            return false;
        }

        /// <summary>
        /// The card with the least food, the cheapest to give up.
        /// </summary>
        private static Card LeastFood(IEnumerable<Card> cards)
        {
            return cards.OrderBy(card => card.FoodValue).First();
        }
    }
}
