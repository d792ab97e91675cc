/*
 * Drives two UI areas: a news list and an onboarding flow, plus two small visual helpers.
 * EvoNewsView keeps every news line in a full list and rebuilds its shown DataSource from it
 * through an optional filter. Each EvoNewsLineView row creates a child component that matches its
 * line's type. An EvoNewsAnnouncement component draws the title, and its clicks change the shared
 * line's Selected and Read flags and then ask the view to Resize. OnboardingScreen switches
 * between its panels and sends requests to PlatformManager, records each pending request in a
 * flag, and checks the outcome every frame in Update. NewSpeciesGlow switches effect objects by
 * glow state, and NonDrawingGraphic is a Graphic whose mesh is always empty.
 */
using System;
using System.Text.RegularExpressions;
using I2.Loc;
using PlayFab;
using TMPro;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace EvoNews
{
    using UIWidgets;

    /// <summary>
    /// Row component for one announcement: it shows the title and styles read and unread lines
    /// differently. Instance and Free are inherited from ComponentPool and are exposed here through
    /// IEvoNewsLineComponent.
    /// </summary>
    public class EvoNewsAnnouncement : ComponentPool<EvoNewsAnnouncement>, IEvoNewsLineComponent
    {
        public TextMeshProUGUI TitleText;
        /// <summary>
        /// Must be assigned before any click, because both click handlers call ClearSelected or
        /// Resize on it.
        /// </summary>
        public EvoNewsView Parent;

        /// <summary>
        /// Set by SetData, which must run before any click handler reads it. EvoNewsLine is a
        /// class, so the flags set here change the same object the caller passed in.
        /// </summary>
        private EvoNewsLine _currentItem;

        /// <summary>
        /// Alpha on the 0–255 byte scale: read lines draw at 153/255 = 0.6 opacity, and new lines
        /// are fully opaque.
        /// </summary>
        private const byte READ_ALPHA = 153;
        private const byte NEW_ALPHA = 255;

        /// <summary>
        /// Forwards to the inherited Instance, so EvoNewsLineView can create a component under its
        /// own transform through the interface alone.
        /// </summary>
        public IEvoNewsLineComponent IInstance(Transform parent)
        {
            return Instance(parent);
        }

        public void SetData(EvoNewsLine item)
        {
            _currentItem = item;

            TitleText.text = item.Title;
            // Unread lines are bold. Only the alpha is replaced below, and the existing RGB is
            // kept, so the prefab's colour survives repeated SetData calls.
            TitleText.fontStyle = item.Read ? FontStyles.Normal : FontStyles.Bold;
            TitleText.faceColor = new Color32(TitleText.faceColor.r, TitleText.faceColor.g, TitleText.faceColor.b, item.Read ? READ_ALPHA : NEW_ALPHA);
        }

        /// <summary>
        /// Selects this line, marks it read, and asks the view to Resize. TitleText is restyled
        /// only in SetData, so the new Read state shows once this row is bound again.
        /// </summary>
        public void OnSelectClick()
        {
            // Clicking a line that is already selected does nothing; there is no toggle off.
            if (!_currentItem.Selected) {
                // Must run before Selected is set, because ClearSelected would otherwise clear
                // this item as well.
                Parent.ClearSelected();
                _currentItem.Selected = true;
                _currentItem.Read = true;
                Parent.Resize();
            }
        }

        /// <summary>
        /// Marks the line read without selecting it. A selected line is skipped, since selecting it
        /// already marked it read.
        /// </summary>
        public void OnReadClick()
        {
            if (!_currentItem.Selected) {
                _currentItem.Read = true;
                Parent.Resize();
            }
        }

        /// <summary>
        /// Explicit interface implementation, so this Free is reached only through an
        /// IEvoNewsLineComponent reference and goes straight to the inherited Free.
        /// </summary>
        void IEvoNewsLineComponent.Free(Transform parent)
        {
            Free(parent);
        }
    }
}

namespace EvoNews
{
    using UIWidgets;

