/*
 * Keys of the per-player stat dictionaries that EvoStatistics.Log fills.
 */
namespace Evo
{
    public enum EvoStat
    {
        PlayerPopulationScore,
        PlayerTraitScore,
        PlayerGainedMeatFood,
        PlayerGainedPlantFood,
        PlayerTotalScore,
    }
}
