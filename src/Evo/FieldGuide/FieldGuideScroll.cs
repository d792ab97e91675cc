/*
 * Opens and closes a field guide scroll. OpenScroll and CloseScroll set _visible, fire an Animator
 * trigger, switch the background mask, and then call a virtual hook that is empty here for
 * subclasses to override. The two SFX methods play the open and close sounds through MasterAudio.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

namespace Evo.FieldGuide
{
    public class FieldGuideScroll : MonoBehaviour
    {
        public FieldGuideManager Manager;
        public Image BGMask;
        public Animator ScrollAnimator;

        protected bool _visible;

        private const int CLOSED_LOCATION_Y = 1100;
        private const int OPEN_LOCATION_Y = -40;
        private const float OPEN_MOVEMENT_TIME = 0.5f;
        private const float CLOSED_MOVEMENT_TIME = 0.25f;
        private const float UPDATE_MATCHMAKER_TIME = 0.5f;

        /// <summary>
        /// Trigger names passed to SetTrigger; they must match parameters in the Animator
        /// controller.
        /// </summary>
        private const string SCROLL_OPEN = "ScrollOut";
        private const string SCROLL_CLOSE = "ScrollIn";

        /// <summary>
        /// MasterAudio sound group names.
        /// </summary>
        private const string SCROLL_OPEN_SFX = "Scroll Open";
        private const string SCROLL_CLOSE_SFX = "Scroll Close";

        public void OnScrollOpenSFX()
        {
            MasterAudio.PlaySoundAndForget(SCROLL_OPEN_SFX, 1.0f);
        }

        public void OnScrollCloseSFX()
        {
            MasterAudio.PlaySoundAndForget(SCROLL_CLOSE_SFX, 1.0f);
        }

        public void OpenScroll()
        {
            _visible = true;

            ScrollAnimator.SetTrigger(SCROLL_OPEN);
            BGMask.enabled = true;

            // The hook runs after the trigger and mask change, so an override already sees
            // _visible set.
            OnOpenTween();
        }

        public virtual void OnOpenTween()
        {

        }

        public void CloseScroll()
        {
            _visible = false;

            ScrollAnimator.SetTrigger(SCROLL_CLOSE);
            BGMask.enabled = false;

            OnCloseTween();
        }

        public virtual void OnCloseTween()
        {

        }
    }
}
