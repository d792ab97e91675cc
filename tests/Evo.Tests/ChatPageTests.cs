/*
 * Drives the field guide's chat page through the frame runner. Open logs Ann in, then creates two
 * friend devices, Bob first and then Cat. Each friend sends her one message and is added as her
 * friend. Open then waits for her mailbox to hold both senders and only then builds and activates
 * the page. Friends and Lines read the rendered friend list and conversation rows back as text for
 * the assertions. Mail reaches Ann only when a heartbeat polls, so every wait is a RunUntil with a
 * frame limit.
 */
using System.Linq;
using EvoChat;
using Evo.FieldGuide;
using PlayFab;
using UnityEngine;
using Xunit;
using static SceneParts;

/// <summary>
/// The field guide's chat page, logged in as Ann, with two friends' devices that wrote to her
/// through the server stand-in: Bob, then Cat.
/// </summary>
[Collection("FrameRunner")]
public class ChatPageTests
{
    /// <summary>
    /// Set by Open to the first friend's device, so tests can send more mail from Bob or look for
    /// messages addressed to him; it is null until Open runs.
    /// </summary>
    private BackendManager _bob;

    private static PlatformManager PM => PlatformManager.Instance;

    /// <summary>Another device, registered, that writes to Ann; Ann adds it as a friend.</summary>
    private static BackendManager Friend(string name, string message)
    {
        BackendManager friend = new GameObject(name).AddComponent<BackendManager>();
        // DontDestroyOnLoad keeps the device alive through the scene loads that later tests
        // trigger.
        Object.DontDestroyOnLoad(friend.gameObject);
        friend.RegisterUser(name, name.ToLowerInvariant() + "@mail.org", "secret1");
        Assert.True(FrameRunner.RunUntil(() => friend.IsLoggedIn, 300));
        // Sending needs the friend's own login to have finished, which the wait above ensures; the
        // message is matched by its text below.
        friend.SendPrivateMessage(PM.MyPlayFabID, message);
        PM.AddFriend(friend.MyPlayFabID);
        // Waits for two things together: the server holding the message and Ann's friend list
        // containing this device's ID.
        Assert.True(FrameRunner.RunUntil(() => PlayFabServer.Messages.Any(m => m.Message == message) && PM.Friends.Any(f => f.PlayFabID == friend.MyPlayFabID), 300));
        return friend;
    }

    /// <summary>The page shown, once the heartbeat has brought both friends' mail.</summary>
    private FieldGuideChat Open()
    {
        // Ann registers only after StartTests has prepared data and loaded the first scene;
        // friends come after her login because Friend addresses PM.MyPlayFabID.
        StartTests.NewData();
        StartTests.FirstScene();
        PM.RegisterUser("Ann", "ann@mail.org", "secret1");
        Assert.True(FrameRunner.RunUntil(() => PM.IsLoggedIn, 300));
        // Order matters: Cat writes last, so her message is the newest and she is listed first.
        _bob = Friend("Bob", "Hi Ann");
        Friend("Cat", "Play?");
        // The heartbeat is slow to arrive, so this gets 1200 frames; two receivers means mail from
        // both friends is in.
        Assert.True(FrameRunner.RunUntil(() => PM.Mailbox.Receivers.Count == 2, 1200));
        FieldGuideChat chat = Make<FieldGuideChat>("Chat");
        // The views are attached before SetActive so the page already has them when it is enabled.
        chat.SelectView = GameScene.Part<EvoChatSelectView>(chat.transform, "Friends");
        chat.ChatView = GameScene.Part<EvoChatView>(chat.transform, "Conversation");
        chat.gameObject.SetActive(true);
        FrameRunner.Run(2);
        return chat;
    }

    private static EvoChatSelectItem[] Friends(FieldGuideChat chat)
    {
        // Items come back in hierarchy order, which the tests take as the on-screen order.
        return chat.SelectView.Container.GetComponentsInChildren<EvoChatSelectItem>();
    }

