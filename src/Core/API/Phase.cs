namespace Core.API
{
    /// <summary>
    /// Phases of a round in play order; GAME_END follows the last round.
    /// </summary>
    public enum Phase
    {
        FOOD_CARD,
        TRAIT_PLAY,
        FEEDING,
        GAME_END,
    }
}