    /// <summary>
    /// Data for one news entry. Selected and Read are changed by announcement clicks, and Height
    /// satisfies IItemHeight, which the custom-height list base of EvoNewsView requires of its
    /// items.
    /// </summary>
    public class EvoNewsLine : IItemHeight
    {
        public EvoNewsLineType LineType;
        public int ID;
        public System.DateTime Time;
        public string Title;
        public string Message;
        public bool Selected;
        public bool Read;

        public float Height
        {
            get;
            set;
        }
    }
}

namespace EvoNews
{
    using UIWidgets;

    /// <summary>
    /// List row that holds at most one child component, chosen by its line's type. It reuses that
    /// component for as long as the lines bound to it keep the same type.
    /// </summary>
    public class EvoNewsLineView : ListViewItem, IViewData<EvoNewsLine>
    {
        [SerializeField]
        protected EvoNewsAnnouncement AnnounceTemplate;
        /// <summary>
        /// Null before the first SetData, after MovedToCache, and for Async lines.
        /// </summary>
        public IEvoNewsLineComponent CurrentComponent;

        /// <summary>
        /// The type the current component was built for; SetData compares each incoming line
        /// against it.
        /// </summary>
        private EvoNewsLineType _lineType;

        /// <summary>
        /// Returns new empty arrays on each get, so the base ListViewItem has no Graphic to act on
        /// through these properties.
        /// </summary>
        public override UnityEngine.UI.Graphic[] GraphicsForeground { get { return new UnityEngine.UI.Graphic[] {}; } }
        public override UnityEngine.UI.Graphic[] GraphicsBackground { get { return new UnityEngine.UI.Graphic[] { }; } }

        protected override void Awake()
        {
            base.Awake();

            // Hides the template so it never shows as a row itself.
            AnnounceTemplate.gameObject.SetActive(false);
        }

        /// <summary>
        /// Rebuilds only when there is no component or the type changes; otherwise it rebinds the
        /// existing one. Example: Announcement then Announcement reuses the component; switching to
        /// Async frees it and creates nothing.
        /// </summary>
        public void SetData(EvoNewsLine item)
        {
            if (CurrentComponent == null || item.LineType != _lineType) {
                // Frees the old component before a new one is created, so the row never holds two
                // children at once.
                MovedToCache();
                _lineType = item.LineType;

                switch (_lineType) {
                    case EvoNewsLineType.Announcement:
                        // Async lines create no component. In that case CurrentComponent stays
                        // null after MovedToCache, and the row binds nothing below.
                        CurrentComponent = AnnounceTemplate.IInstance(transform);
                        break;

                    case EvoNewsLineType.Async:
                        break;
                }
            }

            if (CurrentComponent != null) {
                CurrentComponent.SetData(item);
            }
        }

        /// <summary>
        /// Frees the component to the template's parent rather than leaving it under this row, then
        /// nulls the reference so the next SetData builds a fresh one.
        /// </summary>
        public override void MovedToCache()
        {
            if (CurrentComponent != null) {
                CurrentComponent.Free(AnnounceTemplate.transform.parent);
                CurrentComponent = null;
            }
        }
    }
}

namespace EvoNews
{
    using System.Linq;
    using UIWidgets;

    /// <summary>
    /// Keeps two lists: FullDataSource holds every line, and the base DataSource holds only the
    /// shown ones. DataSource is rebuilt whenever the full list changes or the source or filter is
    /// reassigned.
    /// </summary>
    public class EvoNewsView : ListViewCustomHeight<EvoNewsLineView, EvoNewsLine>
    {
        /// <summary>
        /// If nothing is assigned before Start, Start creates this list from the lines already in
        /// DataSource.
        /// </summary>
        private ObservableList<EvoNewsLine> _fullDataSource;
        public ObservableList<EvoNewsLine> FullDataSource
        {
            get { return _fullDataSource; }
            set {
                if (_fullDataSource != null) {
                    _fullDataSource.OnChange -= UpdateDataSource;
                }
                _fullDataSource = value;
                if (_fullDataSource != null) {
                    _fullDataSource.OnChange += UpdateDataSource;
                }
                // Assigning a new source unhooks the old one first, so a previous list's changes
                // no longer rebuild this view. A null assignment leaves the shown lines as they are.
                UpdateDataSource();
            }
        }

