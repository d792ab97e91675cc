namespace Evo.PlaySpace
{
    /// <summary>
    /// A selectable part of a species badge.
    /// </summary>
    public class SpeciesSelectable : Selectable
    {
        public PSSpecies Species;
    }
}
