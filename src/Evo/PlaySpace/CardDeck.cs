namespace Evo.PlaySpace
{
    /// <summary>
    /// The draw pile on the table.
    /// </summary>
    public class CardDeck : EvoBehavior
    {
        public int NumberOfCards
        {
            get { return EvoManager.Instance.EvoAPI != null ? EvoManager.Instance.EvoAPI.CardsInDeck : 0; }
        }
    }
}
