/*
 * Drives the first campaign screen, which switches among a choice panel, a login panel and a
 * password reset panel. The yes and no buttons tell CampaignMapInteractions which starting area to
 * use and then destroy the screen. Login and reset requests are handed to PlatformManager, and
 * Update polls its flags each frame to learn the outcome, because the calls return before a result
 * is known. Error messages and the reset confirmation stay up for a set time, counted down in
 * Update.
 */
using Evo.UI;
using I2.Loc;
using TMPro;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;

public class CampaignInitialScreen : MonoBehaviour
{
	public CampaignMapInteractions CampaignMapInteractions;
	
	public TextMeshProUGUI IntroText;
	public GameObject ChoicePanel;
	public GameObject OpenLoginButton;
	public Button ChoiceNoButton;
	public Button ChoiceYesButton;

	public GameObject LoginPanel;
	public Button OpenChoiceButton;
	public TextMeshProUGUI LoginErrorText;
	public TMP_InputField LoginPasswordField;
	public Image LoginPasswordButton;
	public GameObject LoginButton;

	public GameObject ResetPanel;
	public Localize ResetInstructions;
	public TMP_InputField ResetEmailField;
	public TextMeshProUGUI ResetErrorText;
	public Button ResetBackButton;
	public Button ResetButton;

    public Sprite PasswordHidden;
    public Sprite PasswordVisible;
	
	/// <summary>
	/// _displayError and _displayReset mark which timed message is showing; while an error shows,
	/// the reset timer does not count down.
	/// </summary>
	private bool _displayError;
	private bool _displayReset;
	private float _errorTimer;
	private float _resetTimer;
	
	private string _emailLogin;
	private string _passwordLogin;
	private string _emailReset;
	
	/// <summary>
	/// _isLoggingIn and _passwordReset mark a request sent to PlatformManager whose result Update
	/// is still waiting for. Each is cleared on success or error, so a result is handled once.
	/// </summary>
	private bool _showLoginPassword;
	private bool _isLoggingIn;
	private bool _passwordReset;

	/// <summary>
	/// Term keys looked up through I2 Localization; RESET_INSTRUCTIONS and RESET_RESULTS swap the
	/// reset panel's text.
	/// </summary>
	private const string IMAGE_PATH						= "Image_Path";
	private const string ERROR_EMAIL					= "Error_0001";
	private const string ERROR_PASSWORD					= "Error_0002";
	private const string RESET_INSTRUCTIONS				= "Password_Reset";
	private const string RESET_RESULTS					= "Password_Sent";

    private void Update()
    {
	    // At most one timer runs per frame: the reset timer waits while an error is showing.
	    if (_displayError)
	    {
		    _errorTimer -= Time.deltaTime;

		    if (_errorTimer < 0)
		    {
			    HideError();
		    }
	    }
	    else if (_displayReset)
	    {
		    _resetTimer -= Time.deltaTime;
		    
		    if (_resetTimer < 0)
		    {
			    HideReset();
		    }
	    }

	    // A successful login marks the player onboarded, clears any selected sequence and loads
	    // the main menu.
	    if (_isLoggingIn && PlatformManager.Instance.IsLoggedIn)
	    {
		    _isLoggingIn = false;
		    
            PlatformManager.Instance.Onboarded = true;
            PlatformManager.Instance.SelectedSequenceType = EvoSequence.SequenceType.None;
            PlatformManager.Instance.SelectedSequenceIndex = 0;
            PlatformManager.Instance.SelectedSequencePart = 0;
            
            // A player whose tutorial progress is at or before FightZone has the tutorial marked
            // Complete, with FightZone kept in the cached value.
            if (PlatformManager.Instance.TutorialProgress <= (int)TutorialProgress.FightZone)
            {
                PlatformManager.Instance.TutorialProgress = (int)TutorialProgress.Complete;
                PlatformManager.Instance.TutorialProgressCached = (int)TutorialProgress.FightZone;
            }

            PlatformManager.Instance.LoadMainMenu(false);
	    }
	    else if (_isLoggingIn && PlatformManager.Instance.HasPlayFabError)
	    {
		    _isLoggingIn = false;
		    LoginButton.SetActive(true);
		    OpenChoiceButton.gameObject.SetActive(true);
		    DisplayError(PlatformManager.Instance.PlayFabErrorMessage, 5.0f, LoginErrorText);
	    }
	    else if (_passwordReset && PlatformManager.Instance.LinkedActionComplete)
	    {
		    _passwordReset = false;
		    
		    ResetEmailField.text = string.Empty;
		    ResetButton.gameObject.SetActive(true);
		    ResetBackButton.gameObject.SetActive(true);

		    DisplayReset();
	    }
	    else if (_passwordReset && PlatformManager.Instance.HasPlayFabError)
	    {
		    _passwordReset = false;
		    ResetButton.gameObject.SetActive(true);
		    ResetBackButton.gameObject.SetActive(true);
		    DisplayError(PlatformManager.Instance.PlayFabErrorMessage, 5.0f, ResetErrorText);
	    }
    }

    public string EmailLogin
    {
	    get { return _emailLogin; }
	    set { _emailLogin = value; }
    }

    public string PasswordLogin
    {
	    get { return _passwordLogin; }
	    set { _passwordLogin = value; }
    }

