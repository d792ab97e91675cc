using Core.API;

namespace Core.EvoCs
{
    /// <summary>
    /// The shared plant food that the revealed food cards fill each round.
    /// </summary>
    public class WateringHole : FoodContainer
    {
        private const int CAPACITY = 999;

        public WateringHole() : base("WateringHole")
        {
        }

        public override int GetMaximumCapacity()
        {
            return CAPACITY;
        }
    }
}
