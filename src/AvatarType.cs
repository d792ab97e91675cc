/// <summary>
/// Which art set SpeciesAvatarManager draws a species avatar from. Visible is the omnivore art with
/// its colour variants and Locked the outline, as the ranking shows unlocked and locked species.
/// </summary>
public enum AvatarType
{
    Omnivore,
    Carnivore,
    Outline,
    Visible = Omnivore,
    Locked = Outline
}
