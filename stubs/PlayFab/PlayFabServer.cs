// Stands in for the PlayFab title's server: accounts, user data, statistics, title data, news, friends and mail, kept in this process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.RegularExpressions;
using Photon.Realtime;
using PlayFab.ClientModels;
using UnityEngine;
using static PlayFab.PlayFabErrorCode;

namespace PlayFab
{
    /// <summary>
    /// Only the codes this server raises are defined, whereas PlayFab's own enum has many more.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Success = 0,
        ConnectionError = 2,
        InvalidParams = 1000,
        AccountNotFound = 1001,
        InvalidEmailAddress = 1005,
        EmailAddressNotAvailable = 1006,
        InvalidPassword = 1008,
        LinkedAccountAlreadyClaimed = 1012,
        AccountNotLinked = 1014,
        NameNotAvailable = 1058,
        NotAuthenticated = 1074,
        ProfaneDisplayName = 1126,
        InvalidEmailOrPassword = 1142,
        UsersAlreadyFriends = 1183
    }

    /// <summary>
    /// Carries only the code and message, whereas PlayFab's error also has the HTTP code, HTTP
    /// status, error details and GenerateErrorReport.
    /// </summary>
    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
    }

    internal class PlayFabException : Exception
    {
        public readonly PlayFabError Error;
        public PlayFabException(PlayFabErrorCode code, string message) : base(message)
        {
            Error = new PlayFabError { Error = code, ErrorMessage = message };
        }
    }

    /// <summary>An account as the server keeps it; tests read these for assertions.</summary>
    public class PlayFabAccount
    {
        public string PlayFabId;
        public string Email;
        public string Password;
        public string DisplayName;
        public string ContactEmail;
        /// <summary>Linked identities by kind: "Android", "iOS", "Steam", "Facebook".</summary>
        public readonly Dictionary<string, string> Links = new Dictionary<string, string>();
        public readonly Dictionary<string, string> Data = new Dictionary<string, string>();
        public uint DataVersion;
        public readonly Dictionary<string, int> Statistics = new Dictionary<string, int>();
        public readonly List<string> Friends = new List<string>();
        public readonly List<string> Muted = new List<string>();
    }

    /// <summary>
    /// The server's state. Refuse (or env PLAYFAB_OFFLINE=1) makes every PlayFab call fail with
    /// ConnectionError and every Photon connection drop or fail. FrameRunner.Reset clears it all.
    /// Title data and news load from TitleData.json and TitleNews.json beside this assembly.
    /// </summary>
    public static class PlayFabServer
    {
        private static bool? _refuse;
        private static Dictionary<string, string> _titleData;
        private static List<TitleNewsItem> _news;

        public static readonly List<PlayFabAccount> Accounts = new List<PlayFabAccount>();
        public static readonly List<PlayerMessage> Messages = new List<PlayerMessage>();
        /// <summary>Addresses the server has sent an account recovery email to.</summary>
        public static readonly List<string> RecoveryEmails = new List<string>();

        private static readonly string[] Profanity = { "fuck", "shit", "cunt", "bitch", "bastard", "whore", "slut", "asshole", "wanker" };
        private static readonly Regex EmailFormat = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public static bool Refuse
        {
            get { return _refuse ?? Environment.GetEnvironmentVariable("PLAYFAB_OFFLINE") == "1"; }
            set
            {
                _refuse = value;
                if (value)
                {
                    PhotonServer.DropAll();
                }
            }
        }

        public static Dictionary<string, string> TitleData => _titleData ??= Load<Dictionary<string, string>>("TitleData.json");
        public static List<TitleNewsItem> News => _news ??= Load<List<TitleNewsItem>>("TitleNews.json");

        public static PlayFabAccount Find(string playFabId) => Accounts.FirstOrDefault(a => a.PlayFabId == playFabId);

        [ModuleInitializer]
        internal static void Init()
        {
            FrameRunner.ResetHooks += Reset;
        }

        private static void Reset()
        {
            _refuse = null;
            _titleData = null;
            _news = null;
            Accounts.Clear();
            Messages.Clear();
            RecoveryEmails.Clear();
            PhotonServer.Reset();
        }

        private static T Load<T>(string file) where T : new()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "PlayFab", file);
            return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true }) : new T();
        }

        internal static PlayFabException Fail(PlayFabErrorCode code, string message) => new PlayFabException(code, message);

        internal static PlayFabAccount NewAccount()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
            PlayFabAccount account = new PlayFabAccount { PlayFabId = id };
            Accounts.Add(account);
            return account;
        }

        internal static PlayFabAccount ByEmail(string email) =>
            Accounts.FirstOrDefault(a => a.Email != null && string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));

        internal static PlayFabAccount ByLink(string kind, string id) =>
            Accounts.FirstOrDefault(a => a.Links.TryGetValue(kind, out string linked) && linked == id);

        internal static void CheckEmail(string email)
        {
            if (string.IsNullOrEmpty(email) || !EmailFormat.IsMatch(email))
            {
                throw Fail(InvalidEmailAddress, "Invalid email address");
            }
        }

        internal static void CheckCredentials(string email, string password, PlayFabAccount self)
        {
            CheckEmail(email);
            if (string.IsNullOrEmpty(password) || password.Length < 6 || password.Length > 100)
            {
                throw Fail(InvalidPassword, "Password must be between 6 and 100 characters");
            }
            PlayFabAccount owner = ByEmail(email);
            if (owner != null && owner != self)
            {
                throw Fail(EmailAddressNotAvailable, "Email address not available");
            }
        }

        internal static void CheckDisplayName(string name, PlayFabAccount self)
        {
            if (string.IsNullOrWhiteSpace(name) || name.Trim().Length < 3 || name.Length > 25)
            {
                throw Fail(InvalidParams, "Display name must be between 3 and 25 characters");
            }
            string letters = new string(name.ToLowerInvariant().Where(char.IsLetter).ToArray());
            if (Profanity.Any(letters.Contains))
            {
                throw Fail(ProfaneDisplayName, "Display name contains profanity");
            }
            if (Accounts.Any(a => a != self && string.Equals(a.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
            {
                throw Fail(NameNotAvailable, "Name not available");
            }
        }

        internal static List<StatisticValue> Stats(PlayFabAccount a) =>
            a.Statistics.Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList();

        internal static PlayerProfileModel Profile(PlayFabAccount a) => new PlayerProfileModel
        {
            PlayerId = a.PlayFabId,
            DisplayName = a.DisplayName,
            Statistics = Stats(a),
            ContactEmailAddresses = a.ContactEmail == null ? new List<ContactEmailInfoModel>() : new List<ContactEmailInfoModel> { new ContactEmailInfoModel { EmailAddress = a.ContactEmail } }
        };

        internal static UserAccountInfo Info(PlayFabAccount a)
        {
            string Link(string kind) => a.Links.TryGetValue(kind, out string id) ? id : null;
            return new UserAccountInfo
            {
                PlayFabId = a.PlayFabId,
                TitleInfo = new UserTitleInfo { DisplayName = a.DisplayName },
                PrivateInfo = new UserPrivateAccountInfo { Email = a.Email },
                AndroidDeviceInfo = Link("Android") == null ? null : new UserAndroidDeviceInfo(),
                IosDeviceInfo = Link("iOS") == null ? null : new UserIosDeviceInfo(),
                SteamInfo = Link("Steam") == null ? null : new UserSteamInfo(),
                FacebookInfo = Link("Facebook") == null ? null : new UserFacebookInfo()
            };
        }

        internal static GetPlayerCombinedInfoResultPayload Payload(PlayFabAccount a) => new GetPlayerCombinedInfoResultPayload
        {
            AccountInfo = Info(a),
            UserData = a.Data.ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value }),
            UserDataVersion = a.DataVersion,
            PlayerStatistics = Stats(a),
            TitleData = new Dictionary<string, string>(TitleData),
            PlayerProfile = Profile(a)
        };
    }
}
