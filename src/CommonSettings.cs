/*
 * Drives a settings panel. On start it applies saved audio, zoom, quality and animation-speed
 * values to the mixer and the controls, and afterwards it writes user changes back to the
 * PlatformManager singleton and the AudioMixer. Opening and closing run through Animator triggers,
 * and a transition flag blocks new requests until the finish callbacks clear it. Resolution and
 * fullscreen changes record the previous screen mode and restore it unless confirmed within a time
 * limit, which Update checks each frame. Main-menu and quit requests can go through a shared
 * confirmation dialog, and flags hold the pending action until the user confirms or cancels.
 */
using UnityEngine;
using UnityEngine.UI;
using Evo;
using TMPro;
using I2.Loc;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;
using EasyFeedback;

public class CommonSettings : MonoBehaviour
{
    //assign in inspector
    public Image Background;
    public TextMeshProUGUI Version;
    public RectTransform MainTransform;
    public Sprite MainImage;
    public Slider MusicSlider;
    public Slider SFXSlider;
    public Dropdown ResolutionDropdown = null;
    public TextMeshProUGUI ResolutionLabel = null;
    public Button FullscreenButton = null;
    public Button AdvancedButton;
    public FeedbackForm Feedback;
    public Button FeedbackButton;
    public Button MainMenuButton;
    public Button QuitButton;
    public RectTransform AdvancedTransform;
    public Sprite AdvancedImage;
    public Dropdown ZoomDropdown;
    public Toggle SingleClickToggle;
    public Dropdown QualityDropdown;
    public Dropdown SpeedDropdown;
    public Toggle AIPlaysFaceUp;
    public Button ReturnButton;
    public RectTransform ResolutionConfirm;
    public RectTransform LeaveConfirm;
    public Image LeaveTitle;
    public Localize LeaveMessage;
    public RectTransform ScreenBlocker;
    public Image Shadow;
    public AudioMixer MasterMixer;
    private Animator _animator;

    //state
    protected bool _initializing = false;
    protected bool _isResettingResolution = false;
    protected bool _isLeavingGame = false;
    protected bool _isQuittingGame = false;
    protected string _leavingMessage = "";
    protected bool _isSettingsOpen = false;
    protected bool _isTransistioning = false;
    /// <summary>
    /// These sprites and hover states stay null here. Subclasses load them in Awake, and
    /// SetFullScreenButtonLook switches between the on and off pairs.
    /// </summary>
    protected Sprite _fullscreenOffDefault = null;
    protected Sprite _fullscreenOffHover = null;
    protected Sprite _fullscreenOnDefault = null;
    protected Sprite _fullscreenOnHover = null;
    protected SpriteState _offState;
    protected SpriteState _onState;
    /// <summary>
    /// Snapshot of the screen mode taken when a resolution or fullscreen change starts.
    /// OnResolutionCancel restores it.
    /// </summary>
    private bool _resolutionIsConfirming = false;
    private int _oldResolutionWidth = 0;
    private int _oldResolutionHeight = 0;
    private bool _oldResolutionFull = false;
    /// <summary>
    /// Time.time when the pending change began. Update reverts the change once
    /// RESOLUTION_CONFIRM_TIME seconds have passed after it.
    /// </summary>
    private float _resolutionTime = -10f;

    //constants
    private const float SETTINGS_OPEN_TIME = .5f;
    /// <summary>
    /// Seconds the user has to confirm a resolution change before Update reverts it.
    /// </summary>
    private const float RESOLUTION_CONFIRM_TIME = 15f;
    /// <summary>
    /// Sequence indices compared with SelectedSequenceIndex and SelectedCampaignProgress in
    /// OnSettingsMainMenu.
    /// </summary>
    private const int SEQUENCE_START_TRAINING = 1;
    private const int SEQUENCE_ADVANCED_TRAINING = 8;
    /// <summary>
    /// Localization term whose translation is inserted into resource paths as a prefix, so each
    /// language can supply its own sprites.
    /// </summary>
    private const string IMAGE_PATH = "Image_Path";
    /// <summary>
    /// Localization term keys that are passed to LeaveMessage.SetTerm to set the confirmation
    /// dialog text.
    /// </summary>
    protected const string LEAVE_CONFIRM = "Leave_Quit_Confirm";
    protected const string LEAVE_MATCH = "Leave_Match_Confirm";
    protected const string LEAVE_PRIVATE = "Quit_Private_Game";
    protected const string LEAVE_TUTORIAL = "Leave_Tutorial_Confirm";
    protected const string LEAVE_SAVE = "Leave_Confirm";
    /// <summary>
    /// Animator trigger names that start the open and close animations.
    /// </summary>
    private const string SETTINGS_UP = "SettingsMenuUp";
    private const string SETTINGS_DOWN = "SettingsMenuDown";

