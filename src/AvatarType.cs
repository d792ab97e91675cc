/// <summary>
/// Which art set SpeciesAvatarManager draws a species avatar from; any type without a set of its
/// own gets the omnivore art.
/// </summary>
public enum AvatarType
{
    Omnivore,
    Carnivore,
    Outline,
    Visible,
    Locked
}
