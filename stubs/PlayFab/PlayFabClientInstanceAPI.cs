// Stands in for PlayFab's client API (instance form, one session per object): each call is answered by PlayFabServer on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using UnityEngine;
using static PlayFab.PlayFabErrorCode;
using static PlayFab.PlayFabServer;

namespace PlayFab
{
    public class PlayFabClientInstanceAPI
    {
        private PlayFabAccount _account;

        /// <summary>Ends the session at once; calls already sent still carry it.</summary>
        public void ForgetAllCredentials()
        {
            _account = null;
        }

        /// <summary>Sends a call: the server computes the answer from its state when it arrives, next frame.</summary>
        private void Call<T>(Action<T> onSuccess, Action<PlayFabError> onError, Func<PlayFabAccount, T> answer, bool needsSession = true)
        {
            PlayFabAccount session = _account;
            FrameRunner.Post(() =>
            {
                T result;
                try
                {
                    if (Refuse)
                    {
                        throw Fail(ConnectionError, "Could not connect to the server");
                    }
                    result = answer(needsSession ? session ?? throw Fail(NotAuthenticated, "Must be logged in to call this method") : session);
                }
                catch (PlayFabException e)
                {
                    onError?.Invoke(e.Error);
                    return;
                }
                onSuccess?.Invoke(result);
            });
        }

        private void Do(Action<EmptyResponse> onSuccess, Action<PlayFabError> onError, Action<PlayFabAccount> work, bool needsSession = true)
        {
            Call(onSuccess, onError, a =>
            {
                work(a);
                return new EmptyResponse();
            }, needsSession);
        }

        private static PlayFabAccount Required(PlayFabAccount account)
        {
            return account ?? throw Fail(AccountNotFound, "User not found");
        }

        private LoginResult LogIn(PlayFabAccount account)
        {
            _account = account;
            // The payload is always filled with account info, user data, statistics, title data
            // and profile, ignoring any InfoRequestParameters, unlike PlayFab, which returns only
            // what those parameters ask for.
            return new LoginResult { PlayFabId = account.PlayFabId, InfoResultPayload = Payload(account) };
        }

        private void LoginWithLink(string kind, string id, bool create, Action<LoginResult> onSuccess, Action<PlayFabError> onError)
        {
            Call(onSuccess, onError, _ =>
            {
                if (string.IsNullOrEmpty(id))
                {
                    throw Fail(InvalidParams, kind + " id is required");
                }
                PlayFabAccount account = ByLink(kind, id);
                if (account == null && create)
                {
                    account = NewAccount();
                    account.Links[kind] = id;
                }
                return LogIn(Required(account));
            }, false);
        }

        public void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> onSuccess, Action<PlayFabError> onError)
        {
            LoginWithLink("Android", request.AndroidDeviceId, request.CreateAccount == true, onSuccess, onError);
        }

