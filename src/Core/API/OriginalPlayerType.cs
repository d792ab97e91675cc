namespace Core.API
{
    /// <summary>
    /// Who sat down at the start; a human who dropped out is played by the computer but stays Human here.
    /// </summary>
    public enum OriginalPlayerType
    {
        Human,
        AI,
    }
}
