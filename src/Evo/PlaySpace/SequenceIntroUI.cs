using EvoSequence;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evo.PlaySpace
{
    /// <summary>
    /// A sequence's introduction panel: the text as it is typed, the card it presents, and the
    /// button that closes it. Its parts are the children Text, Card and Continue.
    /// </summary>
    public class SequenceIntroUI : EvoBehavior
    {
        public SequenceManager Controller;

        private TextMeshProUGUI _text;
        private Image _card;

        private const string CARD_PATH = "Cards/";

        public void InitializeUI()
        {
            _text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
            _card = transform.Find("Card").GetComponent<Image>();
            transform.Find("Continue").GetComponent<Button>().onClick.AddListener(Controller.CloseIntroduction);
            _card.gameObject.SetActive(false);
        }

        public void UpdateText(string text, bool hasCard, string card)
        {
            _text.text = text;
            _card.gameObject.SetActive(hasCard);
            if (hasCard)
            {
                _card.sprite = Resources.Load<Sprite>(CARD_PATH + card);
            }
        }
    }
}
