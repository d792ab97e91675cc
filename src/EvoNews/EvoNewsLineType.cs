namespace EvoNews
{
    /// <summary>
    /// Announcement comes first, so a line that never sets its type is an announcement.
    /// </summary>
    public enum EvoNewsLineType
    {
        Announcement,
        Async
    }
}
