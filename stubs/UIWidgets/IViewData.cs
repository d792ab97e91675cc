// Stands in for UIWidgets' IViewData: a row that shows one item.
namespace UIWidgets
{
    public interface IViewData<T>
    {
        void SetData(T item);
    }
}
