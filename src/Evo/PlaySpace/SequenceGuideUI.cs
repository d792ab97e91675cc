using EvoSequence;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evo.PlaySpace
{
    /// <summary>
    /// The guide of a scripted sequence: the host whose expression changes with each step, the
    /// speech bubble, and the next button. Its parts are the children Host (an Animator),
    /// Bubble/Text and Next.
    /// </summary>
    public class SequenceGuideUI : EvoBehavior
    {
        public SequenceManager Controller;

        private Animator _host;
        private TextMeshProUGUI _text;
        private Button _nextButton;

        private const string COMPLETE_EXPRESSION = "Complete";

        public void InitializeUI()
        {
            _host = transform.Find("Host").GetComponent<Animator>();
            _text = transform.Find("Bubble/Text").GetComponent<TextMeshProUGUI>();
            _nextButton = transform.Find("Next").GetComponent<Button>();
            _nextButton.onClick.AddListener(OnNextClick);
            SetNextButtonEnabled(false);
        }

        /// <summary>
        /// Shows a step's text and the host's expression; the next button stays hidden until the
        /// sequence shows it.
        /// </summary>
        public void UpdateBubble(string text, string expression, bool hasCondition)
        {
            _text.text = text;
            _host.SetTrigger(expression);
            SetNextButtonEnabled(false);
        }

        public void UpdateText(string text)
        {
            _text.text = text;
        }

        public void SetNextButtonEnabled(bool enabled)
        {
            _nextButton.gameObject.SetActive(enabled);
        }

        public void OnSequenceComplete()
        {
            _host.SetTrigger(COMPLETE_EXPRESSION);
            _text.text = Controller.CompletionText;
            SetNextButtonEnabled(false);
        }

        private void OnNextClick()
        {
            SetNextButtonEnabled(false);
            Controller.NextStep();
        }
    }
}
