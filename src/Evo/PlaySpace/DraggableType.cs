namespace Evo.PlaySpace
{
    /// <summary>
    /// What follows the pointer while a selection is dragged: nothing, the object itself, or an arrow.
    /// </summary>
    public enum DraggableType
    {
        None,
        Object,
        Arrow,
    }
}
