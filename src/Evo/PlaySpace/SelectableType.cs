/*
 * Kinds of play space object a Selectable can be, kept in its SelectType field.
 */
namespace Evo.PlaySpace
{
    public enum SelectableType
    {
        None,
        Card,
        Species,
        BodySize,
        Deck,
    }
}
