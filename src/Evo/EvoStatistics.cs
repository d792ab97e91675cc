/*
 * Each Log call rebuilds the per-player stats from scratch, so they hold only the latest snapshot.
 * Trait combos instead accumulate over the whole game and are never removed. Callers read both
 * through the two getters.
 */
using System.Collections.Generic;
using Core.API;

namespace Evo
{
    /// <summary>
    /// The game's statistics, taken at every phase change: per player (by seat) the score parts,
    /// and the creatures of the creature database that the local player has shown face up as a
    /// three-trait species.
    /// </summary>
    public class EvoStatistics
    {
        /// <summary>
        /// One dictionary per player, in evoApi.Players order. GetLoggedStats hands out this same
        /// list, which the next Log clears and refills.
        /// </summary>
        private readonly List<Dictionary<EvoStat, int>> _loggedStats = new List<Dictionary<EvoStat, int>>();
        /// <summary>
        /// Static, so one database serves every instance.
        /// </summary>
        private static readonly CreatureCreatorDatabase _creatures = new CreatureCreatorDatabase();
        private readonly List<TraitComboContainer> _traitCombos = new List<TraitComboContainer>();

        public List<Dictionary<EvoStat, int>> GetLoggedStats()
        {
            return _loggedStats;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it first.
        /// </summary>
        public void GetUnlockableTraitCombinations(List<TraitComboContainer> combos)
        {
            combos.AddRange(_traitCombos);
        }

        public void Log(EvoApi evoApi)
        {
            _loggedStats.Clear();
            foreach (IPlayer player in evoApi.Players)
            {
                Dictionary<EvoStat, int> stats = new Dictionary<EvoStat, int>();
                stats[EvoStat.PlayerPopulationScore] = player.GetPopulationCount();
                stats[EvoStat.PlayerTraitScore] = player.GetTraitCount();
                stats[EvoStat.PlayerGainedMeatFood] = player.MeatFood;
                stats[EvoStat.PlayerGainedPlantFood] = player.PlantFood;
                stats[EvoStat.PlayerTotalScore] = player.GetScore();
                _loggedStats.Add(stats);
            }
            foreach (ISpecies species in evoApi.GetLocalPlayer().Species)
            {
                // Only species holding all MAX_TRAITS traits, whose last trait's type reads as
                // face up.
                if (species.Traits.Count == EvoApi.MAX_TRAITS && species.HasFaceUpTrait(species.Traits[EvoApi.MAX_TRAITS - 1].CardType))
                {
                    TraitComboContainer combo = new TraitComboContainer(species.Traits[0].CardType, species.Traits[1].CardType, species.Traits[2].CardType);
                    // A combo is kept once, and only when the database finds a creature for it
                    // (index 0 or more).
                    if (!_traitCombos.Contains(combo) && _creatures.GetCreatureIndexBasedOnTraitCombo(combo) >= 0)
                    {
                        _traitCombos.Add(combo);
                    }
                }
            }
        }
    }
}
