/*
 * Shows a tooltip about the card deck when it is hovered and hides it on hover-out, both through
 * the play space UI controller. On the last round the tooltip gets a localization term; otherwise
 * it gets text already built from the translated round and cards words, the current round and the
 * deck's card count. Awake caches the CardDeck on the same object, and the card-count text relies
 * on it.
 */
using UnityEngine;
using Core.API;
using Evo;
using Evo.PlaySpace;
using I2.Loc;


public class CardDeckSelectable : Selectable {

    private const string LAST_ROUND_TERM = "Phase_LAST_ROUND_Name";
    private const string WORD_ROUND = "Word_Round";
    private const string WORD_CARDS = "Word_Cards";

    private CardDeck _cardDeck;

    private void Awake()
    {
        _cardDeck = GetComponent<CardDeck>();

    }

    public override void OnHoverOver()
    {
        EvoApi evoAPI = EvoManager.Instance.EvoAPI;
        // The tooltip only appears when the API exists, a save state is loaded and the game has
        // not reached GAME_END.
        if (evoAPI != null && !evoAPI.IsSaveStateNull() && evoAPI.ActivePhase != Phase.GAME_END)
        {

            bool isLastRound = evoAPI.IsRoundLast();
            bool isTerm = false;
            string text;

            if (isLastRound)
            {
                // With isTerm true the tooltip receives a localization key and translates it
                // itself.
                isTerm = true;
                text = LAST_ROUND_TERM;
            }
            else
            {
                isTerm = false;
                // The text is already translated here, so isTerm stays false; for round 3 and 40
                // cards it reads "<Round>: 3, <Cards>: 40".
                text = GetTermText(WORD_ROUND) + ": " + evoAPI.CurrentRound + ", " + GetTermText(WORD_CARDS) + ": " + _cardDeck.NumberOfCards;
            }

            if (EvoManager.Instance.PlaySpaceController != null)
            {
                if (EvoManager.Instance.PlaySpaceController.UIController != null)
                {
                    EvoManager.Instance.PlaySpaceController.UIController.SetToolTipEnabled(true);
                    EvoManager.Instance.PlaySpaceController.UIController.SetToolTipDisplayParameters(this.transform.position, text, isTerm);
                }
            }
        }
    }

    public override void OnHoverOut()
    {
        // Hover-out hides the tooltip without checking whether hover-over actually showed it.
        if (EvoManager.Instance.PlaySpaceController != null)
        {
            if (EvoManager.Instance.PlaySpaceController.UIController != null)
            {
                EvoManager.Instance.PlaySpaceController.UIController.SetToolTipEnabled(false);
            }
        }
    }

    private string GetTermText(string term)
    {
        return LocalizationManager.GetTermTranslation(term);
    }
}
