using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// A selection being dragged: what was picked, where, and how it follows the pointer.
    /// </summary>
    public class Draggable
    {
        public readonly Selectable Source;
        public readonly DraggableType DragType;
        public readonly Vector3 StartPosition;

        public Draggable(Selectable source, DraggableType dragType, Vector3 startPosition)
        {
            Source = source;
            DragType = dragType;
            StartPosition = startPosition;
        }
    }
}
