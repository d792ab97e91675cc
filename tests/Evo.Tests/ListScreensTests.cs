/*
 * Tests the chat, friend-picker, news and ranking list views, the player avatar asset and the
 * species glow by building each view from bare components in code rather than from a prefab.
 * MakeList attaches the hidden row template under the field name "DefaultItem", and each test then
 * fills the view's data source, advances frames with FrameRunner and reads back the rows. Rows
 * finds the instantiated rows under the view's Container transform, so only rows the view actually
 * spawned are checked. The ranking and play-space chat tests first call Ann, which seeds the fake
 * PlayFab server and logs a player in. Membership in the "FrameRunner" xUnit collection keeps
 * these tests from running concurrently with other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.API;
using EvoChat;
using EvoNews;
using EvoRanking;
using PlayFab;
using TMPro;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneParts;

/// <summary>The chat, friend picker, news and ranking lists, avatars and glow.</summary>
[Collection("FrameRunner")]
public class ListScreensTests
{
    /// <summary>
    /// These are the second entries of the primary and secondary colour lists built in
    /// PlayerAvatars, so seeing them proves that colour index 1 was used.
    /// </summary>
    private static readonly Color Red = new Color(1, 0, 0, 1), Blue = new Color(0, 0, 1, 1);

    private static Sprite Art(string path)
    {
        return Resources.Load<Sprite>(path);
    }

    private static PlayerAvatarManager PlayerAvatars()
    {
        // Sprite and colour lists run in parallel: index 0 is Fox with white and black, and index
        // 1 is Owl with Red and Blue.
        PlayerAvatarManager avatars = Asset<PlayerAvatarManager>();
        avatars.PlayerSprites = new List<Sprite> { Art("Avatars/Fox"), Art("Avatars/Owl") };
        avatars.PrimaryColors = new List<Color> { Color.white, Red };
        avatars.SecondaryColors = new List<Color> { Color.black, Blue };
        return avatars;
    }

    /// <summary>A shown list view with its hidden row template (DefaultItem).</summary>
    private static TView MakeList<TView, TRow>(out TRow row) where TView : Component where TRow : Component
    {
        // The template is assigned before the view is activated, so the field is already set when
        // the view is first enabled.
        TView view = Make<TView>(typeof(TView).Name);
        Set(view, "DefaultItem", row = Make<TRow>("Row", view));
        view.gameObject.SetActive(true);
        return view;
    }

    private static TRow[] Rows<TRow>(Component view)
    {
        // Container is read by reflection because the view is only known here as a Component.
        // GetComponentsInChildren skips inactive objects by default, so freed rows are not
        // counted.
        return ((Transform)view.GetType().GetField("Container").GetValue(view)).GetComponentsInChildren<TRow>();
    }

    private static EvoChatView ChatList(PlayerAvatarManager avatars)
    {
        // A chat row holds an incoming and an outgoing template, and both read their sprites and
        // colours from the same avatar asset.
        EvoChatView view = MakeList<EvoChatView, EvoChatLineView>(out EvoChatLineView row);
        EvoChatLineIncoming incoming = Make<EvoChatLineIncoming>("Incoming", row);
        EvoChatLineOutgoing outgoing = Make<EvoChatLineOutgoing>("Outgoing", row);
        incoming.AvatarManager = outgoing.AvatarManager = avatars;
        Set(row, "IncomingTemplate", incoming);
        Set(row, "OutgoingTemplate", outgoing);
        return view;
    }

    [Fact]
    public void ChatViewShowsIncomingAndOutgoingRowsAndFilters()
    {
        FrameRunner.Reset();
        PlayerAvatarManager avatars = PlayerAvatars();
        EvoChatView view = ChatList(avatars);

        // Assigning FullDataSource replaces the whole list. The first line uses avatar and colour
        // index 1; the second line leaves both at 0.
        view.FullDataSource = new ObservableList<EvoChatLine>
        {
            new EvoChatLine { Incoming = true, Message = "Hello", PlayerAvatar = 1, PlayerColor = 1 },
            new EvoChatLine { Incoming = false, Message = new string('x', 40) },
        };
        // One frame lets the view start and spawn one row per line.
        FrameRunner.Step();

        EvoChatLineView[] rows = Rows<EvoChatLineView>(view);
        Assert.Equal(2, rows.Length);
        EvoChatLineIncoming incoming = rows[0].GetComponentInChildren<EvoChatLineIncoming>();
        Assert.Null(rows[0].GetComponentInChildren<EvoChatLineOutgoing>());
        Assert.Equal("Hello", incoming.Message.text);
        Assert.Same(avatars.PlayerSprites[1], incoming.Avatar.AvatarImage.sprite);
        Assert.Equal(Red, incoming.Avatar.PrimaryImage.color);
        Assert.Equal(Blue, incoming.Avatar.SecondaryImage.color);
        // Five characters of 18 units plus the 21 margin; the long line is clamped and wraps.
        Assert.Equal(111f, incoming.Background.sizeDelta.x);
        Assert.Equal(EasyLayout.HorizontalAligns.Center, incoming.Layout.RowAlign);
        EvoChatLineOutgoing outgoing = rows[1].GetComponentInChildren<EvoChatLineOutgoing>();
        // Forty characters give 40 × 18 + 21 = 741, which is above the cap, so the width stops at
        // 652.
        Assert.Equal(652f, outgoing.Background.sizeDelta.x);
        Assert.Equal(EasyLayout.HorizontalAligns.Left, outgoing.Layout.RowAlign);
        // The outgoing line never set PlayerAvatar, so it takes index 0, the Fox sprite.
        Assert.Same(avatars.PlayerSprites[0], outgoing.Avatar.AvatarImage.sprite);

        int changes = 0;
        // OnChange is counted to show that applying a filter rebuilds the visible list in a single
        // change rather than one change per line.
        view.DataSource.OnChange += () => changes++;
        // The filter keeps only lines for which the predicate returns true, here the outgoing one.
        view.Filter = line => !line.Incoming;
        Assert.Equal(1, changes);
        rows = Rows<EvoChatLineView>(view);
        Assert.Single(rows);
        Assert.NotNull(rows[0].GetComponentInChildren<EvoChatLineOutgoing>());
        // The surplus row's message was freed; a freed one is reused.
        Assert.False(outgoing.gameObject.activeSelf);
        // Clearing the filter shows every line again, and the incoming message reuses the same
        // component instance it had before.
        view.Filter = null;
        Assert.Same(incoming, Rows<EvoChatLineView>(view)[0].GetComponentInChildren<EvoChatLineIncoming>());

        // A filter set before Start applies to the lines placed before it.
        EvoChatView early = ChatList(avatars);
        // Lines are added straight into DataSource before the first frame, so Start has not yet
        // run when the filter is set.
        early.DataSource.Add(new EvoChatLine { Incoming = true, Message = "Hi" });
        early.DataSource.Add(new EvoChatLine { Message = "Yo" });
        early.Filter = line => !line.Incoming;
        FrameRunner.Step();
        Assert.Equal("Yo", Assert.Single(Rows<EvoChatLineView>(early)).GetComponentInChildren<EvoChatLineOutgoing>().Message.text);
    }

    [Fact]
    public void FriendPickerShowsFriendsWithLastMessageAndSelectsOne()
    {
        FrameRunner.Reset();
        PlayerAvatarManager avatars = PlayerAvatars();
        EvoChatSelectView view = MakeList<EvoChatSelectView, EvoChatSelectLineView>(out EvoChatSelectLineView row);
        EvoChatSelectItem item = Make<EvoChatSelectItem>("Item", row);
        item.AvatarManager = avatars;
        // Parent links the item back to its view, so a click can clear the selection on the other
        // lines.
        item.Parent = view;
        Set(row, "Template", item);

        // The three times fall into three display cases: today shows a short time, three days ago
        // shows the weekday name, and thirty days ago shows a short date.
        DateTime today = DateTime.Today.AddHours(9.5), lastWeek = DateTime.Today.AddDays(-3), old = DateTime.Today.AddDays(-30);
        view.FullDataSource = new ObservableList<EvoChatSelectLine>
        {
            new EvoChatSelectLine { Username = "Ada", Message = "gg", Time = today, PlayerAvatar = 1, PlayerColor = 1, Selected = true },
            new EvoChatSelectLine { Username = "Bo", Message = "rematch?", Time = lastWeek },
            new EvoChatSelectLine { Username = "Cy", Message = "hi", Time = old },
            new EvoChatSelectLine { Username = "Di" },
        };
        FrameRunner.Step();

        EvoChatSelectItem[] items = Rows<EvoChatSelectLineView>(view).Select(r => r.GetComponentInChildren<EvoChatSelectItem>()).ToArray();
        Assert.Equal(new[] { "Ada", "Bo", "Cy", "Di" }, items.Select(i => i.Name.text));
        // The first line sets colour and avatar index 1, so its name shows Red and its sprite is
        // the Owl.
        Assert.Equal(Red, items[0].Name.color);
        Assert.Same(avatars.PlayerSprites[1], items[0].Avatar.AvatarImage.sprite);
        Assert.Equal("gg", items[0].Message.text);
        Assert.Equal(today.ToShortTimeString(), items[0].Time.text);
        Assert.Equal(lastWeek.DayOfWeek.ToString(), items[1].Time.text);
        Assert.Equal(old.ToShortDateString(), items[2].Time.text);
        Assert.False(items[3].Message.gameObject.activeSelf);
        Assert.False(items[3].Time.gameObject.activeSelf);

        // Clicking the third friend leaves only its background enabled, which also clears the
        // Selected flag that the first line started with.
        items[2].OnClick();
        Assert.Equal(new[] { false, false, true, false }, items.Select(i => i.Background.enabled));
        // Selecting while the filter hides the selected friend leaves one selected once shown.
        view.Filter = line => line.Username != "Cy";
        // This click lands while the filter hides the selected line. The check afterwards runs
        // over the whole data source, not just the visible rows.
        items[0].OnClick();
        view.Filter = null;
        Assert.Equal(new[] { true, false, false, false }, view.DataSource.Select(line => line.Selected));
    }

    [Fact]
    public void PlayerAvatarManagerGivesSpritesAndColoursAfterSerializationRoundTrip()
    {
        FrameRunner.Reset();
        PlayerAvatarManager players = PlayerAvatars();
        // The colours are stored under Expert and Aggressive but read back under Expert and
        // Balanced, and the test expects the same values.
        players.SetAIPrimaryColor(AIDifficulty.Expert, AIPersonality.Aggressive, Red);
        players.SetAISecondaryColor(AIDifficulty.Expert, AIPersonality.Aggressive, Blue);

        // Unity copies an asset by serializing it, which flattens and rebuilds the AI tables.
        PlayerAvatarManager copy = UnityEngine.Object.Instantiate(players);
        // Instantiate keeps references to assets, so the copied asset returns the very same sprite
        // object.
        Assert.Same(players.PlayerSprites[1], copy.GetAvatarSprite(1));
        Assert.Equal(Red, copy.GetPrimaryColor(1));
        Assert.Equal(Blue, copy.GetSecondaryColor(1));
        Assert.Equal(Red, copy.GetAIPrimaryColor(AIDifficulty.Expert, AIPersonality.Balanced));
        Assert.Equal(Blue, copy.GetAISecondaryColor(AIDifficulty.Expert, AIPersonality.Balanced));
    }

    [Fact]
    public void NewsListShowsUnreadBoldAndMarksSelectedOrReadRows()
    {
        FrameRunner.Reset();
        EvoNewsView view = MakeList<EvoNewsView, EvoNewsLineView>(out EvoNewsLineView row);
        EvoNewsAnnouncement announcement = Make<EvoNewsAnnouncement>("Announcement", row);
        announcement.Parent = view;
        Set(row, "AnnounceTemplate", announcement);
        // Filled before Start, as the field guide's main menu fills it.
        view.DataSource.Add(new EvoNewsLine { ID = 2, Title = "Dunes" });
        view.DataSource.Add(new EvoNewsLine { ID = 1, Title = "Welcome", Read = true });
        view.DataSource.Add(new EvoNewsLine { ID = 0, Title = "Patch" });
        FrameRunner.Step();

        TextMeshProUGUI[] titles = Rows<EvoNewsLineView>(view).Select(r => r.GetComponentInChildren<EvoNewsAnnouncement>().TitleText).ToArray();
        Assert.Equal(new[] { "Dunes", "Welcome", "Patch" }, titles.Select(t => t.text));
        // Unread titles are bold and read ones are normal. A read title's face alpha of 153 is 60%
        // of 255.
        Assert.Equal(new[] { FontStyles.Bold, FontStyles.Normal, FontStyles.Bold }, titles.Select(t => t.fontStyle));
        Assert.Equal(153, titles[1].faceColor.a);

        // Selecting the first announcement and reading the third one leaves every title in the
        // read style, so a selected line is shown as read too.
        titles[0].GetComponentInParent<EvoNewsAnnouncement>().OnSelectClick();
        titles[2].GetComponentInParent<EvoNewsAnnouncement>().OnReadClick();
        Assert.True(view.DataSource[0].Selected);
        Assert.All(titles, t => Assert.Equal(FontStyles.Normal, t.fontStyle));
        Assert.All(titles, t => Assert.Equal(153, t.faceColor.a));
        // An async line has no announcement to show.
        view.DataSource.Add(new EvoNewsLine { ID = 3, LineType = EvoNewsLineType.Async });
        // The row is checked right after Add with no frame stepped, so the view updates its rows
        // as soon as the data changes.
        Assert.Null(Rows<EvoNewsLineView>(view)[3].CurrentComponent);
    }

    [Fact]
    public void NewSpeciesGlowShowsTheEffectOfEachState()
    {
        FrameRunner.Reset();
        NewSpeciesGlow glow = Make<NewSpeciesGlow>("Glow");
        glow.gameObject.SetActive(true);
        // The effects are listed in state order, and each assertion below reads their active flags
        // in that same order.
        GameObject[] effects = { glow.AvailableFX, glow.SelectedFX, glow.ActionFx };

        // The renderer is turned off first, so the next assertion shows that UpdateGlow turns it
        // back on.
        glow.SpriteRenderer.enabled = false;
        glow.UpdateGlow(Evo.PlaySpace.GlowState.Available);
        Assert.True(glow.SpriteRenderer.enabled);
        Assert.Equal(new[] { true, false, false }, effects.Select(e => e.activeSelf));
        glow.UpdateGlow(Evo.PlaySpace.GlowState.Selected);
        Assert.Equal(new[] { false, true, false }, effects.Select(e => e.activeSelf));
        // In the Action state the selected effect stays on and ActionFx stays off, yet the
        // recorded state still reports Action.
        glow.UpdateGlow(Evo.PlaySpace.GlowState.Action);
        Assert.Equal(new[] { false, true, false }, effects.Select(e => e.activeSelf));
        Assert.Equal(Evo.PlaySpace.GlowState.Action, glow.GetCurrentGlowState());
        glow.UpdateGlow(Evo.PlaySpace.GlowState.None);
        Assert.Equal(new[] { false, false, false }, effects.Select(e => e.activeSelf));
    }

    private static PlatformManager PM => PlatformManager.Instance;

    /// <summary>A new save, registered and logged in, with 12 ranks.</summary>
    private static void Ann()
    {
        StartTests.NewData();
        // Title data is written to the fake server before the first scene loads: a maximum of 12
        // ranks, with rank 1 shown as avatar 11.
        PlayFabServer.TitleData["MaxRankingTotal"] = "12";
        PlayFabServer.TitleData["Rank1Avatar"] = "11";
        StartTests.FirstScene();
        PM.RegisterUser("Ann", "ann@mail.org", "secret1");
        // Until polls frame by frame and returns whether the condition became true in time.
        Assert.True(Until(() => PM.IsLoggedIn));
        // Both profile picture and profile colour are set to index 1, which is Owl with Red and
        // Blue in PlayerAvatars.
        PM.ProfilePicture = PM.ProfileColor = 1;
        FrameRunner.Run(5);
    }

    [Fact]
    public void RankingShowsEveryRankWithThePlayersOwnAndCloses()
    {
        Ann();
        // Statistics are changed on the server side, and the client picks them up after a number
        // of frames, hence the wait of up to 1200.
        PlayFabServer.Accounts.Single().Statistics["Ranking"] = 5;
        PlayFabServer.Accounts.Single().Statistics["Points"] = 3;
        Assert.True(Until(() => PM.StatRanking == 5, 1200));
        PlayerAvatarManager players = PlayerAvatars();
        SpeciesAvatarManager species = Asset<SpeciesAvatarManager>();
        // Twelve coloured sprites and twelve outline sprites are added, one pair for each rank.
        for (int i = 0; i < 12; i++)
        {
            species.OmnivoreSprites.Add(Art("Species/Omnivore" + i));
            species.OutlineSprites.Add(Art("Species/Outline" + i));
        }

        RankingInfoUI ranking = Make<RankingInfoUI>("RankingInfo");
        EvoRankingView view = ranking.RankingView = MakeList<EvoRankingView, EvoRankingLineView>(out EvoRankingLineView row);
        view.transform.SetParent(ranking.transform, false);
        EvoRankingRankMiniView mini = Make<EvoRankingRankMiniView>("RankMini", row);
        mini.AvatarManager = species;
        EvoRankingCurrentRankView current = Make<EvoRankingCurrentRankView>("CurrentRank", row);
        current.SpeciesAvatarManager = species;
        current.PlayerAvatarManager = players;
        // Four discovery markers are created. With Points set to 3, the first three are expected
        // to be shown.
        current.Discoveries = Enumerable.Range(0, 4).Select(i => Child(current, "Discovery" + i)).ToList();
        Set(row, "RankMiniTemplate", mini);
        Set(row, "CurrentRankTemplate", current);
        Set(row, "TournamentBeginsTemplate", Make<EvoRankingTournamentBeginsView>("TournamentBegins", row));

        // The play space initializes the hidden panel; the end of the game shows it.
        view.ScrollRect.verticalNormalizedPosition = 1;
        ranking.Initialize();
        ranking.gameObject.SetActive(true);
        FrameRunner.Step();

        Component[] shown = Rows<EvoRankingLineView>(view).Select(r => (Component)r.CurrentComponent).ToArray();
        // Thirteen rows are twelve ranks plus the tournament row. Ranks 1 to 9 take indices 0 to
        // 8, the tournament row takes 9, and ranks 10 to 12 take 10 to 12.
        Assert.Equal(13, shown.Length);
        Assert.IsType<EvoRankingTournamentBeginsView>(shown[9]);
        Assert.Equal(11, shown.OfType<EvoRankingRankMiniView>().Count());
        EvoRankingCurrentRankView own = Assert.IsType<EvoRankingCurrentRankView>(shown[4]);
        Assert.StartsWith("Rank #5", own.RankTitle.text);
        // Avatars count down from 11 at rank 1 to 0 at rank 12, so the avatar is 12 minus the
        // rank; rank 5 gives 7.
        Assert.Same(species.OmnivoreSprites[7], own.SpeciesAvatar.sprite);
        Assert.Same(players.PlayerSprites[1], own.PlayerAvatar.AvatarImage.sprite);
        Assert.Equal(new[] { true, true, true, false }, own.Discoveries.Select(d => d.gameObject.activeSelf));
        EvoRankingRankMiniView rank4 = (EvoRankingRankMiniView)shown[3], rank6 = (EvoRankingRankMiniView)shown[5];
        // The rank above the player's (4) has no ribbon, while the rank below (6) shows one.
        Assert.False(rank4.Ribbon.activeSelf);
        Assert.True(rank6.Ribbon.activeSelf);
        // Rank 12 shows avatar 0, unlocked from the start; rank 11's avatar 1 is still an outline.
        Assert.Same(species.OmnivoreSprites[0], ((EvoRankingRankMiniView)shown[12]).SpeciesAvatar.sprite);
        Assert.Same(species.OutlineSprites[1], ((EvoRankingRankMiniView)shown[11]).SpeciesAvatar.sprite);
        Assert.Equal(0f, view.ScrollRect.verticalNormalizedPosition);

        ranking.OnCloseButton();
        Assert.False(ranking.gameObject.activeSelf);
    }

    [Fact]
    public void PlaySpaceChatShowsTheMessagesTwoClientsSendEachOther()
    {
        Ann();
        BackendManager friend = new GameObject("Friend").AddComponent<BackendManager>();
        // A second BackendManager logs in by device as the other player in the same match.
        friend.LoginWithAndroidDevice("device-F", true);
        Assert.True(Until(() => friend.IsLoggedIn));
        PM.FindMatch();
        Assert.True(Until(() => PM.IsInGame));
        friend.FindMatch();
        // Each side starts its own search, and the test waits until this client sees two players
        // in the room.
        Assert.True(Until(() => friend.IsInGame && PM.PlayersInRoom == 2));

        PlayerAvatarManager avatars = PlayerAvatars();
        PlaySpaceChat chat = Make<PlaySpaceChat>("Chat");
        // The window's parent transform is the object that opening and closing the chat shows or
        // hides.
        chat.ChatWindow = new ChatWindow { ParentTransform = (RectTransform)Child(chat, "Window") };
        chat.ChatView = ChatList(avatars);
        chat.ChatView.transform.SetParent(chat.ChatWindow.ParentTransform, false);
        chat.gameObject.SetActive(true);
        ChatButton button = Make<ChatButton>("ChatButton");
        button.Chat = chat;

        // The window is initialized with an empty player list, and the button is initialized only
        // after that.
        chat.InitialzeWindow(new List<PlayerState>());
        button.InitializeButton();
        Assert.True(button.gameObject.activeSelf);
        Assert.False(chat.IsChatOpen);
        // The same button opens the chat here and closes it again at the end of the test.
        button.OnChatClick();
        Assert.True(chat.IsChatOpen && chat.ChatWindow.ParentTransform.gameObject.activeSelf);

        chat.MessageInput.text = "Good game";
        // Sending clears the input field, which is asserted once both messages have arrived.
        chat.OnSendClick();
        FrameRunner.Run(3);
        friend.SendGameMessage("Rematch?");
        // Up to 60 frames are allowed for the other client's message to be relayed and appear as a
        // second row.
        Assert.True(Until(() => Rows<EvoChatLineView>(chat.ChatView).Length == 2, 60));

        EvoChatLineView[] rows = Rows<EvoChatLineView>(chat.ChatView);
        Assert.Equal("", chat.MessageInput.text);
        Assert.Equal("Good game", rows[0].GetComponentInChildren<EvoChatLineOutgoing>().Message.text);
        EvoChatLineIncoming incoming = rows[1].GetComponentInChildren<EvoChatLineIncoming>();
        Assert.Equal("Rematch?", incoming.Message.text);
        Assert.Same(avatars.PlayerSprites[1], incoming.Avatar.AvatarImage.sprite);
        Assert.Equal(Red, incoming.Avatar.PrimaryImage.color);
        button.OnChatClick();
        Assert.False(chat.ChatWindow.ParentTransform.gameObject.activeSelf);
    }
}