        /// <summary>
        /// A null filter shows every line.
        /// </summary>
        private Func<EvoNewsLine, bool> _filter;
        public Func<EvoNewsLine, bool> Filter
        {
            get { return _filter; }
            set {
                _filter = value;
                // Rebuilds immediately, even if the same filter is assigned again; the rebuild
                // does nothing while no full source exists.
                UpdateDataSource();
            }
        }

        /// <summary>
        /// Clears DataSource and re-adds the same objects, so shown lines share their Selected and
        /// Read flags with the full list. Example: 5 lines with a filter that keeps 2 leave
        /// DataSource with 2.
        /// </summary>
        private void UpdateDataSource()
        {
            // With no full source the shown lines stay; before Start, Start makes them the source.
            if (_fullDataSource == null) {
                return;
            }
            // BeginUpdate and EndUpdate wrap the clear and refill so they are reported as one
            // change rather than one per step.
            DataSource.BeginUpdate();
            DataSource.Clear();
            if (_filter != null) {
                // AddRange enumerates the Where result at once, so the filter runs once per line
                // on each rebuild.
                DataSource.AddRange(FullDataSource.Where(Filter));
            } else {
                DataSource.AddRange(FullDataSource);
            }
            DataSource.EndUpdate();
        }

        /// <summary>
        /// Start is public and may be called before the engine calls it; this flag makes every call
        /// after the first return early.
        /// </summary>
        private bool _isStarted;

        public override void Start()
        {
            if (_isStarted)
            {
                return;
            }

            _isStarted = true;
            base.Start();

            // Copies lines already placed in DataSource into a new full list and subscribes to it.
            // The rebuild that follows then applies any filter set earlier.
            if (_fullDataSource == null) {
                _fullDataSource = new ObservableList<EvoNewsLine>();
                _fullDataSource.AddRange(DataSource);
                _fullDataSource.OnChange += UpdateDataSource;
                UpdateDataSource();
            }
        }

        /// <summary>
        /// Clears only lines in DataSource, so lines hidden by the filter keep their Selected flag.
        /// </summary>
        public void ClearSelected()
        {
            for (int ii = 0; ii < DataSource.Count; ii++) {
                DataSource[ii].Selected = false;
            }
        }
    }
}

/// <summary>
/// Turns glow effect objects on and off for a glow state and remembers the last state it was given.
/// </summary>
public class NewSpeciesGlow : MonoBehaviour
{
    public SpriteRenderer SpriteRenderer;
    public GameObject AvailableFX;
    public Sprite AvailableSprite;
    public GameObject SelectedFX;
    public Sprite SelectedSprite;
    public GameObject ActionFx;

    private Evo.PlaySpace.GlowState _currentGlowState;

    public Evo.PlaySpace.GlowState GetCurrentGlowState()
    {
        return _currentGlowState;
    }

    public void UpdateGlow(Evo.PlaySpace.GlowState glowState)
    {
        _currentGlowState = glowState;
        // None, Available and Selected each set all three effect objects. Available and Selected
        // also enable the sprite, while None leaves it as it is. Action only records the state.
        switch (glowState)
        {
            case Evo.PlaySpace.GlowState.None:
            {
                AvailableFX.SetActive(false);
                SelectedFX.SetActive(false);
                ActionFx.SetActive(false);
                break;
            }
            case Evo.PlaySpace.GlowState.Available:
            {
                SpriteRenderer.enabled = true;
                AvailableFX.SetActive(true);
                SelectedFX.SetActive(false);
                ActionFx.SetActive(false);
                break;
            }
            case Evo.PlaySpace.GlowState.Selected:
            {
                SpriteRenderer.enabled = true;
                AvailableFX.SetActive(false);
                SelectedFX.SetActive(true);
                ActionFx.SetActive(false);
                break;
            }
            case Evo.PlaySpace.GlowState.Action:
            {
                break;
            }
        }
    }
}

