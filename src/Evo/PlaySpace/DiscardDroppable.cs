using System.Collections.Generic;
using Core.API;

namespace Evo.PlaySpace
{
    /// <summary>
    /// The discard area. In the food-card phase it takes the one card the player will put down (a
    /// new card replaces the last); for omnivore intelligence it takes a card for each intelligent
    /// non-carnivore that can still eat; for a carnivore's intelligence attack it takes one card.
    /// Confirming plays what it holds.
    /// </summary>
    public class DiscardDroppable : EvoBehavior
    {
        private readonly List<Card> _cards = new List<Card>();
        private int _maxCards = 1;
        private bool _isForIntelligence;
        private bool _isForCarnivore;

        public bool IsWaitingForConfirmation
        {
            get { return _cards.Count > 0; }
        }

        public void SetupForFoodCard()
        {
            _cards.Clear();
            _maxCards = 1;
            _isForIntelligence = _isForCarnivore = false;
        }

        /// <summary>
        /// One card for the intelligence attack of the carnivore picked.
        /// </summary>
        public void SetupForCarnivoreIntelligence()
        {
            _cards.Clear();
            _maxCards = 1;
            _isForIntelligence = _isForCarnivore = true;
            UI.SetStatusBarTerm(PlaySpaceUI.STATUS_CARNIVORE_INTELLIGENCE_OR_END_TURN);
        }

        /// <summary>
        /// With only such omnivores left to feed the player is asked to discard; otherwise told that
        /// intelligence can be skipped.
        /// </summary>
        public void SetupMultipleCardDropForOmnivoreIntelligence(bool onlyIntelligentOmnivoresToFeed)
        {
            _cards.Clear();
            _isForIntelligence = true;
            _isForCarnivore = false;
            IPlayer localPlayer = EvoManager.Instance.EvoAPI.GetLocalPlayer();
            _maxCards = localPlayer.Species.FindAll(EvoManager.Instance.EvoAPI.CanUseIntelligenceFood).Count;
            gameObject.SetActive(true);
            UI.SetStatusBarTerm(onlyIntelligentOmnivoresToFeed ? PlaySpaceUI.STATUS_HERBIVORE_INTELLIGENCE : PlaySpaceUI.STATUS_CAN_SKIP_INTELLIGENCE_OMNIVORE);
        }

        public void DropCard(Card card)
        {
            if (_cards.Contains(card))
            {
                return;
            }
            if (_cards.Count >= _maxCards)
            {
                _cards.RemoveAt(0);
            }
            _cards.Add(card);
            UI.SetStatusBarTerm(_isForIntelligence ? PlaySpaceUI.DISCARD_INTELLIGENCE_TEXT : PlaySpaceUI.DISCARD_FOOD_CONFIRM_TEXT);
            EvoManager.Instance.PlaySpaceController.WorldSpaceUI.SetEndTurnButtonEnabled(true);
        }

        public void OnConfirmation()
        {
            EvoApi evoApi = EvoManager.Instance.EvoAPI;
            IPlayer localPlayer = evoApi.GetLocalPlayer();
            List<Card> cards = new List<Card>(_cards);
            _cards.Clear();
            if (!_isForIntelligence)
            {
                gameObject.SetActive(false);
                evoApi.PlayFoodCard(localPlayer, cards[0]);
                return;
            }
            if (_isForCarnivore)
            {
                // Until the species to attack is picked, the card stays on the discard.
                if (!EvoManager.Instance.PlaySpaceController.AttackWithIntelligence(cards[0]))
                {
                    _cards.AddRange(cards);
                }
                return;
            }
            EvoManager.Instance.PlaySpaceController.OnLocalPlayerTookFeedingAction(true);
            foreach (Card card in cards)
            {
                ISpecies species = localPlayer.Species.Find(evoApi.CanUseIntelligenceFood);
                if (species != null)
                {
                    evoApi.IntelligenceFeed(localPlayer, species, card);
                }
            }
        }

        public void OnCancel()
        {
            _cards.Clear();
        }

        private PlaySpaceUI UI
        {
            get { return EvoManager.Instance.PlaySpaceController.UIController; }
        }
    }
}
