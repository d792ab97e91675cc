/*
 * Each constant is one trait name, and each trait becomes seven cards in the game's deck.
 */
namespace Core.API
{
    /// <summary>
    /// The trait names that cards carry in Card.CardType.
    /// </summary>
    public static class CardType
    {
        /// <summary>
        /// NewCards reads these fields by reflection, so a constant added here grows the deck whose
        /// card indices saves and moves store.
        /// </summary>
        public const string Ambush = "Ambush";
        public const string Burrowing = "Burrowing";
        /// <summary>
        /// Carnivore copies carry food 0, 1, 2, 0, 1, 2, 0; every other trait's copies carry 1 to
        /// 6.
        /// </summary>
        public const string Carnivore = "Carnivore";
        public const string Climbing = "Climbing";
        public const string CoOperation = "CoOperation";
        public const string DefensiveHerding = "DefensiveHerding";
        public const string FatTissue = "FatTissue";
        public const string Fertile = "Fertile";
        public const string Foraging = "Foraging";
        public const string HardShell = "HardShell";
        public const string Horns = "Horns";
        public const string Intelligence = "Intelligence";
        public const string LongNeck = "LongNeck";
        public const string PackHunting = "PackHunting";
        public const string Scavenger = "Scavenger";
        public const string Symbiosis = "Symbiosis";
        public const string WarningCall = "WarningCall";
    }
}
