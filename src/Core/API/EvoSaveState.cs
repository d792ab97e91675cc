/*
 * Keeps the player's settings, progress, caches and AI line-up in one object that Load builds from
 * the JSON file or creates fresh, and that writes itself back whole through Save after each
 * change. Plain values pass through property setters that call Save. The avatar, personality, news
 * and AI lists change only through methods that skip duplicates, or that keep the two AI lists in
 * step, before saving. ReconcileSaveFileWithServer maps server key strings onto those same setters
 * by reflection, so each server value is written through the usual path. It raises DataVersion
 * last, so the same data version is not applied twice.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Evo;
using UnityEngine;

namespace Core.API
{
    /// <summary>
    /// The player's local save, kept as JSON under Application.persistentDataPath. Every setter
    /// writes the file at once, so nothing needs saving by hand; the cache lists are changed in
    /// place and reach the file with the next write.
    /// </summary>
    [Serializable]
    public class EvoSaveState
    {
        /// <summary>
        /// Load only looks for this name, so changing it makes existing installs start from a new
        /// save.
        /// </summary>
        private const string FILE_NAME = "EvoSaveState.json";

        /// <summary>
        /// JsonUtility writes and reads these private fields by their names, so renaming one drops
        /// that value from existing files on load. A save made by new EvoSaveState starts at the
        /// initializers: volumes and animation speed at 1, with dynamic plants, chat bubbles and
        /// avatar auto-update turned on.
        /// </summary>
        [SerializeField] private float _musicVolume = 1f;
        [SerializeField] private float _sfxVolume = 1f;
        [SerializeField] private float _animationSpeed = 1f;
        [SerializeField] private AutoZoomProfiles _autoZoom;
        [SerializeField] private bool _singleClickFoodCard;
        [SerializeField] private bool _dynamicPlantsEnabled = true;
        [SerializeField] private bool _chatBubbles = true;
        [SerializeField] private bool _onboarded;
        [SerializeField] private bool _campaignOnboarded;
        [SerializeField] private bool _matchmakerSimulPlay;
        [SerializeField] private bool _matchmakerDontShow;
        [SerializeField] private bool _reloadSavedGame;
        [SerializeField] private bool _reloadSavedSequence;
        [SerializeField] private int _selectedSequenceType;
        [SerializeField] private int _selectedSequenceIndex;
        [SerializeField] private int _selectedSequencePart;
        [SerializeField] private Biome _selectedBiome;
        [SerializeField] private bool _sequenceHardMode;
        [SerializeField] private int _tutorialProgress;
        [SerializeField] private int _tutorialProgressCached;
        [SerializeField] private int _campaignProgress;
        [SerializeField] private int _campaignProgressCached;
        [SerializeField] private bool _campaignCompleted;
        [SerializeField] private bool _hardCampaignCompleted;
        [SerializeField] private bool _campaignFinished;
        [SerializeField] private int _ambushHint;
        [SerializeField] private int _burrowingHint;
        [SerializeField] private int _carnivoreHint;
        [SerializeField] private int _climbingHint;
        [SerializeField] private int _cooperationHint;
        [SerializeField] private int _defensiveHerdingHint;
        [SerializeField] private int _fatTissueHint;
        [SerializeField] private int _fertileHint;
        [SerializeField] private int _foragingHint;
        [SerializeField] private int _hardShellHint;
        [SerializeField] private int _hornsHint;
        [SerializeField] private int _intelligenceHint;
        [SerializeField] private int _longNeckHint;
        [SerializeField] private int _packHuntingHint;
        [SerializeField] private int _scavengerHint;
        [SerializeField] private int _symbiosisHint;
        [SerializeField] private int _warningCallHint;
        [SerializeField] private ChallengeState _weeklyChallenge;
        [SerializeField] private int _selectedAvatar;
        [SerializeField] private int _selectedAvatarColor;
        [SerializeField] private int _profilePicture;
        [SerializeField] private int _profileColor;
        [SerializeField] private bool _autoUpdateAvatar = true;
        [SerializeField] private bool _goldenSpeciesSkin;
        [SerializeField] private string _savedGame;
        [SerializeField] private string _savedSequence;
        [SerializeField] private int _savedSequenceIndex;
        [SerializeField] private string _savedHistory;
        [SerializeField] private List<int> _readNews = new List<int>();
        [SerializeField] private bool _offlineDisplayName;
        [SerializeField] private string _displayNameCache;
        [SerializeField] private bool _offlineEmail;
        [SerializeField] private string _emailCache;
        [SerializeField] private bool _offlineRanking;
        [SerializeField] private int _offlineRankingCache;
        [SerializeField] private int _offlinePointsCache;
        [SerializeField] private bool _offlineCreature;
        [SerializeField] private string _creatureCache;
        [SerializeField] private string _creatureCreatorDatabase;
        [SerializeField] private bool _offlineAvatar;
        [SerializeField] private bool _offlineCampaign;
        [SerializeField] private bool _offlineMute;
        [SerializeField] private bool _offlineMessage;
        [SerializeField] private bool _offlineAddFriend;
        [SerializeField] private bool _offlineRemoveFriend;
        [SerializeField] private string _selectedDeck;
        /// <summary>
        /// Compared with the server's version in ReconcileSaveFileWithServer. It is 0 on a new
        /// save, so a server version of 1 or more is applied.
        /// </summary>
        [SerializeField] private uint _dataVersion;
        /// <summary>
        /// Held as DateTime.Ticks. The LastReviewRequested and LastChallengeUpdate properties
        /// convert both ways, and 0 reads back as DateTime.MinValue.
        /// </summary>
        [SerializeField] private long _lastReviewRequested;
        [SerializeField] private long _lastChallengeUpdate;
        /// <summary>
        /// A new save has avatar 0 unlocked, so UnlockedAvatarCount starts at 1 and
        /// GetRandomAvatars has at least one choice.
        /// </summary>
        [SerializeField] private List<int> _unlockedAvatars = new List<int>() { 0 };
        /// <summary>
        /// Balanced is the one personality unlocked on a new save.
        /// </summary>
        [SerializeField] private List<AIPersonality> _unlockedPersonalities = new List<AIPersonality>() { AIPersonality.Balanced };
        /// <summary>
        /// Parallel with _aiPersonalities: index i of both lists together describes one AI. AddAI,
        /// ReplaceAI and RemoveAI change both lists each time, so their counts stay equal.
        /// </summary>
        [SerializeField] private List<AIDifficulty> _aiDifficulties = new List<AIDifficulty>();
        [SerializeField] private List<AIPersonality> _aiPersonalities = new List<AIPersonality>();
        /// <summary>
        /// These caches have no setters, so the list objects are never replaced and any reference
        /// handed out stays the live list.
        /// </summary>
        [SerializeField] private List<string> _offlineMuteCache = new List<string>();
        [SerializeField] private List<string> _offlineAddFriendCache = new List<string>();
        [SerializeField] private List<string> _offlineRemoveFriendCache = new List<string>();
        [SerializeField] private List<GameResultState> _offlineGamesCache = new List<GameResultState>();

        /// <summary>
        /// Rebuilt on each access from Application.persistentDataPath, the per-platform writable
        /// folder Unity provides.
        /// </summary>
        private static string FilePath => Path.Combine(Application.persistentDataPath, FILE_NAME);

        public static bool DoesSaveFileExist => File.Exists(FilePath);

        /// <summary>
        /// Reads the save file, or starts a new save when there is none.
        /// </summary>
        public static EvoSaveState Load()
        {
            // With no file, the object comes from the field initializers; with a file, the fields
            // are taken from the JSON. Nothing here catches read or parse errors, so they reach
            // the caller.
            return DoesSaveFileExist ? JsonUtility.FromJson<EvoSaveState>(File.ReadAllText(FilePath)) : new EvoSaveState();
        }

        private void Save()
        {
            // Serializes the whole object and replaces the file each time, so every change costs a
            // full write of all fields and caches.
            File.WriteAllText(FilePath, JsonUtility.ToJson(this));
        }

        /// <summary>
        /// Every setter stores the value and then calls Save, even when the value is unchanged, so
        /// setting five properties in a row writes the file five times. Getters only read fields.
        /// </summary>
        public float MusicVolume { get => _musicVolume; set { _musicVolume = value; Save(); } }
        public float SFXVolume { get => _sfxVolume; set { _sfxVolume = value; Save(); } }
        public float AnimationSpeed { get => _animationSpeed; set { _animationSpeed = value; Save(); } }
        public AutoZoomProfiles AutoZoom { get => _autoZoom; set { _autoZoom = value; Save(); } }
        public bool SingleClickFoodCard { get => _singleClickFoodCard; set { _singleClickFoodCard = value; Save(); } }
        public bool DynamicPlantsEnabled { get => _dynamicPlantsEnabled; set { _dynamicPlantsEnabled = value; Save(); } }
        public bool ChatBubbles { get => _chatBubbles; set { _chatBubbles = value; Save(); } }
        public bool Onboarded { get => _onboarded; set { _onboarded = value; Save(); } }
        public bool CampaignOnboarded { get => _campaignOnboarded; set { _campaignOnboarded = value; Save(); } }
        public bool MatchmakerSimulPlay { get => _matchmakerSimulPlay; set { _matchmakerSimulPlay = value; Save(); } }
        public bool MatchmakerDontShow { get => _matchmakerDontShow; set { _matchmakerDontShow = value; Save(); } }
        public bool ReloadSavedGame { get => _reloadSavedGame; set { _reloadSavedGame = value; Save(); } }
        public bool ReloadSavedSequence { get => _reloadSavedSequence; set { _reloadSavedSequence = value; Save(); } }
        public int SelectedSequenceType { get => _selectedSequenceType; set { _selectedSequenceType = value; Save(); } }
        public int SelectedSequenceIndex { get => _selectedSequenceIndex; set { _selectedSequenceIndex = value; Save(); } }
        public int SelectedSequencePart { get => _selectedSequencePart; set { _selectedSequencePart = value; Save(); } }
        public Biome SelectedBiome { get => _selectedBiome; set { _selectedBiome = value; Save(); } }
        public bool SequenceHardMode { get => _sequenceHardMode; set { _sequenceHardMode = value; Save(); } }
        public int TutorialProgress { get => _tutorialProgress; set { _tutorialProgress = value; Save(); } }
        public int TutorialProgressCached { get => _tutorialProgressCached; set { _tutorialProgressCached = value; Save(); } }
        public int CampaignProgress { get => _campaignProgress; set { _campaignProgress = value; Save(); } }
        public int CampaignProgressCached { get => _campaignProgressCached; set { _campaignProgressCached = value; Save(); } }
        public bool CampaignCompleted { get => _campaignCompleted; set { _campaignCompleted = value; Save(); } }
        public bool HardCampaignCompleted { get => _hardCampaignCompleted; set { _hardCampaignCompleted = value; Save(); } }
        public bool CampaignFinished { get => _campaignFinished; set { _campaignFinished = value; Save(); } }
        public int AmbushHint { get => _ambushHint; set { _ambushHint = value; Save(); } }
        public int BurrowingHint { get => _burrowingHint; set { _burrowingHint = value; Save(); } }
        public int CarnivoreHint { get => _carnivoreHint; set { _carnivoreHint = value; Save(); } }
        public int ClimbingHint { get => _climbingHint; set { _climbingHint = value; Save(); } }
        public int CooperationHint { get => _cooperationHint; set { _cooperationHint = value; Save(); } }
        public int DefensiveHerdingHint { get => _defensiveHerdingHint; set { _defensiveHerdingHint = value; Save(); } }
        public int FatTissueHint { get => _fatTissueHint; set { _fatTissueHint = value; Save(); } }
        public int FertileHint { get => _fertileHint; set { _fertileHint = value; Save(); } }
        public int ForagingHint { get => _foragingHint; set { _foragingHint = value; Save(); } }
        public int HardShellHint { get => _hardShellHint; set { _hardShellHint = value; Save(); } }
        public int HornsHint { get => _hornsHint; set { _hornsHint = value; Save(); } }
        public int IntelligenceHint { get => _intelligenceHint; set { _intelligenceHint = value; Save(); } }
        public int LongNeckHint { get => _longNeckHint; set { _longNeckHint = value; Save(); } }
        public int PackHuntingHint { get => _packHuntingHint; set { _packHuntingHint = value; Save(); } }
        public int ScavengerHint { get => _scavengerHint; set { _scavengerHint = value; Save(); } }
        public int SymbiosisHint { get => _symbiosisHint; set { _symbiosisHint = value; Save(); } }
        public int WarningCallHint { get => _warningCallHint; set { _warningCallHint = value; Save(); } }
        public ChallengeState WeeklyChallenge { get => _weeklyChallenge; set { _weeklyChallenge = value; Save(); } }
        public int SelectedAvatar { get => _selectedAvatar; set { _selectedAvatar = value; Save(); } }
        public int SelectedAvatarColor { get => _selectedAvatarColor; set { _selectedAvatarColor = value; Save(); } }
        public int ProfilePicture { get => _profilePicture; set { _profilePicture = value; Save(); } }
        public int ProfileColor { get => _profileColor; set { _profileColor = value; Save(); } }
        public bool AutoUpdateAvatar { get => _autoUpdateAvatar; set { _autoUpdateAvatar = value; Save(); } }
        public bool GoldenSpeciesSkin { get => _goldenSpeciesSkin; set { _goldenSpeciesSkin = value; Save(); } }
        public string SavedGame { get => _savedGame; set { _savedGame = value; Save(); } }
        public string SavedSequence { get => _savedSequence; set { _savedSequence = value; Save(); } }
        public int SavedSequenceIndex { get => _savedSequenceIndex; set { _savedSequenceIndex = value; Save(); } }
        public string SavedHistory { get => _savedHistory; set { _savedHistory = value; Save(); } }
        /// <summary>
        /// Assigning a new list saves, but adding through the returned list does not;
        /// MarkAsReadNews is the method that adds and saves.
        /// </summary>
        public List<int> ReadNews { get => _readNews; set { _readNews = value; Save(); } }
        public bool OfflineDisplayName { get => _offlineDisplayName; set { _offlineDisplayName = value; Save(); } }
        public string DisplayNameCache { get => _displayNameCache; set { _displayNameCache = value; Save(); } }
        public bool OfflineEmail { get => _offlineEmail; set { _offlineEmail = value; Save(); } }
        public string EmailCache { get => _emailCache; set { _emailCache = value; Save(); } }
        public bool OfflineRanking { get => _offlineRanking; set { _offlineRanking = value; Save(); } }
        public int OfflineRankingCache { get => _offlineRankingCache; set { _offlineRankingCache = value; Save(); } }
        public int OfflinePointsCache { get => _offlinePointsCache; set { _offlinePointsCache = value; Save(); } }
        public bool OfflineCreature { get => _offlineCreature; set { _offlineCreature = value; Save(); } }
        public string CreatureCache { get => _creatureCache; set { _creatureCache = value; Save(); } }
        public string CreatureCreatorDatabase { get => _creatureCreatorDatabase; set { _creatureCreatorDatabase = value; Save(); } }
        public bool OfflineAvatar { get => _offlineAvatar; set { _offlineAvatar = value; Save(); } }
        public bool OfflineCampaign { get => _offlineCampaign; set { _offlineCampaign = value; Save(); } }
        public bool OfflineMute { get => _offlineMute; set { _offlineMute = value; Save(); } }
        public bool OfflineMessage { get => _offlineMessage; set { _offlineMessage = value; Save(); } }
        public bool OfflineAddFriend { get => _offlineAddFriend; set { _offlineAddFriend = value; Save(); } }
        public bool OfflineRemoveFriend { get => _offlineRemoveFriend; set { _offlineRemoveFriend = value; Save(); } }
        public string SelectedDeck { get => _selectedDeck; set { _selectedDeck = value; Save(); } }
        public uint DataVersion { get => _dataVersion; set { _dataVersion = value; Save(); } }

        /// <summary>
        /// new DateTime(ticks) gives DateTimeKind.Unspecified, so only the tick count survives the
        /// round trip and the stored value's UTC or local Kind is lost.
        /// </summary>
        public DateTime LastReviewRequested { get => new DateTime(_lastReviewRequested); set { _lastReviewRequested = value.Ticks; Save(); } }
        public DateTime LastChallengeUpdate { get => new DateTime(_lastChallengeUpdate); set { _lastChallengeUpdate = value.Ticks; Save(); } }

        public List<string> OfflineMuteCache => _offlineMuteCache;
        public List<string> OfflineAddFriendCache => _offlineAddFriendCache;
        public List<string> OfflineRemoveFriendCache => _offlineRemoveFriendCache;
        public List<GameResultState> OfflineGamesCache => _offlineGamesCache;

        /// <summary>
        /// Setting SavedGame to null or to an empty string makes this false.
        /// </summary>
        public bool HasSavedGame => !string.IsNullOrEmpty(_savedGame);
        public bool HasSavedSequence => !string.IsNullOrEmpty(_savedSequence);

        public void MarkAsReadNews(int id)
        {
            // A duplicate id returns without writing, so marking the same item again costs no file
            // write.
            if (!_readNews.Contains(id))
            {
                _readNews.Add(id);
                Save();
            }
        }

        public int UnlockedAvatarCount => _unlockedAvatars.Count;

        public bool IsAvatarUnlocked(int avatarIndex)
        {
            return _unlockedAvatars.Contains(avatarIndex);
        }

        public void UnlockAvatar(int avatarIndex)
        {
            // An index that is already unlocked is ignored without a write. No range check is made
            // on avatarIndex.
            if (!_unlockedAvatars.Contains(avatarIndex))
            {
                _unlockedAvatars.Add(avatarIndex);
                Save();
            }
        }

        /// <summary>
        /// Picks numToAdd unlocked avatars at random, each different from the selected ones and
        /// from each other while unlocked avatars last; after that they may repeat.
        /// </summary>
        public List<int> GetRandomAvatars(List<int> selectedAvatars, int numToAdd)
        {
            // Example: with avatars 0, 1 and 2 unlocked, selectedAvatars {1} and numToAdd 3, the
            // first pass chooses from {0, 2}, say 2, and the second from {0}. The third finds no
            // choice left and falls back to all of {0, 1, 2}. A numToAdd of 0 or less returns an
            // empty list.
            List<int> avatars = new List<int>();
            while (avatars.Count < numToAdd)
            {
                List<int> choices = _unlockedAvatars.FindAll(a => !selectedAvatars.Contains(a) && !avatars.Contains(a));
                if (choices.Count == 0)
                {
                    // Once every unlocked avatar is taken, repeats come from the whole unlocked
                    // list, the selected avatars included.
                    choices = _unlockedAvatars;
                }
                // Random.Range with int arguments excludes the upper bound, so the index runs from
                // 0 to Count - 1.
                avatars.Add(choices[UnityEngine.Random.Range(0, choices.Count)]);
            }
            return avatars;
        }

        public bool IsAIPersonalityUnlocked(AIPersonality personality)
        {
            return _unlockedPersonalities.Contains(personality);
        }

        public void UnlockPersonality(AIPersonality personality)
        {
            if (!_unlockedPersonalities.Contains(personality))
            {
                _unlockedPersonalities.Add(personality);
                Save();
            }
        }

        /// <summary>
        /// Reads only the difficulty list, which has the same length as the personality list
        /// because the two are always changed together.
        /// </summary>
        public int AICount => _aiDifficulties.Count;

        public AIDifficulty GetAIDifficulty(int index)
        {
            // The index must be below AICount; otherwise the list indexer throws
            // ArgumentOutOfRangeException.
            return _aiDifficulties[index];
        }

        public AIPersonality GetAIPersonality(int index)
        {
            return _aiPersonalities[index];
        }

        public void AddAI(AIDifficulty difficulty, AIPersonality personality)
        {
            _aiDifficulties.Add(difficulty);
            _aiPersonalities.Add(personality);
            Save();
        }

        /// <summary>
        /// Overwrites both entries in place and keeps the order of the other AIs; the index must
        /// already exist.
        /// </summary>
        public void ReplaceAI(int index, AIDifficulty difficulty, AIPersonality personality)
        {
            _aiDifficulties[index] = difficulty;
            _aiPersonalities[index] = personality;
            Save();
        }

        public void RemoveAI(int index)
        {
            // Removing at the same index from both lists shifts every later AI down by one in
            // each, so an index kept from before the call no longer names the same AI.
            _aiDifficulties.RemoveAt(index);
            _aiPersonalities.RemoveAt(index);
            Save();
        }

        /// <summary>
        /// Takes the server's values when its data version is newer than the save's. A key names
        /// the save value it holds, in any case and with or without underscores (TutorialProgress
        /// or tutorial_progress); keys that name no plain value are skipped.
        /// </summary>
        public void ReconcileSaveFileWithServer(uint newVersion, Dictionary<string, string> serverData)
        {
            // An equal version also returns, so reapplying the same server data does nothing, and
            // an older server version never overwrites local values.
            if (newVersion <= _dataVersion)
            {
                return;
            }

            foreach (KeyValuePair<string, string> entry in serverData)
            {
                // Example: "tutorial_progress" becomes "tutorialprogress", which IgnoreCase
                // matches to TutorialProgress. Only public instance properties are searched, so
                // private fields cannot be set by key.
                PropertyInfo property = GetType().GetProperty(entry.Key.Replace("_", ""), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                // Getter-only properties such as HasSavedGame, AICount or the offline caches have
                // CanWrite false and are skipped. Unknown keys and null values are skipped too.
                if (property == null || !property.CanWrite || entry.Value == null)
                {
                    continue;
                }

                // DateTime and List properties match neither branch below and are left unchanged.
                Type type = property.PropertyType;
                if (type.IsEnum)
                {
                    // Enum names match in any case. A string that is neither a name nor a number
                    // throws, which ends the loop before DataVersion is raised; entries set before
                    // it stay written.
                    property.SetValue(this, Enum.Parse(type, entry.Value, true));
                }
                else if (type.IsPrimitive || type == typeof(string))
                {
                    // InvariantCulture makes "0.5" parse as one half even on devices whose locale
                    // uses a comma as the decimal separator. SetValue runs the property setter, so
                    // each applied entry writes the file once.
                    property.SetValue(this, Convert.ChangeType(entry.Value, type, CultureInfo.InvariantCulture));
                }
            }
            // Set through the property so the new version is saved. This runs even when serverData
            // is empty or every key was skipped.
            DataVersion = newVersion;
        }
    }
}
