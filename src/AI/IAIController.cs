using Core.API;

namespace AI
{
    public interface IAIController
    {
        /// <summary>
        /// Plays the player's part of the current phase: its food card, its trait-play turn up to
        /// ending it, or one feeding action (or passing).
        /// </summary>
        void TakeTurn(EvoApi evoApi, AIPlayer player);
    }
}
