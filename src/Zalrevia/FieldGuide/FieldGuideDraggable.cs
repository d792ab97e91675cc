using UnityEngine;
using UnityEngine.EventSystems;

namespace Zalrevia.FieldGuide {
	/// <summary>
	/// Something the player drags onto a lobby slot; it returns to its place when let go.
	/// </summary>
	public class FieldGuideDraggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
		private Vector3 _startPosition;

		public void OnBeginDrag(PointerEventData eventData) {
			_startPosition = transform.position;
		}

		public void OnDrag(PointerEventData eventData) {
			transform.position = eventData.position;
		}

		public void OnEndDrag(PointerEventData eventData) {
			transform.position = _startPosition;
		}
	}
}
