using System.Collections.Generic;

namespace Core.API
{
    /// <summary>
    /// A species on the table: it needs one food per population and eats until full.
    /// </summary>
    public interface ISpecies : IFoodContainer
    {
        IPlayer Owner { get; }
        int BodySize { get; }
        int Population { get; }
        List<Card> Traits { get; }
        bool HasTrait(string trait);
        bool HasFaceUpTrait(string trait);
    }
}
