using Core.API;

namespace Evo.PlaySpace
{
    /// <summary>
    /// The play space's scene animations: the phase banner, the highlighting of the local hand and
    /// the light that goes with it.
    /// </summary>
    public class SceneAnimator : EvoBehavior
    {
        public LightAnimator LightAnimator;
        public PhaseIndicator PhaseIndicator;
        public readonly AnimationDataQueue AnimationDataQueue = new AnimationDataQueue();

        public bool IsHighlightingCards { get; private set; }

        public void EnqueueCardHighlighting(bool highlight)
        {
            IsHighlightingCards = highlight;
            EvoManager.Instance.PlaySpaceController.GetLocalPlayerCardContainer().SetHighlighted(highlight);
        }

        /// <summary>
        /// Plays the banner of a new phase; the food-card phase of the last round gets the
        /// last-round variant.
        /// </summary>
        public void AnnouncePhase(Phase phase, bool isLastRound)
        {
            AnimationDataQueue.MiscellaneousData.EnqueuePlayLastRoundFX(phase == Phase.FOOD_CARD && isLastRound);
            PhaseIndicator.PlayPhaseAnimation(PlatformManager.Instance.AnimationSpeed);
        }
    }
}
