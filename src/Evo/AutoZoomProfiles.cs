namespace Evo
{
    /// <summary>
    /// Values follow the settings zoom dropdown's option order.
    /// </summary>
    public enum AutoZoomProfiles
    {
        Full,
        Partial,
        Off,
    }
}