    /// <summary>The conversation's rows, "&lt; " incoming and "&gt; " outgoing.</summary>
    private static string[] Lines(FieldGuideChat chat)
    {
        // Each row's CurrentComponent must be an outgoing or an incoming line; any other component
        // would fail the cast. Bob's "Hi Ann" becomes "< Hi Ann".
        return chat.ChatView.Container.GetComponentsInChildren<EvoChatLineView>().Select(row => row.CurrentComponent is EvoChatLineOutgoing outgoing
            ? "> " + outgoing.Message.text : "< " + ((EvoChatLineIncoming)row.CurrentComponent).Message.text).ToArray();
    }

    [Fact]
    public void TheChatTabShowsEachFriendWithTheNewestMessageNewestFirst()
    {
        EvoChatSelectItem[] friends = Friends(Open());

        // Cat is first because her message is newest; only the first, selected item has its
        // background enabled.
        Assert.Equal(new[] { "Cat", "Bob" }, friends.Select(f => f.Name.text));
        Assert.Equal(new[] { "Play?", "Hi Ann" }, friends.Select(f => f.Message.text));
        Assert.Equal(new[] { true, false }, friends.Select(f => f.Background.enabled));
    }

    [Fact]
    public void SelectingAFriendShowsTheirConversation()
    {
        FieldGuideChat chat = Open();
        // With no click, the first listed friend is already selected, so Cat's conversation shows.
        Assert.Equal(new[] { "< Play?" }, Lines(chat));

        // Index 1 is Bob under the newest-first order.
        Friends(chat)[1].OnClick();
        FrameRunner.Step();
        Assert.Equal(new[] { "< Hi Ann" }, Lines(chat));
    }

    [Fact]
    public void ASentLineReachesTheFriendAndShowsOutgoing()
    {
        FieldGuideChat chat = Open();
        Friends(chat)[1].OnClick();
        chat.MessageInput.text = "Hello Bob";
        chat.OnSendClick();

        // The outgoing row appears only after the send completes, so this waits for a second row.
        Assert.True(FrameRunner.RunUntil(() => Lines(chat).Length == 2, 300));
        Assert.Equal(new[] { "< Hi Ann", "> Hello Bob" }, Lines(chat));
        Assert.Equal("", chat.MessageInput.text);
        Assert.Contains(PlayFabServer.Messages, m => m.RecipientPlayFabId == _bob.MyPlayFabID && m.Message == "Hello Bob");
        // After sending, Bob moves to the top with his own outgoing line as the newest message and
        // stays selected.
        Assert.Equal(("Bob", "Hello Bob", true), (Friends(chat)[0].Name.text, Friends(chat)[0].Message.text, Friends(chat)[0].Background.enabled));
    }

    [Fact]
    public void AnEmptyLineSendsNothing()
    {
        FieldGuideChat chat = Open();
        chat.MessageInput.text = "";
        chat.OnSendClick();
        FrameRunner.Run(10);

        Assert.False(PM.HasPlayFabError);
        // Only the two friends' opening messages exist, so nothing was sent and no error was
        // raised.
        Assert.Equal(2, PlayFabServer.Messages.Count);
    }

    [Fact]
    public void NewMailShowsWithTheHeartbeat()
    {
        FieldGuideChat chat = Open();
        Friends(chat)[1].OnClick();
        // Bob's device writes again; the new line reaches Ann only through the next heartbeat.
        _bob.SendPrivateMessage(PM.MyPlayFabID, "Still there?");

        Assert.True(FrameRunner.RunUntil(() => Lines(chat).Length == 2, 1200));
        Assert.Equal(new[] { "< Hi Ann", "< Still there?" }, Lines(chat));
        Assert.Equal(new[] { "Bob", "Cat" }, Friends(chat).Select(f => f.Name.text));
        Assert.Equal("Still there?", Friends(chat)[0].Message.text);
    }
}
