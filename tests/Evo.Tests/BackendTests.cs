/*
 * Runs PlatformManager's account, save, stats, friends, mail, news, matchmaking and store members
 * through whole flows, each test starting from StartTests.NewData and advancing frames until a
 * condition holds. Ann and Client build the usual setup: a registered PlatformManager on the
 * campaign map and, when asked, a second BackendManager as Bob, so two clients share one
 * PlayFabServer. Results are checked on both sides: the client's properties and the PlayFabAccount
 * records the server holds. PlayFabServer.Refuse is switched on to make the server unreachable,
 * and changing Application.persistentDataPath or AndroidDevice.Id before StartTests.Boot plays a
 * second device or a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Core.API;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static PlayFab.PlayFabErrorCode;
using static SceneParts;

/// <summary>The backend's jobs, from PlatformManager's members, against the server and billing stand-ins.</summary>
public class BackendTests
{
    /// <summary>
    /// Used by every registration and correct login here; the wrong-password cases use "wrong1"
    /// instead.
    /// </summary>
    private const string Password = "secret1";

    /// <summary>
    /// Reads the server's own record for a PlayFab id, so assertions see what reached the server
    /// rather than the client's copy.
    /// </summary>
    private static PlayFabAccount Account(string id) => PlayFabServer.Find(id);

    /// <summary>Another device: a BackendManager of its own, registered.</summary>
    private static BackendManager Client(string name)
    {
        BackendManager client = new GameObject(name).AddComponent<BackendManager>();
        // Kept across scene loads so Bob's client outlives the scene changes that Ann's manager
        // drives.
        UnityEngine.Object.DontDestroyOnLoad(client.gameObject);
        client.RegisterUser(name, name.ToLowerInvariant() + "@mail.org", Password);
        // Waits for the connection as well as the login, so callers can put Bob into rooms and
        // messages straight away.
        Assert.True(Until(() => client.IsLoggedIn && client.IsConnected));
        return client;
    }

    /// <summary>A new device on the campaign map that registers as Ann; then Bob's device, when asked.</summary>
    private static PlatformManager Ann(out BackendManager bob, bool withBob = true)
    {
        PlatformManager manager = StartTests.NewData();
        StartTests.FirstScene();
        manager.RegisterUser("Ann", "ann@mail.org", Password);
        // Waits for the Android link too, so tests that unlink or read Links["Android"] start from
        // a linked account.
        Assert.True(Until(() => manager.IsLoggedIn && manager.HasLinkToAndroid));
        bob = withBob ? Client("Bob") : null;
        // Gives work still pending after the logins five frames to finish before the test acts.
        FrameRunner.Run(5);
        return manager;
    }

    /// <summary>
    /// Ann alone, for tests that need no second client.
    /// </summary>
    private static PlatformManager Ann() => Ann(out _, false);

    [Fact]
    public void RegisterRefusesABadEmailThenMakesTheAccountAndLogsIn()
    {
        PlatformManager manager = StartTests.NewData();
        StartTests.FirstScene();

        // The address has no @, so the server refuses it and no account is created.
        manager.RegisterUser("Ann", "ann.mail.org", Password);
        Assert.True(Until(() => manager.HasPlayFabError));
        Assert.Equal(InvalidEmailAddress, manager.PlayFabErrorCode);
        Assert.Equal("Invalid email address", manager.PlayFabErrorMessage);
        Assert.Empty(PlayFabServer.Accounts);

        // The corrected address on the same manager registers, and the earlier error flag is
        // cleared on success.
        manager.RegisterUser("Ann", "ann@mail.org", Password);
        Assert.True(Until(() => manager.IsLoggedIn));
        PlayFabAccount account = PlayFabServer.Accounts.Single();
        Assert.Equal(account.PlayFabId, manager.MyPlayFabID);
        Assert.Equal("ann@mail.org", manager.Email);
        Assert.Equal("Ann", manager.PlayerAlias);
        Assert.False(manager.HasPlayFabError);
    }

    [Fact]
    public void LoginOnASecondDeviceRefusesAWrongPasswordThenBringsTheSaveBack()
    {
        PlatformManager manager = Ann();
        string ann = manager.MyPlayFabID;
        // Waits for the first upload (its profile colour) before changing values, so later checks
        // see this device's own writes.
        Assert.True(Until(() => Account(ann).Data.GetValueOrDefault("profile_color") == manager.ProfileColor.ToString()));
        manager.TutorialProgress = 6;
        manager.ProfilePicture = 7;
        // The picture reaching the server shows the save was uploaded before the device is
        // swapped.
        Assert.True(Until(() => Account(ann).Data.GetValueOrDefault("profile_picture") == "7"));

        // A new data folder and device id make the next boot a second device with no local save.
        Application.persistentDataPath = Directory.CreateTempSubdirectory("backend").FullName;
        AndroidDevice.Id = "device-2";
        manager = StartTests.Boot();
        StartTests.FirstScene();
        // A known address with a wrong password and an unknown address give different codes:
        // InvalidEmailOrPassword and AccountNotFound.
        foreach ((string email, PlayFabErrorCode error) in new[] { ("ann@mail.org", InvalidEmailOrPassword), ("nobody@mail.org", AccountNotFound) })
        {
            manager.Login(email, "wrong1");
            Assert.True(Until(() => manager.HasPlayFabError));
            Assert.Equal(error, manager.PlayFabErrorCode);
        }

        manager.Login("ann@mail.org", Password);
        Assert.True(Until(() => manager.IsLoggedIn));
        Assert.Equal(ann, manager.MyPlayFabID);
        // Progress 6, picture 7 and the onboarded flag can only come from the account's data,
        // because the new device had none.
        Assert.Equal(6, manager.TutorialProgress);
        Assert.Equal(7, manager.ProfilePicture);
        Assert.True(manager.Onboarded);
        // A password login moves the account's Android link to the new device id.
        Assert.True(Until(() => Account(ann).Links["Android"] == "device-2"));
    }

    [Fact]
    public void LogoutUnlinksTheDeviceAndAPlatformLoginLinksItAgain()
    {
        PlatformManager manager = Ann();
        string ann = manager.MyPlayFabID;

        manager.Logout();
        Assert.False(manager.IsLoggedIn);
        // Logout wipes the local save, which then reads back with DataVersion 0.
        Assert.Equal(0u, EvoSaveState.Load().DataVersion);
        Assert.True(Until(() => !Account(ann).Links.ContainsKey("Android")));

        // Login(true) is a device login; because the device was unlinked from Ann, it gets a new
        // account linked to device-1.
        manager.Login(true);
        Assert.True(Until(() => manager.IsLoggedIn));
        Assert.NotEqual(ann, manager.MyPlayFabID);
        Assert.True(manager.HasLinkToAndroid);
        Assert.Equal("device-1", Account(manager.MyPlayFabID).Links["Android"]);
    }

    [Fact]
    public void RecoveryEmailGoesToTheAccountsAddressAndAnUnknownOneIsRefused()
    {
        PlatformManager manager = Ann();

        // With no argument, the recovery email goes to the logged-in account's address.
        manager.SendAccountRecoveryEmail();
        Assert.True(Until(() => manager.LinkedActionComplete));
        Assert.Equal(new[] { "ann@mail.org" }, PlayFabServer.RecoveryEmails);

        manager.SendAccountRecoveryEmail("nobody@mail.org");
        Assert.True(Until(() => manager.HasPlayFabError));
        Assert.Equal(AccountNotFound, manager.PlayFabErrorCode);
        // A refused request leaves LinkedActionComplete false and sends no second email.
        Assert.False(manager.LinkedActionComplete);
        Assert.Single(PlayFabServer.RecoveryEmails);
    }

    [Fact]
    public void CredentialsAndLinksFollowWhatTheServerHolds()
    {
        PlatformManager manager = StartTests.NewData();
        StartTests.FirstScene();
        // Starts from a device-only account with no email, then adds credentials to it.
        manager.Login(true);
        Assert.True(Until(() => manager.IsLoggedIn));
        PlayFabAccount account = Account(manager.MyPlayFabID);

        manager.AddCredentials("ann@mail.org", Password);
        Assert.True(Until(() => manager.LinkedActionComplete));
        Assert.Equal("ann@mail.org", account.Email);

        // Links are set on the server directly; a new password login reads them back into the
        // HasLinkTo flags.
        account.Links["Steam"] = "steam-1";
        account.Links["iOS"] = "ios-1";
        account.Links["Facebook"] = "fb-1";
        manager.Login("ann@mail.org", Password);
        Assert.True(Until(() => manager.LinkedActionComplete && manager.HasLinkToSteam && manager.HasLinkToIOS && manager.HasLinkToFacebook));
        // Each unlink call is paired with the flag it must clear and the server key that must go,
        // so all four links are checked the same way.
        foreach ((Action unlink, Func<bool> linked, string kind) in new (Action, Func<bool>, string)[]
        {
            (manager.UnlinkSteam, () => manager.HasLinkToSteam, "Steam"),
            (manager.UnlinkiOS, () => manager.HasLinkToIOS, "iOS"),
            (manager.UnlinkFacebook, () => manager.HasLinkToFacebook, "Facebook"),
            (manager.UnlinkToPlatform, () => manager.HasLinkToAndroid, "Android")
        })
        {
            unlink();
            Assert.True(Until(() => manager.LinkedActionComplete));
            Assert.False(linked());
            Assert.False(account.Links.ContainsKey(kind));
        }

        // LinkToPlatform and UnlinkAndroid both act on the Android link.
        manager.LinkToPlatform();
        Assert.True(Until(() => manager.LinkedActionComplete));
        Assert.True(manager.HasLinkToAndroid);
        manager.UnlinkAndroid();
        Assert.True(Until(() => manager.LinkedActionComplete));
        Assert.False(account.Links.ContainsKey("Android"));

        // The Facebook link request is refused here, and the flag stays false.
        manager.LinkFacebook();
        Assert.True(Until(() => manager.HasPlayFabError));
        Assert.False(manager.HasLinkToFacebook);
    }

    [Fact]
    public void DisplayNameAndEmailReachTheServerUnlessRefused()
    {
        PlatformManager manager = Ann(out _);

        // A name already held by Bob's account and a profane name are each refused with their own
        // code, and the alias stays "Ann".
        foreach ((string name, PlayFabErrorCode error) in new[] { ("bob", NameNotAvailable), ("Bitchface", ProfaneDisplayName) })
        {
            manager.PlayerAlias = name;
            Assert.True(Until(() => manager.HasPlayFabError));
            Assert.Equal(error, manager.PlayFabErrorCode);
            Assert.Equal("Ann", manager.PlayerAlias);
        }

        manager.PlayerAlias = "Annie";
        Assert.True(Until(() => manager.UserInformationComplete));
        Assert.Equal("Annie", manager.PlayerAlias);
        Assert.Equal("Annie", Account(manager.MyPlayFabID).DisplayName);

        manager.Email = "annie@mail.org";
        Assert.True(Until(() => manager.UserInformationComplete));
        Assert.Equal("annie@mail.org", manager.Email);
        Assert.Equal("annie@mail.org", Account(manager.MyPlayFabID).ContactEmail);

        // While the server refuses, renaming back to "Ann" fails at first; once it is reachable
        // again, 31 seconds later the account is named "Ann", so the change gets sent again.
        PlayFabServer.Refuse = true;
        manager.PlayerAlias = "Ann";
        Assert.True(Until(() => manager.HasPlayFabError));
        PlayFabServer.Refuse = false;
        FrameRunner.RunSeconds(31f);
        Assert.Equal("Ann", Account(manager.MyPlayFabID).DisplayName);
    }

    [Fact]
    public void TheSaveReachesTheServerWithARisingVersionAndASecondClientGetsItBack()
    {
        PlatformManager manager = Ann();
        PlayFabAccount account = Account(manager.MyPlayFabID);
        // The starting server version; each of the next four changes is one upload.
        uint version = account.DataVersion;

        manager.TutorialProgress = 6;
        manager.ProfilePicture = 7;
        manager.SetCustomPlayerSettings(45, true, false, true, 2, 1);
        manager.UpdateCreatureCreatorUnlockData(new CreatureCreatorDatabase { CreatureCount = 3 });
        // Four changes take the version from v to v + 4, and the local save's version matches the
        // server's once the uploads finish.
        Assert.True(Until(() => account.DataVersion == version + 4 && EvoSaveState.Load().DataVersion == account.DataVersion));
        Assert.Equal("6", account.Data["tutorial_progress"]);
        // The first argument of SetCustomPlayerSettings, 45, is stored under turn_time.
        Assert.Equal("45", account.Data["turn_time"]);

        BackendManager other = new GameObject("Other").AddComponent<BackendManager>();
        Dictionary<string, string> data = null;
        // Keeps the data only when it comes with the server's current version, so an older copy
        // can't satisfy the wait.
        other.OnRetrievedUserData += (v, d) => data = v == account.DataVersion ? d : null;
        other.Login("ann@mail.org", Password);
        Assert.True(Until(() => data != null));
        Assert.Equal("6", data["tutorial_progress"]);
        Assert.Equal("7", data["profile_picture"]);
        // The second client parses the same data into its options and its creature database.
        Assert.Equal(45, other.OptionTurnTime);
        Assert.True(other.OptionsClimate);
        Assert.Equal(3, other.CreatureCreatorDatabase.CreatureCount);
    }

    [Fact]
    public void StatsComeFromTheServerAndTheSavesCacheWhenOffline()
    {
        PlatformManager manager = Ann();
        PlayFabAccount account = Account(manager.MyPlayFabID);
        // Statistics are set on the server after login; the refresh within the next 31 seconds
        // brings them to the client.
        account.Statistics["Elo"] = 1250;
        account.Statistics["Ranking"] = 12;
        account.Statistics["Points"] = 340;
        account.Statistics["GamesTotal"] = 20;
        account.Statistics["WinsTotal"] = 11;

        FrameRunner.RunSeconds(31f);
        Assert.Equal((1250, 12, 340, 20, 11), (manager.StatElo, manager.StatRanking, manager.StatPoints, manager.StatGamesTotal, manager.StatWinsTotal));
        // Values the client derives during the same refresh, alongside the paywall prices and the
        // weekly challenge.
        Assert.Equal((24, 4, 0), (manager.MaxRankingTotal, manager.PointsToRank, manager.Postcard));
        Assert.Equal(("$4.99", "$9.99", false), (manager.PaywallPrice, manager.PaywallRegular, manager.PaywallSaleActive));
        Assert.Equal(2, manager.WeeklyChallenge.ChallengeIndex);

        // With the server refusing, the next boot is offline and falls back to the save: ranking
        // 12 and points 340 are cached there, Elo is not, so it reads 0.
        PlayFabServer.Refuse = true;
        manager = StartTests.Boot();
        StartTests.FirstScene();
        Assert.False(manager.Online);
        Assert.Equal((12, 340, 0), (manager.StatRanking, manager.StatPoints, manager.StatElo));
    }

    [Fact]
    public void AGameFinishedWhileTheServerIsUnreachableIsKeptAndSentAtTheNextStart()
    {
        PlatformManager manager = Ann();
        PlayFabServer.Refuse = true;
        // The result is applied locally at once even though the server refuses it.
        manager.OnRegisterSPGame(new GameResultState { Won = true, Ranking = 23, Points = 1 });
        FrameRunner.Run(5);
        Assert.Equal((23, 1), (manager.StatRanking, manager.StatPoints));

        PlayFabServer.Refuse = false;
        // After a reboot with the server reachable, the kept result is sent: one game, one win,
        // ranking 23 and points 1.
        manager = StartTests.Boot();
        StartTests.FirstScene();
        PlayFabAccount account = Account(manager.MyPlayFabID);
        Assert.True(Until(() => account.Statistics.TryGetValue("GamesTotal", out int games) && games == 1));
        Assert.Equal((1, 23, 1), (account.Statistics["WinsTotal"], account.Statistics["Ranking"], account.Statistics["Points"]));
    }

    [Fact]
    public void FriendsAreFoundAddedWithTheirProfileAndOnlineStateAndRemoved()
    {
        PlatformManager manager = Ann(out BackendManager bob);
        // Avatar and colour live in Bob's server statistics, which the friend lookups read.
        Account(bob.MyPlayFabID).Statistics["PlayerAvatar"] = 9;
        Account(bob.MyPlayFabID).Statistics["PlayerColor"] = 4;

        manager.FindFriend("nobody");
        Assert.True(Until(() => manager.HasPlayFabError));
        Assert.Equal(AccountNotFound, manager.PlayFabErrorCode);
        manager.FindFriend("bob");
        // Waits for the online flag too, which needs Bob's client to be connected.
        Assert.True(Until(() => manager.FoundPlayer != null && manager.FoundPlayer.Online));
        Assert.Equal((bob.MyPlayFabID, "Bob", 9), (manager.FoundPlayer.PlayFabID, manager.FoundPlayer.DisplayName, manager.FoundPlayer.PlayerAvatar));

        manager.AddFriend(bob.MyPlayFabID);
        Assert.True(Until(() => manager.Friends.Count == 1 && manager.Friends[0].Online));
        PlayFabFriend friend = manager.Friends[0];
        Assert.Equal(("Bob", 9, 4), (friend.DisplayName, friend.PlayerAvatar, friend.PlayerColor));

        manager.RemoveFriend(bob.MyPlayFabID);
        // Removal empties the local list at once; the server's list follows a few frames later.
        Assert.Empty(manager.Friends);
        Assert.True(Until(() => Account(manager.MyPlayFabID).Friends.Count == 0));
    }

    [Fact]
    public void MailReachesTheOtherInboxUnlessTheSenderIsMuted()
    {
        PlatformManager manager = Ann(out BackendManager bob);
        string ann = manager.MyPlayFabID;

        manager.SendPrivateMessage(bob.MyPlayFabID, "Hello Bob");
        // Each send adds one message on the server.
        Assert.True(Until(() => PlayFabServer.Messages.Count == 1));
        bob.GetMessages(ann);
        Assert.True(Until(() => bob.GetInbox(ann).Count == 1));
        bob.SendPrivateMessage(ann, "Hi Ann");
        Assert.True(Until(() => PlayFabServer.Messages.Count == 2));

        manager.GetMessages(bob.MyPlayFabID);
        Assert.True(Until(() => manager.GetInbox(bob.MyPlayFabID).Count == 2));
        Assert.Equal(new[] { "Hello Bob", "Hi Ann" }, manager.GetInbox(bob.MyPlayFabID).Select(m => m.Message));
        PlayFabMailbox conversation = manager.Mailbox.Receivers.Single();
        Assert.Equal(("Bob", "Hi Ann", 0), (conversation.DisplayName, conversation.Message, conversation.Unread));

        // Once Bob is on the mute list, his later message neither reaches Ann's inbox nor is
        // stored on the server.
        manager.MutePlayer(bob.MyPlayFabID, true);
        Assert.True(Until(() => manager.MuteList.Contains(bob.MyPlayFabID)));
        bob.SendPrivateMessage(ann, "Spam");
        FrameRunner.Run(5);
        manager.GetMessages(bob.MyPlayFabID);
        FrameRunner.Run(5);
        Assert.DoesNotContain("Spam", manager.GetInbox(bob.MyPlayFabID).Select(m => m.Message));
        Assert.DoesNotContain("Spam", PlayFabServer.Messages.Select(m => m.Message));
    }

    [Fact]
    public void NewsComesFromTheServerAndWhatWasReadIsKeptInTheSave()
    {
        PlatformManager manager = Ann();
        // The news list arrives from the server during login, in this order and with these ids.
        Assert.Equal(new[] { "Welcome", "Season ranking" }, manager.NewsItems.Select(n => n.Title));
        Assert.Equal(2, manager.NewsItems[1].ID);

        manager.MarkAsReadNews(manager.NewsItems[1].ID);
        // The read id survives a reboot in the save.
        manager = StartTests.Boot();
        Assert.Equal(new[] { 2 }, manager.ReadNews);
    }

    /// <summary>Ann and Bob take the matchmaker; Ann's room starts when its countdown ends.</summary>
    private static PlatformManager Match(out BackendManager bob)
    {
        PlatformManager manager = Ann(out BackendManager other);
        manager.FindMatch();
        // Ann enters a room first, so she hosts it at index 0 and Bob joins her room.
        Assert.True(Until(() => manager.IsInGame));
        (bob = other).FindMatch();
        Assert.True(Until(() => manager.PlayersInRoom == 2 && other.PlayersInRoom == 2));
        return manager;
    }

    [Fact]
    public void MatchmakerPairsTwoClientsWhoChat()
    {
        PlatformManager manager = Match(out BackendManager bob);
        Assert.True(manager.InMatchmaker && manager.IsHost && !bob.IsHost);
        Assert.Equal(0, manager.HostIndex);
        Assert.Equal(new[] { "Ann", "Bob" }, manager.MatchNames);
        Assert.Equal(new[] { manager.MyPlayFabID, bob.MyPlayFabID }, manager.MatchIDs);
        Assert.Equal(manager.ProfilePicture, manager.MatchAvatars[0]);
        // The countdown starts near 30 seconds; the range allows for time already spent in the
        // room.
        Assert.InRange(manager.TimeToStart, 25f, 30f);

        // The larger limit given to Until covers the countdown.
        Assert.True(Until(() => manager.HasMatchStarted && bob.HasMatchStarted, 1200));
        Assert.False(manager.InMatchmaker);
        manager.SendGameMessage("Good luck");
        Assert.True(Until(() => manager.GameMessages.Count == 1));
        bob.SendGameMessage("You too");
        Assert.True(Until(() => manager.GameMessages.Count == 2));
        Assert.Equal(new[] { manager.MyPlayFabID, bob.MyPlayFabID }, manager.GameMessageSenders);
        Assert.Equal(new[] { "Good luck", "You too" }, manager.GameMessages);
        // Bob's history holds the same senders and messages in the same order.
        bob.GetPreviousGameMessages(out List<string> senders, out List<string> messages);
        Assert.Equal(manager.GameMessageSenders, senders);
        Assert.Equal(manager.GameMessages, messages);

        manager.LeaveMatch();
        Assert.False(manager.IsInGame);
        // Leaving removes Ann from Bob's room.
        Assert.True(Until(() => bob.PlayersInRoom == 1));
    }

    [Fact]
    public void PrivateGameInvitesDeclinesAcceptsAndRejoins()
    {
        PlatformManager manager = Ann(out BackendManager bob);
        List<string> guests = new List<string> { bob.MyPlayFabID };
        // The invite opens a private room for Ann and delivers an invitation to Bob.
        manager.SendPrivateGameInvite(guests);
        Assert.True(Until(() => manager.IsInGame && manager.InPrivateGame && bob.CurrentInvitation != null, 1200));
        Assert.Equal("Ann", bob.CurrentInvitation.HostName);
        bob.DeclineInvitation();
        Assert.True(Until(() => manager.DeclinedInvitations.Contains(bob.MyPlayFabID), 1200));

        manager.LeaveMatch();
        // Leaving must empty the room before the second invite.
        Assert.True(Until(() => manager.PlayersInRoom == 0));
        manager.SendPrivateGameInvite(guests);
        Assert.True(Until(() => manager.IsInGame && bob.CurrentInvitation != null, 1200));
        bob.AcceptInvitation();
        Assert.True(Until(() => manager.PlayersInRoom == 2));
        manager.StartMatch();
        Assert.True(Until(() => manager.HasMatchStarted && bob.HasMatchStarted));

        // After a reboot once the match has started, the active game is found through the account.
        manager = StartTests.Boot();
        Assert.True(Until(() => manager.IsLoggedIn && manager.HasActiveGame));
        manager.RejoinGame();
        Assert.True(Until(() => manager.IsInGame && manager.HasMatchStarted && !manager.Reconnecting));

        manager = StartTests.Boot();
        Assert.True(Until(() => manager.HasActiveGame));
        // Rejecting clears the flag locally at once and the active_game key on the server later.
        manager.RejectRejoinRequest();
        Assert.False(manager.HasActiveGame);
        Assert.True(Until(() => !Account(manager.MyPlayFabID).Data.ContainsKey("active_game")));
    }

    [Fact]
    public void ALostConnectionReturnsToTheGameOrAfterTheLastAttemptToTheMenu()
    {
        PlatformManager manager = Match(out BackendManager bob);
        Assert.True(Until(() => manager.HasMatchStarted, 1200));

        PlayFabServer.Refuse = true;
        // Refusing the server makes the client notice the lost connection.
        Assert.True(Until(() => manager.LostConnection));
        FrameRunner.RunSeconds(8f);
        PlayFabServer.Refuse = false;
        // With the server back within its retry time, the client returns to the game scene.
        Assert.True(Until(() => !manager.LostConnection && SceneManager.GetActiveScene().buildIndex == PlatformManager.GAME_SCENE, 1200));
        Assert.True(manager.IsInGame);

        PlayFabServer.Refuse = true;
        // Refusing again with no restore uses up the attempts: the client goes back to the menu
        // but keeps the active game.
        Assert.True(Until(() => SceneManager.GetActiveScene().buildIndex == PlatformManager.MENU_SCENE, 1800));
        Assert.False(manager.IsInGame);
        Assert.True(manager.HasActiveGame);
        // After 310 seconds away, rejoining ends in an inactivity kick and clears the game.
        FrameRunner.RunSeconds(310f);
        PlayFabServer.Refuse = false;
        manager.RejoinGame();
        Assert.True(Until(() => manager.InactivityKick, 1200));
        Assert.False(manager.IsInGame || manager.HasActiveGame);
    }

    [Fact]
    public void ThePaywallStaysOpenUnpaidAndClosesOnceTheStoreHoldsAReceipt()
    {
        PlatformManager manager = StartTests.NewData();
        StartTests.FirstScene();
        // Without the unlock, a progress of 15 reads back as 11; once paid it reads 15 again.
        manager.TutorialProgress = 15;
        Assert.Equal(11, manager.TutorialProgress);
        GameObject go = new GameObject("Paywall");
        // Inactive while the fields are assigned, so the screen's start-up code cannot run before
        // its references exist.
        go.SetActive(false);
        PaywallScreen paywall = go.AddComponent<PaywallScreen>();
        paywall.PaywallTitle = new GameObject("Title").AddComponent<Image>();
        (paywall.PaywallCloseButton, paywall.PaywallBuyButton, paywall.PaywallRestoreButton) = (Button("Close"), Button("Buy"), Button("Restore"));
        (paywall.PriceText, paywall.RegularText, paywall.SaleText) = (Text(), Text(), Text());
        paywall.OpenDialog();
        Assert.Equal("$4.99", paywall.PriceText.text);

        paywall.OnPayNow();
        // The buy button hides while the purchase is out and comes back when the store answers
        // without a receipt.
        Assert.False(paywall.PaywallBuyButton.gameObject.activeSelf);
        Assert.True(Until(() => paywall.PaywallBuyButton.gameObject.activeSelf));
        // The product id is read from the private static UNLOCK_IAP field so the request can be
        // compared with it.
        string product = (string)typeof(GooglePlayPlatform).GetField("UNLOCK_IAP", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.Equal(new[] { product }, StoreStandIn.PurchaseRequests);
        Assert.False(paywall.Paid || manager.PlatformUnlocked);
        Assert.Equal(11, manager.TutorialProgress);
        // Restoring with nothing to restore shows the close button.
        paywall.OnRestorePurchases();
        Assert.True(paywall.PaywallCloseButton.gameObject.activeSelf);
        paywall.OnClose();
        Assert.False(go.activeSelf);

        // With a receipt held, paying completes, closes the dialog, unlocks the platform and
        // restores progress 15.
        StoreStandIn.GrantReceipt(product);
        paywall.OpenDialog();
        paywall.OnPayNow();
        Assert.True(Until(() => paywall.Paid));
        Assert.False(go.activeSelf);
        Assert.True(manager.PlatformUnlocked);
        Assert.Equal(15, manager.TutorialProgress);
    }

    private static Button Button(string name) => new GameObject(name, typeof(Image)).AddComponent<Button>();

    private static TextMeshProUGUI Text() => new GameObject("Text").AddComponent<TextMeshProUGUI>();

    [Fact]
    public void DemoEndingContinuesToTheTutorialOnTheCampaignMap()
    {
        PlatformManager manager = StartTests.NewData();
        StartTests.FirstScene();
        manager.TutorialProgress = 9;
        manager.Onboarded = true;
        manager = StartTests.Boot();
        // Tutorial progress 9 with onboarding done boots into the menu rather than the campaign
        // map.
        Assert.Equal(PlatformManager.MENU_SCENE, StartTests.FirstScene());
        // -1 is out of range, so the in-range checks below show the continue step picks new
        // values.
        manager.ProfilePicture = manager.ProfileColor = -1;

        new GameObject("DemoEnding").AddComponent<DemoEndingScreen>().OnContinueClick();
        Assert.Equal((0, 0, EvoSequence.SequenceType.Tutorial, 0), (manager.TutorialProgress, manager.TutorialProgressCached, manager.SelectedSequenceType, manager.SelectedSequenceIndex));
        Assert.InRange(manager.ProfilePicture, 0, PlatformManager.PLAYER_AVATAR_COUNT - 1);
        Assert.InRange(manager.ProfileColor, 0, PlatformManager.PLAYER_COLOR_COUNT - 1);
        Assert.True(Until(() => SceneManager.GetActiveScene().buildIndex == PlatformManager.CAMPAIGN_SCENE));
    }
}
