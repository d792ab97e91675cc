using UnityEngine;
using Evo.FieldGuide;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

// Handles the Account display in the Field Guide.
namespace Zalrevia.FieldGuide {
	/// <summary>
	/// Account page of the Field Guide: loads localized title and button sprites, mirrors login
	/// state each frame, and polls PlatformManager flags to finish name, email and password-reset
	/// requests.
	/// </summary>
	public sealed class FieldGuideAccount : FieldGuidePages {
		/// <summary>
		/// The title of the account menu.
		/// </summary>
		public Image AccountTitle;
		/// <summary>
		/// The title for the appearance settings.
		/// </summary>
		public Image AppearanceTitle;
		/// <summary>
		/// The input field for the display name.
		/// </summary>
		public TMP_InputField DisplayNameField;
		/// <summary>
		/// The label for the display name field.
		/// </summary>
		public Image DisplayNameLabel;
		/// <summary>
		/// The error message that appears when the display name cannot be used.
		/// </summary>
		public TMP_Text UserInfoError;
		/// <summary>
		/// The input field for an email address.
		/// </summary>
		public TMP_InputField EmailField;
		/// <summary>
		/// The label for the email address.
		/// </summary>
		public Image EmailLabel;
		/// <summary>
		/// The button that saves changes to the display name and email address.
		/// </summary>
		public Button SaveButton;
		/// <summary>
		/// The label for the player's profile picture.
		/// </summary>
		public Image PlayerAvatarLabel;
		/// <summary>
		/// The label for the species avatar.
		/// </summary>
		public Image SpeciesAvatarLabel;
		/// <summary>
		/// The button to click if the user's account isn't linked.
		/// </summary>
		public Button CompleteButton;
		/// <summary>
		/// The frame for the incomplete account.
		/// </summary>
		public GameObject CompleteFrame;
		/// <summary>
		/// The button for linked accounts.
		/// </summary>
		public Button LinkAccountButton;
		/// <summary>
		/// The button to click to reset a user's password if they have an account.
		/// </summary>
		public Button ResetPasswordButton;
		/// <summary>
		/// The checkmark for auto updating the avatar.
		/// </summary>
		public Image AutoUpdateAvatarCheckmark;
		/// <summary>
		/// The checkmark if the player prefers an unlocked species avatar.
		/// </summary>
		public Image GoldenSpeciesCheckmark;
		/// <summary>
		/// The ToolTip when the player hovers over the Auto Update Avatar checkmark.
		/// </summary>
		public GameObject AutoUpdateAvatarToolTip;
		/// <summary>
		/// The text that displays the player's PlayFab ID.
		/// </summary>
		public TextMeshProUGUI PlayFabID;

		// cached components
		private RectTransform _emailTransform;
		private RectTransform _saveTransform;
		private RectTransform _errorTransform;

		// constant values
		private const int NAME_FIELD_HEIGHT = -450;
		private const int EMAIL_FIELD_HEIGHT = -350;
		private const int NAME_UPDATE_HEIGHT = -350;
		private const int EMAIL_UPDATE_HEIGHT = -510;
		private const int NAME_ERROR_HEIGHT = -315;
		private const int EMAIL_ERROR_HEIGHT = -465;
		// keys
		private const string ERROR_DISPLAY_NAME = "Error_0000";
		private const string ERROR_EMAIL = "Error_0001";
		private const string ERROR_PASSWORD = "Error_0002";
		private const string PLAYFAB_ID = "PlayFabID: ";
		private const string IMAGE_PATH = "Image_Path";

		private bool _autoUpdateAvatar = true;
		private bool _goldenSpeciesSkin = true;

		private bool _loggedIn;
		private bool _displayError;
		private float _errorTimer;
		private bool _updatingName;
		private bool _updatingEmail;
		private bool _displayNameToPlayFab;
		private bool _emailToPlayFab;
		private bool _completingAccount;
		private bool _passwordReset;
		private string _shownPlayFabID;

