using DG.Tweening;
using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// Lifts a carnivore's badge while it waits for an intelligence discard, and lowers it back.
    /// </summary>
    public class CarnivoreAnimator : EvoBehavior
    {
        public float IntelligenceHeight = 0.5f;
        private const float MOVE_TIME = 0.3f;

        public void AdjustCarnivoreHeightForIntelligence(bool raise)
        {
            Vector3 position = transform.localPosition;
            position.y = raise ? IntelligenceHeight : 0f;
            transform.DOLocalMove(position, MOVE_TIME);
        }
    }
}
