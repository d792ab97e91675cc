/*
 * Implements the platform interface on Android. It reads the device's Android ID through the Java
 * bridge and passes it to the backend to log in, link and unlink. It also sets up Unity IAP with
 * one non-consumable unlock product. The purchasing system calls back into this object as its
 * store listener: OnInitialized keeps the controller and the localized price, ProcessPurchase
 * marks the save file and tells the manager, and OnPurchaseFailed reports an error.
 * InitializePlatform must run first, because the login and link calls use the ID it captures and
 * purchases are ignored until the controller exists.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;

public class GooglePlayPlatform : IPlatform, IStoreListener
{
    private PlatformManager _manager;
    private BackendManager _backend;
    private Core.API.EvoSaveState _saveFile;

    private IStoreController _storeController;
    private IExtensionProvider _storeExtension;

    private string _deviceID;
    private string _unlockPrice;

    private const string UNLOCK_IAP = "com.dalteza.evolutiongame.unlock";

    public GooglePlayPlatform(PlatformManager manager, BackendManager backend, Core.API.EvoSaveState saveFile)
    {
        _manager = manager;
        _backend = backend;
        _saveFile = saveFile;
    }

    public bool IsInitialized { get { return true; } }
    public void InitializePlatform()
    {
        // Walks from the running Unity activity to its content resolver, which the secure settings
        // lookup below needs.
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");

        AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
        _deviceID = secure.CallStatic<string>("getString", contentResolver, "android_id");

        // Initialize Google Play
        var iapBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Registers the product under the same identifier for the Google Play store. Initialize
        // answers asynchronously through OnInitialized or OnInitializeFailed.
        iapBuilder.AddProduct(UNLOCK_IAP,
                              ProductType.NonConsumable,
                              new IDs() { { UNLOCK_IAP, GooglePlay.Name } });
        UnityPurchasing.Initialize(this, iapBuilder);
    }
    private void ProcessAuthentication(bool success) { }

    public string PlatformName { get { return "Google Play"; } }
    public bool CanLinkAccount { get { return true; } }
    public bool IsLinked { get { return _backend.HasLinkToAndroid; } }

    public void LoginToBackendWithPlatform(bool createAccount)
    {
        _backend.LoginWithAndroidDevice(_deviceID, createAccount);
    }
    public void LinkBackendToPlatform()
    {
        _backend.LinkAndroidDeviceID(_deviceID);
    }
    public void UnlinkBackendToPlatform()
    {
        _backend.UnlinkAndroidDeviceID(_deviceID);
    }

    public bool HasOverlay { get { return false; } }
    public bool IsOverlayActive { get { return false; } }

    public string ProfileAlias { get { return Social.localUser.userName; } }

    public bool Unlocked
    {
        get
        {
            // True as soon as the save file is flagged, even without a store. Otherwise it is true
            // only after the store has initialized and holds a receipt for the unlock product.
            return (_saveFile.CampaignOnboarded || ((_storeController != null) && _storeController.products.WithID(UNLOCK_IAP).hasReceipt));
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _storeController = controller;
        _storeExtension = extensions;
        // Until this runs, UnlockPrice returns null.
        _unlockPrice = _storeController.products.WithID(UNLOCK_IAP).metadata.localizedPriceString;
    }
    public void OnInitializeFailed(InitializationFailureReason error) { }
    public void InitiateGameUnlock()
    {
        if (_storeController != null) { _storeController.InitiatePurchase(UNLOCK_IAP); }
    }

    /// <summary>
    /// Returning Complete tells the store that the purchase is fully handled, so it is not replayed
    /// as pending on later launches.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        _manager.OnUnlockComplete();
        _saveFile.CampaignOnboarded = true;

        return PurchaseProcessingResult.Complete;
    }
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        _manager.OnUnlockError();
    }

    public string UnlockPrice { get { return _unlockPrice; } }

    public bool CanRestoreTransactions { get { return false; } }
    public void RestoreTransactions() { }
}
