namespace Core.API
{
    /// <summary>
    /// Ordered from weakest to strongest, so difficulties compare with &lt; and &gt;.
    /// </summary>
    public enum AIDifficulty
    {
        Beginner,
        Intermediate,
        Advanced,
        Expert,
    }
}
