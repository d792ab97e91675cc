using System.Collections.Generic;
using Core.API;

namespace Core.EvoCs
{
    /// <summary>
    /// A species eats up to its population. Traits played this round stay face down until feeding
    /// reveals them: the first FaceUpCount traits are face up.
    /// </summary>
    public class Species : FoodContainer, ISpecies
    {
        public Species(IPlayer owner) : base(owner.PlayerName)
        {
            Owner = owner;
            BodySize = 1;
            Population = 1;
        }

        public IPlayer Owner { get; private set; }
        public int BodySize { get; internal set; }
        public int Population { get; internal set; }
        public List<Card> Traits { get; } = new List<Card>();
        public int FaceUpCount;
        public bool UsedIntelligence;

        public override int GetMaximumCapacity()
        {
            return Population;
        }

        public bool HasTrait(string trait)
        {
            return Traits.Exists(card => card.CardType == trait);
        }

        public bool HasFaceUpTrait(string trait)
        {
            int index = Traits.FindIndex(card => card.CardType == trait);
            return index >= 0 && index < FaceUpCount;
        }

        /// <summary>
        /// Adds as much of the quantity as fits and returns what was added.
        /// </summary>
        public int Eat(int quantity)
        {
            int eaten = System.Math.Min(quantity, GetCurrentCapacity());
            if (eaten > 0)
            {
                AddFood(eaten);
            }
            return eaten;
        }

        /// <summary>
        /// Lowers the population, dropping food that no longer fits.
        /// </summary>
        public void LosePopulation()
        {
            Population--;
            if (GetFood() > Population)
            {
                RemoveFood(GetFood() - Population);
            }
        }
    }
}