    public string EmailReset
    {
	    get { return _emailReset; }
	    set { _emailReset = value; }
    }

    /// <summary>
    /// Yes sets the next area for an experienced player and No, below, for a novice; both then
    /// destroy the whole screen.
    /// </summary>
    public void OnYesClick()
    {
	    CampaignMapInteractions.SetNextAreaToExperiencedPlayer();
	    
	    HideChoicePanel();
    }

    public void OnNoClick()
    {
	    CampaignMapInteractions.SetNextAreaToNovicePlayer();
	    
	    HideChoicePanel();
    }

    /// <summary>
    /// Destroys this screen's GameObject, not only the choice panel, so nothing on this screen runs
    /// afterwards.
    /// </summary>
    public void HideChoicePanel()
    {
	    Destroy(gameObject);
    }

    /// <summary>
    /// Each of the three panel switches shows one panel and hides the other two.
    /// </summary>
    public void OnChoicePanelClick()
    {
	    ChoicePanel.SetActive(true);
	    LoginPanel.SetActive(false);
	    ResetPanel.SetActive(false);
    }

    public void OnLoginPanelClick()
    {
        ChoicePanel.SetActive(false);
        LoginPanel.SetActive(true);
        ResetPanel.SetActive(false);
    }

    public void OnResetPanelClick()
    {
	    ChoicePanel.SetActive(false);
	    LoginPanel.SetActive(false);
	    ResetPanel.SetActive(true);
    }

    /// <summary>
    /// Makes the given text fully opaque, keeping its color, and restarts the shared error timer
    /// with displayTime; a second error replaces the first and resets the time.
    /// </summary>
    private void DisplayError(string errorMsg, float displayTime, TextMeshProUGUI errorText)
    {
	    errorText.text = errorMsg;
	    errorText.color = new Color(errorText.color.r, errorText.color.g, errorText.color.b, 1.0f);

	    _errorTimer = displayTime;
	    _displayError = true;
    }

    /// <summary>
    /// Sets both error texts to alpha zero, whichever was shown, because one timer serves both.
    /// </summary>
    private void HideError()
    {
	    _displayError = false;
	    LoginErrorText.color = new Color(LoginErrorText.color.r, LoginErrorText.color.g, LoginErrorText.color.b, 0.0f);
	    ResetErrorText.color = new Color(ResetErrorText.color.r, ResetErrorText.color.g, ResetErrorText.color.b, 0.0f);
    }

    /// <summary>
    /// Shows the sent message for five seconds; HideReset then puts the instructions back.
    /// </summary>
    private void DisplayReset()
    {
	    ResetInstructions.SetTerm(RESET_RESULTS);
	    _resetTimer = 5.0f;
	    _displayReset = true;
    }

    private void HideReset()
    {
	    _displayReset = false;
	    ResetInstructions.SetTerm(RESET_INSTRUCTIONS);
    }

    /// <summary>
    /// Toggles between masked and plain text; ForceLabelUpdate redraws the field at once with the
    /// new content type. The flag flips after the change, so false means masked.
    /// </summary>
    public void OnLoginPasswordVisible()
    {
        if(_showLoginPassword)
        {
            LoginPasswordButton.sprite = this.PasswordHidden;
            LoginPasswordField.contentType = TMP_InputField.ContentType.Password;
            LoginPasswordField.ForceLabelUpdate();
        } else 
        {
            LoginPasswordButton.sprite = this.PasswordVisible;
            LoginPasswordField.contentType = TMP_InputField.ContentType.Standard;
            LoginPasswordField.ForceLabelUpdate();
        }

        _showLoginPassword = !_showLoginPassword;
    }

    /// <summary>
    /// Checks the email, then the password, and shows the first missing one as a localized error.
    /// With both given, it sends a login unless already logged in, and hides the login button until
    /// Update sees the result.
    /// </summary>
    public void OnAccountLogin()
    {
	    if (string.IsNullOrEmpty(_emailLogin))
	    {
		    DisplayError(LocalizationManager.GetTermTranslation(ERROR_EMAIL), 5.0f, LoginErrorText);
	    }
	    else if (string.IsNullOrEmpty(_passwordLogin))
	    {
		    DisplayError(LocalizationManager.GetTermTranslation(ERROR_PASSWORD), 5.0f, LoginErrorText);
	    }
	    else
	    {
		    if (!PlatformManager.Instance.IsLoggedIn)
		    {
			    _isLoggingIn = true;
			    PlatformManager.Instance.Login(_emailLogin, _passwordLogin);
		    }
		    
		    LoginButton.SetActive(false);
	    }
    }

    /// <summary>
    /// An empty email shows an error. Otherwise the recovery email is requested, and the reset and
    /// back buttons stay hidden until Update sees success or an error.
    /// </summary>
    public void OnResetPassword()
    {
	    if (string.IsNullOrEmpty(_emailReset))
	    {
		    DisplayError(LocalizationManager.GetTermTranslation(ERROR_EMAIL), 5.0f, ResetErrorText);
	    }
	    else
	    {
		    _passwordReset = true;
		    PlatformManager.Instance.SendAccountRecoveryEmail(_emailReset);
		    ResetButton.gameObject.SetActive(false);
		    ResetBackButton.gameObject.SetActive(false);
	    }
    }
}
