/*
 * Single-player explore page: a tutorial click stores the tutorial type, index and part 0 on
 * PlatformManager and loads the game scene, and the back button returns to the scroll's main page.
 */
using UnityEngine;

namespace Evo.FieldGuide
{
    public sealed class FieldGuideSinglePlayerExplore : FieldGuideScrollPage
    {
        private FieldGuideLocalScroll _parent;

        private void Awake()
        {
            elementGroup = GetComponent<CanvasGroup>();
            // The cast gives null when Parent is not a FieldGuideLocalScroll, and
            // BackButtonToMainMenu then fails.
            _parent = Parent as FieldGuideLocalScroll;
        }

        public void OnTutorialClick(int index)
        {
            PlatformManager.Instance.SelectedSequenceType = EvoSequence.SequenceType.Tutorial;
            PlatformManager.Instance.SelectedSequenceIndex = index;
            PlatformManager.Instance.SelectedSequencePart = 0;

            Parent.Manager.LoadGameScene(FieldGuideManager.GAME_CAMERA_POSITION);
        }

        public void BackButtonToMainMenu()
        {
            _parent.OpenMain();
        }
    }
}
