namespace EvoSequence
{
    /// <summary>
    /// The save stores this as an int, so the values must stay fixed.
    /// </summary>
    public enum SequenceType
    {
        None = 0,
        Tutorial = 1,
    }
}
