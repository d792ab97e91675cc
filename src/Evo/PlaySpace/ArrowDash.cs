/*
 * Fades the dash's material to full opacity each time it is enabled and slides it along its local
 * X axis every frame.
 */
using UnityEngine;
using DG.Tweening;

namespace Evo.PlaySpace
{
    public class ArrowDash : EvoBehavior
    {
        private const float FADE_DURATION = 0.66f;
        public float speed = 1.0f;

        void OnEnable()
        {
            GetComponent<Renderer>().material.DOFade(1.0f, FADE_DURATION);
        }

        void Update()
        {
            // speed is in local units per second, because it is scaled by the frame time.
            transform.localPosition += Vector3.right * speed * Time.deltaTime;
        }
    }
}