/// <summary>
/// Graphic with no visible output: it takes part in UI as a Graphic, for example as a raycast
/// target, but never produces vertices.
/// </summary>
public class NonDrawingGraphic : Graphic
{
    /// <summary>
    /// Both dirty calls are no-ops, so no material or vertex rebuild is ever scheduled from them.
    /// </summary>
    public override void SetMaterialDirty() { return; }
    public override void SetVerticesDirty() { return; }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // Any mesh built is empty.
        vh.Clear();
    }
}

/// <summary>
/// Runs onboarding. The Email panel leads to Name, then Notification, then Confirm, with Login and
/// Reset as side panels. Buttons send requests to PlatformManager and set a pending flag; Update
/// polls PlatformManager each frame, clears the flag, and restores or advances the UI.
/// </summary>
public class OnboardingScreen : MonoBehaviour
{
    [HideInInspector]
    public CampaignMapInteractions Parent;

    public GameObject NamePanel;
    public TMP_InputField NameField;
    public Localize NameError;
    public Image NameCheck;
    public Button NameSubmit;
    public Button NameContinue;

    public GameObject EmailPanel;
    public TMP_InputField EmailField;
    public TMP_InputField PasswordField;
    public Image PasswordButton;
    public Sprite PasswordHidden;
    public Sprite PasswordVisible;
    public TextMeshProUGUI RegisterError;
    public Button RegisterButton;
    public Button LoginAttemptButton;
    public Button FacebookButton;
    public TextMeshProUGUI SkipButton;
    public GameObject Divider;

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

    public GameObject NotificationPanel;
    public Button NotificationContinue;

    public GameObject ConfirmPanel;
    public TextMeshProUGUI ConfirmText;
    public Button ConfirmContinue;
    public Button ConfirmMainMenu;

    /// <summary>
    /// Values set through the public properties below and checked by the button handlers before any
    /// request is sent.
    /// </summary>
    private string _selectedName;
    private string _emailRegister;
    private string _passwordRegister;
    private string _emailLogin;
    private string _passwordLogin;
    private string _emailReset;

    /// <summary>
    /// Pending-request flags: each is set when a request goes out and cleared in Update when
    /// PlatformManager reports success or an error.
    /// </summary>
    private bool _isLoggingIn;
    private bool _passwordReset;
    private bool _initialized;

    private bool _showPassword;
    private bool _showLoginPassword;

    private bool _updatingName;
    private bool _nameLogin;
    private bool _addingExternalAccount;

    /// <summary>
    /// The timers count down in Update. While an error is showing, the reset timer does not count
    /// down.
    /// </summary>
    private bool _displayError;
    private bool _displayReset;

    private float _errorTimer;
    private float _resetTimer;

    /// <summary>
    /// Cached in Awake so Update and the handlers toggle these objects directly.
    /// </summary>
    private GameObject _nameErrorObject;
    private GameObject _nameContinueObject;
    private GameObject _nameSubmitObject;
    private GameObject _registerErrorObject;

    /// <summary>
    /// Anchored position that Awake gives LoginAttemptButton after hiding the Facebook button.
    /// </summary>
    private Vector2 LOGIN_CENTER = new Vector2(15, 62);

    /// <summary>
    /// Localisation term whose translation is inserted into each button sprite path, between
    /// "UI/Buttons/" and "Onboarding/…", so the art loaded depends on the current language.
    /// </summary>
    private const string IMAGE_PATH = "Image_Path";

    private const string NAME_ERROR_KEY = "Onboarding_Name_Error";
    private const string NAME_PROFANE_KEY = "Onboarding_Name_Profane";
    private const string CONFIRM_PREFIX_KEY = "Onboarding_Confirm_Prefix";
    private const string CONFIRM_SUFFIX_KEY = "Onboarding_Confirm_Suffix";

    /// <summary>
    /// Localisation terms; Update also builds terms of the form "Error_" plus a numeric PlayFab
    /// code.
    /// </summary>
    private const string ERROR_DISPLAY_NAME = "Error_0000";
    private const string ERROR_EMAIL = "Error_0001";
    private const string ERROR_PASSWORD = "Error_0002";
    private const string ERROR_EMAIL_FORMAT = "Error_0003";

