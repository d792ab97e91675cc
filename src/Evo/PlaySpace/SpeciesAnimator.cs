namespace Evo.PlaySpace
{
    /// <summary>
    /// The animations of a species badge; the carnivore's own are on its CarnivoreAnimator.
    /// </summary>
    public class SpeciesAnimator : EvoBehavior
    {
        public CarnivoreAnimator CarnivoreAnimator;
    }
}
