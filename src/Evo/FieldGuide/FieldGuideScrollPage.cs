/*
 * Fades a scroll page in and out. Visible holds the target, and Update moves Opacity toward it at
 * FADE_RATE per second, so a full fade takes half a second. Opacity writes to the CanvasGroup
 * alpha and to every avatar in subAvatars. Input turns on only when a fade-in reaches full opacity
 * but turns off at once on close, and SetPageVisible skips the fade. Subclasses must set
 * elementGroup, as FieldGuideSinglePlayerExplore does in Awake, before any of this runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evo.FieldGuide
{
    public class FieldGuideScrollPage : MonoBehaviour
    {
        public FieldGuideScroll Parent;

        protected CanvasGroup elementGroup;
        protected List<ColorAvatar> subAvatars = new List<ColorAvatar>();

        private float _opacityInternal;

        private const float FADE_RATE = 2.0f;

        private void Update()
        {
            UpdateOpacity();
        }

        protected void UpdateOpacity()
        {
            // The page accepts clicks only from the frame the fade-in reaches 1.
            if (Visible == true && Opacity < 1.0f)
            {
                Opacity = Mathf.Min(Opacity + FADE_RATE * Time.deltaTime, 1.0f);
                if (Opacity >= 1.0f)
                {
                    elementGroup.blocksRaycasts = true;
                    elementGroup.interactable = true;
                }
            }
            else if (Visible == false && Opacity > 0.0f)
            {
                Opacity = Mathf.Max(Opacity - FADE_RATE * Time.deltaTime, 0.0f);
            }
        }

        public bool Visible { get; private set; }

        private float Opacity
        {
            get { return _opacityInternal; }
            set
            {
                _opacityInternal = value;
                elementGroup.alpha = _opacityInternal;
                for (int a = 0; a < subAvatars.Count; a++)
                {
                    subAvatars[a].Opacity = _opacityInternal;
                }
            }
        }

        public void SetPageVisible(bool visible)
        {
            Visible = visible;
            // Jumps straight to the end state and sets input to match.
            Opacity = Visible ? 1 : 0;

            elementGroup.blocksRaycasts = Visible;
            elementGroup.interactable = Visible;
        }

        public void OpenPage()
        {
            Visible = true;
            OnOpenPage();
        }

        private void OnOpenPageComplete()
        {
            elementGroup.blocksRaycasts = true;
            elementGroup.interactable = true;
        }

        public virtual void OnOpenPage()
        {
        }

        public void ClosePage()
        {
            Visible = false;

            elementGroup.blocksRaycasts = false;
            elementGroup.interactable = false;

            OnClosePage();
        }

        public virtual void OnClosePage()
        {
        }
    }
}
