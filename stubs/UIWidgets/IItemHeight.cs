// Stands in for UIWidgets' IItemHeight: an item with its own row height.
namespace UIWidgets
{
    public interface IItemHeight
    {
    }
}
