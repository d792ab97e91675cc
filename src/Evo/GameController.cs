using Core.API;

namespace Evo
{
    /// <summary>
    /// Keeps the statistics of the game in play as its phases change.
    /// </summary>
    public class GameController
    {
        private readonly EvoStatistics _statistics = new EvoStatistics();

        public GameController(EvoApi evoApi)
        {
            evoApi.PhaseChanged += () => _statistics.Log(evoApi);
        }

        public EvoStatistics GetGameStatistics()
        {
            return _statistics;
        }
    }
}
