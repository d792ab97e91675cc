/*
 * A plain holder that carries one Card to whoever reads it.
 */
namespace Core.API
{
    public class CardDealingInfo
    {
        public Card Card;
    }
}
