// Stands in for UIWidgets' IItemHeight: marks an item with its own row height (no list here reads it).
namespace UIWidgets
{
    public interface IItemHeight
    {
    }
}
