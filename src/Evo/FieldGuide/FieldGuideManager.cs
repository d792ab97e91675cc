/*
 * Start copies the PlatformManager profile into the header and account fields, and the setters
 * keep them current afterwards. Pages switch through ChangeMenu, which remembers the page shown.
 * All alerts share one panel: ShowAlert fills it and stores its confirm and cancel actions, and
 * the button handlers run those actions after closing the panel. A password reset sets a flag that
 * Update polls until the platform reports completion or an error. Paths into a game move the
 * camera and load the play space through LoadGameScene.
 */
using System;
using System.Text.RegularExpressions;
using DarkTonic.MasterAudio;
using DG.Tweening;
using EvoNews;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zalrevia.FieldGuide;

namespace Evo.FieldGuide
{
    /// <summary>
    /// Runs the menu scene's field guide: its pages, the local and online scrolls, the alerts, the
    /// paywall and the player's profile shown in the guide.
    /// </summary>
    public class FieldGuideManager : MonoBehaviour
    {
        [Header("Pages")]
        public FieldGuideMainMenu MainMenu;
        public FieldGuideAccount AccountManagement;
        public FieldGuideRegistration AccountRegistration;
        public FieldGuideLinkedAccount LinkedAccounts;
        public FieldGuidePages DiscoveryManagerment;
        public FieldGuidePages FriendsManagement;
        public FieldGuidePages HelpPage;
        public FieldGuidePages ChatPage;
        public FieldGuidePages RankingPage;

        [Header("Scrolls")]
        public FieldGuideLocalScroll LocalScroll;
        public FieldGuideOnlineScroll OnlineScroll;
        public PaywallScreen Paywall;

        [Header("Profile")]
        public PlayerAvatarManager PlayerAvatars;
        public SpeciesAvatarManager SpeciesAvatars;
        public ColorAvatar PlayerAvatar;
        public Image SpeciesAvatar;
        public TextMeshProUGUI PlayerName;
        public TextMeshProUGUI PlayerRanking;
        public TextMeshProUGUI PlayerGameCount;
        public GameObject PlayerAvatarPicker;
        public GameObject PlayerColorPicker;
        public FieldGuideSpeciesAvatar SpeciesAvatarPicker;

        [Header("Alert")]
        public GameObject AlertPanel;
        public TextMeshProUGUI AlertText;
        public TMP_InputField AlertEmailField;
        public Button AlertCancelButton;

        public static readonly Regex EmailRegex = new Regex(@"^[-!#$%&'*+/0-9=?A-Z^_a-z{|}~](\.?[-!#$%&'*+/0-9=?A-Z^_a-z{|}~])*@[a-zA-Z](-?[a-zA-Z0-9])*(\.[a-zA-Z](-?[a-zA-Z0-9])*)+$");

        /// <summary>
        /// The page ChangeMenu last showed. Start sets it to the main menu's page.
        /// </summary>
        public GameObject CurrentFieldGuidePage { get; private set; }

        /// <summary>
        /// True while the manager writes the profile into the account page's fields.
        /// </summary>
        public bool UpdatingPlayerValues { get; private set; }

        /// <summary>
        /// Actions of the alert now shown. Each ShowAlert replaces them, and either may be null.
        /// </summary>
        private Action _alertConfirm;
        private Action _alertCancel;
        /// <summary>
        /// Set when a recovery email is requested. Update watches it until the platform reports
        /// completion or an error.
        /// </summary>
        private bool _passwordReset;

        /// <summary>
        /// Camera target that the resume alerts and the online scroll pages pass to LoadGameScene.
        /// </summary>
        public static readonly Vector3 GAME_CAMERA_POSITION = new Vector3(-500.0f, -240.0f, -750.0f);

        /// <summary>
        /// Seconds the camera tween lasts.
        /// </summary>
        private const float CAMERA_MOVE_TIME = 0.5f;
        private const string BOOK_DROP_SFX = "Book Drop";
        /// <summary>
        /// Localization term keys, translated by LocalizationManager each time their alert opens.
        /// </summary>
        private const string RESUME_SINGLE = "Alert_Resume_Single";
        private const string RESUME_SEQUENCE = "Alert_Resume_Sequence";
        private const string RESUME_MULTI = "Alert_Resume_Multi";
        private const string COMPLETE_ACCOUNT = "Alert_Complete_Account";
        private const string OUT_OF_DATE = "Alert_Out_Of_Date";
        private const string PASSWORD_RESET = "Password_Reset";
        private const string PASSWORD_SENT = "Password_Sent";