    private void Start()
    {
        _animator = GetComponent<Animator>();

        Version.SetText("Version " + Application.version);

        // Stored volumes are linear and are converted to decibels for the mixer's exposed
        // VolumeBGM and VolumeSFX parameters.
        MasterMixer.SetFloat("VolumeBGM", LinearToDB(PlatformManager.Instance.MusicVolume));
        MasterMixer.SetFloat("VolumeSFX", LinearToDB(PlatformManager.Instance.SFXVolume));
        ZoomDropdown.value = (int)PlatformManager.Instance.AutoZoom;
        // The dropdown is updated, and the Android resolution adjusted, only when the engine's
        // current quality level differs from what the dropdown already shows.
        int qualityLevel = QualitySettings.GetQualityLevel();
        if (qualityLevel != QualityDropdown.value)
        {
            QualityDropdown.value = qualityLevel;
            PlatformManager.Instance.AdjustAndroidResolutionBasedOnQualitySetting(qualityLevel);
        }
        // Only a stored speed of exactly 1 shows option 0. Any other speed shows option 1, which
        // matches the 1 / 1.5 mapping in OnSpeedChange.
        SpeedDropdown.value = (PlatformManager.Instance.AnimationSpeed == 1f) ? 0 : 1;
    }

    private void Update()
    {
        // Example: a change started at Time.time 100 is reverted on the first frame after 115,
        // unless OnResolutionConfirm has cleared the flag first.
        if(_resolutionIsConfirming && Time.time > _resolutionTime + RESOLUTION_CONFIRM_TIME)
        {
            OnResolutionCancel();
        }
    }

    /// <summary>
    /// True from OpenSettings until OnMenuCloseFinished, so it stays true while the close animation
    /// is still playing.
    /// </summary>
    public bool IsSettingsOpen
    {
        get
        {
            return _isSettingsOpen;
        }
    }

    protected void ResetResolutions(bool isFullScreen)
    {
        _isResettingResolution = true;
        _isResettingResolution = false;
    }

    /// <summary>
    /// Ignored if the panel is already open or a transition is running. _isTransistioning is
    /// cleared only by OnMenuOpenFinished, so a second click during the animation does nothing.
    /// </summary>
    public void OpenSettings()
    {
        if (!_isSettingsOpen && !_isTransistioning)
        {
            _isSettingsOpen = true;
            _isTransistioning = true;
            ScreenBlocker.gameObject.SetActive(true);
            _animator.SetTrigger(SETTINGS_UP);
        }
    }

    /// <summary>
    /// Hides the blocker at once but leaves _isSettingsOpen true until OnMenuCloseFinished. Until
    /// then, further open or close calls are ignored.
    /// </summary>
    public void CloseSettings()
    {
        if (_isSettingsOpen && !_isTransistioning)
        {
            _isTransistioning = true;
            ScreenBlocker.gameObject.SetActive(false);
            _animator.SetTrigger(SETTINGS_DOWN);
        }
    }

    public void OnMenuOpenStarted()
    {
        MasterAudio.PlaySoundAndForget("Menu Open");
    }

    public void OnMenuOpenFinished()
    {
        _isTransistioning = false;
    }

    public void OnMenuCloseStarted()
    {        
        MasterAudio.PlaySoundAndForget("Menu Close");
    }        

    public void OnMenuCloseFinished()
    {
        _isTransistioning = false;
        _isSettingsOpen = false;
    }

    //music sliders

    public void OnMusicMaxClick()
    {
        // Unity's Slider.value setter raises the slider's change event. If OnMusicChange is bound
        // to that event, the new volume is stored through it.
        MusicSlider.value = MusicSlider.maxValue;
    }