        public void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> onSuccess, Action<PlayFabError> onError)
        {
            // The access token itself is stored and matched as the Facebook identity, whereas
            // PlayFab resolves the token to the Facebook user, so a new token for the same person
            // here finds another account or none.
            LoginWithLink("Facebook", request.AccessToken, request.CreateAccount == true, onSuccess, onError);
        }

        public void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> onSuccess, Action<PlayFabError> onError)
        {
            Call(onSuccess, onError, _ =>
            {
                CheckEmail(request.Email);
                PlayFabAccount account = Required(ByEmail(request.Email));
                if (account.Password != request.Password)
                {
                    throw Fail(InvalidEmailOrPassword, "Invalid email address or password");
                }
                return LogIn(account);
            }, false);
        }

        public void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> onSuccess, Action<PlayFabError> onError)
        {
            Call(onSuccess, onError, _ =>
            {
                CheckCredentials(request.Email, request.Password, null);
                if (request.DisplayName != null)
                {
                    CheckDisplayName(request.DisplayName, null);
                }
                PlayFabAccount account = NewAccount();
                account.Email = account.ContactEmail = request.Email;
                account.Password = request.Password;
                account.DisplayName = request.DisplayName;
                _account = account;
                // Logs the new account in but returns an empty result with PlayFabId and session
                // ticket left null, unlike PlayFab, which fills them.
                return new RegisterPlayFabUserResult();
            }, false);
        }

        public void AddUsernamePassword(AddUsernamePasswordRequest request, Action<EmptyResponse> onSuccess, Action<PlayFabError> onError)
        {
            Do(onSuccess, onError, a =>
            {
                CheckCredentials(request.Email, request.Password, a);
                if (request.DisplayName != null)
                {
                    CheckDisplayName(request.DisplayName, a);
                    a.DisplayName = request.DisplayName;
                }
                a.Email = request.Email;
                a.Password = request.Password;
                a.ContactEmail ??= request.Email;
            });
        }

        public void SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest request, Action<EmptyResponse> onSuccess, Action<PlayFabError> onError)
        {
            Do(onSuccess, onError, _ =>
            {
                CheckEmail(request.Email);
                RecoveryEmails.Add(Required(ByEmail(request.Email)).Email);
            }, false);
        }

        private void Link(string kind, string id, bool force, Action<EmptyResponse> onSuccess, Action<PlayFabError> onError)
        {
            Do(onSuccess, onError, a =>
            {
                if (string.IsNullOrEmpty(id))
                {
                    throw Fail(InvalidParams, kind + " id is required");
                }
                PlayFabAccount owner = ByLink(kind, id);
                if (owner != null && owner != a)
                {
                    if (!force)
                    {
                        throw Fail(LinkedAccountAlreadyClaimed, "Linked account already claimed");
                    }
                    owner.Links.Remove(kind);
                }
                a.Links[kind] = id;
            });
        }

        private void Unlink(string kind, string id, Action<EmptyResponse> onSuccess, Action<PlayFabError> onError)
        {
            Do(onSuccess, onError, a =>
            {
                if (!a.Links.TryGetValue(kind, out string linked) || (id != null && id != linked))
                {
                    throw Fail(AccountNotLinked, "No " + kind + " account is linked");
                }
                a.Links.Remove(kind);
            });
        }

        public void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<EmptyResponse> onSuccess, Action<PlayFabError> onError)
        {
            Link("Android", request.AndroidDeviceId, request.ForceLink == true, onSuccess, onError);
        }

        public void UnlinkAndroidDeviceID(UnlinkAndroidDeviceIDRequest request, Action<EmptyResponse> onSuccess, Action<PlayFabError> onError)
        {
            Unlink("Android", request.AndroidDeviceId, onSuccess, onError);
        }

        public void UnlinkIOSDeviceID(UnlinkIOSDeviceIDRequest request, Action<EmptyResponse> onSuccess, Action<PlayFabError> onError)
        {
            Unlink("iOS", request.DeviceId, onSuccess, onError);
        }

        public void UnlinkSteamAccount(UnlinkSteamAccountRequest request, Action<EmptyResponse> onSuccess, Action<PlayFabError> onError)
        {
            Unlink("Steam", null, onSuccess, onError);
        }

        public void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<EmptyResponse> onSuccess, Action<PlayFabError> onError)
        {
            Link("Facebook", request.AccessToken, request.ForceLink == true, onSuccess, onError);
        }

        public void UnlinkFacebookAccount(UnlinkFacebookAccountRequest request, Action<EmptyResponse> onSuccess, Action<PlayFabError> onError)
        {
            Unlink("Facebook", null, onSuccess, onError);
        }

        public void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> onSuccess, Action<PlayFabError> onError)
        {
            Call(onSuccess, onError, a =>
            {
                CheckDisplayName(request.DisplayName, a);
                a.DisplayName = request.DisplayName;
                return new UpdateUserTitleDisplayNameResult { DisplayName = a.DisplayName };
            });
        }

        public void AddOrUpdateContactEmail(AddOrUpdateContactEmailRequest request, Action<EmptyResponse> onSuccess, Action<PlayFabError> onError)
        {
            Do(onSuccess, onError, a =>
            {
                CheckEmail(request.EmailAddress);
                a.ContactEmail = request.EmailAddress;
            });
        }

        public void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> onSuccess, Action<PlayFabError> onError)
        {
            Call(onSuccess, onError, a =>
            {
                // The request's KeysToRemove and Permission are ignored, unlike PlayFab, which
                // applies both, so here a key is removed only by sending it with a null or empty
                // value.
                if (request.Data == null || request.Data.Count == 0)
                {
                    throw Fail(InvalidParams, "No data to update");
                }
                foreach (KeyValuePair<string, string> pair in request.Data)
                {
                    if (string.IsNullOrEmpty(pair.Value))
                    {
                        a.Data.Remove(pair.Key);
                    }
                    else
                    {
                        a.Data[pair.Key] = pair.Value;
                    }
                }
                return new UpdateUserDataResult { DataVersion = ++a.DataVersion };
            });
        }

        public void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<EmptyResponse> onSuccess, Action<PlayFabError> onError)
        {
            Do(onSuccess, onError, a =>
            {
                foreach (StatisticUpdate update in request.Statistics)
                {
                    a.Statistics[update.StatisticName] = update.Value;
                }
            });
        }

        public void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> onSuccess, Action<PlayFabError> onError)
        {
            // The request's statistic names are ignored and every statistic comes back, unlike
            // PlayFab, which returns only the named ones when names are given.
            Call(onSuccess, onError, a => new GetPlayerStatisticsResult { Statistics = Stats(a) });
        }

        /// <summary>The ten newest, newest first.</summary>
        public void GetTitleNews(GetTitleNewsRequest request, Action<GetTitleNewsResult> onSuccess, Action<PlayFabError> onError)
        {
            // Always takes ten items and ignores the request's Count, which PlayFab honours.
            Call(onSuccess, onError, a => new GetTitleNewsResult
            {
                News = News.OrderByDescending(n => n.Timestamp).Take(10)
                    .Select(n => new TitleNewsItem { NewsId = n.NewsId, Timestamp = n.Timestamp, Title = n.Title, Body = n.Body }).ToList()
            });
        }

        public void AddFriend(AddFriendRequest request, Action<EmptyResponse> onSuccess, Action<PlayFabError> onError)
        {
            Do(onSuccess, onError, a =>
            {
                // Only FriendPlayFabId is used, so a lookup by username, email or title display
                // name fails here with AccountNotFound, whereas PlayFab accepts those.
                PlayFabAccount friend = Required(Find(request.FriendPlayFabId));
                if (friend == a || a.Friends.Contains(friend.PlayFabId))
                {
                    throw Fail(UsersAlreadyFriends, "Users are already friends");
                }
                a.Friends.Add(friend.PlayFabId);
            });
        }

        public void RemoveFriend(RemoveFriendRequest request, Action<EmptyResponse> onSuccess, Action<PlayFabError> onError)
        {
            Do(onSuccess, onError, a =>
            {
                a.Friends.Remove(request.FriendPlayFabId);
            });
        }

        public void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> onSuccess, Action<PlayFabError> onError)
        {
            // Each entry fills only Profile, while FriendPlayFabId and TitleDisplayName stay null,
            // unlike PlayFab, which sets them.
            Call(onSuccess, onError, a => new GetFriendsListResult
            {
                Friends = a.Friends.Select(Find).Where(f => f != null)
                    .Select(f => new FriendInfo { Profile = Profile(f) }).ToList()
            });
        }

        /// <summary>Finds the account with the display name (in any case).</summary>
        public void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> onSuccess, Action<PlayFabError> onError)
        {
            // Only TitleDisplayName is searched, so with none given this matches the first account
            // that has no display name, unlike PlayFab, which returns the caller's own account
            // when no identifier is given.
            Call(onSuccess, onError, a => new GetAccountInfoResult
            {
                AccountInfo = Info(Required(Accounts.FirstOrDefault(x => string.Equals(x.DisplayName, request.TitleDisplayName, StringComparison.OrdinalIgnoreCase))))
            });
        }

        public void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> onSuccess, Action<PlayFabError> onError)
        {
            // ProfileConstraints are ignored, so display name, statistics and contact email always
            // come back, whereas PlayFab returns only the fields those constraints ask for.
            Call(onSuccess, onError, a => new GetPlayerProfileResult { PlayerProfile = Profile(Required(Find(request.PlayFabId ?? a.PlayFabId))) });
        }

        public void SendPlayerMessage(SendPlayerMessageRequest request, Action<EmptyResponse> onSuccess, Action<PlayFabError> onError)
        {
            Do(onSuccess, onError, a =>
            {
                PlayFabAccount recipient = Required(Find(request.RecipientPlayFabId));
                if (string.IsNullOrEmpty(request.Message))
                {
                    throw Fail(InvalidParams, "Message is empty");
                }
                if (!recipient.Muted.Contains(a.PlayFabId))
                {
                    Messages.Add(new PlayerMessage
                    {
                        SenderPlayFabId = a.PlayFabId,
                        RecipientPlayFabId = recipient.PlayFabId,
                        Type = request.Type,
                        Message = request.Message,
                        Timestamp = DateTime.UtcNow
                    });
                }
            });
        }

        public void GetPlayerMessages(GetPlayerMessagesRequest request, Action<GetPlayerMessagesResult> onSuccess, Action<PlayFabError> onError)
        {
            Call(onSuccess, onError, a =>
            {
                List<PlayerMessage> mine = Messages.Where(m => m.SenderPlayFabId == a.PlayFabId || m.RecipientPlayFabId == a.PlayFabId).ToList();
                return new GetPlayerMessagesResult
                {
                    Messages = mine.Select(m => new PlayerMessage { SenderPlayFabId = m.SenderPlayFabId, RecipientPlayFabId = m.RecipientPlayFabId, Type = m.Type, Message = m.Message, Timestamp = m.Timestamp, Read = m.Read }).ToList(),
                    Muted = new List<string>(a.Muted),
                    Profiles = mine.SelectMany(m => new[] { m.SenderPlayFabId, m.RecipientPlayFabId }).Concat(a.Muted).Distinct()
                        .Select(Find).Where(x => x != null).ToDictionary(x => x.PlayFabId, Profile)
                };
            });
        }

        public void MarkMessagesRead(MarkMessagesReadRequest request, Action<EmptyResponse> onSuccess, Action<PlayFabError> onError)
        {
            Do(onSuccess, onError, a =>
            {
                foreach (PlayerMessage m in Messages.Where(m => m.RecipientPlayFabId == a.PlayFabId && m.SenderPlayFabId == request.SenderPlayFabId && m.Type == request.Type))
                {
                    m.Read = true;
                }
            });
        }

        public void SetPlayerMuted(SetPlayerMutedRequest request, Action<EmptyResponse> onSuccess, Action<PlayFabError> onError)
        {
            Do(onSuccess, onError, a =>
            {
                Required(Find(request.PlayFabId));
                a.Muted.Remove(request.PlayFabId);
                if (request.Muted)
                {
                    a.Muted.Add(request.PlayFabId);
                }
            });
        }
    }
}