		void Awake() {
			// Sprite paths embed the localized Image_Path term, so each language can supply its
			// own title art; a missing sprite for a language leaves the Image with a null sprite.
			AccountTitle.sprite = Resources.Load<Sprite>("UI/Titles/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Title_My_Account");
			AppearanceTitle.sprite = Resources.Load<Sprite>("UI/Titles/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Title_Appearance");
			DisplayNameLabel.sprite = Resources.Load<Sprite>("UI/Titles/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Title_Display_Name");
			EmailLabel.sprite = Resources.Load<Sprite>("UI/Titles/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Title_Email_Address");
			PlayerAvatarLabel.sprite = Resources.Load<Sprite>("UI/Titles/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Title_Profile_Picture");
			SpeciesAvatarLabel.sprite = Resources.Load<Sprite>("UI/Titles/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Title_Species_Avatar");
			SaveButton.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Account/Button_Save_Changes_Default");
			SaveButton.spriteState = new SpriteState() { highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Account/Button_Save_Changes_Hover") };
			// The save button starts hidden; nothing in this class shows it again.
			SaveButton.gameObject.SetActive(false);
			CompleteButton.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Account/Button_Complete_Account_Default");
			CompleteButton.spriteState = new SpriteState() { highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Account/Button_Complete_Account_Hover") };
			LinkAccountButton.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Account/Button_Linked_Accounts_Default");
			LinkAccountButton.spriteState = new SpriteState() { highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Account/Button_Linked_Accounts_Hover") };
			ResetPasswordButton.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Account/Button_Reset_Password_Default");
			ResetPasswordButton.spriteState = new SpriteState() { highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Account/Button_Reset_Password_Hover") };

			// The "as" casts yield null if these objects lack a RectTransform, so the cached
			// fields are only usable on UI objects.
			_emailTransform = EmailField.transform as RectTransform;
			_saveTransform = SaveButton.transform as RectTransform;
			_errorTransform = UserInfoError.transform as RectTransform;

			// The logged-in state is cached so Update can react only when it changes, instead of
			// toggling the UI every frame.
			_loggedIn = PlatformManager.Instance.IsLoggedIn;
			PlayFabID.gameObject.SetActive(_loggedIn);
			if(_loggedIn) {
				// An account counts as complete only when an email is present; without one the
				// complete-account frame is shown and the email field and reset button are hidden.
				ShowAccountManagement(PlatformManager.Instance.IsLoggedIn && !string.IsNullOrEmpty(PlatformManager.Instance.Email));
				PlayFabID.SetText(PLAYFAB_ID + PlatformManager.Instance.MyPlayFabID);
			}

			// Checkmarks are seeded from the stored preferences so the toggles start in step with
			// PlatformManager.
			_autoUpdateAvatar = PlatformManager.Instance.AutoUpdateAvatar;
			_goldenSpeciesSkin = PlatformManager.Instance.GoldenSpeciesSkin;
			AutoUpdateAvatarCheckmark.gameObject.SetActive(_autoUpdateAvatar);
			GoldenSpeciesCheckmark.gameObject.SetActive(_goldenSpeciesSkin);
		}

		/// <summary>
		/// Polls PlatformManager each frame, because request results arrive as flags rather than
		/// callbacks.
		/// </summary>
		void Update() {
			if(_displayError) {
				// The timer counts down only while an error is shown; for example a 5 second error
				// hides on the first frame after 5 seconds of deltaTime have elapsed.
				_errorTimer -= Time.deltaTime;
				if(_errorTimer < 0) { HideUserInfoError(); }
			}
			// Decide if account management should be displayed.
			if(_loggedIn != PlatformManager.Instance.IsLoggedIn) {
				_loggedIn = PlatformManager.Instance.IsLoggedIn;
				PlayFabID.gameObject.SetActive(_loggedIn);
				if(_loggedIn) {
					ShowAccountManagement(PlatformManager.Instance.IsLoggedIn && !string.IsNullOrEmpty(PlatformManager.Instance.Email));
					PlayFabID.SetText(PLAYFAB_ID + PlatformManager.Instance.MyPlayFabID);
				}
			}
			// Custom Display Name.
			if(_displayNameToPlayFab) {
				// Check for error with chosen Display Name
				if(PlatformManager.Instance.HasPlayFabError) {
					// On failure the field reverts to the alias PlatformManager still holds, so
					// the shown name matches the stored one.
					DisplayNameField.text = PlatformManager.Instance.PlayerAlias;
					DisplayUserInfoError(PlatformManager.Instance.PlayFabErrorMessage, 5f);
					_displayNameToPlayFab = false;
				}
				// Update Display Name
				else if(PlatformManager.Instance.UserInformationComplete) {
					FieldGuideManager.SetName(PlatformManager.Instance.PlayerAlias);
					_displayNameToPlayFab = false;
				}
			} 
			// Custom Email Address.
			else if(_emailToPlayFab) {
				// Check for error with chosen email address.
				if(PlatformManager.Instance.HasPlayFabError) {
					EmailField.text = PlatformManager.Instance.Email;
					DisplayUserInfoError(PlatformManager.Instance.PlayFabErrorMessage, 5f);
					_emailToPlayFab = false;
				}
				// Update Email Address.
				else if(PlatformManager.Instance.UserInformationComplete) {
					FieldGuideManager.SetEmail(PlatformManager.Instance.Email);
					_emailToPlayFab = false;
				}
			}
			// Reset Password
			if(_passwordReset) {
				// Check for errors during recover email link.
				if(PlatformManager.Instance.HasPlayFabError) {
					_passwordReset = false;
				}
				// Check to see if verification email has been sent.
				else if(PlatformManager.Instance.LinkedActionComplete) {
					_passwordReset = false;
					FieldGuideManager.ShowPasswordResetAlert();
				}
			}
		}

		/// <summary>
		/// Toggles between the complete-account prompt and the email and password controls; they
		/// are never shown together.
		/// </summary>
		public void ShowAccountManagement(bool complete) {
			CompleteFrame.SetActive(!complete);
			EmailField.gameObject.SetActive(complete);
			ResetPasswordButton.gameObject.SetActive(complete);
		}

		public void OnUpdatingDisplayName(string newName) {
		}
		public void OnUpdatingEmail(string email) {
		}
		public void OnUpdateComplete() {
		}
		public void OnUpdateDisplayName(string newName) {
			// Skipped while the manager is pushing values into the fields, so that programmatic
			// text changes are not written back as user edits.
			if(FieldGuideManager.UpdatingPlayerValues) { return; }

			_displayNameToPlayFab = true;
			PlatformManager.Instance.PlayerAlias = newName;
			FieldGuideManager.SetName(newName);
		}
		public void OnUpdateEmail(string email) {
			if(FieldGuideManager.UpdatingPlayerValues) { return; }

			_emailToPlayFab = true;
			PlatformManager.Instance.Email = email;
			FieldGuideManager.SetEmail(email);
		}
		public void OnCompleteAccount() {
			FieldGuideManager.CompleteAccountAlert();
		}
		private void DisplayUserInfoError(string errorMsg, float displayTime) {
			UserInfoError.text = errorMsg;
			// Only the alpha changes, so the text keeps the color set on the component.
			UserInfoError.color = new Color(UserInfoError.color.r, UserInfoError.color.g, UserInfoError.color.b, 1f);
			_errorTimer = displayTime;
			_displayError = true;
		}
		private void HideUserInfoError() {
			_displayError = false;
			UserInfoError.color = new Color(UserInfoError.color.r, UserInfoError.color.g, UserInfoError.color.b, 0f);
		}

		public void OnPlayerAvatarClick() {
			FieldGuideManager.SetPlayerAvatarEnabled(true);
		}
		public void OnPlayerColorClick() {
			FieldGuideManager.SetPlayerColorEnabled(true);
		}
		public void OnSpeciesAvatarClick() {
			FieldGuideManager.SetSpeciesAvatarEnabled(true);
		}
		public void OnLinkAccountClick() {
			FieldGuideManager.ChangeMenu(PageData, this.FieldGuideManager.LinkedAccounts.PageData, true);
		}
		/// <summary>
		/// The flag blocks repeat recovery emails until Update sees an error or completion.
		/// </summary>
		public void OnResetPasswordClick () {
			if(!_passwordReset) {
				_passwordReset = true;
				PlatformManager.Instance.SendAccountRecoveryEmail();
			}
		}
		public void OnLogoutClick() {
			FieldGuideManager.ChangeMenu(PageData, this.FieldGuideManager.AccountRegistration.PageData, true);
		}
		/// <summary>
		/// The local flag, the stored preference and the checkmark are changed together to stay in
		/// step.
		/// </summary>
		public void OnAutoUpdateAvatarClick() {
			_autoUpdateAvatar = !_autoUpdateAvatar;
			PlatformManager.Instance.AutoUpdateAvatar = _autoUpdateAvatar;
			AutoUpdateAvatarCheckmark.gameObject.SetActive(_autoUpdateAvatar);
		}

		public void OnGoldenSpeciesClick() {
			_goldenSpeciesSkin = !_goldenSpeciesSkin;
			PlatformManager.Instance.GoldenSpeciesSkin = _goldenSpeciesSkin;
			GoldenSpeciesCheckmark.gameObject.SetActive(_goldenSpeciesSkin);
		}

		public void OnAutoUpdateAvatarImagePointerEnter () {
			AutoUpdateAvatarToolTip.SetActive(true);
		}
		public void OnAutoUpdateAvatarImagePointerExit () {
			AutoUpdateAvatarToolTip.SetActive(false);
		}
	}
}
