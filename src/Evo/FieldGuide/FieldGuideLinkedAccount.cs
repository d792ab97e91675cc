/*
 * Shows which sign-ins are linked to the player's account and sends link and unlink requests
 * through PlatformManager. Awake loads the localized title and button sprites, then tries a first
 * refresh. Update polls PlatformManager and refreshes again once a login is seen, or once a link
 * action sent from this page reports complete. UpdateLinkedAccounts toggles the buttons and badges
 * and records which platform fills each of the two other-device slots; the unlink handlers read
 * those slots to pick the call to make. Each handler raises _linkedActionSent before calling out,
 * so the completion poll picks up the result.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evo.FieldGuide
{
   /// <summary>
   /// Linked account page, add this account to your other accounts.
   /// </summary>
   public class FieldGuideLinkedAccount : FieldGuidePages
   {
      public Image      ThisTitle;
      public Image      OtherTitle;
      public Button     LinkThis;
      public Button     LinkFacebook;
      public Button     BackButton;
      public Image      Divider;
      public Image      ThisBackground;
      public Image      FacebookBackground;
      public Image      OtherOneBackground;
      public Image      OtherTwoBackground;
      public Image      ThisAvatar;
      public Image      FacebookAvatar;
      public TextMeshProUGUI ThisName;
      public TextMeshProUGUI FacebookName;

      public Sprite     SteamSprite;
      public Sprite     iOSSprite;
      public Sprite     GoogleSprite;
      public Sprite     FacebookSprite;

      /// <summary>
      /// Set once a refresh runs while logged in; until then Update keeps retrying the refresh each
      /// frame.
      /// </summary>
      private bool      _isInitialized = false;
      /// <summary>
      /// Raised by the link and unlink handlers and cleared by Update when it refreshes, so a
      /// completed action is applied once and not on every frame.
      /// </summary>
      private bool      _linkedActionSent = false;

      private enum OtherPlatform
      {
         Steam,
         iOS,
         Android
      }

      /// <summary>
      /// Platform shown in the first other-device slot and read by OnUnlinkOtherOne; the second
      /// field plays the same role for the second slot.
      /// </summary>
      private OtherPlatform _otherOne;
      private OtherPlatform _otherTwo;

      const string IMAGE_PATH = "Image_Path";

      void Awake()
      {
         // Each sprite path puts the translated Image_Path term between the base folder and the
         // file name, so each language can use its own folder of images.
         ThisTitle.sprite = Resources.Load<Sprite>("UI/Titles/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Title_Linked-Account_ThisDevice");
         OtherTitle.sprite = Resources.Load<Sprite>("UI/Titles/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Title_Linked-Account_OtherDevices");
         LinkFacebook.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Account/Button_Link_Facebook");
         LinkThis.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Account/Button_Link_GooglePlay");
         ThisBackground.sprite = GoogleSprite;
         BackButton.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Account/Button_Back_Default");
         // Only the highlighted sprite is set; the other states of the new SpriteState keep their
         // default empty values.
         BackButton.spriteState = new SpriteState { highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Account/Button_Back_Hover") };

         // Does nothing while not logged in; Update then runs the refresh once a login appears.
         UpdateLinkedAccounts();
      }

      void Update()
      {
         // Two cases refresh: the first frame a login is seen before any refresh succeeded, or a
         // link action sent from this page whose completion the manager now reports.
         if ((!_isInitialized && PlatformManager.Instance.IsLoggedIn) || (_isInitialized && _linkedActionSent && PlatformManager.Instance.LinkedActionComplete))
         {
            // Cleared before the refresh so the same completion does not trigger another refresh
            // on the next frame.
            _linkedActionSent = false;
            UpdateLinkedAccounts();
         }
      }

      /// <summary>
      /// Update the linked accounts status.
      /// </summary>
      void UpdateLinkedAccounts()
      {
         if (PlatformManager.Instance.IsLoggedIn)
         {
            // The link button and this device's badge are opposites: one shows while unlinked, the
            // other once linked.
            LinkThis.gameObject.SetActive(!PlatformManager.Instance.IsLinked);
            ThisBackground.gameObject.SetActive(PlatformManager.Instance.IsLinked);
            LinkFacebook.gameObject.SetActive(PlatformManager.Instance.CanLinkToFacebook && !PlatformManager.Instance.HasLinkToFacebook);
            FacebookBackground.gameObject.SetActive(PlatformManager.Instance.HasLinkToFacebook);
            // The divider shows only while neither this device nor Facebook is linked.
            Divider.gameObject.SetActive(!PlatformManager.Instance.IsLinked && !PlatformManager.Instance.HasLinkToFacebook);
            // Both other-device badges are hidden first so a platform that was unlinked drops off;
            // the checks below show them again where a link exists.
            OtherOneBackground.gameObject.SetActive(false);
            OtherTwoBackground.gameObject.SetActive(false);
            ThisAvatar.gameObject.SetActive(false);
            ThisName.gameObject.SetActive(false);

            if (PlatformManager.Instance.HasLinkToSteam)
            {
               _otherOne = OtherPlatform.Steam;
               OtherOneBackground.gameObject.SetActive(true);
               OtherOneBackground.sprite = SteamSprite;
            }

            // iOS takes the second slot when Steam holds the first, otherwise the first: Steam
            // plus iOS gives Steam then iOS, while iOS alone puts iOS in slot one and leaves slot
            // two hidden.
            if (PlatformManager.Instance.HasLinkToIOS)
            {
               if (PlatformManager.Instance.HasLinkToSteam)
               {
                  _otherTwo = OtherPlatform.iOS;
                  OtherTwoBackground.gameObject.SetActive(true);
                  OtherTwoBackground.sprite = iOSSprite;
               }
               else
               {
                  _otherOne = OtherPlatform.iOS;
                  OtherOneBackground.gameObject.SetActive(true);
                  OtherOneBackground.sprite = iOSSprite;
               }
            }

            // Set only inside the logged-in branch, so a call made while logged out leaves Update
            // polling for the login.
            _isInitialized = true;
         }
      }

      /// <summary>
      /// On Link to Google.
      /// </summary>
      public void OnLinkThis()
      {
         // The flag is raised before the call, so Update refreshes the page once
         // LinkedActionComplete turns true.
         _linkedActionSent = true;
         PlatformManager.Instance.LinkToPlatform();
      }

      /// <summary>
      /// On Link to Facebook.
      /// </summary>
      public void OnLinkFacebook()
      {
         _linkedActionSent = true;
         PlatformManager.Instance.LinkFacebook();
      }

      /// <summary>
      /// On Unlink to Google.
      /// </summary>
      public void OnUnlinkThis()
      {
         _linkedActionSent = true;
         PlatformManager.Instance.UnlinkToPlatform();
      }

      /// <summary>
      /// On Unlink to Facebook.
      /// </summary>
      public void OnUnlinkFacebook()
      {
         _linkedActionSent = true;
         PlatformManager.Instance.UnlinkFacebook();
      }

      /// <summary>
      /// On Unlink the first "other" linked account.
      /// </summary>
      public void OnUnlinkOtherOne()
      {
         // Each case raises the flag and calls the matching unlink; the slot value comes from the
         // last refresh.
         switch (_otherOne)
         {
            case OtherPlatform.Steam:
               _linkedActionSent = true;
               PlatformManager.Instance.UnlinkSteam();
               break;
            case OtherPlatform.iOS:
               _linkedActionSent = true;
               PlatformManager.Instance.UnlinkiOS();
               break;
            case OtherPlatform.Android:
               _linkedActionSent = true;
               PlatformManager.Instance.UnlinkAndroid();
               break;
         }
      }

      /// <summary>
      /// On Unlink the second "other" linked account.
      /// </summary>
      public void OnUnlinkOtherTwo()
      {
         switch (_otherTwo)
         {
            case OtherPlatform.Steam:
               _linkedActionSent = true;
               PlatformManager.Instance.UnlinkSteam();
               break;
            case OtherPlatform.iOS:
               _linkedActionSent = true;
               PlatformManager.Instance.UnlinkiOS();
               break;
            case OtherPlatform.Android:
               _linkedActionSent = true;
               PlatformManager.Instance.UnlinkAndroid();
               break;
         }
      }

      /// <summary>
      /// On back button clicked go to account management page.
      /// </summary>
      public void OnBack()
      {
         // Returns to the account management page, passing this page's data as the page being
         // left.
         FieldGuideManager.ChangeMenu(PageData, FieldGuideManager.AccountManagement.PageData, true);
      }
   }
}
