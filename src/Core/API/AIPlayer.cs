/*
 * Represents a computer-controlled player. The constructor always passes the AI player type to the
 * base class and records the difficulty, the personality and whether the player is hosted locally.
 */
using Core.EvoCs;
using UnityEngine;

namespace Core.API
{
    public class AIPlayer : Player
    {
        private AIDifficulty _difficulty;
        private AIPersonality _personality;
        private AI.IAIController _aiController;

        public bool IsHostedLocally;

        public AIPlayer(int playerNum, OriginalPlayerType originalType, AIDifficulty difficulty,
            AIPersonality personality, string name, bool isHostedLocally, EvoApi evoApi)
            : base(playerNum, API.PlayerType.AI, originalType, name, evoApi)
        {
            Difficulty = difficulty;
            Personality = personality;
            IsHostedLocally = isHostedLocally;
        }

        public AIDifficulty Difficulty { get => _difficulty; private set => _difficulty = value; }
        public AIPersonality Personality { get => _personality; private set => _personality = value; }
        /// <summary>
        /// The constructor never sets the controller, so it stays null until code outside this
        /// class assigns one.
        /// </summary>
        public AI.IAIController Controller { get => _aiController; set => _aiController = value; }
    }
}
