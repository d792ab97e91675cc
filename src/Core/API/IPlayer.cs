/*
 * The read side of one seat, used by the rules and the AI code: identity, current and starting
 * type, species, hand and food, plus the counts, score and feeding checks derived from them.
 */
using System.Collections.Generic;

namespace Core.API
{
    public interface IPlayer
    {
        int PlayerNum { get; }
        string PlayerName { get; }
        PlayerType PlayerType { get; }
        OriginalPlayerType OriginalType { get; }
        List<ISpecies> Species { get; }
        List<Card> Hand { get; }
        int MeatFood { get; }
        int PlantFood { get; }
        bool IsAI();
        bool IsLocalPlayer();
        int GetTraitCount();
        int GetPopulationCount();
        /// <summary>
        /// Food eaten, population and traits on the table.
        /// </summary>
        int GetScore();
        bool HasOnlyHungryIntelligentOmnivoresToFeed();
        bool HasHungryOmnivoresWithAvailableIntelligenceFood();
    }
}
