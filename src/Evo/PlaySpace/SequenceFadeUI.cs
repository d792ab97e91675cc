using UnityEngine;
using UnityEngine.UI;

namespace Evo.PlaySpace
{
    /// <summary>
    /// The shade behind a scripted sequence's guide. Enabled, it darkens the table and takes the
    /// taps (the tap gate): a tap moves the guide on. Disabled, it is clear and lets input through.
    /// </summary>
    public class SequenceFadeUI : EvoBehavior
    {
        public float FadeAlpha = 0.5f;

        private Image _fader;

        public void InitializeUI()
        {
            _fader = GetComponent<Image>();
            GetComponent<Button>().onClick.AddListener(OnTap);
            DisableFader();
        }

        public void EnableFader()
        {
            _fader.color = new Color(0f, 0f, 0f, FadeAlpha);
            _fader.raycastTarget = true;
        }

        public void DisableFader()
        {
            _fader.color = Color.clear;
            _fader.raycastTarget = false;
        }

        private void OnTap()
        {
            if (_fader.raycastTarget)
            {
                EvoManager.Instance.PlaySpaceController.SequenceManager.NextStep();
            }
        }
    }
}
