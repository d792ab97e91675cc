// Stands in for PlayFab's client request/result models (PlayFab.ClientModels): only the calls BackendManager makes.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class EmptyResponse { }

    public class LoginWithAndroidDeviceIDRequest { public string AndroidDeviceId; public bool? CreateAccount; }
    public class LoginWithEmailAddressRequest { public string Email; public string Password; }
    /// <summary>The stand-in takes the access token as the Facebook identity.</summary>
    public class LoginWithFacebookRequest { public string AccessToken; public bool? CreateAccount; }

    /// <summary>Every login answers with the whole combined info payload.</summary>
    public class LoginResult
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public Dictionary<string, UserDataRecord> UserData;
        public uint UserDataVersion;
        public List<StatisticValue> PlayerStatistics;
        public Dictionary<string, string> TitleData;
        public PlayerProfileModel PlayerProfile;
    }

    public class UserAccountInfo
    {
        public string PlayFabId;
        public UserTitleInfo TitleInfo;
        public UserPrivateAccountInfo PrivateInfo;
        public UserAndroidDeviceInfo AndroidDeviceInfo;
        public UserIosDeviceInfo IosDeviceInfo;
        public UserSteamInfo SteamInfo;
        public UserFacebookInfo FacebookInfo;
    }

    public class UserTitleInfo { public string DisplayName; }
    public class UserPrivateAccountInfo { public string Email; }
    public class UserAndroidDeviceInfo { }
    public class UserIosDeviceInfo { }
    public class UserSteamInfo { }
    public class UserFacebookInfo { }

    public class UserDataRecord { public string Value; }
    public class StatisticValue { public string StatisticName; public int Value; }
    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class ContactEmailInfoModel { public string EmailAddress; }

    public class PlayerProfileModel
    {
        public string PlayerId;
        public string DisplayName;
        public List<StatisticValue> Statistics;
        public List<ContactEmailInfoModel> ContactEmailAddresses;
    }

    /// <summary>A registration logs the client in, but carries no payload: log in after it to read the account.</summary>
    public class RegisterPlayFabUserRequest { public string Email; public string Password; public string DisplayName; }
    public class RegisterPlayFabUserResult { }
    /// <summary>DisplayName (optional) is checked and set with the credentials, all or nothing.</summary>
    public class AddUsernamePasswordRequest { public string Email; public string Password; public string DisplayName; }
    public class SendAccountRecoveryEmailRequest { public string Email; }

    public class LinkAndroidDeviceIDRequest { public string AndroidDeviceId; public bool? ForceLink; }
    /// <summary>A null id unlinks whatever Android device the account holds.</summary>
    public class UnlinkAndroidDeviceIDRequest { public string AndroidDeviceId; }
    public class UnlinkIOSDeviceIDRequest { public string DeviceId; }
    public class UnlinkSteamAccountRequest { }
    public class LinkFacebookAccountRequest { public string AccessToken; public bool? ForceLink; }
    public class UnlinkFacebookAccountRequest { }

    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }
    public class AddOrUpdateContactEmailRequest { public string EmailAddress; }

    /// <summary>A null or empty value removes the key. Every update raises the data version by one.</summary>
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult { public uint DataVersion; }

    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class GetPlayerStatisticsRequest { }
    public class GetPlayerStatisticsResult { public List<StatisticValue> Statistics; }

    public class GetTitleNewsRequest { }
    public class GetTitleNewsResult { public List<TitleNewsItem> News; }
    public class TitleNewsItem { public string NewsId; public DateTime Timestamp; public string Title; public string Body; }

    public class AddFriendRequest { public string FriendPlayFabId; }
    public class RemoveFriendRequest { public string FriendPlayFabId; }
    public class GetFriendsListRequest { }
    public class GetFriendsListResult { public List<FriendInfo> Friends; }
    public class FriendInfo { public PlayerProfileModel Profile; }

    public class GetAccountInfoRequest { public string TitleDisplayName; }
    public class GetAccountInfoResult { public UserAccountInfo AccountInfo; }
    public class GetPlayerProfileRequest { public string PlayFabId; }
    public class GetPlayerProfileResult { public PlayerProfileModel PlayerProfile; }

    // Mail between players: the stand-in's own calls, in PlayFab's style.
    /// <summary>Dropped without error when the recipient has muted the sender.</summary>
    public class SendPlayerMessageRequest { public string RecipientPlayFabId; public string Type; public string Message; }
    public class GetPlayerMessagesRequest { }
    /// <summary>Messages sent and received by the caller, oldest first; Profiles holds every correspondent.</summary>
    public class GetPlayerMessagesResult
    {
        public List<PlayerMessage> Messages;
        public List<string> Muted;
        public Dictionary<string, PlayerProfileModel> Profiles;
    }
    public class PlayerMessage
    {
        public string SenderPlayFabId;
        public string RecipientPlayFabId;
        public string Type;
        public string Message;
        public DateTime Timestamp;
        public bool Read;
    }
    /// <summary>Marks read the messages of the Type that SenderPlayFabId sent to the caller.</summary>
    public class MarkMessagesReadRequest { public string SenderPlayFabId; public string Type; }
    public class SetPlayerMutedRequest { public string PlayFabId; public bool Muted; }
}
