/*
 * Read-only view of food held and whether no more fits.
 */
namespace Core.API
{
    public interface IFoodContainer
    {
        int GetFood();
        bool IsFull();
    }
}