        private void Start()
        {
            // Start point for ChangeMenu's same-page check.
            CurrentFieldGuidePage = MainMenu.PageData;

            // The header and account fields start from the platform's profile. Later changes come
            // through the setters below.
            SetPlayerAvatar(PlatformManager.Instance.ProfilePicture, PlatformManager.Instance.ProfileColor);
            SetSpeciesAvatar(PlatformManager.Instance.SelectedAvatar, PlatformManager.Instance.SelectedAvatarColor);
            SetName(PlatformManager.Instance.PlayerAlias);
            SetEmail(PlatformManager.Instance.Email);
            SetRanking(PlatformManager.Instance.StatRanking);
            SetGameCount(PlatformManager.Instance.StatGamesTotal);
        }

        private void Update()
        {
            // The recovery email asked for by PasswordResetAlert is confirmed once it has been sent.
            if (_passwordReset && PlatformManager.Instance.LinkedActionComplete)
            {
                // Cleared before the alert so the confirmation is shown once.
                _passwordReset = false;
                ShowPasswordResetAlert();
            }
            else if (_passwordReset && PlatformManager.Instance.HasPlayFabError)
            {
                // On an error no confirmation is shown and the polling stops.
                _passwordReset = false;
            }
        }

        public void ChangeMenu(GameObject from, GameObject to)
        {
            ChangeMenu(from, to, false);
        }

        /// <summary>
        /// Hides one page and shows the other. Unless forced, a change to the page already shown
        /// does nothing, so pressing the current tab leaves its page as it is.
        /// </summary>
        public void ChangeMenu(GameObject from, GameObject to, bool force)
        {
            if (to == CurrentFieldGuidePage && !force)
            {
                return;
            }

            // The from page is hidden as given, even when it is not CurrentFieldGuidePage. When
            // from and to are the same object, it ends up shown.
            from.SetActive(false);
            to.SetActive(true);
            CurrentFieldGuidePage = to;
        }

        public void OpenLocalScroll()
        {
            LocalScroll.OpenScroll();
        }

        public void CloseLocalScroll()
        {
            LocalScroll.CloseScroll();
        }

        public void OpenOnlineScroll()
        {
            OnlineScroll.OpenScroll();
        }

        public void ShowPaywall()
        {
            // The paywall gets this manager before it opens.
            Paywall.MenuManager = this;
            Paywall.OpenDialog();
        }

        public void OnBookDrop()
        {
            MasterAudio.PlaySoundAndForget(BOOK_DROP_SFX);
        }

        /// <summary>
        /// The camera moves to the given position while the play space loads behind the fade.
        /// </summary>
        public void LoadGameScene(Vector3 cameraPosition)
        {
            // The tween runs for CAMERA_MOVE_TIME, while the load starts in this same call rather
            // than after the tween ends.
            Camera.main.transform.DOMove(cameraPosition, CAMERA_MOVE_TIME);
            PlatformManager.Instance.LoadPlaySpace();
        }

        public void ResumeSingleAlert()
        {
            // Confirm reloads the saved game into the play space. Cancel opens quickplay on the
            // local scroll instead.
            ShowAlert(LocalizationManager.GetTermTranslation(RESUME_SINGLE), () =>
            {
                PlatformManager.Instance.ReloadSavedGame = true;
                LoadGameScene(GAME_CAMERA_POSITION);
            }, LocalScroll.OpenQuickplay);
        }

        public void ResumeSequenceAlert()
        {
            // Confirm reloads the saved sequence. Cancel goes to the campaign map.
            ShowAlert(LocalizationManager.GetTermTranslation(RESUME_SEQUENCE), () =>
            {
                PlatformManager.Instance.ReloadSavedSequence = true;
                LoadGameScene(GAME_CAMERA_POSITION);
            }, PlatformManager.Instance.LoadCampaignMap);
        }

        public void ResumeMultiAlert()
        {
            // Confirm rejoins the running game and loads the play space. Cancel rejects the rejoin
            // request.
            ShowAlert(LocalizationManager.GetTermTranslation(RESUME_MULTI), () =>
            {
                PlatformManager.Instance.RejoinGame();
                LoadGameScene(GAME_CAMERA_POSITION);
            }, PlatformManager.Instance.RejectRejoinRequest);
        }

        /// <summary>
        /// An account without an email is completed on the registration page.
        /// </summary>
        public void CompleteAccountAlert()
        {
            // Forced, so the registration page is shown even when it is already the current one.
            ShowAlert(LocalizationManager.GetTermTranslation(COMPLETE_ACCOUNT), () => ChangeMenu(CurrentFieldGuidePage, AccountRegistration.PageData, true), null);
        }

        public void ShowOutOfDateAlert()
        {
            ShowAlert(LocalizationManager.GetTermTranslation(OUT_OF_DATE), null, null);
        }

