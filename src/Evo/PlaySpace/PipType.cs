namespace Evo.PlaySpace
{
    /// <summary>
    /// The kinds of score pip, in the order the final tally counts them.
    /// </summary>
    public enum PipType
    {
        TraitsPiptype = 0,
        PopulationPiptype = 1,
        MeatPiptype = 2,
        PlantPiptype = 3,
    }
}
