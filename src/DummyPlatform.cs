/*
 * Acts as a platform that has no store and no account backend. It reports itself initialized,
 * unlinked and without an overlay, and its login and link calls do nothing. Its unlock request
 * completes at once by calling back into the manager, so callers see the same completion path a
 * real purchase takes.
 */
using UnityEngine;

public class DummyPlatform : IPlatform
{
    private PlatformManager _manager;
    private BackendManager _backend;
    private bool _unlocked = true;

    public DummyPlatform(PlatformManager manager, BackendManager backend)
    {
        _manager = manager;
        _backend = backend;
    }

    public bool IsInitialized { get { return true; } }
    public void InitializePlatform() { }

    public string PlatformName { get { return "None"; } }
    public bool CanLinkAccount { get { return false; } }
    public bool IsLinked { get { return false; } }

    public void LoginToBackendWithPlatform(bool createAccount) { }
    public void LinkBackendToPlatform() { }
    public void UnlinkBackendToPlatform() { }

    public bool HasOverlay { get { return false; } }
    public bool IsOverlayActive { get { return false; } }

    public string ProfileAlias { get { return "Test User"; } }
    public bool Unlocked { get { return _unlocked; } }

    /// <summary>
    /// Sets the flag and notifies the manager synchronously. This class never raises the error
    /// callback.
    /// </summary>
    public void InitiateGameUnlock()
    {
        _unlocked = true;
        _manager.OnUnlockComplete();
    }
    public string UnlockPrice { get { return "$9.99"; } }

    public bool CanRestoreTransactions { get { return false; } }
    public void RestoreTransactions() { }
}
