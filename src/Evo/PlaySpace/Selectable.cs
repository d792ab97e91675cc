using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// A play space object the pointer can hover over and select. Selecting gives a Draggable when
    /// dragging is allowed and the object drags.
    /// </summary>
    public class Selectable : EvoBehavior
    {
        [HideInInspector]
        public SelectableType SelectType;
        protected DraggableType _DragType;

        public virtual void OnHoverOver()
        {
        }

        public virtual void OnHoverOut()
        {
        }

        public virtual bool CanSelect(Vector3 worldPosition)
        {
            return isActiveAndEnabled;
        }

        public virtual Draggable OnSelect(Vector3 inputPosition, bool allowDrag)
        {
            return (allowDrag && _DragType != DraggableType.None) ? new Draggable(this, _DragType, inputPosition) : null;
        }

        public virtual void OnDeselect()
        {
        }
    }
}
