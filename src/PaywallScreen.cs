/*
 * Runs the purchase dialog. Awake fills in localized title and button sprites and the price text
 * from PlatformManager. The buy and restore handlers each log an analytics event, hide the close
 * and buy buttons, set _buying and start the platform operation. Update then polls PlatformManager
 * each frame until UnlockActionComplete is set, closing the dialog and setting Paid on success or
 * bringing the buttons back on failure. While _buying is set, repeat buy, restore and close
 * requests are ignored.
 */
using DarkTonic.MasterAudio;
using Evo.FieldGuide;
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PaywallScreen : MonoBehaviour
{
    public Image PaywallTitle;
    public Button PaywallCloseButton;
    public Button PaywallBuyButton;
    public Button PaywallRestoreButton;
    public TextMeshProUGUI PriceText;
    public TextMeshProUGUI RegularText;
    public TextMeshProUGUI SaleText;

    private bool _buying = false;

    [HideInInspector]
    public FieldGuideManager MenuManager;
    [HideInInspector]
    public CampaignMapInteractions CampaignManager;
    const string IMAGE_PATH = "Image_Path";

    Vector2 IOS_TEXT_POSITION = new Vector2(-200, -60);
    Vector2 IOS_BUY_POSITION = new Vector2(120, -55);

    public bool Paid { get; private set; }

    private void Awake()
    {
        // The localized Image_Path term is inserted between the base folder and the file name, so
        // each language loads its own copy of the sprite from its own subpath.
        PaywallTitle.sprite = Resources.Load<Sprite>("UI/Titles/" + LocalizationManager.GetTermTranslation(IMAGE_PATH, true, 0, true) + "Title_EnjoyingEvo");
        PaywallBuyButton.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH, true, 0, true) + "Onboarding/Button_BuyNow_Default");
        PaywallBuyButton.spriteState = new SpriteState()
        {
            highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH, true, 0, true) + "Onboarding/Button_BuyNow_Hover")
        };

        PriceText.SetText(PlatformManager.Instance.UnlockPrice);

        // The regular and sale texts are only switched on here; with no sale active, they keep
        // whatever active state the scene gives them.
        if (PlatformManager.Instance.PaywallSaleActive)
        {
            RegularText.gameObject.SetActive(true);
            RegularText.SetText(PlatformManager.Instance.PaywallRegular);
            SaleText.gameObject.SetActive(true);
            SaleText.SetText(PlatformManager.Instance.PaywallSale);
        }
    }

    void Update()
    {
        if (Paid)
        {
            return;
        }

        // Nothing happens until a buy or restore has started; once the platform reports
        // completion, _buying is cleared first so either outcome leaves the dialog usable again.
        if (_buying && PlatformManager.Instance.UnlockActionComplete)
        {
            _buying = false;

            if (PlatformManager.Instance.PlatformUnlocked)
            {
                // Paid is never cleared in this class, and the early return at the top of Update
                // stops all polling once it is set.
                Paid = true;
                CloseDialog();
            }
            else
            {
                PaywallCloseButton.gameObject.SetActive(true);
                PaywallBuyButton.gameObject.SetActive(true);
            }
        }
    }

    public void OpenDialog()
    {
        Dictionary<string, object> analyticsParameters = new Dictionary<string, object>();
        analyticsParameters.Clear();
        analyticsParameters.Add("version", Application.version);
        analyticsParameters.Add("os", SystemInfo.operatingSystem);
        EvoAnalytics.LogCustomEvent("paywallOpened", analyticsParameters);

        gameObject.SetActive(true);
        // Moving to the last sibling position draws the dialog above the other children of its
        // parent.
        transform.SetAsLastSibling();
    }

    public void CloseDialog()
    {
        gameObject.SetActive(false);
    }

    public void OnPayNow()
    {
        if (_buying)
        {
            return;
        }

        Dictionary<string, object> analyticsParameters = new Dictionary<string, object>();
        analyticsParameters.Clear();
        analyticsParameters.Add("version", Application.version);
        analyticsParameters.Add("os", SystemInfo.operatingSystem);
        EvoAnalytics.LogCustomEvent("paywallUsed", analyticsParameters);

        _buying = true;
        PaywallCloseButton.gameObject.SetActive(false);
        PaywallBuyButton.gameObject.SetActive(false);
        PlatformManager.Instance.InitiateGameUnlock();
    }

    public void OnRestorePurchases()
    {
        if (_buying)
        {
            return;
        }

        // When restoring is unavailable the call returns without logging an event or changing any
        // state.
        if (!PlatformManager.Instance.CanRestoreTransactions)
        {
            return;
        }

        Dictionary<string, object> analyticsParameters = new Dictionary<string, object>();
        analyticsParameters.Clear();
        analyticsParameters.Add("version", Application.version);
        analyticsParameters.Add("os", SystemInfo.operatingSystem);
        EvoAnalytics.LogCustomEvent("paywallRestore", analyticsParameters);

        _buying = true;
        PaywallCloseButton.gameObject.SetActive(false);
        PaywallBuyButton.gameObject.SetActive(false);
        PlatformManager.Instance.RestoreTransactions();
    }


    /// <summary>
    /// Ignored while an operation is pending, so the dialog cannot be dismissed before Update sees
    /// the result.
    /// </summary>
    public void OnClose()
    {
        if (_buying)
        {
            return;
        }

        CloseDialog();
    }
}
