/*
 * Fades the scene light toward a dimmer level while the scene animator highlights cards, and back
 * to the intensity recorded in Awake otherwise, one coroutine at a time.
 */
using System.Collections;
using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// Dims the scene light while cards are highlighted, so they stand out, and brings it back after.
    /// </summary>
    public class LightAnimator : EvoBehavior
    {
        public Light SceneLight;
        public float HighlightIntensity = 0.35f;

        private const float ADJUST_TIME = 0.5f;
        private float _normalIntensity;

        private void Awake()
        {
            _normalIntensity = SceneLight.intensity;
        }

        public void HighlightObjectsAndAdjustLight(float speedMultiplier)
        {
            float target = EvoManager.Instance.PlaySpaceController.SceneAnimator.IsHighlightingCards ? HighlightIntensity : _normalIntensity;
            // Stopping first means only the newest fade drives the light; it starts from whatever
            // intensity the interrupted fade reached.
            StopAllCoroutines();
            // At speedMultiplier 2, the fade takes 0.5 / 2 = 0.25 seconds.
            StartCoroutine(AdjustLight(target, ADJUST_TIME / speedMultiplier));
        }

        private IEnumerator AdjustLight(float target, float duration)
        {
            float start = SceneLight.intensity;
            for (float time = 0f; time < duration; time += Time.deltaTime)
            {
                SceneLight.intensity = Mathf.Lerp(start, target, time / duration);
                yield return null;
            }
            SceneLight.intensity = target;
        }
    }
}