    private const string RESET_INSTRUCTIONS = "Password_Reset";
    private const string RESET_RESULTS = "Password_Sent";

    public string EmailRegister
    {
        get { return _emailRegister; }
        set { _emailRegister = value; }
    }

    public string PasswordRegister
    {
        get { return _passwordRegister; }
        set { _passwordRegister = value; }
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
    /// Starts with only the Email panel visible and loads button sprites for the current language.
    /// </summary>
    void Awake()
    {
        transform.localScale = new Vector3(1.7f, 1.7f, 0f);

        EmailPanel.gameObject.SetActive(true);
        LoginPanel.gameObject.SetActive(false);
        ResetPanel.gameObject.SetActive(false);
        NamePanel.gameObject.SetActive(false);
        NotificationPanel.gameObject.SetActive(false);
        ConfirmPanel.gameObject.SetActive(false);

        _nameErrorObject = NameError.gameObject;
        _nameContinueObject = NameContinue.gameObject;
        _nameSubmitObject = NameSubmit.gameObject;
        _registerErrorObject = RegisterError.gameObject;
        NameContinue.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Onboarding/Button_Continue_Default");
        NameContinue.spriteState = new SpriteState() { highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Onboarding/Button_Continue_Hover") };
        RegisterButton.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Onboarding/Button_Create_Account_Default");
        RegisterButton.spriteState = new SpriteState() { highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Onboarding/Button_Create_Account_Hover") };
        FacebookButton.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Onboarding/Button_FB_Connect_Default");
        FacebookButton.spriteState = new SpriteState() { highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Onboarding/Button_FB_Connect_Hover") };
        ConfirmMainMenu.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Onboarding/Button_Go-To-MM_Default");
        ConfirmMainMenu.spriteState = new SpriteState() { highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Onboarding/Button_Go-To-MM_Hover") };
        ConfirmContinue.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Onboarding/Button_Continue-Campaign_Default");
        ConfirmContinue.spriteState = new SpriteState() { highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Onboarding/Button_Continue-Campaign_Hover") };
        NotificationContinue.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Onboarding/Button_Got-It_Default");
        NotificationContinue.spriteState = new SpriteState() { highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Onboarding/Button_Got-It_Hover") };

        FacebookButton.gameObject.SetActive(false);
        LoginAttemptButton.transform.GetComponent<RectTransform>().anchoredPosition = LOGIN_CENTER;
    }

    /// <summary>
    /// Error and reset timers run first. Then one else-if chain handles at most one pending outcome
    /// per frame, in the order written. Success is checked before error for each request, so a
    /// success wins if both are reported.
    /// </summary>
    void Update()
    {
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

        // Successful login marks the player onboarded, resets the sequence selection, and goes to
        // the main menu.
        if (_isLoggingIn && PlatformManager.Instance.IsLoggedIn)
        {
            _isLoggingIn = false;
            PlatformManager.Instance.Onboarded = true;
            PlatformManager.Instance.SelectedSequenceType = EvoSequence.SequenceType.None;
            PlatformManager.Instance.SelectedSequenceIndex = 0;
            PlatformManager.Instance.SelectedSequencePart = 0;

            // Any progress at or below FightZone is raised to Complete, and the cached value is
            // set to FightZone.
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
            DisplayError(PlatformManager.Instance.PlayFabErrorMessage, 5f, LoginErrorText);
        }
        else if (_passwordReset && PlatformManager.Instance.LinkedActionComplete)
        {
            // Success clears the field and shows the sent term; HideReset returns to the instructions.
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
            DisplayError(PlatformManager.Instance.PlayFabErrorMessage, 5f, ResetErrorText);
        }
        else if (_addingExternalAccount && PlatformManager.Instance.LinkedActionComplete)
        {
            _addingExternalAccount = false;
            OnEmailContinue();
        }
        else if (_addingExternalAccount && PlatformManager.Instance.HasPlayFabError)
        {
            _addingExternalAccount = false;
            RegisterButton.gameObject.SetActive(true);
            LoginAttemptButton.gameObject.SetActive(true);
            EmailField.interactable = true;
            PasswordField.interactable = true;
            SkipButton.gameObject.SetActive(true);
            _registerErrorObject.SetActive(true);
            RegisterError.text = PlatformManager.Instance.PlayFabErrorMessage;
        }
        else if (_nameLogin && PlatformManager.Instance.IsLoggedIn)
        {
            _nameLogin = false;
            _updatingName = true;
            PlatformManager.Instance.PlayerAlias = _selectedName;
        }
        else if (_nameLogin && PlatformManager.Instance.HasPlayFabError)
        {
            _nameLogin = false;
            _nameErrorObject.SetActive(true);
            _nameSubmitObject.SetActive(true);
            NameField.interactable = true;
            NameError.SetTerm(PlatformManager.Instance.PlayFabErrorMessage);
        }
        else if (_updatingName && _selectedName.Equals(PlatformManager.Instance.PlayerAlias))
        {
            _updatingName = false;
            _nameContinueObject.SetActive(true);
            NameCheck.enabled = true;
            NameField.interactable = true;
        }
        else if (_updatingName && PlatformManager.Instance.HasPlayFabError && PlatformManager.Instance.Online)
        {
            _updatingName = false;
            _nameErrorObject.SetActive(true);
            _nameSubmitObject.SetActive(true);
            NameField.interactable = true;
            switch (PlatformManager.Instance.PlayFabErrorCode)
            {
                case PlayFabErrorCode.NameNotAvailable:
                {
                    NameError.SetTerm(NAME_ERROR_KEY);
                    break;
                }
                case PlayFabErrorCode.ProfaneDisplayName:
                {
                    NameError.SetTerm(NAME_PROFANE_KEY);
                    break;
                }
                default:
                {
                    NameError.SetTerm("Error_" + (int)PlatformManager.Instance.PlayFabErrorCode);
                    break;
                }
            }
        }
        else if (_updatingName && PlatformManager.Instance.HasPlayFabError && !PlatformManager.Instance.Online)
        {
            _updatingName = false;
            _nameContinueObject.SetActive(true);
            NameCheck.enabled = true;
            NameField.interactable = true;
        }
    }

    public void OnBackToEmail()
    {
        EmailPanel.gameObject.SetActive(true);
        LoginPanel.gameObject.SetActive(false);
        ResetPanel.gameObject.SetActive(false);
    }

    public void OnLogin()
    {
        EmailPanel.gameObject.SetActive(false);
        LoginPanel.gameObject.SetActive(true);
        ResetPanel.gameObject.SetActive(false);
    }

    public void OnResetSelect()
    {
        EmailPanel.gameObject.SetActive(false);
        LoginPanel.gameObject.SetActive(false);
        ResetPanel.gameObject.SetActive(true);
    }

    public void OnNameSubmit()
    {
        OnDisplayNameChange(NameField.text);
    }

    /// <summary>
    /// Ignored while an alias update is pending. An empty name shows an error; otherwise the field
    /// is locked, and the player is logged in first if not logged in and linking is possible, or
    /// the alias is set directly.
    /// </summary>
    public void OnDisplayNameChange(string newName)
    {
        if (!_updatingName)
        {
            if (string.IsNullOrEmpty(newName))
            {
                _nameErrorObject.SetActive(true);
                _nameContinueObject.SetActive(false);
                _nameSubmitObject.SetActive(false);
                NameCheck.enabled = false;
                NameError.SetTerm(ERROR_DISPLAY_NAME);
            }
            else
            {
                _nameErrorObject.SetActive(false);
                _nameContinueObject.SetActive(false);
                _nameSubmitObject.SetActive(false);
                NameCheck.enabled = false;
                NameField.interactable = false;
                _selectedName = newName;

                if (PlatformManager.Instance.IsLoggedIn == false && PlatformManager.Instance.CanLinkAccount)
                {
                    _nameLogin = true;
                    PlatformManager.Instance.Login(true);
                }
                else
                {
                    _updatingName = true;
                    PlatformManager.Instance.PlayerAlias = _selectedName;
                }
            }
        }
    }

    /// <summary>
    /// Shows the paywall if the platform is locked, yet still moves on to the Name panel in either
    /// case.
    /// </summary>
    public void OnEmailContinue()
    {
        if(PlatformManager.Instance.PlatformUnlocked == false)
        {
            Parent.ShowPaywall();
        }

        EmailPanel.SetActive(false);
        NamePanel.SetActive(true);
    }

    /// <summary>
    /// Builds the confirm text from the prefix term plus the current alias and marks the player
    /// onboarded before the Notification panel opens.
    /// </summary>
    public void OnNameContinue()
    {
        ConfirmText.text = LocalizationManager.GetTermTranslation(CONFIRM_PREFIX_KEY) + PlatformManager.Instance.PlayerAlias;
        NamePanel.SetActive(false);
        PlatformManager.Instance.Onboarded = true;
        NotificationPanel.SetActive(true);
    }

    /// <summary>
    /// Checks in order: empty email, email format, empty password; only the first failure's text is
    /// set. On success it hides the controls so no second request can be sent.
    /// </summary>
    public void OnCreateAccount()
    {
        if (string.IsNullOrEmpty(_emailRegister))
        {
            RegisterError.text = LocalizationManager.GetTermTranslation(ERROR_EMAIL);
        }
        else if(_emailRegex.IsMatch(_emailRegister) == false)
        {
            RegisterError.text = LocalizationManager.GetTermTranslation(ERROR_EMAIL_FORMAT);
        }
        else if (string.IsNullOrEmpty(_passwordRegister))
        {
            RegisterError.text = LocalizationManager.GetTermTranslation(ERROR_PASSWORD);
        }
        else
        {
            EvoAnalytics.LogCustomEvent("onboardEmail");

            _addingExternalAccount = true;
            _registerErrorObject.SetActive(false);
            RegisterButton.gameObject.SetActive(false);
            LoginAttemptButton.gameObject.SetActive(false);
            FacebookButton.gameObject.SetActive(false);
            SkipButton.gameObject.SetActive(false);
            EmailField.interactable = false;
            PasswordField.interactable = false;
            PlatformManager.Instance.RegisterUser(null, _emailRegister, _passwordRegister);
        }
    }

    /// <summary>
    /// ForceLabelUpdate redraws the text with the new content type; the flag flips afterwards, so
    /// it matches what is now shown.
    /// </summary>
    public void OnPasswordVisible()
    {
        if (_showPassword)
        {
            PasswordButton.sprite = PasswordHidden;
            PasswordField.contentType = TMP_InputField.ContentType.Password;
            PasswordField.ForceLabelUpdate();
        }
        else
        {
            PasswordButton.sprite = PasswordVisible;
            PasswordField.contentType = TMP_InputField.ContentType.Standard;
            PasswordField.ForceLabelUpdate();
        }

        _showPassword = !_showPassword;
    }

    /// <summary>
    /// Ignored while a registration or link request is pending.
    /// </summary>
    public void OnSkip()
    {
        if (!_addingExternalAccount)
        {
            EvoAnalytics.LogCustomEvent("onboardSkip");
            EmailPanel.SetActive(false);
            OnEmailContinue();
        }
    }

    /// <summary>
    /// Unlike OnCreateAccount, it leaves the email and password fields interactable.
    /// </summary>
    public void OnFacebookConnect()
    {
        EvoAnalytics.LogCustomEvent("onboardFacebook");

        _addingExternalAccount = true;
        RegisterButton.gameObject.SetActive(false);
        LoginAttemptButton.gameObject.SetActive(false);
        FacebookButton.gameObject.SetActive(false);
        SkipButton.gameObject.SetActive(false);
        PlatformManager.Instance.LinkFacebook();
    }

    /// <summary>
    /// Errors are shown by setting alpha to 1 and hidden by setting it to 0. HideError clears both
    /// LoginErrorText and ResetErrorText, the texts used here.
    /// </summary>
    private void DisplayError(string errorMsg, float displayTime, TextMeshProUGUI errorText)
    {
        errorText.text = errorMsg;
        errorText.color = new Color(errorText.color.r, errorText.color.g, errorText.color.b, 1);
        _errorTimer = displayTime;
        _displayError = true;
    }

    private void HideError()
    {
        _displayError = false;
        LoginErrorText.color = new Color(LoginErrorText.color.r, LoginErrorText.color.g, LoginErrorText.color.b, 0);
        ResetErrorText.color = new Color(ResetErrorText.color.r, ResetErrorText.color.g, ResetErrorText.color.b, 0);
    }

    /// <summary>
    /// Shows the sent term for 5 seconds.
    /// </summary>
    private void DisplayReset()
    {
        ResetInstructions.SetTerm(RESET_RESULTS);
        _resetTimer = 5f;
        _displayReset = true;
    }

    private void HideReset()
    {
        _displayReset = false;
        ResetInstructions.SetTerm(RESET_INSTRUCTIONS);
    }

    public void OnLoginPasswordVisible()
    {
        if (_showLoginPassword)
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

    /// <summary>
    /// Same checks as registration, with each error shown for 5 seconds; a new error restarts the
    /// timer. LoginButton stays hidden until Update sees the result.
    /// </summary>
    public void OnAccountLogin()
    {
        if (string.IsNullOrEmpty(_emailLogin))
        {
            DisplayError(LocalizationManager.GetTermTranslation(ERROR_EMAIL), 5, LoginErrorText);
        }
        else if (_emailRegex.IsMatch(_emailLogin) == false)
        {
            DisplayError(LocalizationManager.GetTermTranslation(ERROR_EMAIL_FORMAT), 5, LoginErrorText);
        }
        else if (string.IsNullOrEmpty(_passwordLogin))
        {
            DisplayError(LocalizationManager.GetTermTranslation(ERROR_PASSWORD), 5, LoginErrorText);
        }
        else
        {
            _isLoggingIn = true;
            PlatformManager.Instance.Login(_emailLogin, _passwordLogin);
            LoginButton.SetActive(false);
        }
    }

    /// <summary>
    /// Needs only a valid email; the Reset and Back buttons stay hidden until Update sees the
    /// result.
    /// </summary>
    public void OnResetPassword()
    {
        if (string.IsNullOrEmpty(_emailReset))
        {
            DisplayError(LocalizationManager.GetTermTranslation(ERROR_EMAIL), 5, ResetErrorText);
        }
        else if (_emailRegex.IsMatch(_emailReset) == false)
        {
            DisplayError(LocalizationManager.GetTermTranslation(ERROR_EMAIL_FORMAT), 5, ResetErrorText);
        }
        else
        {
            _passwordReset = true;
            PlatformManager.Instance.SendAccountRecoveryEmail(_emailReset);
            ResetButton.gameObject.SetActive(false);
            ResetBackButton.gameObject.SetActive(false);
        }
    }

    public void OnNotificationContinue()
    {
        OnPushPromptResponse(true);
    }

    /// <summary>
    /// Moves from the Notification panel to the Confirm panel.
    /// </summary>
    private void OnPushPromptResponse(bool accepted)
    {
        NotificationPanel.SetActive(false);
        ConfirmPanel.SetActive(true);
    }

    /// <summary>
    /// Tells the parent that onboarding is done, then destroys this screen.
    /// </summary>
    public void OnConfirmContinue()
    {
        Parent.CompleteOnboarding();
        Destroy(gameObject);
    }

    public void OnConfirmMainMenu()
    {
        PlatformManager.Instance.LoadMainMenu();
    }

    /// <summary>
    /// Local part: the listed characters, with single dots only between them. Domain: labels start
    /// with a letter, hyphens only between letters or digits, and at least one dot is required. Two
    /// dots in a row or a domain with no dot fail.
    /// </summary>
    private static Regex _emailRegex = new Regex(@"^[-!#$%&'*+/0-9=?A-Z^_a-z{|}~](\.?[-!#$%&'*+/0-9=?A-Z^_a-z{|}~])*@[a-zA-Z](-?[a-zA-Z0-9])*(\.[a-zA-Z](-?[a-zA-Z0-9])*)+$");
}
