/// <summary>
/// The store and account platform the game runs on, as PlatformManager uses it.
/// </summary>
public interface IPlatform
{
    void InitializePlatform();

    string PlatformName { get; }
    bool CanLinkAccount { get; }
    bool IsLinked { get; }

    void LoginToBackendWithPlatform(bool createAccount);
    void LinkBackendToPlatform();
    void UnlinkBackendToPlatform();

    string ProfileAlias { get; }
    bool Unlocked { get; }

    void InitiateGameUnlock();
    string UnlockPrice { get; }

    bool CanRestoreTransactions { get; }
    void RestoreTransactions();
}
