// Stands in for UnityEngine.EventSystems: UIBehaviour, EventSystem, event data and the handler interfaces used.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    /// <summary>Holds the selection; the last enabled one is current.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        protected override void OnEnable() { current = this; }

        protected override void OnDisable()
        {
            if (current == this) current = null;
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }

        /// <summary>The object being dragged (set by whoever simulates the drag).</summary>
        public GameObject pointerDrag { get; set; }
    }

    public interface IBeginDragHandler { }

    public interface IDragHandler { }

    public interface IEndDragHandler { }

    public interface IDropHandler { }
}
