namespace Tutorial
{
    /// <summary>
    /// Named steps of PlatformManager.TutorialProgress.
    /// </summary>
    public enum TutorialProgress
    {
        FightZone = 3,
        Complete = 4
    }
}