    public void OnMusicMinClick()
    {
        MusicSlider.value = MusicSlider.minValue;
    }

    /// <summary>
    /// Stores the raw slider value and sends its decibel form to the mixer straight away. Both
    /// steps are skipped while _initializing is set.
    /// </summary>
    public void OnMusicChange(float value)
    {
        if (!_initializing)
        {
            PlatformManager.Instance.MusicVolume = value;
            MasterMixer.SetFloat("VolumeBGM", LinearToDB(value));
        }
    }

    public void OnSFXMaxClick()
    {
        SFXSlider.value = SFXSlider.maxValue;
    }

    public void OnSFXMinClick()
    {
        SFXSlider.value = SFXSlider.minValue;
    }

    public void OnSFXChange(float value)
    {
        if (!_initializing)
        {
            PlatformManager.Instance.SFXVolume = value;
            MasterMixer.SetFloat("VolumeSFX", LinearToDB(value));
        }
    }

    public void OnAnimationSpeedChange(float value)
    {
        if (!_initializing)
        {
            PlatformManager.Instance.AnimationSpeed = value;
        }
    }
    /// <summary>
    /// Records the current width, height and fullscreen flag before the confirm panel appears, so
    /// that cancelling or timing out can restore them. It does nothing while _isResettingResolution
    /// is set.
    /// </summary>
    public void OnResolutionChange(int selectedValue)
    {
        if (!_initializing && !_isResettingResolution )
        {
            _resolutionIsConfirming = true;
            _resolutionTime = Time.time;
            _oldResolutionWidth = Screen.width;
            _oldResolutionHeight = Screen.height;
            _oldResolutionFull = Screen.fullScreen;
            ResolutionConfirm.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The snapshot must be taken before Screen.fullScreen is flipped, or cancelling would restore
    /// the new mode instead of the old one. The button look changes immediately, before the user
    /// confirms.
    /// </summary>
    public void OnFullScreenChange()
    {
        if (!_initializing)
        {
            _resolutionIsConfirming = true;
            _resolutionTime = Time.time;
            _oldResolutionWidth = Screen.width;
            _oldResolutionHeight = Screen.height;
            _oldResolutionFull = Screen.fullScreen;
            bool isFullScreen = !Screen.fullScreen;
            Screen.fullScreen = isFullScreen;
            ResetResolutions(isFullScreen);

            SetFullScreenButtonLook(isFullScreen);

            ResolutionConfirm.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Sets both the resting sprite and the hover sprite, so the button shows the on or off pair.
    /// </summary>
    protected void SetFullScreenButtonLook(bool isFullScreen)
    {
        if(isFullScreen)
        {
            FullscreenButton.image.sprite = _fullscreenOnDefault;
            FullscreenButton.spriteState = _onState;
        }
        else
        {
            FullscreenButton.image.sprite = _fullscreenOffDefault;
            FullscreenButton.spriteState = _offState;
        }

    }

    public void OnResolutionConfirm()
    {
        _resolutionIsConfirming = false;
        ResolutionConfirm.gameObject.SetActive(false);       
    }
    /// <summary>
    /// Called by the cancel button and by Update on timeout. Screen.SetResolution reapplies the
    /// saved width, height and fullscreen flag together.
    /// </summary>
    public void OnResolutionCancel()
    {
        _resolutionIsConfirming = false;
        Screen.SetResolution(_oldResolutionWidth, _oldResolutionHeight, _oldResolutionFull);

        ResolutionConfirm.gameObject.SetActive(false);
    }

    public void OnZoomChange(int selectedOption)
    {
        if (!_initializing)
        {
            PlatformManager.Instance.AutoZoom = (AutoZoomProfiles)selectedOption;
        }
    }

    public void OnSingleClickFoodCard(bool enabled)
    {
        if (!_initializing)
        {
            PlatformManager.Instance.SingleClickFoodCard = enabled;
        }
    }

    public void OnQualityChange(int selectedOption)
    {
        if (!_initializing)
        {
            int oldQualityLevel = QualitySettings.GetQualityLevel();
            // The dropdown index is used directly as the engine quality level.
            // DynamicPlantsEnabled becomes true only for index 0 and false for every other index.
            QualitySettings.SetQualityLevel(selectedOption);
            PlatformManager.Instance.DynamicPlantsEnabled = selectedOption == 0;
            // oldQualityLevel is read before SetQualityLevel so the Android resolution is adjusted
            // only when the level really changes.
            if (oldQualityLevel != selectedOption)
            {
                PlatformManager.Instance.AdjustAndroidResolutionBasedOnQualitySetting(selectedOption);
            }
        }
    }

    public void OnSpeedChange(int selectedOption)
    {
        if (!_initializing)
        {
            // Option 0 maps to speed 1, and any other option maps to 1.5.
            PlatformManager.Instance.AnimationSpeed = (selectedOption == 0) ? 1f : 1.5f;
        }
    }
    public void OnAIPlaysFaceUp(bool enabled)
    {
    }

    public void OnFeedbackClick()
    {
        Feedback.Show();
    }

    /// <summary>
    /// Shows the advanced panel with its own background. OnReturnClick undoes the same three steps.
    /// </summary>
    public void OnAdvancedClick()
    {
        Background.sprite = AdvancedImage;
        MainTransform.gameObject.SetActive(false);
        AdvancedTransform.gameObject.SetActive(true);
    }

    public void OnReturnClick()
    {
        Background.sprite = MainImage;
        MainTransform.gameObject.SetActive(true);
        AdvancedTransform.gameObject.SetActive(false);
    }

    public void OnCloseClick()
    {
        CloseSettings();
    }

    /// <summary>
    /// Asks for confirmation only in matchmaking, in a private game, or in a tutorial with campaign
    /// progress of 3 or less. Everything else goes straight to OnSettingsMainMenu; for example, a
    /// tutorial at progress 5 skips the dialog.
    /// </summary>
    public virtual void OnMainMenuClick()
    {
        if (PlatformManager.Instance.InMatchmaker || PlatformManager.Instance.InPrivateGame || (PlatformManager.Instance.SelectedSequenceType == EvoSequence.SequenceType.Tutorial && PlatformManager.Instance.SelectedCampaignProgress <= 3))
        {
            _isLeavingGame = true;
            LeaveConfirm.gameObject.SetActive(true);
            if (LeaveTitle != null)
            {
                // The title sprite path includes the localized IMAGE_PATH prefix, so each language
                // can supply its own title image.
                LeaveTitle.sprite = Resources.Load<Sprite>("UI/Titles/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Title_Attention");
            }
            if (LeaveMessage != null)
            {
                // Message priority: matchmaking first, then private game, otherwise the tutorial
                // message.
                LeaveMessage.SetTerm((PlatformManager.Instance.InMatchmaker ? LEAVE_MATCH : PlatformManager.Instance.InPrivateGame ? LEAVE_PRIVATE : LEAVE_TUTORIAL));
            }
        }
        else
        {
            OnSettingsMainMenu();
        }
    }

    /// <summary>
    /// Always shows the dialog. The text comes from _leavingMessage, which the subclass overrides
    /// set before calling this method; if nothing sets it, it keeps its empty initial value.
    /// </summary>
    public virtual void OnQuitClick()
    {
        _isQuittingGame = true;
        LeaveConfirm.gameObject.SetActive(true);
        if (LeaveTitle != null)
        {
            LeaveTitle.sprite = Resources.Load<Sprite>("UI/Titles/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Title_Attention");
        }
        if (LeaveMessage != null)
        {
            LeaveMessage.SetTerm(_leavingMessage);
        }
    }

    /// <summary>
    /// At most one pending action runs, and leaving is checked before quitting. If neither flag is
    /// set, the dialog just closes.
    /// </summary>
    public void OnLeaveConfirm()
    {
        if (_isLeavingGame)
        {
            _isLeavingGame = false;
            OnSettingsMainMenu();
        }
        else if (_isQuittingGame)
        {
            _isQuittingGame = false;
            OnSettingsQuit();
        }
        LeaveConfirm.gameObject.SetActive(false);
    }

    public void OnLeaveCancel()
    {
        _isLeavingGame = false;
        _isQuittingGame = false;
        LeaveConfirm.gameObject.SetActive(false);
    }

    /// <summary>
    /// Used both by direct main-menu clicks and by confirmed leaves. Matchmaking is left first,
    /// before any sequence or scene handling.
    /// </summary>
    public void OnSettingsMainMenu()
    {
        if (PlatformManager.Instance.InMatchmaker)
        {
            PlatformManager.Instance.LeaveMatch();
        }
        // The quit event is sent only when a play space exists, is in sequence mode, its sequence
        // has not finished, and the active phase is GAME_END.
        if(EvoManager.Instance.PlaySpaceController != null && EvoManager.Instance.PlaySpaceController.IsSequenceMode && !EvoManager.Instance.PlaySpaceController.SequenceManager.HasFinished && EvoManager.Instance.EvoAPI.ActivePhase == Core.API.Phase.GAME_END)
        {
            EvoManager.Instance.PlaySpaceController.SequenceManager.SendSequenceQuitEvent();
        }
        Shadow.gameObject.SetActive(false);
        // Tutorial cases are checked in order. Progress of 3 or less clears the saved sequence,
        // its index and both tutorial progress counters, then loads the map.
        if (PlatformManager.Instance.SelectedSequenceType == EvoSequence.SequenceType.Tutorial)
        {       
            if (PlatformManager.Instance.SelectedCampaignProgress <= 3)
            {
                PlatformManager.Instance.SelectedSequenceType = EvoSequence.SequenceType.None;
                PlatformManager.Instance.SavedSequence = null;
                PlatformManager.Instance.SavedSequenceIndex = -1;
                PlatformManager.Instance.TutorialProgress = 0;
                PlatformManager.Instance.TutorialProgressCached = 0;
                PlatformManager.Instance.LoadCampaignMap();
            }
            else if (PlatformManager.Instance.SelectedSequenceIndex == SEQUENCE_START_TRAINING || PlatformManager.Instance.SelectedSequenceIndex == SEQUENCE_ADVANCED_TRAINING)
            {
                // Leaving training index 1 or 8 with campaign progress exactly 8 moves progress to
                // 9 and caches 8. For example, progress 8 becomes 9, while progress 5 is left
                // unchanged.
                if (PlatformManager.Instance.SelectedCampaignProgress == SEQUENCE_ADVANCED_TRAINING)
                {
                    PlatformManager.Instance.TutorialProgressCached = SEQUENCE_ADVANCED_TRAINING;
                    PlatformManager.Instance.SelectedCampaignProgress += 1;
                }
                PlatformManager.Instance.SelectedSequenceType = EvoSequence.SequenceType.None;
                PlatformManager.Instance.SavedSequence = null;
                PlatformManager.Instance.SavedSequenceIndex = -1;
                PlatformManager.Instance.LoadCampaignMap();
            }
            else if (EvoManager.Instance.PlaySpaceController != null && EvoManager.Instance.PlaySpaceController.IsSequenceMode && EvoManager.Instance.EvoAPI.ActivePhase == Core.API.Phase.GAME_END)
            {
                // Otherwise, if a play space is in sequence mode at game end, sequence option 0 is
                // chosen instead of loading the map.
                EvoManager.Instance.PlaySpaceController.SequenceManager.SelectOption(0);
            }
            else
            {
                PlatformManager.Instance.SelectedSequenceType = EvoSequence.SequenceType.None;
                PlatformManager.Instance.LoadCampaignMap();
            }
        }
        else if (PlatformManager.Instance.SelectedSequenceType == EvoSequence.SequenceType.None)
        {
                // Only the None type exits to the main menu. Any other non-tutorial type does
                // nothing more here beyond hiding the shadow.
                PlatformManager.Instance.ExitToMainMenu();
            
        }
    }

    private void OnSettingsQuit()
    {
        PlatformManager.Instance.QuitGame();
    }

    /// <summary>
    /// Converts a linear gain to decibels with 20·log10: 1 gives 0 dB, 0.5 about −6 dB, and 0.1 −20
    /// dB. Zero or negative input returns −80, because log10 of 0 would be negative infinity.
    /// </summary>
    private float LinearToDB(float linear)
    {
        if (linear > 0f)
        {
            return 20f * Mathf.Log10(linear);
        }
        else
        {
            return -80f;
        }
    }

}
