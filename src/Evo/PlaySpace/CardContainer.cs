using Core.API;
using TMPro;
using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// A player's hand. While enabled, clicking one of its cards picks it; highlighting marks the
    /// hand as the place to pick a discard from.
    /// </summary>
    public class CardContainer : EvoBehavior
    {
        public GameObject Highlight;
        public TextMeshPro HandText;

        private IPlayer _player;

        public bool IsEnabled { get; private set; }
        [HideInInspector]
        public Card SelectedCard;

        public void Initialize(IPlayer player)
        {
            _player = player;
            SetEnabled(false);
            SetHighlighted(false);
        }

        public void SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
        }

        public void SetHighlighted(bool highlighted)
        {
            Highlight.SetActive(highlighted);
        }

        /// <summary>
        /// Shows the cards: their traits and food values in the local player's hand, only their
        /// number in another's.
        /// </summary>
        public void Refresh()
        {
            if (!_player.IsLocalPlayer())
            {
                HandText.text = _player.Hand.Count.ToString();
                return;
            }
            string cards = "";
            foreach (Card card in _player.Hand)
            {
                cards += card.CardType + " " + card.FoodValue + "\n";
            }
            HandText.text = cards;
        }

        /// <summary>
        /// In trait play the card is picked for the next species or new-species click; otherwise it
        /// goes on the discard area.
        /// </summary>
        public void OnCardClick(int handIndex)
        {
            if (!IsEnabled || handIndex >= _player.Hand.Count)
            {
                return;
            }
            if (EvoManager.Instance.EvoAPI.ActivePhase == Phase.TRAIT_PLAY)
            {
                SelectedCard = _player.Hand[handIndex];
            }
            else
            {
                EvoManager.Instance.PlaySpaceController.UIController.DiscardDroppable.DropCard(_player.Hand[handIndex]);
            }
        }
    }
}
