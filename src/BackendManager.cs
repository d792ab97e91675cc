/*
 * Keeps one player's session with a PlayFab client and a Photon load-balancing client: each player
 * request clears the last error, sends a call and applies the answer in a callback, which raises
 * events for PlatformManager. Login fills the local user data, statistics and title data that the
 * read-only properties look up with fallbacks, connects Photon under the PlayFab id and runs the
 * first heartbeat, which Update then repeats. Changes that cannot reach the server are written
 * into the PlatformManager's offline fields and replayed by SendOfflineChanges at the next login
 * or the first successful heartbeat after being offline. Match state is a room name plus a few
 * flags: Photon callbacks set and clear them, and Update watches the room's started property and
 * runs the matchmaking countdown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Core.API;
using Facebook.Unity;
using Photon.Realtime;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// The game's link to its servers: PlayFab for the account, its data, statistics, friends, news
/// and mail; Photon for match rooms. PlatformManager owns one and listens to its events. Answers
/// come back on a later frame; while logged in a heartbeat refreshes stats, friends, mail and news.
/// </summary>
public class BackendManager : MonoBehaviour
{
    /// <summary>
    /// Seconds between heartbeats while logged in.
    /// </summary>
    private const float HEARTBEAT_TIME = 30f;
    /// <summary>
    /// Room capacity; Update starts a matchmade room at once when it fills to this.
    /// </summary>
    private const byte MATCH_PLAYERS = 4;
    /// <summary>
    /// Photon keeps a dropped actor's slot this long, so a rejoin works within five minutes of the
    /// drop.
    /// </summary>
    private const int PLAYER_TTL = 300000; // ms a dropped player's slot is kept
    /// <summary>
    /// Photon event codes; ReceiveEvent tells chat from moves by these together with the content's
    /// type.
    /// </summary>
    private const byte CHAT_EVENT = 1;
    private const byte MOVE_EVENT = 2;

    /// <summary>
    /// Room mode property; matchmaking only joins rooms whose mode is MATCHMAKER_MODE, and private
    /// rooms carry PRIVATE_MODE and are created invisible.
    /// </summary>
    private const string MODE_KEY = "mode";
    private const string MATCHMAKER_MODE = "matchmaker";
    private const string PRIVATE_MODE = "private";
    /// <summary>
    /// Set on the room by StartMatch; every client's Update takes its appearance as the match
    /// start.
    /// </summary>
    private const string STARTED_KEY = "started";
    /// <summary>
    /// Player properties read by MatchAvatars and MatchColors; a player without them counts as 0.
    /// </summary>
    private const string AVATAR_KEY = "avatar";
    private const string COLOR_KEY = "color";
    /// <summary>
    /// Set by ClientReadyForGame and removed by EndMatch; HasGameStarted checks it.
    /// </summary>
    private const string READY_KEY = "ready";
    /// <summary>
    /// Room properties written by StartMatch so every client reads the same seed and seat order.
    /// </summary>
    private const string SEED_KEY = "seed";
    private const string SEATS_KEY = "seats";

    /// <summary>
    /// Mail types: text mail forms the mailbox, invite mail carries a PlayFabInvitation as JSON,
    /// decline mail carries the declined game id.
    /// </summary>
    private const string TEXT_MAIL = "text";
    private const string INVITE_MAIL = "invite";
    private const string DECLINE_MAIL = "decline";

    /// <summary>
    /// User data key holding the started match's room name; Update writes it and EndMatch empties
    /// it, while HasActiveGame and RejoinGame read it.
    /// </summary>
    private const string ACTIVE_GAME = "active_game";
    /// <summary>
    /// User data key for the creature creator database, stored as JSON.
    /// </summary>
    private const string CREATURE_DATA = "creature_creator_database";

    private readonly PlayFabClientInstanceAPI _client = new PlayFabClientInstanceAPI();
    /// <summary>
    /// Created by ConnectPhoton for the logged-in id and dropped at Logout, so many members check
    /// it for null.
    /// </summary>
    private LoadBalancingClient _photon;

    /// <summary>
    /// Error of the last player-started request; Begin clears it, and background failures never set
    /// it.
    /// </summary>
    private PlayFabError _error;
    /// <summary>
    /// False only after a ConnectionError; every successful answer passing through Ok sets it back
    /// to true.
    /// </summary>
    private bool _online;
    /// <summary>
    /// Time.time at which Update next runs a heartbeat.
    /// </summary>
    private float _nextHeartbeat;
    /// <summary>
    /// The account's login email, preferred by SendAccountRecoveryEmail over the contact email.
    /// </summary>
    private string _accountEmail;

    /// <summary>
    /// Local copies filled at login and refreshed by heartbeats; before login the properties
    /// reading them give their fallbacks.
    /// </summary>
    private Dictionary<string, string> _userData = new Dictionary<string, string>();
    private Dictionary<string, int> _stats = new Dictionary<string, int>();
    private Dictionary<string, string> _titleData = new Dictionary<string, string>();
    private List<PlayerMessage> _messages = new List<PlayerMessage>();

    private string _roomName;       // the match this player belongs to, kept while the connection is lost
    /// <summary>
    /// The room OnConnected rejoins when a rejoin had to connect first.
    /// </summary>
    private string _rejoinRoom;
    /// <summary>
    /// A join, create or rejoin is on its way; JoinedRoom and JoinRoomFailed clear it together with
    /// the two rejoin flags.
    /// </summary>
    private bool _joining;
    /// <summary>
    /// The pending rejoin is to keep playing and reports through OnReconnectMatchResult.
    /// </summary>
    private bool _reconnecting;
    /// <summary>
    /// The pending rejoin is only to give the match up, so JoinedRoom leaves at once.
    /// </summary>
    private bool _leaveAfterRejoin;
    private bool _matchmaking;
    private bool _privateGame;
    private bool _matchStarted;
    /// <summary>
    /// While false, ReceiveEvent still records events but raises no events for the game.
    /// </summary>
    private bool _localEvents = true;
    /// <summary>
    /// Seconds left in the matchmaking countdown.
    /// </summary>
    private float _timeToStart;
    /// <summary>
    /// The current match's full history, so each event can hand listeners everything so far;
    /// JoinedRoom starts them empty.
    /// </summary>
    private List<string> _chatSenders = new List<string>();
    private List<string> _chatMessages = new List<string>();
    private List<string> _moves = new List<string>();

    public event Action OnRegistered;
    /// <summary>A login by email or Facebook: PlatformManager then links the platform.</summary>
    public event Action OnLogin;
    /// <summary>A login through the platform's device id.</summary>
    public event Action OnLoginSilent;
    public event Action OnCredentialsGiven;
    public event Action OnEmailRecoverySent;
    public event Action OnLinkedAccount;
    public event Action OnUnlinkedAccount;
    /// <summary>After each login: the account's data version and user data.</summary>
    public event Action<uint, Dictionary<string, string>> OnRetrievedUserData;
    /// <summary>
    /// Reports the data version the server gave an upload, only while the account that sent it is
    /// still logged in.
    /// </summary>
    public event Action<uint> OnUserDataUploaded;
    public event Action OnUserInformationUpdated;
    public event Action<DateTime, ChallengeState> OnWeeklyChallengeUpdated;
    public event Action OnJoinMatch;
    public event Action OnCreateMatch;
    /// <summary>The match's whole conversation so far: senders' PlayFab ids and messages.</summary>
    public event Action<List<string>, List<string>> OnGameMessage;
    /// <summary>The match's moves so far (serialized GameMoves), every client's in the order the room relayed them.</summary>
    public event Action<List<string>> OnGameMove;
    /// <summary>
    /// True on every connection; false when connecting throws.
    /// </summary>
    public event Action<bool> OnConnectServer;
    /// <summary>
    /// True when a rejoin to keep playing succeeded; false when it failed or there was nothing to
    /// rejoin.
    /// </summary>
    public event Action<bool> OnReconnectMatchResult;

    #region State

    public bool IsLoggedIn { get; private set; }
    public string MyPlayFabID { get; private set; }
    public bool Online => _online;
    /// <summary>
    /// True only when both versions parse and the app is lower. Example: minimum 1.4 and app 1.3.2
    /// gives true; a missing MinimumVersion gives false.
    /// </summary>
    public bool OutOfDate => Version.TryParse(TitleText("MinimumVersion"), out Version minimum) && Version.TryParse(Application.version, out Version version) && version < minimum;

    public bool HasPlayFabError => _error != null;
    /// <summary>
    /// Success and an empty message while no error is held.
    /// </summary>
    public PlayFabErrorCode PlayFabErrorCode => _error != null ? _error.Error : PlayFabErrorCode.Success;
    public string PlayFabErrorMessage => _error != null ? _error.ErrorMessage : string.Empty;
    /// <summary>
    /// Any disconnect cause other than None counts, until the next connection resets it.
    /// </summary>
    public bool HasPhotonError => PhotonErrorCode != DisconnectCause.None;
    public DisconnectCause PhotonErrorCode { get; private set; }

    public string ContactEmail { get; private set; }
    public bool HasLinkToAndroid { get; private set; }
    public bool HasLinkToIOS { get; private set; }
    public bool HasLinkToSteam { get; private set; }
    public bool HasLinkToFacebook { get; private set; }

    /// <summary>The game was unlocked on this account (kept in its user data).</summary>
    public bool CampaignOnboarded => Data("campaign_onboarded") == bool.TrueString;

    /// <summary>
    /// Parsed anew on each read, so every caller gets its own object; null when the key is missing
    /// or empty.
    /// </summary>
    public CreatureCreatorDatabase CreatureCreatorDatabase => string.IsNullOrEmpty(Data(CREATURE_DATA)) ? null : JsonUtility.FromJson<CreatureCreatorDatabase>(Data(CREATURE_DATA));

    /// <summary>
    /// Option values come from user data: a missing or non-numeric number reads 0, a missing flag
    /// false.
    /// </summary>
    public int OptionTurnTime => DataInt("turn_time");
    public bool OptionsSimulPlay => Data("simul_play") == bool.TrueString;
    public bool OptionsKSCards => Data("ks_cards") == bool.TrueString;
    public bool OptionsClimate => Data("climate") == bool.TrueString;
    public int OptionsBiome => DataInt("biome");
    public int OptionsChallenge => DataInt("challenge");

    /// <summary>
    /// A statistic missing from the last read counts as 0.
    /// </summary>
    public int StatElo => Stat("Elo");
    /// <summary>A player with no ranking yet stands at the bottom rank, where progression starts.</summary>
    public int StatRanking => _stats.ContainsKey("Ranking") ? Stat("Ranking") : MaxRankingTotal;
    public int StatPoints => Stat("Points");
    public int StatGamesTotal => Stat("GamesTotal");
    public int StatGamesFinished => Stat("GamesFinished");
    public int StatWinsTotal => Stat("WinsTotal");
    public int StatWinsSeason => Stat("WinsSeason");
    public int StatWinStreak => Stat("WinStreak");
    public int StatMPCurrency => Stat("MPCurrency");
    /// <summary>
    /// The integer statistic widened to float.
    /// </summary>
    public float StatMPTime => Stat("MPTime");

    /// <summary>
    /// Title data numbers; a missing or non-numeric value reads 0.
    /// </summary>
    public int MaxRankingTotal => TitleInt("MaxRankingTotal");
    public int MaxRankingBeginner => TitleInt("MaxRankingBeginner");
    public int MaxRankingIntermediate => TitleInt("MaxRankingIntermediate");
    public int MaxRankingAdvanced => TitleInt("MaxRankingAdvanced");
    public int MaxRankingSingle => TitleInt("MaxRankingSingle");
    public int MaxRankingLose => TitleInt("MaxRankingLose");
    public int PointsToRank => TitleInt("PointsToRank");
    public int Rank1Avatar => TitleInt("Rank1Avatar");
    /// <summary>The postcard on show, -1 for none.</summary>
    public int Postcard => TitleInt("Postcard", -1);
    public int TwoPlayerCards => TitleInt("TwoPlayerCards");
    public string PaywallPrice => TitleText("PaywallPrice");
    public string PaywallRegular => TitleText("PaywallRegular");
    public string PaywallSale => TitleText("PaywallSale");
    /// <summary>
    /// Title flags match only the lowercase text "true", while user data flags compare with
    /// bool.TrueString, which is "True".
    /// </summary>
    public bool PaywallSaleActive => TitleText("PaywallSaleActive") == "true";
    public bool MatchmakerSimulPlay => TitleText("MatchmakerSimulPlay") == "true";

    /// <summary>
    /// The refresh callbacks replace these as whole objects, and Logout empties them.
    /// </summary>
    public List<PlayFabFriend> Friends { get; private set; } = new List<PlayFabFriend>();
    public PlayFabFriend FoundPlayer { get; private set; }
    public PlayFabMailboxes Mailbox { get; private set; } = new PlayFabMailboxes();
    public List<string> MuteList { get; private set; } = new List<string>();
    public List<PlayFabNewsItem> NewsItems { get; private set; } = new List<PlayFabNewsItem>();
    /// <summary>
    /// CurrentInvitation is the newest unread invitation to this player, from RefreshMessages;
    /// AcceptedInvitation belongs to the private game being joined or hosted.
    /// </summary>
    public PlayFabInvitation CurrentInvitation { get; private set; }
    public PlayFabInvitation AcceptedInvitation { get; private set; }
    /// <summary>Players who declined this host's current private game.</summary>
    public List<string> DeclinedInvitations { get; } = new List<string>();

    /// <summary>
    /// False before login, after Logout and while Photon is disconnected.
    /// </summary>
    public bool IsConnected => _photon != null && _photon.IsConnected;
    /// <summary>A match (started) is waiting for this player to rejoin.</summary>
    public bool HasActiveGame => _roomName == null && !string.IsNullOrEmpty(Data(ACTIVE_GAME));
    public bool IsInGame => _roomName != null;
    public bool InMatchmaker => _matchmaking;
    public bool InPrivateGame => _privateGame;
    public bool HasMatchStarted => _matchStarted;
    /// <summary>This client has reported ready in the game scene.</summary>
    public bool HasGameStarted => IsInGame && _photon.LocalPlayer.CustomProperties.ContainsKey(READY_KEY);
    /// <summary>The slot in the match was dropped after the connection stayed lost too long.</summary>
    public bool InactivityKick { get; private set; }
    /// <summary>
    /// Zero outside a matchmaking wait and once the match has started.
    /// </summary>
    public float TimeToStart => _matchmaking && !_matchStarted ? _timeToStart : 0f;

    /// <summary>
    /// Null without a Photon client or outside a room, so the room-based properties below fall back
    /// to empty or zero.
    /// </summary>
    private Room CurrentRoom => _photon != null ? _photon.CurrentRoom : null;
    private IEnumerable<Photon.Realtime.Player> RoomPlayers => CurrentRoom != null ? CurrentRoom.Players.Values : Enumerable.Empty<Photon.Realtime.Player>();
    public bool IsHost => CurrentRoom != null && CurrentRoom.MasterClientId == _photon.LocalPlayer.ActorNumber;
    /// <summary>
    /// The master client's position among the room's actor numbers, in the order the room holds
    /// them; -1 outside a room.
    /// </summary>
    public int HostIndex => CurrentRoom != null ? CurrentRoom.Players.Keys.ToList().IndexOf(CurrentRoom.MasterClientId) : -1;
    public int PlayersInRoom => CurrentRoom != null ? CurrentRoom.PlayerCount : 0;
    /// <summary>
    /// These lists follow the order of the room's player values, so the same index gives one
    /// player's id, name, avatar and colour.
    /// </summary>
    public List<string> MatchIDs => RoomPlayers.Select(p => p.UserId).ToList();
    public List<string> MatchNames => RoomPlayers.Select(p => p.NickName).ToList();
    public List<int> MatchAvatars => RoomPlayers.Select(p => PlayerProperty(p, AVATAR_KEY)).ToList();
    public List<int> MatchColors => RoomPlayers.Select(p => PlayerProperty(p, COLOR_KEY)).ToList();
    /// <summary>The match's players as the host started it, in the room's order.</summary>
    public List<string> MatchSeats => CurrentRoom != null && CurrentRoom.CustomProperties.TryGetValue(SEATS_KEY, out object seats) ? ((string[])seats).ToList() : MatchIDs;
    /// <summary>The seed the host drew when it started the match, the same for every client.</summary>
    public int MatchSeed => CurrentRoom != null && CurrentRoom.CustomProperties.TryGetValue(SEED_KEY, out object seed) ? (int)seed : 0;
    /// <summary>The AIs of the private game's team, from its invitation.</summary>
    public List<AIDifficulty> MatchAIDifficulties => InvitationAIs.Select(ai => (AIDifficulty)Enum.Parse(typeof(AIDifficulty), ai[0])).ToList();
    public List<AIPersonality> MatchAIPersonalities => InvitationAIs.Select(ai => (AIPersonality)Enum.Parse(typeof(AIPersonality), ai[1])).ToList();

    /// <summary>
    /// Yields each AI slot as difficulty then personality, in slot order; slots without a
    /// difficulty are skipped, so with no accepted invitation there are no AIs.
    /// </summary>
    private IEnumerable<string[]> InvitationAIs
    {
        get
        {
            PlayFabInvitation invitation = AcceptedInvitation ?? new PlayFabInvitation();
            return new[]
            {
                new[] { invitation.PlayerOneDifficulty, invitation.PlayerOnePersonality },
                new[] { invitation.PlayerTwoDifficulty, invitation.PlayerTwoPersonality },
                new[] { invitation.PlayerThreeDifficulty, invitation.PlayerThreePersonality }
            }.Where(ai => !string.IsNullOrEmpty(ai[0]));
        }
    }

    /// <summary>
    /// Lookups with fallbacks: missing user data is null, a missing number 0, missing title text
    /// empty, and a title number can name its own fallback, as Postcard does with -1.
    /// </summary>
    private string Data(string key) => _userData.TryGetValue(key, out string value) ? value : null;
    private int DataInt(string key) => int.TryParse(Data(key), out int value) ? value : 0;
    private int Stat(string name) => _stats.TryGetValue(name, out int value) ? value : 0;
    private string TitleText(string key) => _titleData.TryGetValue(key, out string value) ? value : string.Empty;
    private int TitleInt(string key, int fallback = 0) => int.TryParse(TitleText(key), out int value) ? value : fallback;
    /// <summary>
    /// Avatar and colour properties are stored as ints by AvatarProperties, so the cast matches
    /// them.
    /// </summary>
    private static int PlayerProperty(Photon.Realtime.Player player, string key) => player.CustomProperties.TryGetValue(key, out object value) ? (int)value : 0;

    #endregion

    /// <summary>
    /// Each frame: a heartbeat when due, then, only inside a match not yet started, watches for the
    /// start and runs the countdown.
    /// </summary>
    private void Update()
    {
        if (IsLoggedIn && Time.time >= _nextHeartbeat)
        {
            Heartbeat();
        }

        Room room = CurrentRoom;
        // Nothing to watch outside a room, after leaving (the room name is cleared) or once the
        // start was seen.
        if (room == null || _roomName == null || _matchStarted)
        {
            return;
        }
        // Host and guests alike learn of the start from the room property, and each records the
        // room name in user data so the match can be rejoined later.
        if (room.CustomProperties.ContainsKey(STARTED_KEY))
        {
            _matchStarted = true;
            _matchmaking = false;
            Upload(new Dictionary<string, string> { { ACTIVE_GAME, room.Name } });
        }
        else if (_matchmaking)
        {
            // The countdown runs while at least two wait; the host starts the match when it ends
            // or the room is full.
            _timeToStart = room.PlayerCount < 2 ? TitleInt("MatchmakerWait", 30) : Mathf.Max(0f, _timeToStart - Time.deltaTime);
            // Example: MatchmakerWait 30 and two players waiting: after 30 seconds of frames the
            // host starts; a fourth player starts it at once. Below two players the timer goes
            // back to the full wait.
            if (IsHost && room.PlayerCount >= 2 && (_timeToStart <= 0f || room.PlayerCount >= room.MaxPlayers))
            {
                StartMatch();
            }
        }
    }

    /// <summary>The connection closes with the app.</summary>
    private void OnDestroy()
    {
        _photon?.Disconnect();
    }

    #region Errors and offline caches

    /// <summary>A new request from the player: the last error no longer applies.</summary>
    private void Begin()
    {
        _error = null;
    }

    /// <summary>
    /// A player-facing failure: kept for the error properties and also updates the online flag.
    /// </summary>
    private void OnError(PlayFabError error)
    {
        _error = error;
        OnQuietError(error);
    }

    /// <summary>Background calls only tell whether the server was reached.</summary>
    private void OnQuietError(PlayFabError error)
    {
        // Only a ConnectionError marks the game offline; any other error shows the server
        // answered.
        _online = error.Error != PlayFabErrorCode.ConnectionError;
    }

    private static bool Unreachable(PlayFabError error)
    {
        // Either case keeps an offline change: no connection, or a session that is not signed in.
        return error.Error == PlayFabErrorCode.ConnectionError || error.Error == PlayFabErrorCode.NotAuthenticated;
    }

    private Action<T> Ok<T>(Action<T> then)
    {
        // Wraps a success callback so each answer first sets the online flag, then runs the
        // caller's code.
        return result =>
        {
            _online = true;
            then(result);
        };
    }

    private Action<EmptyResponse> Done(Action then)
    {
        // For calls whose answer carries no data.
        return Ok<EmptyResponse>(_ => then());
    }

    /// <summary>Offline changes are kept in the save of the PlatformManager, if there is one.</summary>
    private static void Cache(Action<PlatformManager> change)
    {
        // Searched for on every call; with no manager in the scene the change is dropped.
        PlatformManager manager = FindObjectOfType<PlatformManager>();
        if (manager != null)
        {
            change(manager);
        }
    }

    /// <summary>Shows the error; when the server could not be reached, keeps the change for the next login.</summary>
    private Action<PlayFabError> ErrorOrCache(Action<PlatformManager> change)
    {
        return error =>
        {
            OnError(error);
            if (Unreachable(error))
            {
                Cache(change);
            }
        };
    }

    /// <summary>Sends what was kept while the server could not be reached.</summary>
    private void SendOfflineChanges()
    {
        // Single-value flags are cleared by their resend's own success and set again by its
        // failure; list flags are cleared here because Resend empties each list and every failing
        // entry adds itself back.
        Cache(manager =>
        {
            if (manager.OfflineDisplayName)
            {
                UpdateDisplayName(manager.OfflineDisplayNameCache);
            }
            if (manager.OfflineEmail)
            {
                UpdateEmail(manager.OfflineEmailCache);
            }
            if (manager.OfflineAvatar)
            {
                UpdateAvatarData();
            }
            if (manager.OfflineCampaign)
            {
                UpdateCampaignProgress();
            }
            if (manager.OfflineCreature)
            {
                // Passing true means a failure only leaves the flag set, without writing the cache
                // over with itself.
                UpdateCreatureCreatorUnlockData(manager.OfflineCreatureCache, true);
            }
            if (manager.OfflineMute)
            {
                manager.OfflineMute = false;
                // The cache only ever holds ids to mute, so each is muted again.
                Resend(manager.OfflineMuteCache, id => MutePlayer(id, true));
            }
            if (manager.OfflineAddFriend)
            {
                manager.OfflineAddFriend = false;
                Resend(manager.OfflineAddFriendCache, AddFriend);
            }
            if (manager.OfflineRemoveFriend)
            {
                manager.OfflineRemoveFriend = false;
                Resend(manager.OfflineRemoveFriendCache, RemoveFriend);
            }
            if (manager.OfflineRanking)
            {
                manager.OfflineRanking = false;
                // Each cached result is counted against the statistics as they stand when
                // replayed. Example: two cached games from GamesTotal 10 send 11 and then 12,
                // since SendStats updates the local value at once.
                Resend(manager.OfflineGamesCache, OnRegisterSPGame);
            }
        });
    }

    /// <summary>Empties the cache and sends each entry again (a failure caches it anew).</summary>
    private static void Resend<T>(List<T> cache, Action<T> send)
    {
        // Clearing before sending means only entries whose send fails again end up back in the
        // list.
        List<T> entries = cache.ToList();
        cache.Clear();
        entries.ForEach(send);
    }

    #endregion

    #region Account

    public void LoginWithAndroidDevice(string deviceId, bool createAccount)
    {
        Begin();
        // A device login raises OnLoginSilent; createAccount decides whether an unknown device id
        // makes a new account.
        _client.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = deviceId, CreateAccount = createAccount }, result => LoggedIn(result, OnLoginSilent), OnError);
    }

    public void Login(string email, string password)
    {
        Begin();
        _client.LoginWithEmailAddress(new LoginWithEmailAddressRequest { Email = email, Password = password }, result => LoggedIn(result, OnLogin), OnError);
    }

    public void LoginWithFacebook()
    {
        Begin();
        // Waits for the Facebook token; with CreateAccount set, a first sign-in makes the account.
        FacebookToken(token => _client.LoginWithFacebook(new LoginWithFacebookRequest { AccessToken = token, CreateAccount = true }, result => LoggedIn(result, OnLogin), OnError));
    }

    private void FacebookToken(Action<string> then)
    {
        // Initializes the SDK first and tries again once it is ready.
        if (!FB.IsInitialized)
        {
            FB.Init(() => FacebookToken(then));
            return;
        }
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "email" }, result =>
        {
            if (result.AccessToken != null)
            {
                then(result.AccessToken.TokenString);
            }
            else
            {
                // No token: the error is held for HasPlayFabError, but no callback or event
                // follows.
                _error = new PlayFabError { Error = PlayFabErrorCode.InvalidParams, ErrorMessage = result.Error ?? "Facebook sign-in cancelled" };
            }
        });
    }

    /// <summary>
    /// Takes the account, profile, user data, title data and statistics from the login's combined
    /// payload in one step, so no further reads come before the events fire.
    /// </summary>
    private void LoggedIn(LoginResult result, Action loginEvent)
    {
        GetPlayerCombinedInfoResultPayload info = result.InfoResultPayload;
        _online = true;
        IsLoggedIn = true;
        MyPlayFabID = result.PlayFabId;
        ReadAccount(info.AccountInfo);
        ContactEmail = info.PlayerProfile.ContactEmailAddresses.Select(c => c.EmailAddress).FirstOrDefault();
        // Keeps only each record's value.
        _userData = info.UserData.ToDictionary(d => d.Key, d => d.Value.Value);
        _titleData = info.TitleData;
        ReadStats(info.PlayerStatistics);
        // Connects Photon under the display name, reusing the client only when it belongs to this
        // account.
        ConnectPhoton(info.AccountInfo.TitleInfo.DisplayName);

        // Order: login event, then user data, then the Photon avatar, the weekly challenge,
        // offline changes and the first heartbeat.
        loginEvent?.Invoke();
        // A copy, so listeners can change what they get without touching the local data.
        OnRetrievedUserData?.Invoke(info.UserDataVersion, new Dictionary<string, string>(_userData));
        // ConnectPhoton has just set the client, so the local player carries the avatar before any
        // room is joined.
        Cache(manager => _photon.SetPlayerCustomProperties(AvatarProperties(manager)));
        // Fires only when the update time parses (invariant culture, adjusted to UTC) and the
        // challenge text is not empty.
        if (DateTime.TryParse(TitleText("WeeklyChallengeUpdated"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out DateTime updated) && TitleText("WeeklyChallenge").Length > 0)
        {
            OnWeeklyChallengeUpdated?.Invoke(updated, JsonUtility.FromJson<ChallengeState>(TitleText("WeeklyChallenge")));
        }
        // Offline changes go out now; the heartbeat then reads stats, news, friends and mail and
        // schedules the next one.
        SendOfflineChanges();
        Heartbeat();
    }

    private void ReadAccount(UserAccountInfo account)
    {
        // Login email from the account's private info, kept apart from the contact email.
        _accountEmail = account.PrivateInfo.Email;
        // Each link flag is true when the account holds that platform's info.
        HasLinkToAndroid = account.AndroidDeviceInfo != null;
        HasLinkToIOS = account.IosDeviceInfo != null;
        HasLinkToSteam = account.SteamInfo != null;
        HasLinkToFacebook = account.FacebookInfo != null;
    }

    /// <summary>
    /// Ends the session at once; nothing of the account stays. Calls already sent (such as an
    /// unlink just before) still complete.
    /// </summary>
    public void Logout()
    {
        // Leaves the match first, so the account's match record is emptied while still logged in.
        LeaveMatch();
        _client.ForgetAllCredentials();
        if (_photon != null)
        {
            _photon.Disconnect();
            // PhotonNetwork's shared client is cleared only when it is this one.
            if (PhotonNetwork.LocalClient == _photon)
            {
                PhotonNetwork.LocalClient = null;
            }
            _photon = null;
        }
        // Title data, news and the accepted invitation are not reset here, so title-based values
        // still read after logout.
        IsLoggedIn = false;
        MyPlayFabID = null;
        ContactEmail = _accountEmail = null;
        HasLinkToAndroid = HasLinkToIOS = HasLinkToSteam = HasLinkToFacebook = false;
        _userData = new Dictionary<string, string>();
        _stats = new Dictionary<string, int>();
        _messages = new List<PlayerMessage>();
        Friends = new List<PlayFabFriend>();
        Mailbox = new PlayFabMailboxes();
        MuteList = new List<string>();
        FoundPlayer = null;
        CurrentInvitation = null;
    }

    /// <summary>
    /// Logged in, the email and password are added to this account (keeping its progress);
    /// otherwise a new account is made and logged in.
    /// </summary>
    public void RegisterUser(string name, string email, string password)
    {
        // Logged in, the account keeps its id; the name is applied through AddCredentials.
        if (IsLoggedIn)
        {
            AddCredentials(email, password, name);
            return;
        }
        Begin();
        // After registration the same email and password log in, raising OnLogin as an ordinary
        // login does.
        _client.RegisterPlayFabUser(new RegisterPlayFabUserRequest { Email = email, Password = password, DisplayName = name }, Ok<RegisterPlayFabUserResult>(_ =>
        {
            OnRegistered?.Invoke();
            _client.LoginWithEmailAddress(new LoginWithEmailAddressRequest { Email = email, Password = password }, result => LoggedIn(result, OnLogin), OnError);
        }), OnError);
    }

    public void AddCredentials(string email, string password)
    {
        AddCredentials(email, password, null);
    }

    private void AddCredentials(string email, string password, string name)
    {
        Begin();
        _client.AddUsernamePassword(new AddUsernamePasswordRequest { Email = email, Password = password, DisplayName = name }, Done(() =>
        {
            _accountEmail = email;
            // The contact email is set only when the account had none.
            ContactEmail = ContactEmail ?? email;
            if (name != null)
            {
                SetPlayerName(name);
            }
            OnCredentialsGiven?.Invoke();
        }), OnError);
    }

    /// <summary>Sends the recovery email to this account's address.</summary>
    public void SendAccountRecoveryEmail()
    {
        // Prefers the login email, then the contact email.
        SendAccountRecoveryEmail(_accountEmail ?? ContactEmail);
    }

    public void SendAccountRecoveryEmail(string email)
    {
        Begin();
        _client.SendAccountRecoveryEmail(new SendAccountRecoveryEmailRequest { Email = email }, Done(() => OnEmailRecoverySent?.Invoke()), OnError);
    }

    /// <summary>Links this device to the account, taking it from any other account.</summary>
    public void LinkAndroidDeviceID(string deviceId)
    {
        Begin();
        _client.LinkAndroidDeviceID(new LinkAndroidDeviceIDRequest { AndroidDeviceId = deviceId, ForceLink = true }, Done(() =>
        {
            HasLinkToAndroid = true;
            OnLinkedAccount?.Invoke();
        }), OnError);
    }

    /// <summary>A null id unlinks whatever Android device the account holds.</summary>
    public void UnlinkAndroidDeviceID(string deviceId)
    {
        Begin();
        _client.UnlinkAndroidDeviceID(new UnlinkAndroidDeviceIDRequest { AndroidDeviceId = deviceId }, Unlinked(() => HasLinkToAndroid = false), OnError);
    }

    public void UnlinkiOSDeviceID(string deviceId)
    {
        Begin();
        _client.UnlinkIOSDeviceID(new UnlinkIOSDeviceIDRequest { DeviceId = deviceId }, Unlinked(() => HasLinkToIOS = false), OnError);
    }

    public void UnlinkSteamAccount()
    {
        Begin();
        _client.UnlinkSteamAccount(new UnlinkSteamAccountRequest(), Unlinked(() => HasLinkToSteam = false), OnError);
    }

    public void LinkFacebook()
    {
        Begin();
        FacebookToken(token => _client.LinkFacebookAccount(new LinkFacebookAccountRequest { AccessToken = token, ForceLink = true }, Done(() =>
        {
            HasLinkToFacebook = true;
            OnLinkedAccount?.Invoke();
        }), OnError));
    }

    public void UnlinkFacebook()
    {
        Begin();
        _client.UnlinkFacebookAccount(new UnlinkFacebookAccountRequest(), Unlinked(() => HasLinkToFacebook = false), OnError);
    }

    /// <summary>
    /// Runs the given flag reset, then raises OnUnlinkedAccount, only on success.
    /// </summary>
    private Action<EmptyResponse> Unlinked(Action clear)
    {
        return Done(() =>
        {
            clear();
            OnUnlinkedAccount?.Invoke();
        });
    }

    /// <summary>
    /// The server checks the name (taken, profane); when it cannot be reached the name is used
    /// here and sent at the next login.
    /// </summary>
    public void UpdateDisplayName(string displayName)
    {
        Begin();
        // Applies the name the server returns, then clears the offline flag.
        _client.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = displayName }, Ok<UpdateUserTitleDisplayNameResult>(result =>
        {
            SetPlayerName(result.DisplayName);
            Cache(manager => manager.OfflineDisplayName = false);
            OnUserInformationUpdated?.Invoke();
        }), error =>
        {
            OnError(error);
            if (Unreachable(error))
            {
                // Out of reach, the name is still used locally at once.
                SetPlayerName(displayName);
                Cache(manager =>
                {
                    manager.OfflineDisplayNameCache = displayName;
                    manager.OfflineDisplayName = true;
                });
            }
        });
    }

    private void SetPlayerName(string name)
    {
        // Before a Photon client exists the name goes to PhotonNetwork.playerName.
        if (_photon != null)
        {
            _photon.NickName = name;
        }
        else
        {
            PhotonNetwork.playerName = name;
        }
    }

    /// <summary>Sets the contact email; kept and sent at the next login when the server cannot be reached.</summary>
    public void UpdateEmail(string email)
    {
        Begin();
        _client.AddOrUpdateContactEmail(new AddOrUpdateContactEmailRequest { EmailAddress = email }, Done(() =>
        {
            ContactEmail = email;
            Cache(manager => manager.OfflineEmail = false);
            OnUserInformationUpdated?.Invoke();
        }), error =>
        {
            OnError(error);
            if (Unreachable(error))
            {
                ContactEmail = email;
                Cache(manager =>
                {
                    manager.OfflineEmailCache = email;
                    manager.OfflineEmail = true;
                });
            }
        });
    }

    /// <summary>Returns false while the connection is still closing; true once done (and logged out).</summary>
    public bool DisconnectBackend()
    {
        // Callers poll: the first call starts the disconnect and returns false; a later call, once
        // disconnected, forgets the credentials. The Photon client itself is kept.
        if (IsConnected)
        {
            _photon.Disconnect();
            return false;
        }
        _client.ForgetAllCredentials();
        IsLoggedIn = false;
        return true;
    }

    #endregion

    #region User data and statistics

    /// <summary>Sends the whole save of a new account.</summary>
    public void SetInitialData()
    {
        // Merges campaign and avatar values into a single upload together with the creature
        // database.
        PlatformManager manager = PlatformManager.Instance;
        Dictionary<string, string> data = CampaignData(manager);
        foreach (KeyValuePair<string, string> pair in AvatarData(manager))
        {
            data[pair.Key] = pair.Value;
        }
        data[CREATURE_DATA] = JsonUtility.ToJson(manager.CreatureCreatorDatabase);
        Upload(data);
        SendAvatar(manager);
    }

    public void UpdateCampaignProgress()
    {
        PlatformManager manager = PlatformManager.Instance;
        // Upload's result sets the manager's offline campaign flag: true when out of reach, false
        // on success.
        Upload(CampaignData(manager), offline => manager.OfflineCampaign = offline);
    }

    public void UpdateAvatarData()
    {
        PlatformManager manager = PlatformManager.Instance;
        // The avatar values go both to user data and, through SendAvatar, to statistics and
        // Photon.
        Upload(AvatarData(manager), offline => manager.OfflineAvatar = offline);
        SendAvatar(manager);
    }

    /// <param name="fromOfflineCache">The data is the offline cache being resent, so a failure leaves the cache as it is.</param>
    public void UpdateCreatureCreatorUnlockData(string saveData, bool fromOfflineCache)
    {
        // On success the flag is cleared; out of reach, fresh data is cached and the flag set.
        Upload(new Dictionary<string, string> { { CREATURE_DATA, saveData } }, offline => Cache(manager =>
        {
            if (offline && !fromOfflineCache)
            {
                manager.OfflineCreatureCache = saveData;
            }
            manager.OfflineCreature = offline;
        }));
    }

    /// <summary>Keeps the given keys in the account's user data (the custom game options among them).</summary>
    public void UpdatePlayerData(Dictionary<string, string> data)
    {
        Upload(data);
    }

    /// <summary>
    /// Keys name the save's values (EvoSaveState.ReconcileSaveFileWithServer reads them back).
    /// The unlock is only ever sent once true.
    /// </summary>
    private static Dictionary<string, string> CampaignData(PlatformManager manager)
    {
        Dictionary<string, string> data = new Dictionary<string, string>
        {
            { "tutorial_progress", manager.TutorialProgress.ToString() },
            { "tutorial_progress_cached", manager.TutorialProgressCached.ToString() },
            { "campaign_progress", manager.CampaignHardProgress.ToString() },
            { "campaign_progress_cached", manager.CampaignProgressCached.ToString() },
            { "campaign_completed", manager.CampaignCompleted.ToString() },
            { "hard_campaign_completed", manager.HardCampaignCompleted.ToString() },
            { "campaign_finished", manager.OfflineCampaignCache.ToString() },
            { "sequence_hard_mode", manager.SequenceHardMode.ToString() }
        };
        // Leaving the key out when false means an upload from a locked device leaves the account's
        // stored value as it was.
        if (manager.PlatformUnlocked)
        {
            data["campaign_onboarded"] = bool.TrueString;
        }
        return data;
    }

    private static Dictionary<string, string> AvatarData(PlatformManager manager)
    {
        return new Dictionary<string, string>
        {
            { "profile_picture", manager.ProfilePicture.ToString() },
            { "profile_color", manager.ProfileColor.ToString() },
            { "selected_avatar", manager.SelectedAvatar.ToString() },
            { "selected_avatar_color", manager.SelectedAvatarColor.ToString() }
        };
    }

    /// <summary>The profile avatar also goes to the statistics (friends see it) and to Photon (opponents see it).</summary>
    private void SendAvatar(PlatformManager manager)
    {
        // No offline callback: a failed avatar statistic is taken back and is not resent.
        SendStats(new Dictionary<string, int> { { "PlayerAvatar", manager.ProfilePicture }, { "PlayerColor", manager.ProfileColor } }, null);
        _photon?.SetPlayerCustomProperties(AvatarProperties(manager));
    }

    private static Dictionary<string, object> AvatarProperties(PlatformManager manager)
    {
        return new Dictionary<string, object> { { AVATAR_KEY, manager.ProfilePicture }, { COLOR_KEY, manager.ProfileColor } };
    }

    /// <summary>Every upload raises the data version, which OnUserDataUploaded reports.</summary>
    private void Upload(Dictionary<string, string> data, Action<bool> offline = null)
    {
        // Captured now so the answer can be matched to the account that sent it.
        string account = MyPlayFabID;
        // The local copy changes first, so reads show the new values even if the upload fails.
        foreach (KeyValuePair<string, string> pair in data)
        {
            _userData[pair.Key] = pair.Value;
        }
        _client.UpdateUserData(new UpdateUserDataRequest { Data = data }, Ok<UpdateUserDataResult>(result =>
        {
            // The offline callback gets false on success and true only when out of reach; other
            // failures leave the flag as it was.
            offline?.Invoke(false);
            // An answer that comes after a logout no longer concerns the save.
            if (IsLoggedIn && MyPlayFabID == account)
            {
                OnUserDataUploaded?.Invoke(result.DataVersion);
            }
        }), error =>
        {
            OnQuietError(error);
            if (Unreachable(error))
            {
                offline?.Invoke(true);
            }
        });
    }

    /// <summary>Counts at once; a failed update takes its change back, and calls offline when the server was out of reach.</summary>
    private void SendStats(Dictionary<string, int> stats, Action offline)
    {
        // Change per statistic. Example: Points stored 120, sent 150: change +30 and 150 stored
        // now; on failure 150 - 30 puts 120 back.
        Dictionary<string, int> change = stats.ToDictionary(s => s.Key, s => s.Value - Stat(s.Key));
        foreach (KeyValuePair<string, int> stat in stats)
        {
            _stats[stat.Key] = stat.Value;
        }
        _client.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest { Statistics = stats.Select(s => new StatisticUpdate { StatisticName = s.Key, Value = s.Value }).ToList() }, Done(() => { }), error =>
        {
            OnQuietError(error);
            foreach (KeyValuePair<string, int> stat in change)
            {
                // Subtracting the change restores the value before the update.
                _stats[stat.Key] -= stat.Value;
            }
            if (Unreachable(error))
            {
                offline?.Invoke();
            }
        });
    }

    private void ReadStats(List<StatisticValue> stats)
    {
        // Replaces every statistic with the server's list.
        _stats = stats.ToDictionary(s => s.StatisticName, s => s.Value);
        Cache(manager =>
        {
            // The manager's ranking and points copies follow each read.
            manager.OfflineRankingCache = StatRanking;
            manager.OfflinePointsCache = StatPoints;
        });
    }

    /// <summary>Counts a finished single player game into the statistics; kept offline until the next login.</summary>
    public void OnRegisterSPGame(GameResultState resultState)
    {
        // Values come from the current local statistics. Example: GamesTotal 9 and WinStreak 2
        // with a win send 10 and 3; a loss sends WinStreak 0 and leaves WinsTotal unchanged.
        SendStats(new Dictionary<string, int>
        {
            { "GamesTotal", StatGamesTotal + 1 },
            { "GamesFinished", StatGamesFinished + 1 },
            { "WinsTotal", StatWinsTotal + (resultState.Won ? 1 : 0) },
            { "WinStreak", resultState.Won ? StatWinStreak + 1 : 0 },
            { "Ranking", resultState.Ranking },
            { "Points", resultState.Points }
        }, () => Cache(manager =>
        {
            manager.OfflineGamesCache.Add(resultState);
            manager.OfflineRankingCache = resultState.Ranking;
            manager.OfflinePointsCache = resultState.Points;
            manager.OfflineRanking = true;
        }));
    }

    #endregion

    #region Friends, mail and news

    private void Heartbeat()
    {
        // Scheduled first, so the next heartbeat is due in thirty seconds whatever the answers.
        _nextHeartbeat = Time.time + HEARTBEAT_TIME;
        // Back online after the server was out of reach: what was kept meanwhile is sent now.
        bool wasOffline = !_online;
        // Statistics double as the connection check for sending what was kept offline.
        _client.GetPlayerStatistics(new GetPlayerStatisticsRequest(), Ok<GetPlayerStatisticsResult>(result =>
        {
            ReadStats(result.Statistics);
            if (wasOffline)
            {
                SendOfflineChanges();
            }
        }), OnQuietError);
        // News sorted oldest first; a non-numeric news id reads 0, and the date is the timestamp
        // as given, formatted yyyy-MM-dd.
        _client.GetTitleNews(new GetTitleNewsRequest(), Ok<GetTitleNewsResult>(result => NewsItems = result.News.OrderBy(n => n.Timestamp).Select(n => new PlayFabNewsItem
        {
            ID = int.TryParse(n.NewsId, out int id) ? id : 0,
            Date = n.Timestamp.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            Title = n.Title,
            Message = n.Body
        }).ToList()), OnQuietError);
        RefreshFriends();
        RefreshMessages();
        // Back online out of a match, so friends see this player and matchmaking works again.
        if (_photon != null && !_photon.IsConnected && _roomName == null)
        {
            // While disconnected outside a match, every heartbeat tries Connect again.
            _photon.Connect();
        }
    }

    private static PlayFabFriend ToFriend(PlayerProfileModel profile)
    {
        // A statistic the profile lacks reads 0.
        int Stat(string name) => profile.Statistics.Where(s => s.StatisticName == name).Select(s => s.Value).FirstOrDefault();
        return new PlayFabFriend
        {
            PlayFabID = profile.PlayerId,
            DisplayName = profile.DisplayName,
            PlayerAvatar = Stat("PlayerAvatar"),
            PlayerColor = Stat("PlayerColor"),
            Elo = Stat("Elo"),
            Ranking = Stat("Ranking"),
            Points = Stat("Points"),
            Wins = Stat("WinsTotal")
        };
    }

    /// <summary>Reads the friends list, then asks Photon who of them is online and who is in a game.</summary>
    private void RefreshFriends()
    {
        _client.GetFriendsList(new GetFriendsListRequest(), Ok<GetFriendsListResult>(result =>
        {
            // The new list keeps each friend's last known presence until Photon answers, so online
            // marks are not lost in between.
            List<PlayFabFriend> friends = result.Friends.Select(f => ToFriend(f.Profile)).ToList();
            foreach (PlayFabFriend friend in friends)
            {
                PlayFabFriend old = Friends.FirstOrDefault(f => f.PlayFabID == friend.PlayFabID);
                friend.Online = old != null && old.Online;
                friend.Busy = old != null && old.Busy;
            }
            Friends = friends;
            // Presence is asked only while connected and with at least one friend; FriendsPresence
            // takes the answer.
            if (IsConnected && friends.Count > 0)
            {
                _photon.OpFindFriends(friends.Select(f => f.PlayFabID).ToArray());
            }
        }), OnQuietError);
    }

    private void FriendsPresence(List<PhotonFriendInfo> presence)
    {
        foreach (PhotonFriendInfo info in presence)
        {
            // FoundPlayer is updated as well; the null filter skips it when there is none.
            foreach (PlayFabFriend friend in Friends.Append(FoundPlayer).Where(f => f != null && f.PlayFabID == info.UserId))
            {
                friend.Online = info.IsOnline;
                friend.Busy = info.IsInRoom;
            }
        }
    }

    public void AddFriend(string playFabID)
    {
        Begin();
        // Success reads the friends list again.
        _client.AddFriend(new AddFriendRequest { FriendPlayFabId = playFabID }, Done(RefreshFriends), ErrorOrCache(manager =>
        {
            manager.OfflineAddFriendCache.Add(playFabID);
            manager.OfflineAddFriend = true;
        }));
    }

    public void RemoveFriend(string playFabID)
    {
        Begin();
        // Removed from the local list at once, before the server answers.
        Friends.RemoveAll(f => f.PlayFabID == playFabID);
        _client.RemoveFriend(new RemoveFriendRequest { FriendPlayFabId = playFabID }, Done(RefreshFriends), ErrorOrCache(manager =>
        {
            manager.OfflineRemoveFriendCache.Add(playFabID);
            manager.OfflineRemoveFriend = true;
        }));
    }

    /// <summary>Looks a player up by display name: FoundPlayer, or an AccountNotFound error.</summary>
    public void FindFriend(string searchName)
    {
        Begin();
        // Cleared first, so a failed search leaves no earlier result.
        FoundPlayer = null;
        // Two steps: the display name gives the id, the id gives the profile with statistics;
        // either failure is a player error.
        _client.GetAccountInfo(new GetAccountInfoRequest { TitleDisplayName = searchName }, Ok<GetAccountInfoResult>(result =>
            _client.GetPlayerProfile(new GetPlayerProfileRequest { PlayFabId = result.AccountInfo.PlayFabId }, Ok<GetPlayerProfileResult>(profile =>
            {
                FoundPlayer = ToFriend(profile.PlayerProfile);
                if (IsConnected)
                {
                    _photon.OpFindFriends(new[] { FoundPlayer.PlayFabID });
                }
            }), OnError)), OnError);
    }

    /// <summary>Reads this player's mail: the mailbox, the mute list, invitations and declines.</summary>
    private void RefreshMessages()
    {
        _client.GetPlayerMessages(new GetPlayerMessagesRequest(), Ok<GetPlayerMessagesResult>(result =>
        {
            _messages = result.Messages;
            MuteList = result.Muted;

            // Only the newest unread invitation to this player counts; earlier ones stay unread
            // but are not offered.
            PlayerMessage invite = _messages.LastOrDefault(m => m.Type == INVITE_MAIL && !m.Read && m.RecipientPlayFabId == MyPlayFabID);
            CurrentInvitation = invite != null ? JsonUtility.FromJson<PlayFabInvitation>(invite.Message) : null;
            // Declines count only while hosting a private game, and only for this room, whose name
            // is the game id the invitations carried.
            foreach (PlayerMessage decline in _messages.Where(m => m.Type == DECLINE_MAIL && m.RecipientPlayFabId == MyPlayFabID && _privateGame && m.Message == _roomName))
            {
                if (!DeclinedInvitations.Contains(decline.SenderPlayFabId))
                {
                    DeclinedInvitations.Add(decline.SenderPlayFabId);
                }
            }

            PlayFabMailboxes mailbox = new PlayFabMailboxes();
            // Groups text mail by the other party, so sent and received messages form one
            // conversation.
            foreach (IGrouping<string, PlayerMessage> conversation in _messages.Where(m => m.Type == TEXT_MAIL).GroupBy(Correspondent))
            {
                PlayerMessage last = conversation.Last();
                // A correspondent without a profile shows with default values.
                PlayFabFriend player = result.Profiles.TryGetValue(conversation.Key, out PlayerProfileModel profile) ? ToFriend(profile) : new PlayFabFriend();
                // Counts only unread messages addressed to this player, not its own sent ones.
                int unread = conversation.Count(m => !m.Read && m.RecipientPlayFabId == MyPlayFabID);
                mailbox.Receivers.Add(new PlayFabMailbox
                {
                    Sender = conversation.Key,
                    DisplayName = player.DisplayName,
                    PlayerAvatar = player.PlayerAvatar,
                    PlayerColor = player.PlayerColor,
                    Message = last.Message,
                    Time = FormatTime(last.Timestamp),
                    Unread = unread,
                    Mute = MuteList.Contains(conversation.Key),
                    SortTime = last.Timestamp
                });
                mailbox.Unread += unread;
            }
            // Newest conversation first.
            mailbox.Receivers = mailbox.Receivers.OrderByDescending(r => r.SortTime).ToList();
            Mailbox = mailbox;
        }), OnQuietError);
    }

    private string Correspondent(PlayerMessage message)
    {
        // The other party of a message, whichever way it went.
        return message.SenderPlayFabId == MyPlayFabID ? message.RecipientPlayFabId : message.SenderPlayFabId;
    }

    private static string FormatTime(DateTime time)
    {
        // Shown in the device's local time.
        return time.ToLocalTime().ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
    }

    /// <summary>Marks the conversation with the player read and fetches the mail again.</summary>
    public void GetMessages(string playFabID)
    {
        // Background call: a failure does not set the player error.
        _client.MarkMessagesRead(new MarkMessagesReadRequest { SenderPlayFabId = playFabID, Type = TEXT_MAIL }, Done(RefreshMessages), OnQuietError);
    }

    /// <summary>The conversation with the player, oldest first, as last fetched.</summary>
    public List<PlayFabMessage> GetInbox(string playFabID)
    {
        // Filtered from the mail as last fetched; nothing is requested here.
        return _messages.Where(m => m.Type == TEXT_MAIL && Correspondent(m) == playFabID)
            .Select(m => new PlayFabMessage { Sender = m.SenderPlayFabId, Message = m.Message, Time = FormatTime(m.Timestamp) }).ToList();
    }

    public void SendPrivateMessage(string playFabID, string message)
    {
        Begin();
        // Out of reach, only a flag is kept; the message text is not cached.
        _client.SendPlayerMessage(new SendPlayerMessageRequest { RecipientPlayFabId = playFabID, Type = TEXT_MAIL, Message = message }, Done(() =>
        {
            Cache(manager => manager.OfflineMessage = false);
            RefreshMessages();
        }), ErrorOrCache(manager => manager.OfflineMessage = true));
    }

    /// <summary>A muted player's messages no longer arrive.</summary>
    public void MutePlayer(string playFabID, bool mute)
    {
        _client.SetPlayerMuted(new SetPlayerMutedRequest { PlayFabId = playFabID, Muted = mute }, Done(RefreshMessages), error =>
        {
            OnQuietError(error);
            if (Unreachable(error))
            {
                Cache(manager =>
                {
                    // The cache holds the ids whose last offline action was a mute: an unmute
                    // removes a pending mute, and a repeated mute adds it only once.
                    manager.OfflineMuteCache.Remove(playFabID);
                    if (mute)
                    {
                        manager.OfflineMuteCache.Add(playFabID);
                    }
                    manager.OfflineMute = true;
                });
            }
        });
    }

    #endregion

    #region Matches

    private void ConnectPhoton(string displayName)
    {
        // Reuses the client when it belongs to this account; another account drops it and builds a
        // new one with fresh callbacks.
        if (_photon == null || _photon.UserId != MyPlayFabID)
        {
            _photon?.Disconnect();
            _photon = new LoadBalancingClient { UserId = MyPlayFabID };
            _photon.OnConnected = () =>
            {
                PhotonErrorCode = DisconnectCause.None;
                OnConnectServer?.Invoke(true);
                // A rejoin that had to connect first is sent here, once the connection is up.
                if (_reconnecting || _leaveAfterRejoin)
                {
                    _photon.OpRejoinRoom(_rejoinRoom);
                }
            };
            _photon.OnDisconnected = cause =>
            {
                // A disconnect asked for by this code is not recorded as an error.
                if (cause != DisconnectCause.DisconnectByClientLogic)
                {
                    PhotonErrorCode = cause;
                }
                // Only a failed connect ends a pending reconnect and reports failure; other drops
                // keep the match state.
                if (cause == DisconnectCause.ExceptionOnConnect)
                {
                    _reconnecting = false;
                    OnConnectServer?.Invoke(false);
                }
            };
            _photon.OnJoinedRoom = JoinedRoom;
            _photon.OnJoinRoomFailed = JoinRoomFailed;
            _photon.OnEvent = ReceiveEvent;
            _photon.OnFriendListUpdate = FriendsPresence;
        }
        _photon.NickName = displayName;
        _photon.Connect();
    }

    private RoomOptions MatchOptions(string mode, bool visible)
    {
        // Every match room holds four players, keeps dropped slots for PLAYER_TTL and carries its
        // mode.
        return new RoomOptions
        {
            MaxPlayers = MATCH_PLAYERS,
            IsVisible = visible,
            PlayerTtl = PLAYER_TTL,
            CustomRoomProperties = new Dictionary<string, object> { { MODE_KEY, mode } }
        };
    }

    /// <summary>Joins a waiting matchmaking room, or opens one for others to join.</summary>
    public void FindMatch()
    {
        // Ignored while offline, already in a room or with a join on its way.
        if (!IsConnected || IsInGame || _joining)
        {
            return;
        }
        _matchmaking = _joining = true;
        _privateGame = false;
        // Joins a random room with matchmaker mode, or creates a visible one with that mode.
        _photon.OpJoinRandomOrCreateRoom(new Dictionary<string, object> { { MODE_KEY, MATCHMAKER_MODE } }, MatchOptions(MATCHMAKER_MODE, true));
    }

    private void JoinedRoom()
    {
        Room room = _photon.CurrentRoom;
        bool rejoined = _reconnecting;
        // stay is false when no join was expected, or the rejoin was only to leave.
        bool stay = _joining && !_leaveAfterRejoin;
        _joining = _reconnecting = _leaveAfterRejoin = false;
        if (!stay)
        {
            // Left (or gave the game up) while the join was on its way.
            _photon.OpLeaveRoom(false);
            return;
        }
        room.CustomProperties.TryGetValue(MODE_KEY, out object mode);
        _roomName = room.Name;
        // Rejoining a started match sets the flag at once, so Update does not record it again.
        _matchStarted = room.CustomProperties.ContainsKey(STARTED_KEY);
        _privateGame = PRIVATE_MODE.Equals(mode);
        // Matchmaking applies only to a matchmaker room that has not started.
        _matchmaking = MATCHMAKER_MODE.Equals(mode) && !_matchStarted;
        // The countdown starts at the full wait on every join.
        _timeToStart = TitleInt("MatchmakerWait", 30);
        _localEvents = true;
        InactivityKick = false;
        _chatSenders = new List<string>();
        _chatMessages = new List<string>();
        _moves = new List<string>();
        if (rejoined)
        {
            OnReconnectMatchResult?.Invoke(true);
        }
        // The only player in a fresh room created it and gets OnCreateMatch; joiners and rejoiners
        // get OnJoinMatch.
        if (!rejoined && room.Players.Count == 1)
        {
            OnCreateMatch?.Invoke();
        }
        else
        {
            OnJoinMatch?.Invoke();
        }
    }

    private void JoinRoomFailed(short code)
    {
        bool reconnecting = _reconnecting;
        _joining = _reconnecting = _leaveAfterRejoin = false;
        if (reconnecting)
        {
            // A rejoiner the room no longer knows means the slot's time to live ran out.
            InactivityKick = code == ErrorCode.JoinFailedWithRejoinerNotFound;
            EndMatch();
            OnReconnectMatchResult?.Invoke(false);
        }
        else
        {
            // A failed join or create leaves no match state behind.
            _matchmaking = _privateGame = false;
            AcceptedInvitation = null;
        }
    }

    /// <summary>Clears the match, and the account's record of it unless keepRecord.</summary>
    private void EndMatch(bool keepRecord = false)
    {
        // Uploads only when a record exists, so leaving an unrecorded match sends nothing.
        if (!keepRecord && !string.IsNullOrEmpty(Data(ACTIVE_GAME)))
        {
            Upload(new Dictionary<string, string> { { ACTIVE_GAME, string.Empty } });
        }
        _photon?.LocalPlayer.CustomProperties.Remove(READY_KEY);
        _roomName = null;
        _joining = _matchmaking = _privateGame = _matchStarted = false;
        AcceptedInvitation = null;
    }

    /// <summary>Leaves the match; inactive when the player let the turn clock run out, which the game scene shows as a kick.</summary>
    public void LeaveMatch(bool inactive = false)
    {
        // The false argument leaves the room for good instead of going inactive.
        if (CurrentRoom != null)
        {
            _photon.OpLeaveRoom(false);
        }
        EndMatch();
        // Set on every leave, so a plain leave clears an earlier kick.
        InactivityKick = inactive;
    }

    /// <summary>Rejoins the match this account left running (HasActiveGame).</summary>
    public void RejoinGame()
    {
        Rejoin(Data(ACTIVE_GAME), false);
    }

    /// <summary>Gives up the match this account left running: rejoins it only to leave.</summary>
    public void RejectRejoinRequest()
    {
        // Read before EndMatch empties the record.
        string game = Data(ACTIVE_GAME);
        EndMatch();
        Rejoin(game, true);
    }

    /// <summary>Lets go of a match that could not be reconnected; the account's record stays for RejoinGame.</summary>
    public void ForgetMatch() => EndMatch(true);

    /// <summary>After a lost connection: reconnects and rejoins the match. False when there is no match to go back to.</summary>
    public bool ReconnectToMatch()
    {
        // Only while a match is remembered from before the drop.
        return _roomName != null && Rejoin(_roomName, false);
    }

    private bool Rejoin(string game, bool leave)
    {
        // A leave-only rejoin reports nothing when there is nothing to leave.
        if (_photon == null || string.IsNullOrEmpty(game))
        {
            if (!leave)
            {
                OnReconnectMatchResult?.Invoke(false);
            }
            return false;
        }
        _rejoinRoom = game;
        _joining = true;
        _reconnecting = !leave;
        _leaveAfterRejoin = leave;
        // Not connected: connect first, and OnConnected sends the rejoin.
        if (IsConnected)
        {
            _photon.OpRejoinRoom(game);
        }
        else
        {
            _photon.Connect();
        }
        return true;
    }

    /// <summary>Opens a private room and mails the invitation to each player; the team's AIs take the slots after the friends.</summary>
    public void SendPrivateGameInvite(List<string> friends, List<AIDifficulty> difficulties = null, List<AIPersonality> personalities = null)
    {
        // Ignored while offline, already in a room or with a join on its way.
        if (!IsConnected || IsInGame || _joining)
        {
            return;
        }
        PlatformManager manager = PlatformManager.Instance;
        PlayFabInvitation invitation = new PlayFabInvitation
        {
            HostID = MyPlayFabID,
            HostName = _photon.NickName,
            HostAvatar = manager.ProfilePicture,
            HostColor = manager.ProfileColor,
            GameID = Guid.NewGuid().ToString("N"),
            Time = FormatTime(DateTime.UtcNow)
        };
        // Friends fill slots one to three in order; a friend missing from the friends list keeps
        // only the id.
        Slot(friends, 0, ref invitation.PlayerOneID, ref invitation.PlayerOneName, ref invitation.PlayerOneAvatar, ref invitation.PlayerOneColor);
        Slot(friends, 1, ref invitation.PlayerTwoID, ref invitation.PlayerTwoName, ref invitation.PlayerTwoAvatar, ref invitation.PlayerTwoColor);
        Slot(friends, 2, ref invitation.PlayerThreeID, ref invitation.PlayerThreeName, ref invitation.PlayerThreeAvatar, ref invitation.PlayerThreeColor);
        // Pairs each difficulty with the personality at the same index, so personalities must be
        // at least as long as difficulties.
        List<string[]> ais = (difficulties ?? new List<AIDifficulty>()).Select((difficulty, i) => new[] { difficulty.ToString(), personalities[i].ToString() }).ToList();
        // AIs take the slots after the friends. Example: one friend and two AIs puts the friend in
        // slot one and the AIs in slots two and three; a third AI gets no slot.
        AISlot(ais, friends.Count, 0, ref invitation.PlayerOneDifficulty, ref invitation.PlayerOnePersonality);
        AISlot(ais, friends.Count, 1, ref invitation.PlayerTwoDifficulty, ref invitation.PlayerTwoPersonality);
        AISlot(ais, friends.Count, 2, ref invitation.PlayerThreeDifficulty, ref invitation.PlayerThreePersonality);

        // The host keeps its own invitation as AcceptedInvitation, so it reads the AIs the same
        // way guests do.
        _privateGame = _joining = true;
        _matchmaking = false;
        DeclinedInvitations.Clear();
        AcceptedInvitation = invitation;
        // The room's name is the game id that invitations and declines carry; it is invisible, so
        // only a join by name reaches it.
        _photon.OpCreateRoom(invitation.GameID, MatchOptions(PRIVATE_MODE, false));
        string mail = JsonUtility.ToJson(invitation);
        foreach (string friend in friends)
        {
            // No success callback; a failure only updates the online flag.
            _client.SendPlayerMessage(new SendPlayerMessageRequest { RecipientPlayFabId = friend, Type = INVITE_MAIL, Message = mail }, null, OnQuietError);
        }
    }

    private void Slot(List<string> players, int index, ref string id, ref string name, ref int avatar, ref int color)
    {
        if (index < players.Count)
        {
            // Fills the slot only when a player exists for that index.
            PlayFabFriend friend = Friends.FirstOrDefault(f => f.PlayFabID == players[index]) ?? new PlayFabFriend { PlayFabID = players[index] };
            id = friend.PlayFabID;
            name = friend.DisplayName;
            avatar = friend.PlayerAvatar;
            color = friend.PlayerColor;
        }
    }

    private static void AISlot(List<string[]> ais, int friends, int slot, ref string difficulty, ref string personality)
    {
        // Slot index minus the friend count picks the AI; earlier slots belong to friends.
        if (slot >= friends && slot - friends < ais.Count)
        {
            difficulty = ais[slot - friends][0];
            personality = ais[slot - friends][1];
        }
    }

    public void AcceptInvitation()
    {
        // Ignored without an invitation, while offline or already in a room.
        if (CurrentInvitation == null || !IsConnected || IsInGame)
        {
            return;
        }
        AcceptedInvitation = CurrentInvitation;
        CurrentInvitation = null;
        // Marks all invite mail from this host read, so RefreshMessages does not offer it again.
        _client.MarkMessagesRead(new MarkMessagesReadRequest { SenderPlayFabId = AcceptedInvitation.HostID, Type = INVITE_MAIL }, null, OnQuietError);
        _privateGame = _joining = true;
        _matchmaking = false;
        _photon.OpJoinRoom(AcceptedInvitation.GameID);
    }

    /// <summary>Tells the host, who lists the player in DeclinedInvitations.</summary>
    public void DeclineInvitation()
    {
        if (CurrentInvitation == null)
        {
            return;
        }
        PlayFabInvitation invitation = CurrentInvitation;
        CurrentInvitation = null;
        _client.MarkMessagesRead(new MarkMessagesReadRequest { SenderPlayFabId = invitation.HostID, Type = INVITE_MAIL }, null, OnQuietError);
        // The message is the game id, which the host compares with its room name.
        _client.SendPlayerMessage(new SendPlayerMessageRequest { RecipientPlayFabId = invitation.HostID, Type = DECLINE_MAIL, Message = invitation.GameID }, null, OnQuietError);
    }

    /// <summary>The host starts the match: the room closes to new players.</summary>
    public void StartMatch()
    {
        // Only the host, and only once; the other clients learn of the start through Update.
        if (IsHost && !_matchStarted)
        {
            // The seed is drawn from 0 to int.MaxValue - 1; the seats are the players now in the
            // room, in room order.
            _photon.OpSetCustomPropertiesOfRoom(new Dictionary<string, object> { { STARTED_KEY, true }, { SEED_KEY, UnityEngine.Random.Range(0, int.MaxValue) }, { SEATS_KEY, MatchIDs.ToArray() } });
            _photon.OpSetRoomOpen(false);
        }
    }

    /// <summary>The match countdown does not run while the game is paused; this takes the paused seconds off.</summary>
    public void UpdateTimeToStartFromReconnection(float elapsed)
    {
        // Example: 20 seconds left and 8 paused leaves 12; it never goes below 0.
        _timeToStart = Mathf.Max(0f, _timeToStart - elapsed);
    }

    /// <summary>The game scene is up for the started match (HasGameStarted).</summary>
    public void ClientReadyForGame()
    {
        _photon?.SetPlayerCustomProperties(new Dictionary<string, object> { { READY_KEY, true } });
    }

    /// <summary>Match events reach the game again (they are still recorded while off).</summary>
    public void EnableLocalEvents()
    {
        _localEvents = true;
        // Replays the whole history so the game catches up on what came while events were off.
        OnGameMessage?.Invoke(new List<string>(_chatSenders), new List<string>(_chatMessages));
        OnGameMove?.Invoke(new List<string>(_moves));
    }

    public void DisableLocalEvents()
    {
        _localEvents = false;
    }

    /// <summary>Sends a chat line to every player in the match (this one included).</summary>
    public void SendGameMessage(string message)
    {
        if (CurrentRoom != null && !string.IsNullOrEmpty(message))
        {
            // Sent as the sender's id and the text together; empty text is not sent.
            _photon.OpRaiseEvent(CHAT_EVENT, new[] { MyPlayFabID, message }, true);
        }
    }

    /// <summary>Sends this player's move to every client in the match (this one included).</summary>
    public void SendGameMove(string move)
    {
        if (CurrentRoom != null)
        {
            _photon.OpRaiseEvent(MOVE_EVENT, move, true);
        }
    }

    /// <summary>
    /// Records each chat or move, then passes copies of the full lists only while events are
    /// enabled; other codes or content types are ignored.
    /// </summary>
    private void ReceiveEvent(int actor, byte code, object content)
    {
        if (code == CHAT_EVENT && content is string[] chat)
        {
            _chatSenders.Add(chat[0]);
            _chatMessages.Add(chat[1]);
            if (_localEvents)
            {
                OnGameMessage?.Invoke(new List<string>(_chatSenders), new List<string>(_chatMessages));
            }
        }
        else if (code == MOVE_EVENT && content is string move)
        {
            _moves.Add(move);
            if (_localEvents)
            {
                OnGameMove?.Invoke(new List<string>(_moves));
            }
        }
    }

    /// <summary>The match's conversation so far: senders' PlayFab ids and messages.</summary>
    public void GetPreviousGameMessages(out List<string> senders, out List<string> messages)
    {
        // Copies, so callers cannot change the recorded history.
        senders = new List<string>(_chatSenders);
        messages = new List<string>(_chatMessages);
    }

    #endregion
}
