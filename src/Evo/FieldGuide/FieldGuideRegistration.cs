/*
 * Runs the login and registration forms. The submit handlers check the typed name, email and
 * password, then start a login or registration through PlatformManager; Update polls
 * PlatformManager each frame to learn the outcome. If a signed-in account is linked and linking is
 * allowed, the handler logs out first and sets _isLoggingOut, and Update sends the real call only
 * after LinkedActionComplete. On success the form buttons return, and then either the resume-game
 * alert shows, or the fields are cleared, the profile is copied into the field guide and the main
 * menu opens; on a PlayFab error the buttons return and the message is shown. _hasExistingAccount,
 * set by the tab selectors, chooses which form's buttons and error text are used.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evo.FieldGuide
{
    public sealed class FieldGuideRegistration : FieldGuidePages
    {
        [Header("Registration Page")]
        public RectTransform RegisterLeftTab;
        public RectTransform RegisterRightTab;
        public RectTransform LoginTab;
        public GameObject RegisterButton;
        public GameObject LoginButton;
        public GameObject OpenRegisterButton;
        public GameObject OpenLoginButton;
        public TextMeshProUGUI LoginErrorText;
        public TextMeshProUGUI RegisterErrorText;
        public TMP_InputField RegisterNameField;
        public TMP_InputField RegisterEmailField;
        public TMP_InputField RegisterPasswordField;
        public Image RegisterPasswordButton;
        public TMP_InputField LoginEmailField;
        public TMP_InputField LoginPasswordField;
        public Image LoginPasswordButton;

        public Sprite PasswordHidden;
        public Sprite PasswordVisible;

        /// <summary>
        /// While _displayError is true, Update counts _errorTimer down by frame time and hides both
        /// error texts once it drops below zero.
        /// </summary>
        private bool _displayError;
        private float _errorTimer;

        /// <summary>
        /// Form values, set through the public properties below; the submit handlers check them,
        /// and Update reads them again when it sends a call that waited behind a logout.
        /// </summary>
        private string _emailLogin;
        private string _passwordLogin;

        private string _nameRegister;
        private string _emailRegister;
        private string _passwordRegister;

        private bool _showRegisterPassword = false;
        private bool _showLoginPassword = false;

        /// <summary>
        /// True after OnSelectLogin and false after OnSelectRegistration (and false by default); it
        /// decides whether Update sends a login or a registration and which form's buttons and
        /// error text come back.
        /// </summary>
        private bool _hasExistingAccount;

        /// <summary>
        /// _isLoggingOut means a logout from a linked account is pending and the request waits for
        /// it; _isLoggingIn means the request is sent and Update waits for IsLoggedIn or a PlayFab
        /// error.
        /// </summary>
        private bool _isLoggingIn;
        private bool _isLoggingOut;

        /// <summary>
        /// Localization term keys passed to LocalizationManager.GetTermTranslation for the
        /// validation messages.
        /// </summary>
        private const string ERROR_DISPLAY_NAME = "Error_0000";
        private const string ERROR_EMAIL = "Error_0001";
        private const string ERROR_PASSWORD = "Error_0002";
        private const string ERROR_EMAIL_FORMAT = "Error_0003";

        private void Update()
        {
            if (_displayError == true)
            {
                _errorTimer -= Time.deltaTime;
                if (_errorTimer < 0.0f)
                {
                    HideError();
                }
            }

            // The branches are exclusive: a finished logout only sends the pending request and
            // sets _isLoggingIn, so success or error is checked on later frames.
            if (_isLoggingOut == true && PlatformManager.Instance.LinkedActionComplete == true)
            {
                _isLoggingOut = false;

                if (_hasExistingAccount == true)
                {
                    _isLoggingIn = true;
                    PlatformManager.Instance.Login(_emailLogin, _passwordLogin);
                }
                else
                {
                    _isLoggingIn = true;
                    PlatformManager.Instance.RegisterUser(_nameRegister, _emailRegister, _passwordRegister);
                }
            }
            else if (_isLoggingIn == true && PlatformManager.Instance.IsLoggedIn == true)
            {
                _isLoggingIn = false;

                // Re-shows the buttons that were hidden when the request was sent, for the form in
                // use.
                if (_hasExistingAccount == true)
                {
                    LoginButton.SetActive(true);
                    OpenRegisterButton.SetActive(true);
                }
                else
                {
                    RegisterButton.SetActive(true);
                    OpenLoginButton.SetActive(true);
                }

                // With an active game the resume alert takes over and the forms and menu stay as
                // they are; otherwise the fields are emptied and the profile data is copied before
                // the page changes to the main menu.
                if (PlatformManager.Instance.HasActiveGame == true)
                {
                    FieldGuideManager.ResumeMultiAlert();
                }
                else
                {
                    RegisterNameField.text = string.Empty;
                    RegisterEmailField.text = string.Empty;
                    RegisterPasswordField.text = string.Empty;
                    LoginEmailField.text = string.Empty;
                    LoginPasswordField.text = string.Empty;

                    FieldGuideManager.SetPlayerAvatar(PlatformManager.Instance.ProfilePicture, PlatformManager.Instance.ProfileColor);
                    FieldGuideManager.SetSpeciesAvatar(PlatformManager.Instance.SelectedAvatar, PlatformManager.Instance.SelectedAvatarColor);
                    FieldGuideManager.SetName(PlatformManager.Instance.PlayerAlias);
                    FieldGuideManager.SetEmail(PlatformManager.Instance.Email);
                    FieldGuideManager.SetRanking(PlatformManager.Instance.StatRanking);
                    FieldGuideManager.SetGameCount(PlatformManager.Instance.StatGamesTotal);

                    FieldGuideManager.ChangeMenu(PageData, FieldGuideManager.MainMenu.PageData, true);
                }
            }
            else if (_isLoggingIn == true || _isLoggingOut == true)
            {
                if (PlatformManager.Instance.HasPlayFabError == true)
                {
                    _isLoggingIn = false;
                    _isLoggingOut = false;

                    if (_hasExistingAccount == true)
                    {
                        LoginButton.SetActive(true);
                        OpenRegisterButton.SetActive(true);

                        // The platform's error message shows for 5 seconds on the form that sent
                        // the request.
                        DisplayError(PlatformManager.Instance.PlayFabErrorMessage, 5.0f, LoginErrorText);
                    }
                    else
                    {
                        RegisterButton.SetActive(true);
                        OpenLoginButton.SetActive(true);

                        DisplayError(PlatformManager.Instance.PlayFabErrorMessage, 5.0f, RegisterErrorText);
                    }
                }
            }
        }

        /// <summary>
        /// Plain accessors with no checks of their own; validation runs only when a submit handler
        /// is called.
        /// </summary>
        public string EmailLogin { get { return _emailLogin; } set { _emailLogin = value; } }
        public string PasswordLogin { get { return _passwordLogin; } set { _passwordLogin = value; } }

        public string NameRegister { get { return _nameRegister; } set { _nameRegister = value; } }
        public string EmailRegister { get { return _emailRegister; } set { _emailRegister = value; } }
        public string PasswordRegister { get { return _passwordRegister; } set { _passwordRegister = value; } }

        /// <summary>
        /// Sets the message and forces the text's alpha to 1 while keeping its colour, then starts
        /// the countdown; a new error restarts the timer at displayTime rather than adding to it.
        /// </summary>
        private void DisplayError(string errorMsg, float displayTime, TextMeshProUGUI errorText)
        {
            errorText.text = errorMsg;
            errorText.color = new Color(errorText.color.r, errorText.color.g, errorText.color.b, 1.0f);

            _errorTimer = displayTime;
            _displayError = true;
        }

        /// <summary>
        /// Hides the text of both forms, so an error shown on one form is hidden even after the
        /// user has switched to the other.
        /// </summary>
        private void HideError()
        {
            _displayError = false;

            // Only alpha drops to 0; the message stays in the text until the next DisplayError
            // replaces it.
            LoginErrorText.color = new Color(LoginErrorText.color.r, LoginErrorText.color.g, LoginErrorText.color.b, 0.0f);
            RegisterErrorText.color = new Color(RegisterErrorText.color.r, RegisterErrorText.color.g, RegisterErrorText.color.b, 0.0f);
        }

        /// <summary>
        /// Shows the login tab and hides both registration tabs; the flag it sets also steers how
        /// Update finishes a pending request.
        /// </summary>
        public void OnSelectLogin()
        {
            _hasExistingAccount = true;

            RegisterLeftTab.gameObject.SetActive(false);
            RegisterRightTab.gameObject.SetActive(false);
            LoginTab.gameObject.SetActive(true);
        }

        public void OnSelectRegistration()
        {
            _hasExistingAccount = false;

            RegisterLeftTab.gameObject.SetActive(true);
            RegisterRightTab.gameObject.SetActive(true);
            LoginTab.gameObject.SetActive(false);
        }

        /// <summary>
        /// The flag still holds the old state when tested, so true means the password was visible
        /// and is masked now; ForceLabelUpdate refreshes the field's text so the change shows at
        /// once.
        /// </summary>
        public void OnRegisterPasswordVisible()
        {
            if (_showRegisterPassword == true)
            {
                RegisterPasswordButton.sprite = PasswordHidden;
                RegisterPasswordField.contentType = TMP_InputField.ContentType.Password;
                RegisterPasswordField.ForceLabelUpdate();
            }
            else
            {
                RegisterPasswordButton.sprite = PasswordVisible;
                RegisterPasswordField.contentType = TMP_InputField.ContentType.Standard;
                RegisterPasswordField.ForceLabelUpdate();
            }

            _showRegisterPassword = !_showRegisterPassword;
        }

        /// <summary>
        /// Same toggle as OnRegisterPasswordVisible, for the login password field.
        /// </summary>
        public void OnLoginPasswordVisible()
        {
            if (_showLoginPassword == true)
            {
                LoginPasswordButton.sprite = PasswordHidden;
                LoginPasswordField.contentType = TMP_InputField.ContentType.Password;
                LoginPasswordField.ForceLabelUpdate();
            }
            else
            {
                LoginPasswordButton.sprite = PasswordVisible;
                LoginPasswordField.contentType = TMP_InputField.ContentType.Standard;
                LoginPasswordField.ForceLabelUpdate();
            }

            _showLoginPassword = !_showLoginPassword;
        }

        public void OnForgotPassword()
        {
            FieldGuideManager.PasswordResetAlert();
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: empty email, email not matching
        /// FieldGuideManager.EmailRegex, then empty password; each shows its message on the login
        /// form for 5 seconds.
        /// </summary>
        public void OnAccountLogin()
        {
            if (string.IsNullOrEmpty(_emailLogin))
            {
                DisplayError(LocalizationManager.GetTermTranslation(ERROR_EMAIL), 5.0f, LoginErrorText);
            }
            else if (!FieldGuideManager.EmailRegex.IsMatch(_emailLogin))
            {
                DisplayError(LocalizationManager.GetTermTranslation(ERROR_EMAIL_FORMAT), 5.0f, LoginErrorText);
            }
            else if(string.IsNullOrEmpty(_passwordLogin))
            {
                DisplayError(LocalizationManager.GetTermTranslation(ERROR_PASSWORD), 5.0f, LoginErrorText);
            }
            else
            {
                // An open session is logged out first. _isLoggingOut becomes true only when
                // linking is allowed and the account is linked, and then the login waits in Update
                // for LinkedActionComplete; otherwise the login is sent right after Logout.
                if (PlatformManager.Instance.IsLoggedIn == true)
                {
                    _isLoggingOut = PlatformManager.Instance.CanLinkAccount && PlatformManager.Instance.IsLinked;
                    PlatformManager.Instance.Logout();
                }

                if (_isLoggingOut == false)
                {
                    _isLoggingIn = true;
                    PlatformManager.Instance.Login(_emailLogin, _passwordLogin);
                }

                // The buttons stay hidden until Update sees a success or an error, so the form
                // cannot be submitted again meanwhile.
                LoginButton.SetActive(false);
                OpenRegisterButton.SetActive(false);
            }
        }

        /// <summary>
        /// Same flow as OnAccountLogin for the registration form, with an empty display name
        /// checked first; errors go to RegisterErrorText.
        /// </summary>
        public void OnAccountRegistration()
        {
            if (string.IsNullOrEmpty(_nameRegister))
            {
                DisplayError(LocalizationManager.GetTermTranslation(ERROR_DISPLAY_NAME), 5.0f, RegisterErrorText);
            }
            else if (string.IsNullOrEmpty(_emailRegister))
            {
                DisplayError(LocalizationManager.GetTermTranslation(ERROR_EMAIL), 5.0f, RegisterErrorText);
            }
            else if (!FieldGuideManager.EmailRegex.IsMatch(_emailRegister))
            {
                DisplayError(LocalizationManager.GetTermTranslation(ERROR_EMAIL_FORMAT), 5.0f, RegisterErrorText);
            }
            else if (string.IsNullOrEmpty(_passwordRegister))
            {
                DisplayError(LocalizationManager.GetTermTranslation(ERROR_PASSWORD), 5.0f, RegisterErrorText);
            }
            else
            {
                // As in OnAccountLogin, a linked account defers RegisterUser until Update sees the
                // logout complete.
                if (PlatformManager.Instance.IsLoggedIn == true)
                {
                    _isLoggingOut = PlatformManager.Instance.CanLinkAccount && PlatformManager.Instance.IsLinked;
                    PlatformManager.Instance.Logout();
                }

                if (_isLoggingOut == false)
                {
                    _isLoggingIn = true;
                    PlatformManager.Instance.RegisterUser(_nameRegister, _emailRegister, _passwordRegister);
                }

                RegisterButton.SetActive(false);
                OpenLoginButton.SetActive(false);
            }
        }
    }
}
