using UnityEngine;
using PlayFab;
using DG.Tweening;
using System;
using Core.API;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Evo;
using System.Collections;
using System.Collections.Generic;

public class PlatformManager : MonoBehaviour
    {
        private BackendManager _backend = null;
        
        private float _nextQuitAttempt = -1f;
        private bool _isInitialLoad = false;
        private bool _goToMatchmaker = false;

        private bool _isLoaded = false;
        private bool _hasAttemptedLogin = false;
        private bool _isLoggingIn = false;
        
        private bool _linkedActionComplete = false;
        private bool _unlockActionComplete = false;
        private bool _userInfoUpdated = false;
        
        private bool _bgMatchmaker = false;
        private bool _quitting = false;
        private bool _reconnecting = false;
        private bool _lostConnection = false;
        private bool _failedReconnect = false;
        private int _lostAttempts = 0;
        private bool _inMenu = false;
        private float _pauseTime = 0;
        private int _activeGameCount = 0;
        private bool _showReview = false;
        
        private List<string> _gameMessageSenders = new List<string>();
        private List<string> _gameMessages = new List<string>();
        private List<string> _gameMoves = new List<string>();
        private List<string> _previousGameMessageSenders = new List<string>();
        private List<string> _previousGameMessages = new List<string>();
        
        private WaitForEndOfFrame _waitEndOfFrame = new WaitForEndOfFrame();
        private WaitForSeconds _waitMultiplayerCheck = new WaitForSeconds(0.25f);
        /// <summary>
        /// Gives the FADE_TIME (0.5 s) fade a little margin before loading begins.
        /// </summary>
        private WaitForSeconds _waitLoadScene = new WaitForSeconds(0.6f); // to allow loading screen to appear
        private WaitForSeconds _waitLostCheck = new WaitForSeconds(5.0f);
        
        private EvoSaveState _saveFile;

        private IPlatform _platform;
        private CreatureCreatorDatabase _creatureCreatorLocalDatabase;
        
        private Image _screenFade;
        private AsyncOperation _loadSync;
        private Color FADE_IN_COLOR = Color.clear;
        private Color FADE_OUT_COLOR = Color.black;

        private static PlatformManager _instance;
        public static PlatformManager Instance
        {
            get
            {
                // Accessing Instance before any Awake creates a new object whose Awake then
                // registers it, so the first access always yields a working manager.
                return _instance ?? new GameObject("PlatformManager").AddComponent<PlatformManager>();
            }
        }

        public const int INITIALIZATION_SCENE = 0;
        public const int LOADING_SCENE = 1;
        public const int MENU_SCENE = 2;
        public const int GAME_SCENE = 3;
        public const int CAMPAIGN_SCENE = 4;
        private const float FADE_TIME = 0.5f;
        private const float QUIT_TIME = 1.0f;
        private const int MAX_LOST_ATTEMPTS = 6;
        
        // changing either of the following may play unexpected game with brand new, pre-live users
        private const int REVIEW_WAIT_GAMES = 1;
        private const float REVIEW_WAIT_TIME = 900f;
        private const float REVIEW_DAYS = 30f;
        
        public const int PLAYER_AVATAR_COUNT = 35;
        public const int PLAYER_COLOR_COUNT = 20;
        
        private const string MENU_PLAYLIST = "MainMenuPlaylist"; // change these for the menu song
        private const string MENU_SONG = "MainMenu";
        
        public const string ONESIGNAL_ID = "YOUR_ONESIGNAL_APP_ID";
        
        [HideInInspector]
        public int SimulationsRun = 0; // purely for debug purposes, not worth the save file
        [HideInInspector]
        public int MaxNumberOfSimulations = 10;
        [HideInInspector]
        public Dictionary<string, System.Object> AISimulationData = new Dictionary<string, System.Object>(); // AI sim data to send to backend - dump once saved to server     
        
        private static Dictionary<string, System.Object> _eventData = new Dictionary<string, System.Object>();
        
        /// <summary>
        /// Singleton instance of the creature database handler and easy access to it's data.
        /// </summary>
        public CreatureCreatorDatabase CreatureCreatorDatabase
        {
            // Resolution order: saved database JSON, then the offline creature cache, then the
            // backend copy, then a new empty database. The cache and backend cases are written
            // back so the next read uses the save.
            get
            {
                if (_creatureCreatorLocalDatabase == null)
                {
                    if (!string.IsNullOrEmpty(_saveFile.CreatureCreatorDatabase))
                    {
                        _creatureCreatorLocalDatabase = JsonUtility.FromJson<CreatureCreatorDatabase>(_saveFile.CreatureCreatorDatabase);
                    }
                    else if(OfflineCreature && !string.IsNullOrEmpty(_saveFile.CreatureCache))
                    {
                        _creatureCreatorLocalDatabase = JsonUtility.FromJson<CreatureCreatorDatabase>(_saveFile.CreatureCache);
                        _saveFile.CreatureCreatorDatabase = _saveFile.CreatureCache;
                    }
                    else if(_backend.CreatureCreatorDatabase != null)
                    {
                        _creatureCreatorLocalDatabase = _backend.CreatureCreatorDatabase;
                        _saveFile.CreatureCreatorDatabase = JsonUtility.ToJson(_creatureCreatorLocalDatabase);
                    }
                    else
                    {
                        _creatureCreatorLocalDatabase = new CreatureCreatorDatabase();
                    }
                }
                return _creatureCreatorLocalDatabase;
            }
            set
            {
                // Null is ignored. Otherwise it writes only the save JSON and backend; the
                // in-memory _creatureCreatorLocalDatabase is not replaced here.
                if (value != null)
                {
                    string saveData = JsonUtility.ToJson(value);
                    _saveFile.CreatureCreatorDatabase = saveData;
                    _backend.UpdateCreatureCreatorUnlockData(saveData, false);
                }
            }
        }

        /// <summary>
        /// Write-only; replaces the in-memory database without touching the save or backend. Null
        /// is ignored.
        /// </summary>
        public CreatureCreatorDatabase CreatureCreatorLocalDatabase
        {
            set
            {
                if (value != null)
                {
                    _creatureCreatorLocalDatabase = value;
                }
            }
        }
    private void Awake()
    {
        // A second manager, for example from a scene reload, destroys itself, leaving the first
        // one's save and backend in charge.
        if (_instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Debug.Log("Application Version: " + Application.version);
    
            DOTween.Init(true, true, LogBehaviour.ErrorsOnly);
            
            // Screen fade instantiate
            GameObject fade = Instantiate(Resources.Load<Canvas>("UI/ScreenFade")).gameObject;
            _screenFade = fade.GetComponentInChildren<Image>(true);
            DontDestroyOnLoad(fade);
            
            // paranoid resolution reset
            if(!EvoSaveState.DoesSaveFileExist)
            {
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
            }
            
            _saveFile = EvoSaveState.Load();

            // ONESIGNAL for push notifications
            OneSignal.StartInit(ONESIGNAL_ID).HandleNotificationOpened(HandleNotificationOpened).EndInit();
            OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
            
            // Store this as the singleton for the Baas manager.
            _instance = this;
    
            // Find all the backend services we would like to use in this scene.
            _backend = new GameObject("BackendManager").AddComponent<BackendManager>();
            DontDestroyOnLoad(_backend.gameObject);
            RegisterBackendMethods();
            
            // android resolution - save setting from install
            if (!PlayerPrefs.HasKey("NativeWidth"))
            {
                PlayerPrefs.SetInt("NativeWidth", Screen.width);
            }

            if (!PlayerPrefs.HasKey("NativeHeight"))
            {
                PlayerPrefs.SetInt("NativeHeight", Screen.height);
            }
            PlayerPrefs.Save();
            AdjustAndroidResolutionBasedOnQualitySetting(QualitySettings.GetQualityLevel());
            
            // for preventing double simulation on load
            SceneManager.sceneLoaded += OnLevelLoaded;

            // Insure the platform manager always stays active.
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Sets up the platform manager and attempts to login.
    /// </summary>
    private void Start()
    {
        _platform = new GooglePlayPlatform(this, _backend, _saveFile);
        _platform.InitializePlatform();
        
        _isLoggingIn = true;             
        // AttemptLogin returns true when no platform login is needed (already logged in or linking
        // not possible), which lets Update load the first scene without waiting.
        _hasAttemptedLogin = AttemptLogin();
    }

    /// <summary>
    /// Main update loop, used for attempting to login and loading the main game scene.
    /// </summary>
    private void Update()
    {   
        // Login is considered settled on either success or a PlayFab error. Either way the first
        // scene then loads, so an error still lets the game start offline.
        if (!_isLoaded && _isLoggingIn)
        {
            if (IsLoggedIn || HasPlayFabError)
            {
                _isLoggingIn = false;
                _hasAttemptedLogin = true;
            }
        }
        
        // _isLoaded is set first thing in LoadFirstScene, so this fires once.
        if(!_isLoaded && _hasAttemptedLogin)
        {
            LoadFirstScene();
        }
       
        // _lostConnection is set on the first line of the coroutine, so only one recovery
        // coroutine starts per disconnect even though Update runs every frame.
        if(IsInGame && !_backend.IsConnected && !_lostConnection)
        {
            StartCoroutine(CheckMPStateOnDisconnect());
        }
       
        if(_quitting && Time.time > _nextQuitAttempt)
        {
            Application.Quit();
        }
    }

    private void OnApplicationQuit()
    {
        if(_backend == null)
        {
            _quitting = false;
            return;
        }
        
        // If the backend cannot disconnect yet, the quit is cancelled and Update retries
        // Application.Quit after QUIT_TIME (1 s), which comes back here until the disconnect
        // succeeds.
        if(_backend.DisconnectBackend())
        {
            _backend = null;
            _quitting = false;
            return;
        }
        
        _nextQuitAttempt = Time.time + QUIT_TIME;
        _quitting = true;
        Application.CancelQuit();
    }

    /// <summary>
    /// To handle time to start after the game has been backgrounded
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        // Records the time when backgrounded. On resume, the elapsed seconds let the backend
        // correct the match start countdown, which does not tick while paused.
        if(pause)
        {
            _pauseTime = Time.realtimeSinceStartup;
            return;
        }
     
        if(IsInGame && TimeToStart > 0f)
        {
            // Example: paused at 100 s and resumed at 130 s passes 30 s of lost countdown.
            _backend.UpdateTimeToStartFromReconnection(Time.realtimeSinceStartup - _pauseTime);
        }
    }

    private IEnumerator CheckMPStateOnDisconnect()
    {
        _lostConnection = true;
        _lostAttempts = 0;
        yield return _waitLostCheck;
        
        // Retries up to MAX_LOST_ATTEMPTS (6) passes. The pre-increment means the sixth pass ends
        // the loop even if it is still reconnecting, so the worst case is about 5 s initial wait
        // plus 6 × 5 s waits after failed connects.
        do
        {
            if(!_backend.IsConnected)
            {
                // leave if rejoining failed
                _reconnecting = _backend.ReconnectToMatch();
                
                // Polls every 0.25 s until a callback clears _reconnecting or the backend reports
                // being in a game again.
                while(_reconnecting)
                {
                    yield return _waitMultiplayerCheck;
                    
                    if(IsInGame)
                    {
                        _reconnecting = false;
                    }
                }
            }
            
            if(_failedReconnect)
            {
                _reconnecting = true;
                _failedReconnect = false;
                yield return _waitLostCheck;
            }
        } while(!_backend.IsConnected && _reconnecting && ++_lostAttempts < MAX_LOST_ATTEMPTS);
        
        // Whatever the outcome, the flags are reset and the scene is reloaded: the game scene if
        // the match was recovered, otherwise the menu. After the last failed attempt the match is
        // let go; the account keeps it for RejoinGame.
        if(_lostAttempts == MAX_LOST_ATTEMPTS)
        {
            _backend.ForgetMatch();
        }
        _lostConnection = false;
        _reconnecting = false;
        _failedReconnect = false;
        
        DisableBackendGameEvents();
        EvoManager.Instance.IsGameInitialized = false;
        StartCoroutine(LoadSceneInternal(IsInGame ? GAME_SCENE : MENU_SCENE));
    }

    /// <summary>
    ///     Quits the game.
    /// </summary>
    public void QuitGame() {
        if(_backend == null)
        {
            Application.Quit();
            return;
        }
        
        // Same deferred-quit pattern as OnApplicationQuit, but no CancelQuit is needed because
        // quitting has not started yet.
        if(_backend.DisconnectBackend())
        {
            _backend = null;
            Application.Quit();
            return;
        }
        
        _nextQuitAttempt = Time.time + QUIT_TIME;
        _quitting = true;
    }
    
    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
    }
    
    private void OnLevelLoaded(Scene loadedScene, LoadSceneMode sceneMode)
    {
        // Only the first arrival in the game scene for a started match marks the client ready.
        // HasGameStarted guards against signalling ready twice on a reload.
        if(loadedScene.buildIndex == GAME_SCENE && IsLoggedIn && IsInGame && HasMatchStarted && !HasGameStarted)
        {
            EvoManager.Instance.IsGameInitialized = true;
            _backend.ClientReadyForGame();
        }
    }

    private void FadeOut(float time)
    {
        _screenFade.gameObject.SetActive(true);
        Tweener fader = _screenFade.DOColor(FADE_OUT_COLOR, time);
        fader.SetEase(Ease.Linear);
    }

    private void FadeIn(float time)
    {
        Tweener fader = _screenFade.DOColor(FADE_IN_COLOR, time);
        fader.SetEase(Ease.Linear);
        // Deactivated after fading so the overlay stops covering the UI.
        fader.OnComplete(() => { _screenFade.gameObject.SetActive(false); } );
    }

    /// <summary>
    ///     Loads the first scene after we have verified if the player is logged in and 
    ///     we have got all platform data back yet.
    /// </summary>
    public void LoadFirstScene()
    {
        // Set immediately so Update does not call this again, even when the active scene is not
        // the initialization scene and nothing loads.
        _isLoaded = true;
        
        if(SceneManager.GetActiveScene().buildIndex == INITIALIZATION_SCENE)
        {
            _isInitialLoad = true;
            
            // Progress 0–1: fresh player. Gets a random avatar and colour and goes to the tutorial
            // on the campaign map.
            if(TutorialProgress <= 1)
            {
                ProfilePicture = UnityEngine.Random.Range(0, PLAYER_AVATAR_COUNT);
                ProfileColor = UnityEngine.Random.Range(0, PLAYER_COLOR_COUNT);
                SelectedSequenceType = EvoSequence.SequenceType.Tutorial;
                
                StartCoroutine(LoadSceneInternal(CAMPAIGN_SCENE));
            }
            else if(TutorialProgress <= 3)
            {
                SelectedBiome = Biome.Pastoral;
                
                if(HasSavedSequence)
                {
                    ReloadSavedSequence = true;
                }
                else
                {
                    SelectedSequenceType = EvoSequence.SequenceType.Tutorial;
                    SelectedSequenceIndex = TutorialProgress;
                    SelectedSequencePart = 0;
                }
                StartCoroutine(LoadSceneInternal(GAME_SCENE));
            }
            // tutorial finished, avatar not chosen 
            else if(!Onboarded)
            {
                StartCoroutine(LoadSceneInternal(CAMPAIGN_SCENE));
            }
            else
            {
                // A second login attempt only for onboarded players, since AttemptLogin is a no-op
                // if the one from Start already succeeded.
                AttemptLogin();
                StartCoroutine(LoadSceneInternal(MENU_SCENE));
            }
        }
    }

    /// <summary>
    /// Sends the player back to the main menu and tells the menu what screen to display;
    /// matchmaker queue or main menu. True for matchmaker. Used to be faster to move from 
    /// game to matchmaker
    /// </summary>
    public void LoadMainMenu()
    {
        LoadMainMenu(false);
    }
    
    /// <summary>
    /// Sends the player back to the main menu and tells the menu what screen to display; 
    /// matchmaker queue or main menu. True for matchmaker. Used to be faster to move from 
    /// game to matchmaker
    /// </summary>
    /// <param name="matchmaker">load matchmaker ui if true</param>
    public void LoadMainMenu(bool matchmaker)
    {
        _goToMatchmaker = matchmaker;
        
        // Counts only non-tutorial games that reached GAME_END. This count feeds the review prompt
        // threshold (REVIEW_WAIT_GAMES).
        if(SelectedSequenceType != EvoSequence.SequenceType.Tutorial && EvoManager.Instance.EvoAPI != null && 
           EvoManager.Instance.EvoAPI.ActivePhase == Phase.GAME_END)
        {
            ++_activeGameCount;
        }
        
        // clear router events from being monitored
        DisableBackendGameEvents();
        EvoManager.Instance.IsGameInitialized = false;
        CreatureCreatorRealTimeLoader.ClearDictionaries();

        StartCoroutine(LoadSceneInternal(MENU_SCENE));
    }
    
    public void LoadCampaignMap()
    {
        if(SelectedSequenceType != EvoSequence.SequenceType.Tutorial && EvoManager.Instance.EvoAPI != null && 
           EvoManager.Instance.EvoAPI.ActivePhase == Phase.GAME_END)
        {
            ++_activeGameCount;
        }
        
        // clear router events from being monitored
        DisableBackendGameEvents();
        EvoManager.Instance.IsGameInitialized = false;
        CreatureCreatorRealTimeLoader.ClearDictionaries();
        StartCoroutine(LoadSceneInternal(CAMPAIGN_SCENE));
    }

    /// <summary>
    /// Loads the play space. Starts the game if active or goes to the existing matchmaker screen for BGMatchmaker
    /// </summary>
    public void LoadPlaySpace()
    {
        // BG Matchmaker
        if(BGMatchmakerEnabled)
        {
            _bgMatchmaker = true;
            
            _eventData.Clear();
            _eventData.Add("version", Application.version);
            _eventData.Add("os", SystemInfo.operatingSystem);
            EvoAnalytics.LogCustomEvent("mmBGEntered", _eventData);
        }
        
        EvoManager.Instance.IsGameInitialized = false;
        CreatureCreatorRealTimeLoader.ClearDictionaries();
        
        StartCoroutine(LoadSceneInternal(GAME_SCENE));
    }
    
    public void ReloadPlaySpace()
    {
        if(BGMatchmakerEnabled)
        {
            _bgMatchmaker = true;
        }
        
        if(SelectedSequenceType != EvoSequence.SequenceType.Tutorial  && EvoManager.Instance.EvoAPI != null && 
           EvoManager.Instance.EvoAPI.ActivePhase == Phase.GAME_END)
        {
            ++_activeGameCount;
        }
        
        // clear router events from being monitored
        DisableBackendGameEvents();
        EvoManager.Instance.IsGameInitialized = false;
        CreatureCreatorRealTimeLoader.ClearDictionaries();

        StartCoroutine(LoadSceneInternal(GAME_SCENE));
    }
    
    private IEnumerator LoadSceneInternal(int sceneToLoad)
    {
        // Cleared so LoadProgress reads 0 and LoadAllowSceneActivation reads true until the
        // game-scene load begins; the non-game branch never sets it.
        _loadSync = null;
        FadeOut(FADE_TIME);
        yield return _waitLoadScene;
        
        if(sceneToLoad != GAME_SCENE)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            AsyncOperation sceneSync = SceneManager.LoadSceneAsync(sceneToLoad);
            while (!sceneSync.isDone)
            {
                yield return _waitEndOfFrame;
            }
            
            // _inMenu is cleared each time the game scene loads, so menu music and the review
            // check run once per return to a non-game scene, not on every menu-scene reload.
            if(!_inMenu) // first time loading menu?
            {
                _inMenu = true;
                
                if(Onboarded || SelectedCampaignProgress > 1 || TrailerViewer.HasViewed) // start menu music?
                {
                    DarkTonic.MasterAudio.MasterAudio.StartPlaylist(MENU_PLAYLIST, MENU_SONG);
                }
                
                if(Onboarded)
                {
                    // delay review prompt
                    if((System.DateTime.Now - _saveFile.LastReviewRequested).TotalDays > REVIEW_DAYS && Time.time > REVIEW_WAIT_TIME && _activeGameCount >= REVIEW_WAIT_GAMES)
                    {
                        // Stamped before the prompt is shown so the 30-day window restarts even if
                        // the player dismisses it.
                        _saveFile.LastReviewRequested = System.DateTime.Now;
                        _showReview = true;
                    }
                }
            }
        }
        else
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            _inMenu = false;
            DarkTonic.MasterAudio.MasterAudio.StopPlaylist(MENU_PLAYLIST);
            
            // The game scene always goes through LOADING_SCENE first. Only _loadSync, not this
            // preload, feeds LoadProgress.
            AsyncOperation preloadSync = SceneManager.LoadSceneAsync(LOADING_SCENE);
            while(!preloadSync.isDone)
            {
                yield return _waitEndOfFrame;
            }
            
            // will load game without prompt if online and coming from campaign map select
            if(HasActiveGame && !IsInGame)
            {
                while(_reconnecting && !IsInGame)
                {
                    yield return _waitEndOfFrame;
                }
                
                _loadSync = SceneManager.LoadSceneAsync(IsInGame ? sceneToLoad : MENU_SCENE);
                
                while (!_loadSync.isDone)
                {
                    yield return _waitEndOfFrame;
                }
                
                if(!IsInGame)
                {
                    _inMenu = true;
                    DarkTonic.MasterAudio.MasterAudio.StartPlaylist(MENU_PLAYLIST, MENU_SONG);
                } // or will load game if coming in from menu
            }
            else
            {
                _loadSync = SceneManager.LoadSceneAsync(sceneToLoad);
                // Activation is held back while in a live game, unless the background matchmaker
                // path applies, so the loader can gate it through LoadAllowSceneActivation. While
                // held, isDone stays false and this coroutine waits until that setter releases it.
                _loadSync.allowSceneActivation = !(IsInGame && !_bgMatchmaker);
                
                while(!_loadSync.isDone)
                {
                    yield return _waitEndOfFrame;
                }
            }
        }
        
        FadeIn(FADE_TIME);
    }
    
    public float LoadProgress
    {
        get
        {
            return (_loadSync != null) ? _loadSync.progress : 0f;
        }
    }
    
    public bool LoadAllowSceneActivation
    {
        set
        {
            if(_loadSync != null)
            {
                _loadSync.allowSceneActivation = value;
            }
        }
        get
        {
            return (_loadSync == null || _loadSync.allowSceneActivation);
        }
    }

    /// <summary>
    /// Reading this clears the flag as a side effect, so it returns true only once per
    /// LoadPlaySpace or ReloadPlaySpace call. The assignment inside the expression yields false, so
    /// it is negated back to true.
    /// </summary>
    public bool BGMatchmakerSelected => _bgMatchmaker ? !(_bgMatchmaker = false) : false;
    public bool GoToMatchmaker => _goToMatchmaker;
    public bool Reconnecting => _reconnecting;
    public bool LostConnection => _lostConnection; 

    public bool ShowReview => _showReview;
    
    /// <summary>
    ///     Exits the current match and returns to the main menu.
    /// </summary>
    public void ExitToMainMenu()
    {
        SelectedSequenceType = EvoSequence.SequenceType.None;
        SelectedSequenceIndex = 0;
        LoadMainMenu();
    }

    /// <summary>
    ///     Returns if the user is using a platform that is considered
    ///     to be unlocked. (platform service that has been paid for when it is
    ///     required).
    /// </summary>
    public bool PlatformUnlocked
    {
        get { return ((_backend != null && _backend.CampaignOnboarded) || (_platform != null && _platform.Unlocked)); }
    }
    
    /// <summary>
    ///     Get's the users platform name.
    /// </summary>
    public string PlatformName
    {
        get { return _platform.PlatformName; }
    }

    /// <summary>
    ///     Gets the users platform alias.
    /// </summary>
    public string PlatformAlias
    {
        get { return _platform.ProfileAlias; }
    }
    
    /// <summary>
    ///     Gets the Player ID from the backend.
    /// </summary>
    public string MyPlayFabID
    {
        get { return _backend.MyPlayFabID; }
    }
    
    /// <summary>
    /// True if the user is connected to the backend.
    /// </summary>
    public bool Online
    {
        get { return _backend.Online; }
    }
    
    /// <summary>
    ///     Returns if the user is logged into the game.
    /// </summary>
    public bool IsLoggedIn
    {
        get { return _backend.IsLoggedIn; }
    }

    /// <summary>
    /// True if the client is not up to date
    /// </summary>
    public bool OutOfDate
    {
        get { return _backend.OutOfDate; }
    }

    /// <summary>
    ///     Returns if the user can logout.
    /// </summary>
    public bool CanLogout
    {
        get { return IsLoggedIn; }
    }

    /// <summary>
    /// True if the user has a game that is active and finished.
    /// </summary>
    public bool HasActiveGame
    {
        get { return _backend.HasActiveGame; }
    }
    
    /// <summary>
    /// True if user is in a game.
    /// </summary>
    public bool IsInGame
    {
        get { return _backend.IsInGame; }
    }

    /// <summary>
    /// True if user is in the matchmaker.
    /// </summary>
    public bool InMatchmaker
    {
        get { return _backend.InMatchmaker; }
    }
    
    /// <summary>
    /// True if user is in a private game.
    /// </summary>
    public bool InPrivateGame
    {
        get { return _backend.InPrivateGame; }
    }

    public bool BGMatchmakerEnabled => (_backend.InMatchmaker && !_reconnecting && !_backend.HasMatchStarted);
    
    public float TimeToStart
    {
        get { return _backend.TimeToStart; }
    }

    public bool IsHost
    {
        get { return _backend.IsHost; }
    }
    
    /// <summary>
    /// Returns the index of the host.
    /// </summary>
    public int HostIndex
    {
        get { return _backend.HostIndex; }
    }

    public bool HasMatchStarted
    {
        get { return _backend.HasMatchStarted; }
    }
    
    public bool HasGameStarted
    {
        get { return _backend.HasGameStarted; }
    }
    
    /// <summary>
    /// True if the round turns are simult played.
    /// </summary>
    public bool MatchmakerSimulPlay => _backend.MatchmakerSimulPlay;

    /// <summary>
    /// Gets the amount of card packs from playing 2 player.
    /// </summary>
    public int TwoPlayerCards => _backend.TwoPlayerCards;
    
    /// <summary>
    /// Gets the amount of postcards the user has.
    /// </summary>
    public int Postcard => _backend.Postcard;

    /// <summary>
    ///     Gets the users current elo rating.
    /// </summary>
    public int StatElo => _backend.StatElo;

    /// <summary>
    ///     Gets the users mp season ranking.
    /// </summary>
    public int StatRanking => (_backend.Online ? _backend.StatRanking : _saveFile.OfflineRankingCache);

    /// <summary>
    ///     Gets the users mp season points.
    /// </summary>
    public int StatPoints => (_backend.Online ? _backend.StatPoints : _saveFile.OfflinePointsCache);

    /// <summary>
    ///     Gets the total amount of games the user has played.
    /// </summary>
    public int StatGamesTotal => _backend.StatGamesTotal;
    
    /// <summary>
    ///     Gets the total amount of complete games the user has played.
    /// </summary>
    public int StatGamesFinished => _backend.StatGamesFinished;

    /// <summary>
    ///     Gets the users current total amount of wins.
    /// </summary>
    public int StatWinsTotal => _backend.StatWinsTotal;

    /// <summary>
    ///     Gets the users current wins for the mp season.
    /// </summary>
    public int StatWinsSeason => _backend.StatWinsSeason;

    /// <summary>
    ///     Gets the users current wins streak.
    /// </summary>
    public int StatWinStreak => _backend.StatWinStreak;

    /// <summary>
    ///     Gets the users mp currency stat.
    /// </summary>
    public int StatMPCurrency => _backend.StatMPCurrency;

    /// <summary>
    ///     Gets the users mp time played stat.
    /// </summary>
    public float StatMPTime => _backend.StatMPTime;

    /// <summary>
    ///     Gets the min out of 1000 users total.
    /// </summary>
    public int MaxRankingTotal => _backend.MaxRankingTotal;
    
    /// <summary>
    ///     Gets the min out of 100 users total.
    /// </summary>
    public int MaxRankingBeginner => _backend.MaxRankingBeginner;

    /// <summary>
    ///     Gets the min out of 300 users total.
    /// </summary>
    public int MaxRankingIntermediate => _backend.MaxRankingIntermediate;

    /// <summary>
    ///     Gets the min out of 25 users total.
    /// </summary>
    public int MaxRankingAdvanced => _backend.MaxRankingAdvanced;
    
    /// <summary>
    ///     Gets the max single points to rank up.
    /// </summary>
    public int MaxRankingSingle => _backend.MaxRankingSingle;

    /// <summary>
    ///     Gets the min losing points tp rank down.
    /// </summary>
    public int MaxRankingLose => _backend.MaxRankingLose;

    /// <summary>
    /// Number of points to rank up.
    /// </summary>
    public int PointsToRank => _backend.PointsToRank;

    /// <summary>
    /// The avatar of the rank 1 player
    /// </summary>
    public int Rank1Avatar => _backend.Rank1Avatar;
    
    /// <summary>
    /// The price to watch the paywall ad.
    /// </summary>
    public string PaywallPrice => _backend.PaywallPrice;
    /// <summary>
    /// The regular price to watch the paywall ad.
    /// </summary>
    public string PaywallRegular => _backend.PaywallRegular;
    /// <summary>
    /// The sale price to watch the paywall ad.
    /// </summary>
    public string PaywallSale => _backend.PaywallSale;
    /// <summary>
    /// True if there is a sale for the paywall.
    /// </summary>
    public bool PaywallSaleActive => _backend.PaywallSaleActive;

    /// <summary>
    ///     Checks if there is a platform error and the user is currently
    ///     not logged into the platform. This would mean they have to create
    ///     a PlayFab only account.
    /// </summary>
    public bool HasPlayFabError
    {
        get { return _backend.HasPlayFabError; }
    }

    /// <summary>
    ///     True if there is a photon specific error.
    /// </summary>
    public bool HasPhotonError
    {
        get { return _backend.HasPhotonError; }
    }

    public bool InactivityKick => _backend.InactivityKick;

    /// <summary>
    ///     Returns the users platform error code.
    /// </summary>
    public PlayFabErrorCode PlayFabErrorCode
    {
        get { return _backend.PlayFabErrorCode; }
    }
    /// <summary>
    ///     Returns the users photon error code.
    /// </summary>
    public DisconnectCause PhotonErrorCode
    {
        get { return _backend.PhotonErrorCode; }
    }
    
    /// <summary>
    ///     Returns the users platform error message.
    /// </summary>
    public string PlayFabErrorMessage
    {
        get { return _backend.PlayFabErrorMessage; }
    }
    
    public string PlayerAlias
    {
        get { return PhotonNetwork.playerName; }
        set  { _backend.UpdateDisplayName(value); }
    }

    public string Email
    {
        get { return _backend.ContactEmail ?? string.Empty; }
        set { _backend.UpdateEmail(value); }
    }

    #region BackendEvents

    public void RegisterUser(string name, string email, string password)
    {
        _backend.RegisterUser(name, email, password);
    }

    /// <summary>
    /// Returns true if this check can be bypassed
    /// </summary>
    /// <returns></returns>
    private bool AttemptLogin()
    {
        if (!IsLoggedIn && CanLinkAccount)
        {
            Login(false);
            return false;
        }
        return true;
    }

    public void Login(bool createAccount)
    {
        _platform.LoginToBackendWithPlatform(createAccount);
    }

    public void Login(string email, string password)
    {
        _backend.Login(email, password);
    }

    public void LoginFacebook()
    {
        _backend.LoginWithFacebook();
    }

    public void Logout()
    {
        if (CanLogout)
        {
            UnlinkToPlatform();

            // clears save state on logout to allow reconciliation
            _saveFile.DataVersion = 0u;
            _backend.Logout();
        }
    }

    public void AddCredentials(string email, string password)
    {
        LinkedActionComplete = false;
        _backend.AddCredentials(email, password);
    }

    public void SendAccountRecoveryEmail()
    {
        LinkedActionComplete = false;
        _backend.SendAccountRecoveryEmail();
    }

    public void SendAccountRecoveryEmail(string email)
    {
        LinkedActionComplete = false;
        _backend.SendAccountRecoveryEmail(email);
    }
    
    /// <summary>
    /// Returns true if the current platform is not generic (testing etc.)
    /// </summary>
    public bool CanLinkAccount
    {
        get { return _platform.CanLinkAccount; }
    }
    
    /// <summary>
    /// Returns whether the player is currently allowed to link to Facebook - currently disabled during initial launch
    /// </summary>
    public bool CanLinkToFacebook => false;

    /// <summary>
    /// Returns true if the user's platform account is linked to their backend account.
    /// </summary>
    public bool IsLinked
    {
        get { return _platform.IsLinked; }
    }

    /// <summary>
    /// True if the user has linked to steam.
    /// </summary>
    public bool HasLinkToSteam => _backend.HasLinkToSteam;
    
    /// <summary>
    /// True if the user has linked to ios.
    /// </summary>
    public bool HasLinkToIOS => _backend.HasLinkToIOS;

    /// <summary>
    /// True if the user has linked to android.
    /// </summary>
    public bool HasLinkToAndroid => _backend.HasLinkToAndroid;
    
    /// <summary>
    /// True if the user has linked to facebook.
    /// </summary>
    public bool HasLinkToFacebook => _backend.HasLinkToFacebook;

    /// <summary>
    ///     Returns the users turn time option.
    /// </summary>
    public int OptionTurnTime => _backend.OptionTurnTime;

    /// <summary>
    ///     Returns the users game option; simul play.
    /// </summary>
    public bool OptionsSimulPlay => _backend.OptionsSimulPlay;

    /// <summary>
    ///     Returns the users game option; limited card buying.
    /// </summary>
    public bool OptionsKSCards => _backend.OptionsKSCards;

    /// <summary>
    ///     Returns the users game option; climate change.
    /// </summary>
    public bool OptionsClimate => _backend.OptionsClimate;

    /// <summary>
    ///     Returns the users game option; biome.
    /// </summary>
    public int OptionsBiome => _backend.OptionsBiome;

    /// <summary>
    ///     Returns the users game option; challenge.
    /// </summary>
    public int OptionsChallenge => _backend.OptionsChallenge;

    /// <summary>
    ///     True if the user has found a player.
    /// </summary>
    /// <value>The found player.</value>
    public PlayFabFriend FoundPlayer => _backend.FoundPlayer;

    /// <summary>
    /// Returns the list of user's friends.
    /// </summary>
    public List<PlayFabFriend> Friends => _backend.Friends;

    /// <summary>
    /// Returns the users current invitation.
    /// </summary>
    public PlayFabInvitation CurrentInvitation => _backend.CurrentInvitation;

    /// <summary>
    /// Returns the players invitation that was accepted in the mailbox.
    /// </summary>
    public PlayFabInvitation AcceptedInvitation => _backend.AcceptedInvitation;

    /// <summary>
    /// Returns the players list of declined invitations in the mailbox.
    /// </summary>
    /// <value>The declined invitations.</value>
    public List<string> DeclinedInvitations => _backend.DeclinedInvitations;

    /// <summary>
    /// Returns the players mailbox information and messages.
    /// </summary>
    public PlayFabMailboxes Mailbox => _backend.Mailbox;
    
    /// <summary>
    /// Gets the current inbox for the provided player ID.
    /// </summary>
    /// <returns>The list of messages sent.</returns>
    /// <param name="playFabID">Player FabID.</param>
    public List<PlayFabMessage> GetInbox(string playFabID)
    {
        return _backend.GetInbox(playFabID);
    }
    
    /// <summary>
    /// Gets the list of PlayFab ID's which the user has muted.
    /// </summary>
    /// <value>The mute list.</value>
    public List<string> MuteList => _backend.MuteList;

    public List<PlayFabNewsItem> NewsItems => _backend.NewsItems;
    
    /// <summary>
    /// Adds a player by FabID as a friend.
    /// </summary>
    /// <param name="playFabID">Play fab ID.</param>
    public void AddFriend(string playFabID)
    {
        _backend.AddFriend(playFabID);
    }

    /// <summary>
    /// Removes the provided player as a friend.
    /// </summary>
    /// <param name="playFabID">Play fab ID.</param>
    public void RemoveFriend(string playFabID)
    {
        _backend.RemoveFriend(playFabID);
    }

    /// <summary>
    /// Finds the friend by PlayFab name.
    /// </summary>
    /// <param name="searchName">Find by PlayFab name.</param>
    public void FindFriend(string searchName)
    {
        _backend.FindFriend(searchName);
    }

    /// <summary>
    /// Gets the player's current messages.
    /// </summary>
    /// <param name="playFabID">Player FabID.</param>
    public void GetMessages(string playFabID)
    {
        _backend.GetMessages(playFabID);
    }
    
    /// <summary>
    /// Mutes or unmutes the provides player.
    /// </summary>
    /// <param name="playFabID">Player FabID.</param>
    /// <param name="true">To mute or false to unmute.</param>
    public void MutePlayer(string playFabID, bool mute)
    {
        _backend.MutePlayer(playFabID, mute);
    }

    /// <summary>
    /// Sends the private message to the provided player ID.
    /// </summary>
    /// <param name="playFabID">Play fab ID.</param>
    /// <param name="message">Message to send.</param>
    public void SendPrivateMessage(string playFabID, string message)
    {
        _backend.SendPrivateMessage(playFabID, message);
    }
    
    /// <summary>
    /// Links the steam backend account to a platform account.
    /// </summary>
    public void LinkToPlatform()
    {
        if(CanLinkAccount)
        {
            LinkedActionComplete = false;
            _platform.LinkBackendToPlatform();
        }
    }

    /// <summary>
    /// Unlinks the backend and platform account from one another.
    /// </summary>
    public void UnlinkToPlatform()
    {
        // Unlinking only happens when the platform supports linking and the account is linked.
        if(CanLinkAccount && IsLinked)
        {
            LinkedActionComplete = false;
            _platform.UnlinkBackendToPlatform();
        }
    }

    public void UnlinkSteam()
    {
        LinkedActionComplete = false;
        _backend.UnlinkSteamAccount();
    }

    public void UnlinkiOS()
    {
        LinkedActionComplete = false;
        _backend.UnlinkiOSDeviceID(null);
    }
    
    public void UnlinkAndroid()
    {
        LinkedActionComplete = false;
        _backend.UnlinkAndroidDeviceID(null);
    }

    public void LinkFacebook()
    {
        LinkedActionComplete = false;
        _backend.LinkFacebook();
    }

    public void UnlinkFacebook()
    {
        LinkedActionComplete = false;
        _backend.UnlinkFacebook();
    }

    /// <summary>
    /// True when the action to link/unlink or create has completed.
    /// </summary>
    /// <value><c>true</c> if linked action complete; otherwise, <c>false</c>.</value>
    public bool LinkedActionComplete
    {
        get
        {
            bool isComplete = _linkedActionComplete;
            _linkedActionComplete = false;
            return isComplete;
        }
        private set
        {
            _linkedActionComplete = value;
        }
    }

    /// <summary>
    /// True if the user has successfully set their information.
    /// </summary>
    /// <value><c>true</c> if user information complete; otherwise, <c>false</c>.</value>
    public bool UserInformationComplete
    {
        get
        {
            bool isComplete = _userInfoUpdated;
            _userInfoUpdated = false;
            return isComplete;
        }
        private set
        {
            _userInfoUpdated = value;
        }
    }

    //Multplayer
    /// <summary>
    ///  Gets the player in the matchmaking pool and invites them to play.
    /// </summary>
    public void FindMatch()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        _backend.FindMatch();
    }

    public void RejoinGame()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Set before the backend call so repeated taps see a rejoin already in progress.
        _reconnecting = true; // for the button mash
        _backend.RejoinGame();
    }

    public void LeaveMatch(bool inactive = false)
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        _backend.LeaveMatch(inactive);
    }

    public void RejectRejoinRequest()
    {
        _backend.RejectRejoinRequest();
    }

    /// <summary>
    ///  Send invitation to private game to the list of players provided.
    /// </summary>
    /// <param name="friends">A list of playFabIds of the players to invite.</param>
    public void SendPrivateGameInvite(List<string> friends, List<AIDifficulty> difficulties = null, List<AIPersonality> personalities = null)
    {
        _backend.SendPrivateGameInvite(friends, difficulties, personalities);
    }

    /// <summary>
    ///  Accept a private invitation.
    /// </summary>
    public void AcceptInvitation()
    {
        _backend.AcceptInvitation();
    }

    /// <summary>
    ///  Decline a invitation.
    /// </summary>
    public void DeclineInvitation()
    {
        _backend.DeclineInvitation();
    }

    /// <summary>
    /// Only the host of a private game can start the match; anyone else calling this does nothing.
    /// </summary>
    public void StartMatch()
    {
        if(_backend.InPrivateGame && _backend.IsHost)
        {
            _backend.StartMatch();
        }
    }

    public int PlayersInRoom => _backend.PlayersInRoom;
    
    /// <summary>
    /// Returns the matchmaker id strings.
    /// </summary>
    public List<string> MatchIDs => _backend.MatchIDs;
    
    /// <summary>
    /// Returns the matchmaker name strings.
    /// </summary>
    public List<string> MatchNames => _backend.MatchNames;
    
    /// <summary>
    /// Returns the matchmaker avatar indexes.
    /// </summary>
    public List<int> MatchAvatars => _backend.MatchAvatars;
    
    /// <summary>
    /// Returns the matchmaker color indexes.
    /// </summary>
    public List<int> MatchColors => _backend.MatchColors;

    /// <summary>
    /// The started match's players, in the order every client seats them.
    /// </summary>
    public List<string> MatchSeats => _backend.MatchSeats;

    /// <summary>
    /// The seed of the started match's table, the same on every client.
    /// </summary>
    public int MatchSeed => _backend.MatchSeed;

    /// <summary>
    /// The AIs of the private game's team, which every client seats.
    /// </summary>
    public List<AIDifficulty> MatchAIDifficulties => _backend.MatchAIDifficulties;

    public List<AIPersonality> MatchAIPersonalities => _backend.MatchAIPersonalities;

    /// <summary>
    /// Registers the backend methods to the backend event handler.
    /// </summary>
    public void RegisterBackendMethods()
    {
        _backend.OnRegistered +=  OnBackendAccountRegistered;
        
        _backend.OnLogin += OnBackendAccountLogin;
        _backend.OnLoginSilent += OnBackendAccountLoginSilent;
        
        _backend.OnCredentialsGiven +=  OnBackendCredentialsAdded;
        
        _backend.OnEmailRecoverySent += OnEmailRecoverySent;
        
        _backend.OnLinkedAccount += OnBackendLinkedToPlatform;
        _backend.OnUnlinkedAccount += OnBackendUnlinkedToPlatform;
        
        _backend.OnRetrievedUserData += OnUserDataReceived;
        _backend.OnUserDataUploaded += OnUserDataUploaded;
        _backend.OnUserInformationUpdated += OnUserInformationUpdated;
        
        _backend.OnWeeklyChallengeUpdated += OnWeeklyChallengeUpdated;
        
        _backend.OnJoinMatch += OnJoinMatch;
        _backend.OnCreateMatch += OnCreateMatch;
        
        _backend.OnGameMessage += OnGameMessagesReceived;
        _backend.OnGameMove += OnGameMovesReceived;

        _backend.OnConnectServer += OnConnectResult;
        _backend.OnReconnectMatchResult += OnReconnectMatchResult;
    }

    /// <summary>
    /// Requires a started match. Disabling additionally requires the game to have started, so calls
    /// before that point do nothing.
    /// </summary>
    public void EnableBackendGameEvents()
    {
        if(IsLoggedIn && IsInGame && HasMatchStarted)
        {
        _backend.EnableLocalEvents();
        }
    }

    public void DisableBackendGameEvents()
    {
        if(IsLoggedIn && IsInGame && HasMatchStarted && HasGameStarted)
        {
            _backend.DisableLocalEvents();
        }
    }

    public void OnBackendAccountRegistered()
    {
        
    }

    public void OnBackendAccountLogin()
    {
        LinkToPlatform();
        OnBackendAccountLoginSilent();
    }
    
    /// <summary>
    /// If the server simul-play setting differs from the saved one, the saved copy is updated and
    /// the matchmaker popup is shown again.
    /// </summary>
    public void OnBackendAccountLoginSilent()
    {
        if(MatchmakerSimulPlaySave != MatchmakerSimulPlay)
        {
            MatchmakerSimulPlaySave = MatchmakerSimulPlay;
            MatchmakerDontShow = false;
        }
    }

    public void OnBackendCredentialsAdded()
    {
        LinkedActionComplete = true;
    }

    public void OnEmailRecoverySent()
    {
        LinkedActionComplete = true;
    }

    public void OnBackendLinkedToPlatform()
    {
        LinkedActionComplete = true;
    }
    
    public void OnBackendUnlinkedToPlatform()
    {
        LinkedActionComplete = true;
    }

    /// <summary>
    /// Version 0 on both sides means a brand-new account with no local data, so initial data is
    /// pushed instead of reconciled.
    /// </summary>
    public void OnUserDataReceived(uint newVersion, Dictionary<string, string> serverData)
    {
        if(newVersion == 0u && _saveFile.DataVersion == 0u)
        {
            _backend.SetInitialData();
        }
        else
        {
            // Newer server data also replaces the creature database read before this login.
            if(newVersion > _saveFile.DataVersion)
            {
                CreatureCreatorLocalDatabase = _backend.CreatureCreatorDatabase;
            }
            _saveFile.ReconcileSaveFileWithServer(newVersion, serverData);
            
            // check whether onboarded via name entry on install/logout 
            if(!Onboarded && !string.IsNullOrEmpty(PlayerAlias))
            {
                Onboarded = true;
            }
        }
    }

    public void OnUserDataUploaded(uint newVersion)
    {
        _saveFile.DataVersion = newVersion;
    }

    public void OnUserInformationUpdated()
    {
        UserInformationComplete = true;
    }

    /// <summary>
    /// Only a newer timestamp replaces the stored challenge, so stale or repeated callbacks are
    /// ignored.
    /// </summary>
    public void OnWeeklyChallengeUpdated(DateTime lastUpdate, ChallengeState challenge)
    {
        if(lastUpdate.CompareTo(LastChallengeUpdate) > 0)
        {
            LastChallengeUpdate = lastUpdate;
            WeeklyChallenge = challenge;
        }
    }

    public void OnJoinMatch()
    {
        _reconnecting = false;
    }

    public void OnCreateMatch()
    {
    }
    
    public void OnMatchNotFound()
    {
    }
    
    /// <summary>
    /// Sets the failure flag only when a reconnect was under way and the connect failed; the loop
    /// in CheckMPStateOnDisconnect then waits once more and retries with _reconnecting set back to
    /// true.
    /// </summary>
    public void OnConnectResult(bool result)
    {
        _failedReconnect = (_reconnecting && !result);
        _reconnecting = (_reconnecting && result);
    }
    public void OnReconnectMatchResult(bool result)
    {
        _reconnecting = (_reconnecting && result);
    }

    public List<string> GameMessageSenders => _gameMessageSenders;

    public List<string> GameMessages => _gameMessages;
    
    public void OnGameMessagesReceived(List<string> players, List<string> messages)
    {
        // The received lists are stored as given, so the sender and message lists must stay
        // index-aligned.
        _gameMessageSenders = players;
        _gameMessages = messages;
    }

    /// <summary>
    /// The match's moves so far, as the backend last delivered them.
    /// </summary>
    public List<string> GameMoves => _gameMoves;

    public void OnGameMovesReceived(List<string> moves)
    {
        _gameMoves = moves;
    }

    /// <summary>
    /// Sends the local player's move to the other players in the match.
    /// </summary>
    public void SendGameMove(string move)
    {
        _backend.SendGameMove(move);
    }

    /// <summary>
    ///     Sends a private message to all other players in the match.
    /// </summary>
    /// <param name="message">Message.</param>
    public void SendGameMessage(string message)
    {
        _backend.SendGameMessage(message);
    }

    /// <summary>
    ///     Gathers all previously sent game messages, if any have been sent.
    /// </summary>
    /// <param name="senders">Gets a list of senders playfab Hex ID's as a list of strings.</param>
    /// <param name="messages">Gets a list of messages sent as a list of strings.</param>
    public void GetPreviousGameMessages(out List<string> senders, out List<string> messages)
    {
        // The backend fills the fields, and callers receive those same list references.
        _backend.GetPreviousGameMessages(out _previousGameMessageSenders, out _previousGameMessages);
        senders = _previousGameMessageSenders;
        messages = _previousGameMessages;
    }

    #endregion BackendEvents

    #region EvoEvents

    /// <summary>
    /// Returns true in all cases to match iOS
    /// </summary>
    /// <value>Return true if the game has been unlocked.</value>
    public bool HasPaid 
    {
        get { return true; }
    }

    /// <summary>
    /// Get or set the volume level of the music.
    /// </summary>
    public float MusicVolume
    {
        get { return _saveFile.MusicVolume; }
        set  { _saveFile.MusicVolume = value; }
    }

    /// <summary>
    /// Get or set the volume level of the sound effects.
    /// </summary>
    public float SFXVolume
    {
        get { return _saveFile.SFXVolume; }
        set  { _saveFile.SFXVolume = value; }
    }

    /// <summary>
    /// Get or set the speed of the animations ingame.
    /// </summary>
    public float AnimationSpeed
    {
        get { return _saveFile.AnimationSpeed; }
        set  { _saveFile.AnimationSpeed = value; }
    }

    /// <summary>
    /// Get or set the auto zoom profile for the user.
    /// </summary>
    public AutoZoomProfiles AutoZoom
    {
        get { return _saveFile.AutoZoom; }
        set { _saveFile.AutoZoom = value; }
    }

    /// <summary>
    /// Get or set the single click food card user option.
    /// </summary>
    public bool SingleClickFoodCard
    {
        get { return _saveFile.SingleClickFoodCard; }
        set { _saveFile.SingleClickFoodCard = value; }
    }

    /// <summary>
    ///  Get or set the preference for dynamic plants.
    /// </summary>
    public bool DynamicPlantsEnabled
    {
        get { return _saveFile.DynamicPlantsEnabled; }
        set { _saveFile.DynamicPlantsEnabled = value; }
    }

    /// <summary>
    ///  Get or set the preference for activating chat bubbles.
    /// </summary>
    public bool ChatBubbles
    {
        get { return _saveFile.ChatBubbles; }
        set { _saveFile.ChatBubbles = value; }
    }

    /// <summary>
    ///  Get or set the preference for the onboarding state.
    /// </summary>
    public bool Onboarded
    {
        get { return _saveFile.Onboarded; }
        set { _saveFile.Onboarded = value; }
    }

    /// <summary>
    ///  Get or set the last stored preference for if matchmaker is simul play.
    /// </summary>
    public bool MatchmakerSimulPlaySave
    {
        get { return _saveFile.MatchmakerSimulPlay; }
        set { _saveFile.MatchmakerSimulPlay = value; }
    }

    /// <summary>
    ///  Get or set whether the player has opted out of the matchmaker popup.
    /// </summary>
    public bool MatchmakerDontShow
    {
        get { return _saveFile.MatchmakerDontShow; }
        set { _saveFile.MatchmakerDontShow = value; }
    }

    /// <summary>
    ///  Get or set whether the user wants to reloaded the saved game or not - irrelevant in online.
    /// </summary>
    public bool ReloadSavedGame
    {
        get { return _saveFile.ReloadSavedGame; }
        set { _saveFile.ReloadSavedGame = value; }
    }

    public bool ReloadSavedSequence
    {
        get { return _saveFile.ReloadSavedSequence; }
        // Turning this on also selects the Tutorial sequence type and the saved index. Turning it
        // off sets type None and index -1.
        set 
        {
            _saveFile.ReloadSavedSequence = value;
            // Turn saved selected type state.
            _saveFile.SelectedSequenceType = value ? (int)EvoSequence.SequenceType.Tutorial : (int)EvoSequence.SequenceType.None;
            _saveFile.SelectedSequenceIndex = value ? _saveFile.SavedSequenceIndex : -1;
        }
    }

    /// <summary>
    ///  Get or set the preference for the current selected sequence type.
    /// </summary>
    public EvoSequence.SequenceType SelectedSequenceType
    {
        get { return (EvoSequence.SequenceType)_saveFile.SelectedSequenceType; }
        set { _saveFile.SelectedSequenceType = (int)value; }
    }

    /// <summary>
    ///  Get or set the preference for the current sequence index.
    /// </summary>
    public int SelectedSequenceIndex
    {
        get { return _saveFile.SelectedSequenceIndex; }
        set { _saveFile.SelectedSequenceIndex = value; }
    }

    /// <summary>
    ///  Get or set the preference for the current sequence part.
    /// </summary>
    public int SelectedSequencePart
    {
        get { return _saveFile.SelectedSequencePart; }
        set {_saveFile.SelectedSequencePart = value; }
    }

    /// <summary>
    /// Get or set the preference for the tutorial biome to go back to.
    /// </summary>
    public Biome SelectedBiome
    {
        get { return _saveFile.SelectedBiome; }
        set { _saveFile.SelectedBiome = value; }
    }

    /// <summary>
    ///  Get or set the current campaign mode
    /// </summary>
    public bool SequenceHardMode
    {
        get { return _saveFile.SequenceHardMode; }
        set 
        { 
            _saveFile.SequenceHardMode = value;
            if(IsLoggedIn)
            {
                _backend.UpdateCampaignProgress();
            }
        }
    }

    public int TutorialProgressCached
    {
        get { return _saveFile.TutorialProgressCached; }
        set
        {
            _saveFile.TutorialProgressCached = value;
            // Cached tutorial progress of 3 or more lifts the cached campaign progress to at least
            // 3.
            if(_saveFile.TutorialProgressCached >= 3 && _saveFile.CampaignProgressCached < 3)
            {
                _saveFile.CampaignProgressCached = 3;
            }
        }
    }
    
    public int CampaignProgressCached
    {
        get { return _saveFile.CampaignProgressCached; }
        set
        {
            _saveFile.CampaignProgressCached = value;
            // Cached tutorial progress is kept at least as high as cached campaign progress.
            if(_saveFile.TutorialProgressCached < value)
            {
                _saveFile.TutorialProgressCached = value;
            }
        }
    }
    
    public int SelectedCampaignProgressCached
    {
        get { return _saveFile.SequenceHardMode ? CampaignProgressCached : TutorialProgressCached; }
        set
        {
            if(_saveFile.SequenceHardMode)
            {
                CampaignProgressCached = value;
            }
            else
            {
                TutorialProgressCached = value;
            }
        }
    }

    /// <summary>
    ///  Get or set the preference for the tutorial progress.
    /// </summary>
    public int TutorialProgress
    {
        // While not unlocked, progress reads as at most 11, though the stored value is kept.
        // Example: stored 15 reads as 11.
        get { return (PlatformUnlocked || _saveFile.TutorialProgress < 11) ? _saveFile.TutorialProgress : 11; }
        set
        {
            _saveFile.TutorialProgress = value;
            // Tutorial progress of 4 or more lifts campaign progress to at least 4.
            if(_saveFile.TutorialProgress >= 4 && _saveFile.CampaignProgress < 4) // ensures campaign unlocks properly
            {
                _saveFile.CampaignProgress = 4;
            }
            
            if(IsLoggedIn)
            {
                _backend.UpdateCampaignProgress();
            }
        }
    }
    
    public bool CampaignCompleted
    {
        set
        {
            _saveFile.CampaignCompleted = value;
            if(IsLoggedIn)
            {
                _backend.UpdateCampaignProgress();
            }
        }
        get { return _saveFile.CampaignCompleted; }
    }
    
    public int CampaignHardProgress
    {
        // While not unlocked, progress reads as at most 4.
        get { return PlatformUnlocked || _saveFile.CampaignProgress < 4 ? _saveFile.CampaignProgress : 4; }
        set
        {
            _saveFile.CampaignProgress = value;
            // Hard progress pulls tutorial progress up to match; it never lowers it.
            if(_saveFile.TutorialProgress < value) // ensures tut unlocks properly
            {
                _saveFile.TutorialProgress = value;
            }
            
            if(IsLoggedIn)
            {
                _backend.UpdateCampaignProgress();
            }
        }
    }
    
    public bool HardCampaignCompleted
    {
        set
        {
            _saveFile.HardCampaignCompleted = value;
            if(IsLoggedIn)
            {
                _backend.UpdateCampaignProgress();
            }
        }
        get { return _saveFile.HardCampaignCompleted; }
    }
    
    public int SelectedCampaignProgress
    {
        // Chooses the track by SequenceHardMode: hard reads campaign progress, otherwise tutorial
        // progress.
        get { return _saveFile.SequenceHardMode ? CampaignHardProgress : TutorialProgress; }
        set
        {
            if(_saveFile.SequenceHardMode)
            {
                CampaignHardProgress = value;
            }
            else
            {
                TutorialProgress = value;
            }
        }
    }
    
    public bool SelectedCampaignCompleted
    {
        get { return _saveFile.SequenceHardMode ? HardCampaignCompleted : CampaignCompleted; }
        set
        {
            if(_saveFile.SequenceHardMode)
            {
                HardCampaignCompleted = value;
            }
            else
            {
                CampaignCompleted = value;
            }
        }
    }

    /// <summary>
    ///  Get or set the preference to show the ambush keyword hint.
    /// </summary>
    public int AmbushHint
    {
        get { return _saveFile.AmbushHint; }
        set { _saveFile.AmbushHint = value; }
    }

    /// <summary>
    ///  Get or set the preference to show the burrowing keyword hint.
    /// </summary>
    public int BurrowingHint
    {
        get { return _saveFile.BurrowingHint; }
        set { _saveFile.BurrowingHint = value; }
    }

    /// <summary>
    ///  Get or set the preference to show the carnivore keyword hint.
    /// </summary>
    public int CarnivoreHint
    {
        get { return _saveFile.CarnivoreHint; }
        set { _saveFile.CarnivoreHint = value; }
    }

    /// <summary>
    ///  Get or set the preference to show the climbing keyword hint.
    /// </summary>
    public int ClimbingHint
    {
        get { return _saveFile.ClimbingHint; }
        set { _saveFile.ClimbingHint = value; }
    }

    /// <summary>
    ///  Get or set the preference to show the cooperation keyword hint.
    /// </summary>
    public int CooperationHint
    {
        get { return _saveFile.CooperationHint; }
        set { _saveFile.CooperationHint = value; }
    }

    /// <summary>
    ///  Get or set the preference to show the defensive herding keyword hint.
    /// </summary>
    public int DefensiveHerdingHint
    {
        get { return _saveFile.DefensiveHerdingHint; }
        set { _saveFile.DefensiveHerdingHint = value; }
    }

    /// <summary>
    ///  Get or set the preference to show the fat tissue keyword hint.
    /// </summary>
    public int FatTissueHint
    {
        get { return _saveFile.FatTissueHint; }
        set { _saveFile.FatTissueHint = value; }
    }

    /// <summary>
    ///  Get or set the preference to show the fertile keyword hint.
    /// </summary>
    public int FertileHint
    {
        get { return _saveFile.FertileHint; }
        set { _saveFile.FertileHint = value; }
    }

    /// <summary>
    ///  Get or set the preference to show the foraging keyword hint.
    /// </summary>
    public int ForagingHint
    {
        get { return _saveFile.ForagingHint; }
        set { _saveFile.ForagingHint = value; }
    }

    /// <summary>
    ///  Get or set the preference to show the hard shell keyword hint.
    /// </summary>
    public int HardShellHint
    {
        get { return _saveFile.HardShellHint; }
        set { _saveFile.HardShellHint = value; }
    }

    /// <summary>
    ///  Get or set the preference to show the horns keyword hint.
    /// </summary>
    public int HornsHint
    {
        get { return _saveFile.HornsHint; }
        set { _saveFile.HornsHint = value; }
    }

    /// <summary>
    ///  Get or set the preference to show the intelligence keyword hint.
    /// </summary>
    public int IntelligenceHint
    {
        get { return _saveFile.IntelligenceHint; }
        set { _saveFile.IntelligenceHint = value; }
    }

    /// <summary>
    ///  Get or set the preference to show the long neck hint.
    /// </summary>
    public int LongNeckHint
    {
        get { return _saveFile.LongNeckHint; }
        set { _saveFile.LongNeckHint = value; }
    }

    /// <summary>
    ///  Get or set the preference to show the pack hunter hint.
    /// </summary>
    public int PackHuntingHint
    {
        get { return _saveFile.PackHuntingHint; }
        set { _saveFile.PackHuntingHint = value; }
    }

    /// <summary>
    ///  Get or set the preference to show the scavenger hint.
    /// </summary>
    public int ScavengerHint
    {
        get { return _saveFile.ScavengerHint; }
        set { _saveFile.ScavengerHint = value; }
    }

    /// <summary>
    ///  Get or set the preference to show the symbiosis hint.
    /// </summary>
    public int SymbiosisHint
    {
        get { return _saveFile.SymbiosisHint; }
        set { _saveFile.SymbiosisHint = value; }
    }

    /// <summary>
    ///  Get or set the preference to show the warning call hint.
    /// </summary>
    public int WarningCallHint
    {
        get { return _saveFile.WarningCallHint; }
        set { _saveFile.WarningCallHint = value; }
    }

    /// <summary>
    ///  Get or set the preference for the last challenge update.
    /// </summary>
    public DateTime LastChallengeUpdate
    {
        get { return _saveFile.LastChallengeUpdate; }
        set { _saveFile.LastChallengeUpdate = value; }
    }
    
    /// <summary>
    ///  Get or set the preference for the current weekly challenge.
    /// </summary>
    public ChallengeState WeeklyChallenge
    {
        get { return _saveFile.WeeklyChallenge; }
        set { _saveFile.WeeklyChallenge = value; }
    }

    /// <summary>
    /// Current session / game challenge
    /// </summary>
    public ChallengeState CurrentChallenge { get; set; }

    /// <summary>
    /// Writes both values, then a single backend update.
    /// </summary>
    public void UpdateSpeciesAvatar(int selectedAvatar, int selectedColor)
    {
        _saveFile.SelectedAvatar = selectedAvatar;
        _saveFile.SelectedAvatarColor = selectedColor;
        
        if(IsLoggedIn)
        {
            _backend.UpdateAvatarData();
        }
    }

    /// <summary>
    ///  Get or set the preference for the currently selected species avatar.
    /// </summary>
    public int SelectedAvatar
    {
        get { return _saveFile.SelectedAvatar; }
        set 
        { 
            _saveFile.SelectedAvatar = value;
        }
    }

    public int SelectedAvatarColor
    {
        get { return _saveFile.SelectedAvatarColor; }
        set { _saveFile.SelectedAvatarColor = value; }
    }
        
    /// <summary>
    ///  Get or set the preference for the currently selected player avatar.
    /// </summary>
    public int ProfilePicture
    {
        get { return _saveFile.ProfilePicture; }
        set 
        { 
            _saveFile.ProfilePicture = value;
            
            if(IsLoggedIn)
            {
                _backend.UpdateAvatarData();
            }
        }
    }
    
    public int ProfileColor
    {
        get { return _saveFile.ProfileColor;  }
        set  
        { 
            _saveFile.ProfileColor = value;
            
            if(IsLoggedIn)
            {
                _backend.UpdateAvatarData();
            }
        }
    }

    /// <summary>
    /// Stored on the server only while logged in; offline changes are dropped.
    /// </summary>
    public void SetCustomPlayerSettings(int turnTime, bool simulPlay, bool ksCards, bool climate, int biome, int challenge)
    {
        if(IsLoggedIn)
        {
            // Set the player's custom settings to cloud storage for later retrieval 
            Dictionary<string, string> dataToSet = new Dictionary<string, string>()
            {
                { "turn_time", turnTime.ToString() },
                { "simul_play", simulPlay.ToString() },
                { "ks_cards", ksCards.ToString() },
                { "climate", climate.ToString() },
                { "biome", biome.ToString() },
                { "challenge", challenge.ToString() }
            };
            
            _backend.UpdatePlayerData(dataToSet);
        }
    }

    /// <summary>
    ///  Returns if the selected avatar has been unlocked by the player.
    /// </summary>
    public bool IsAvatarUnlocked(int avatarIndex)
    {
        return _saveFile.IsAvatarUnlocked(avatarIndex);
    }
    
    public void UnlockAvatar(int avatarIndex)
    {
        _saveFile.UnlockAvatar(avatarIndex);
    }

    public List<int> GetRandomAvatars(List<int> selectedAvatars, int numToAdd)
    {
        return _saveFile.GetRandomAvatars(selectedAvatars, numToAdd);
    }

    public int UnlockedAvatarCount
    {
        get
        {
            return _saveFile.UnlockedAvatarCount;
        }
    }

    public bool AutoUpdateAvatar
    {
        get
        {
            return _saveFile.AutoUpdateAvatar;
        }
        set
        {
            _saveFile.AutoUpdateAvatar = value;
        }
    }

    /// <summary>
    ///  Get or set the preference for the currently selected species skin.
    /// </summary>
    public bool GoldenSpeciesSkin
    {
        get { return _saveFile.GoldenSpeciesSkin; }
        set { _saveFile.GoldenSpeciesSkin = value; }
    }
    
    /// <summary>
    /// Returns if the selected AI personality has been unlocked by the player.
    /// </summary>
    /// <returns><c>true</c>, if ai personality unlocked was ised, <c>false</c> otherwise.</returns>
    /// <param name="personality">AI Personality.</param>
    public bool IsAIPersonalityUnlocked(AIPersonality personality)
    {
        return _saveFile.IsAIPersonalityUnlocked(personality);
    }
    
    public void UnlockPersonality(AIPersonality personality)
    {
        _saveFile.UnlockPersonality(personality);
    }

    public bool HasSavedGame => _saveFile.HasSavedGame;

    /// <summary>
    ///  Saves the current game.
    /// </summary>
    /// <value>The game.</value>
    public string SavedGame
    {
        get { return _saveFile.SavedGame; }
        set { _saveFile.SavedGame = value; }
    }

    public bool HasSavedSequence => _saveFile.HasSavedSequence;

    /// <summary>
    ///  Saves the current sequence.
    /// </summary>
    public string SavedSequence
    {
        get { return _saveFile.SavedSequence; }
        set { _saveFile.SavedSequence = value; }
    }

    /// <summary>
    ///  Saves the current selected sequence index.
    /// </summary>
    public int SavedSequenceIndex
    {
        get { return _saveFile.SavedSequenceIndex; }
        set { _saveFile.SavedSequenceIndex = value; }
    }

    public string SavedHistory
    {
        get { return _saveFile.SavedHistory; }
        set { _saveFile.SavedHistory = value; }
    }
    
    /// <summary>
    /// Gets the list of all news item IDs that were read.
    /// </summary>
    public List<int> ReadNews
    {
        get { return _saveFile.ReadNews; }
        set { _saveFile.ReadNews = value; }
    }
    
    /// <summary>
    /// Marks the provided news ID's as already read.
    /// </summary>
    /// <param name="id"></param>
    public void MarkAsReadNews(int id)
    {
        _saveFile.MarkAsReadNews(id);
    }

    /// <summary>
    /// Gets or sets whether we are currently using offline data.
    /// </summary>
    public bool OfflineDisplayName
    {
        get { return _saveFile.OfflineDisplayName; }
        set { _saveFile.OfflineDisplayName = value; }
    }

    /// <summary>
    /// Gets or sets the current display name cache. Only used internally.
    /// </summary>
    public string OfflineDisplayNameCache
    {
        get { return _saveFile.DisplayNameCache; }
        set { _saveFile.DisplayNameCache = value; }
    }

    /// <summary>
    /// Gets or sets whether we are currently using offline data.
    /// </summary>
    public bool OfflineEmail
    {
        get { return _saveFile.OfflineEmail; }
        set { _saveFile.OfflineEmail = value; }
    }

    /// <summary>
    /// Gets or sets the current email address cache. Only used internally.
    /// </summary>
    public string OfflineEmailCache
    {
        get { return _saveFile.EmailCache; }
        set { _saveFile.EmailCache = value; }
    }
    
    /// <summary>
    /// Gets or sets whether we are currently using offline data.
    /// </summary>
    public bool OfflineRanking
    {
        get { return _saveFile.OfflineRanking; }
        set { _saveFile.OfflineRanking = value; }
    }
    
    /// <summary>
    /// Gets or sets whether we are currently using offline data.
    /// </summary>
    public bool OfflineCreature
    {
        get { return _saveFile.OfflineCreature; }
        set { _saveFile.OfflineCreature = value; }
    }
    
    /// <summary>
    /// Gets or sets the current creature cache. Only used internally.
    /// </summary>
    public string OfflineCreatureCache
    {
        get { return _saveFile.CreatureCache; }
        set { _saveFile.CreatureCache = value; }
    }
    
    /// <summary>
    /// Gets or sets whether we are currently using offline data.
    /// </summary>
    public bool OfflineAvatar
    {
        get { return _saveFile.OfflineAvatar; }
        set { _saveFile.OfflineAvatar = value; }
    }

    /// <summary>
    /// Gets or sets whether we are currently using offline data.
    /// </summary>
    public bool OfflineCampaign
    {
        get { return _saveFile.OfflineCampaign; }
        set { _saveFile.OfflineCampaign = value; }
    }

    /// <summary>
    /// Gets or sets if the user has officially done the campaign.
    /// </summary>
    public bool OfflineCampaignCache
    {
        get { return _saveFile.CampaignFinished; }
        set { _saveFile.CampaignFinished = value; }
    }

    /// <summary>
    /// Gets or sets whether we are currently using offline data.
    /// </summary>
    public bool OfflineMute
    {
        get { return _saveFile.OfflineMute; }
        set { _saveFile.OfflineMute = value; }
    }

    /// <summary>
    /// Gets or sets the list of muted users cached. Only used internally.
    /// </summary>
    public List<string> OfflineMuteCache => _saveFile.OfflineMuteCache;

    /// <summary>
    /// Gets or sets if we are offline in social.
    /// </summary>
    public bool OfflineMessage
    {
        get { return _saveFile.OfflineMessage; }
        set { _saveFile.OfflineMessage = value; }
    }

    /// <summary>
    /// Gets or sets whether we are currently using offline data.
    /// </summary>
    public bool OfflineAddFriend
    {
        get { return _saveFile.OfflineAddFriend; }
        set { _saveFile.OfflineAddFriend = value; }
    }

    /// <summary>
    /// Gets the list of added friends cached. Only used internally.
    /// </summary>
    public List<string> OfflineAddFriendCache => _saveFile.OfflineAddFriendCache;

    /// <summary>
    /// Gets or sets whether we are currently using offline data.
    /// </summary>
    public bool OfflineRemoveFriend
    {
        get { return _saveFile.OfflineRemoveFriend; }
        set { _saveFile.OfflineRemoveFriend = value; }
    }

    /// <summary>
    /// Gets the list of removed friends cached. Only used internally.
    /// </summary>
    public List<string> OfflineRemoveFriendCache => _saveFile.OfflineRemoveFriendCache;

    /// <summary>
    /// Gets the list of last offline games played. Only used internally.
    /// </summary>
    public List<GameResultState> OfflineGamesCache => _saveFile.OfflineGamesCache;

    /// <summary>
    /// Ranking offline cache
    /// </summary>
    public int OfflineRankingCache
    {
        get { return _saveFile.OfflineRankingCache; }
        set { _saveFile.OfflineRankingCache = value; }
    }

    /// <summary>
    /// Points offline cache
    /// </summary>
    public int OfflinePointsCache
    {
        get { return _saveFile.OfflinePointsCache; }
        set { _saveFile.OfflinePointsCache = value; }
    }

    /// <summary>
    ///  Get or set the AI deck data.
    /// </summary>
    public string SelectedDeck
    {
        get { return _saveFile.SelectedDeck; }
        set {_saveFile.SelectedDeck = value; }
    }
    
    public int AICount => _saveFile.AICount;

    public AIDifficulty GetAIDifficulty(int index)
    {
        return _saveFile.GetAIDifficulty(index);
    }
    
    public AIPersonality GetAIPersonality(int index)
    {
        return _saveFile.GetAIPersonality(index);
    }

    public void AddAI(AIDifficulty difficulty, AIPersonality type)
    {
        _saveFile.AddAI(difficulty, type);
    }
    
    public void ReplaceAI(int index, AIDifficulty difficulty, AIPersonality type)
    {
        _saveFile.ReplaceAI(index, difficulty, type);
    }

    public void RemoveAI(int index)
    {
        _saveFile.RemoveAI(index);
    }
    #endregion

    #region GameEvents

    public void OnRegisterSPGame(GameResultState resultState)
    {
        if(IsLoggedIn)
        {
            _backend.OnRegisterSPGame(resultState);
        }
    }

    /// <summary>
    /// Saves creature data to the local database and saves changes to the server.
    /// </summary>
    /// <param name="updatedDatabase"></param>
    public void UpdateCreatureCreatorUnlockData(CreatureCreatorDatabase updatedDatabase)
    {
        CreatureCreatorDatabase = updatedDatabase;
    }

    #endregion

    #region PlatformEvents

    /// <summary>
    ///     Starts an transaction to buy the game on Apple/Google.
    /// </summary>
    public void InitiateGameUnlock()
    {
        _platform.InitiateGameUnlock();
    }

    /// <summary>
    /// True if the platform unlock action has completed.
    /// </summary>
    /// <value><c>true</c> if unlock action complete; otherwise, <c>false</c>.</value>
    public bool UnlockActionComplete
    {
        get
        {
            bool oldBool = _unlockActionComplete;
            _unlockActionComplete = false;
            return oldBool;
        }
        private set
        {
            _unlockActionComplete = value;
        }
    }

    public void OnUnlockComplete()
    {
        UnlockActionComplete = true;
    }
    
    public void OnUnlockError()
    {
        UnlockActionComplete = true;
    }

    
    /// <summary>
    /// Gets the initial unlock purchase price.
    /// </summary>
    /// <value>The unlock price.</value>
    public string UnlockPrice
    {
        get { return _platform.UnlockPrice; }
    }

    /// <summary>
	/// True is the user can restore their IAP
	/// </summary>
	public bool CanRestoreTransactions
	{
        get { return _platform.CanRestoreTransactions; }
	}

    /// <summary>
    /// Instructs the IAP platform we would like to restore any transactions we have already completed.
    /// </summary>
    public void RestoreTransactions()
    {
        // Restore only runs when the platform allows it.
        if(_platform.CanRestoreTransactions)
        {
            _platform.RestoreTransactions();
        }
    }

    #endregion

    #region Android Resolution

    /// <summary>
    /// Below 1280×720 the current resolution is used as is. Otherwise the size is picked from the
    /// native aspect ratio rounded to two places. Example: 2340/1080 = 2.1666… rounds to 2.17,
    /// giving 1560×720. Unmatched ratios, such as 1.78, fall back to 1280×720.
    /// </summary>
    private Vector2 GetHDResolutionForAndroid()
    {
        Vector2 originalResolution = new Vector2(1280, 720);

        // Resolution lower than 1280 x 720 on low end mobile, then return the original with size change
        if (Screen.currentResolution.width < originalResolution.x || Screen.currentResolution.height < originalResolution.y)
        {
            return new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
        }
        
        // Calculate ratio to calculate a fit to set off of 1280
        float deviceRatio = (float)PlayerPrefs.GetInt("NativeWidth") / PlayerPrefs.GetInt ("NativeHeight");
        float deviceRatioRounded = (float)Math.Round (deviceRatio, 2);

        if (deviceRatioRounded == 1.33f) //4:3 - Should not need large upscale, maybe offer as an option 1280x719
        {
            return new Vector2 (1280, 962);
        }
        
        if (deviceRatioRounded == 1.50f) // 3:2 - Can use 1080, will need slightly more upscale
        {
            return new Vector2 (1080, 768);
        }

        if (deviceRatioRounded == 1.6f) // 16:10 = 1280, 800
        {
            return new Vector2 (1280, 800);
        }

        if (deviceRatioRounded == 1.67f) // 5:3 = 1280 , 768
        {
            return new Vector2 (1280, 768);
        }

        if (deviceRatioRounded == 2.00f) //2:1 - Good Example is iPhoneX/XS/XR with (native on iphone 6s/7/8 is 1.78f 16:9, in case they use screen mode, lets allow also at 1.78f)
        {
            return new Vector2 (1440, 720);
        }

        if (deviceRatioRounded == 2.06f) //2:1 - iPhoneObscure
        {
            return new Vector2 (1480, 720);
        }
        if (deviceRatioRounded == 2.11f) //2.11:1 - Some old Android device
        {
            return new Vector2 (1520, 720);
        }
        if (deviceRatioRounded == 2.17f) //2.17:1 - Some quirky Android device
        {
            return new Vector2 (1560, 720);
        }
        if (deviceRatioRounded == 1.90f) // 8:5 - old android is  1280 x 720
        {
            return new Vector2 (1368, 720);
        }

        return originalResolution;
    }

    /// <summary>
    /// Quality 0 uses a reduced HD size. Levels 1 and 2 use the native size. Other levels leave the
    /// resolution as it is.
    /// </summary>
    public void AdjustAndroidResolutionBasedOnQualitySetting(int qualitySetting)
    {
        if(qualitySetting == 0)
        {
            // Low choice selected - Use HD resolution based on native
            Vector2 optimalResolution = GetHDResolutionForAndroid();
            Screen.SetResolution ((int)optimalResolution.x, (int)optimalResolution.y, true);
        }
        else if (qualitySetting == 2 || qualitySetting == 1)
        {
            //if user sets medium or high on lesser spec devices, some of these will run at the HD resolution anyway
            Screen.SetResolution (PlayerPrefs.GetInt("NativeWidth"), PlayerPrefs.GetInt("NativeHeight"), true);
        }
    }

    #endregion
}
