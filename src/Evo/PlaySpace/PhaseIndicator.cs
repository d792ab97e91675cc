/*
 * Drives the phase banner. It plays one of two Animator states at a given speed, taking one flag
 * from a queue on the shared scene animation data to choose the last-round state. It also plays
 * banner sounds and a particle effect. When the animation reports completion, it disables the
 * Animator and then hands on to the base class's OnComplete.
 */
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using UnityEngine;

namespace Evo.PlaySpace
{
    public class PhaseIndicator : AnimationEventHandler
    {
        [HideInInspector]
        public Vector3 OriginalScale;

        [HideInInspector]
        public Vector3 OriginalPosition;

        public ParticleSystem FX_LastRound;

        private const string PHASE_ANIMATION = "PhaseAnimation";
        private const string PHASE_ANIMATION_LAST_ROUND = "PhaseAnimationLastRound";
 
        private Queue<bool> _shouldPlayFX = new Queue<bool>();

        /// <summary>
        /// Records the transform's starting scale and world position once; until Start runs, both
        /// fields hold zero vectors.
        /// </summary>
        private void Start()
        {
            OriginalScale = transform.localScale;
            OriginalPosition = transform.position;
        }

        private void OnPullDown()
        {
            MasterAudio.PlaySoundAndForget("Banner Down");
        }

        private void OnPullUp()
        {
            MasterAudio.PlaySoundAndForget("Banner Up");
        }

        public void PlayPhaseAnimation(float speedMultiplier)
        {
            ObjectAnimator.enabled = true;

            ObjectAnimator.StopPlayback();

            ObjectAnimator.speed = speedMultiplier;

            // At most one flag is dequeued per call, so queued flags pair with phase animations in
            // call order; true picks the last-round state, while a false flag or an empty queue
            // picks the normal one.
            if (EvoManager.Instance.PlaySpaceController.SceneAnimator.AnimationDataQueue.MiscellaneousData.PlayLastRoundFXCount() > 0)
            {
                if (EvoManager.Instance.PlaySpaceController.SceneAnimator.AnimationDataQueue.MiscellaneousData.DequeuePlayLastRoundFX())
                {
                    ObjectAnimator.Play(PHASE_ANIMATION_LAST_ROUND);
                }
                else
                {
                    ObjectAnimator.Play(PHASE_ANIMATION);
                }
            }
            else
            {
                ObjectAnimator.Play(PHASE_ANIMATION);
            }
        }

        public void PlayLastRoundFX()
        {
            // Stopping first means Play begins a fresh emission cycle instead of carrying on one
            // already running.
            if (FX_LastRound.isPlaying)
            {
               FX_LastRound.Stop();
            }

            FX_LastRound.Play();
        }

        /// <summary>
        /// The Animator stays disabled until the next PlayPhaseAnimation, which enables it before
        /// playing.
        /// </summary>
        public void OnCompletePhaseAnimation()
        {
            ObjectAnimator.StopPlayback();

            ObjectAnimator.enabled = false;

            OnComplete();
        }
    }
}
