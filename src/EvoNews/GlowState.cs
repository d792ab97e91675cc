/*
 * Glow levels; an unset GlowState is None, its first member.
 */
namespace Evo.PlaySpace
{
    public enum GlowState
    {
        None,
        Available,
        Selected,
        Action
    }
}
