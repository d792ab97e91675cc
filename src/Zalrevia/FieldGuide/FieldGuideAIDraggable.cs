using Core.API;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zalrevia.FieldGuide
{
    /// <summary>
    /// An AI that the player drags onto a lobby slot; it returns to its place when let go. It is
    /// locked, and refused by the slots, while its personality is not unlocked.
    /// </summary>
    public class FieldGuideAIDraggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public AIDifficulty Difficulty;
        public AIPersonality Personality;

        private Vector3 _startPosition;

        public bool Locked
        {
            get { return !PlatformManager.Instance.IsAIPersonalityUnlocked(Personality); }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _startPosition = transform.position;
        }

        public void OnDrag(PointerEventData eventData)
        {
            transform.position = eventData.position;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            transform.position = _startPosition;
        }
    }
}
