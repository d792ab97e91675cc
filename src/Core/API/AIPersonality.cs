/*
 * The play styles an AI player can have, kept in saved games.
 */
namespace Core.API
{
    public enum AIPersonality
    {
        Balanced,
        Aggressive,
        Defensive,
    }
}