        public void ShowAnnouncementAlert()
        {
            // Reads the news entry at the main menu's SelectedNews index, with the title and
            // message separated by a blank line.
            EvoNewsLine news = MainMenu.NewsView.DataSource[MainMenu.SelectedNews];
            ShowAlert(news.Title + "\n\n" + news.Message, null, null);
        }

        public void PasswordResetAlert()
        {
            ShowAlert(LocalizationManager.GetTermTranslation(PASSWORD_RESET), () =>
            {
                // The flag is set before the request so Update sees whichever outcome follows.
                _passwordReset = true;
                PlatformManager.Instance.SendAccountRecoveryEmail(AlertEmailField.text);
            }, null);
            // Runs after ShowAlert, which hides the email field for every alert. Only this alert
            // shows it, emptied.
            AlertEmailField.text = string.Empty;
            AlertEmailField.gameObject.SetActive(true);
        }

        public void ShowPasswordResetAlert()
        {
            ShowAlert(LocalizationManager.GetTermTranslation(PASSWORD_SENT), null, null);
        }

        /// <summary>
        /// The cancel button is offered only when there is something to confirm. Either button
        /// closes the alert before its action runs.
        /// </summary>
        private void ShowAlert(string text, Action confirm, Action cancel)
        {
            AlertText.text = text;
            // Every alert starts without the email field.
            AlertEmailField.gameObject.SetActive(false);
            AlertCancelButton.gameObject.SetActive(confirm != null);
            _alertConfirm = confirm;
            _alertCancel = cancel;
            AlertPanel.SetActive(true);
        }

        public void OnAlertConfirm()
        {
            // An email asked for must be well formed before the alert accepts it.
            if (AlertEmailField.gameObject.activeSelf && !EmailRegex.IsMatch(AlertEmailField.text))
            {
                return;
            }

            // Hidden before the action runs, so an action that opens another alert leaves that
            // alert shown.
            AlertPanel.SetActive(false);
            _alertConfirm?.Invoke();
        }

        public void OnAlertCancel()
        {
            AlertPanel.SetActive(false);
            _alertCancel?.Invoke();
        }

        public void SetPlayerAvatar(int avatar, int color)
        {
            // Both avatar colours come from the one colour index.
            PlayerAvatar.SetAvatar(PlayerAvatars.GetAvatarSprite(avatar), PlayerAvatars.GetPrimaryColor(color), PlayerAvatars.GetSecondaryColor(color));
        }

        public void SetSpeciesAvatar(int avatar, int color)
        {
            // Shows the species' Visible avatar sprite for the given colour index.
            SpeciesAvatar.sprite = SpeciesAvatars.GetAvatarSprite(avatar, AvatarType.Visible, color);
        }

        public void SetName(string playerName)
        {
            // Raised around the write, so anything the input field runs on a text change sees it
            // true.
            UpdatingPlayerValues = true;
            PlayerName.text = playerName;
            AccountManagement.DisplayNameField.text = playerName;
            UpdatingPlayerValues = false;
        }

        public void SetEmail(string email)
        {
            UpdatingPlayerValues = true;
            AccountManagement.EmailField.text = email;
            UpdatingPlayerValues = false;
        }

        public void SetRanking(int ranking)
        {
            PlayerRanking.text = ranking.ToString();
        }

        public void SetGameCount(int gameCount)
        {
            PlayerGameCount.text = gameCount.ToString();
        }

        public void SetPlayerAvatarEnabled(bool enabled)
        {
            PlayerAvatarPicker.SetActive(enabled);
        }

        public void SetPlayerColorEnabled(bool enabled)
        {
            PlayerColorPicker.SetActive(enabled);
        }

        /// <summary>A button of the profile picture picker: sets the picture, redraws the avatar and closes the picker.</summary>
        public void OnPlayerAvatarSelect(int avatar)
        {
            PlatformManager.Instance.ProfilePicture = avatar;
            SetPlayerAvatar(avatar, PlatformManager.Instance.ProfileColor);
            SetPlayerAvatarEnabled(false);
        }

        /// <summary>A button of the colour picker: sets the colour, redraws the avatar and closes the picker.</summary>
        public void OnPlayerColorSelect(int color)
        {
            PlatformManager.Instance.ProfileColor = color;
            SetPlayerAvatar(PlatformManager.Instance.ProfilePicture, color);
            SetPlayerColorEnabled(false);
        }

        public void SetSpeciesAvatarEnabled(bool enabled)
        {
            // The picker's whole game object is toggled, not just its component.
            SpeciesAvatarPicker.gameObject.SetActive(enabled);
        }
    }
}
