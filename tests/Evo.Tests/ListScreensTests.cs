using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Core.API;
using EvoChat;
using EvoNews;
using EvoRanking;
using PlayFab;
using TMPro;
using UIWidgets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SceneParts;

namespace Evo.Tests
{
    /// <summary>The chat, friend picker, news and ranking lists, avatars and glow.</summary>
    [Collection("FrameRunner")]
    public class ListScreensTests
    {
        private static readonly Color Red = new Color(1, 0, 0, 1), Blue = new Color(0, 0, 1, 1);

        private static T Make<T>(Transform parent, string name, bool active = true) where T : Component
        {
            GameObject go = new GameObject(name);
            go.SetActive(active);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        /// <summary>Sets a field as the scene wires it, [SerializeField] protected ones too.</summary>
        private static void Wire(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static Sprite Art(string path)
        {
            return Resources.Load<Sprite>(path);
        }

        private static PlayerAvatarManager PlayerAvatars()
        {
            PlayerAvatarManager avatars = Asset<PlayerAvatarManager>();
            avatars.PlayerSprites = new List<Sprite> { Art("Avatars/Fox"), Art("Avatars/Owl") };
            avatars.PrimaryColors = new List<Color> { Color.white, Red };
            avatars.SecondaryColors = new List<Color> { Color.black, Blue };
            return avatars;
        }

        private static ColorAvatar MakeAvatar(Transform parent)
        {
            ColorAvatar avatar = Make<ColorAvatar>(parent, "Avatar");
            avatar.PrimaryImage = Make<Image>(avatar.transform, "Primary");
            avatar.SecondaryImage = Make<Image>(avatar.transform, "Secondary");
            avatar.AvatarImage = Make<Image>(avatar.transform, "Picture");
            return avatar;
        }

        /// <summary>A list view with its hidden row template (DefaultItem) under its container.</summary>
        private static TView MakeList<TView, TRow>(out TRow row) where TView : Component where TRow : Component
        {
            TView view = Make<TView>(null, typeof(TView).Name);
            Transform container = new GameObject("Content").transform;
            container.SetParent(view.transform, false);
            row = Make<TRow>(container, "Row", false);
            Wire(view, "Container", container);
            Wire(view, "DefaultItem", row);
            Wire(view, "ScrollRect", Make<ScrollRect>(view.transform, "Scroll"));
            return view;
        }

        private static TRow[] Rows<TRow>(Component view)
        {
            return ((Transform)view.GetType().GetField("Container").GetValue(view)).GetComponentsInChildren<TRow>();
        }

        private static T MakeChatLine<T>(Transform row, PlayerAvatarManager avatars) where T : Component
        {
            T line = Make<T>(row, typeof(T).Name);
            Wire(line, "AvatarManager", avatars);
            Wire(line, "Message", Make<TextMeshProUGUI>(line.transform, "Message"));
            Wire(line, "Avatar", MakeAvatar(line.transform));
            Wire(line, "Background", Make<RectTransform>(line.transform, "Bubble"));
            Wire(line, "Layout", line.gameObject.AddComponent<EasyLayout.EasyLayout>());
            return line;
        }

        [Fact]
        public void ChatView_ShowsIncomingAndOutgoingRows_AndFilters()
        {
            FrameRunner.Reset();
            PlayerAvatarManager avatars = PlayerAvatars();
            EvoChatView view = MakeList<EvoChatView, EvoChatLineView>(out EvoChatLineView row);
            Wire(row, "IncomingTemplate", MakeChatLine<EvoChatLineIncoming>(row.transform, avatars));
            Wire(row, "OutgoingTemplate", MakeChatLine<EvoChatLineOutgoing>(row.transform, avatars));

            view.FullDataSource = new ObservableList<EvoChatLine>
            {
                new EvoChatLine { Incoming = true, Message = "Hello", PlayerAvatar = 1, PlayerColor = 1 },
                new EvoChatLine { Incoming = false, Message = new string('x', 40) },
            };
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
            Assert.Equal(652f, outgoing.Background.sizeDelta.x);
            Assert.Equal(EasyLayout.HorizontalAligns.Left, outgoing.Layout.RowAlign);
            Assert.Same(avatars.PlayerSprites[0], outgoing.Avatar.AvatarImage.sprite);

            int changes = 0;
            view.DataSource.OnChange += () => changes++;
            view.Filter = line => !line.Incoming;
            Assert.Equal(1, changes);
            rows = Rows<EvoChatLineView>(view);
            Assert.Single(rows);
            Assert.NotNull(rows[0].GetComponentInChildren<EvoChatLineOutgoing>());
            // The surplus row's message was freed; a freed one is reused.
            Assert.False(outgoing.gameObject.activeSelf);
            view.Filter = null;
            Assert.Same(incoming, Rows<EvoChatLineView>(view)[0].GetComponentInChildren<EvoChatLineIncoming>());
        }

        [Fact]
        public void FriendPicker_ShowsFriendsWithLastMessage_AndSelectsOne()
        {
            FrameRunner.Reset();
            PlayerAvatarManager avatars = PlayerAvatars();
            EvoChatSelectView view = MakeList<EvoChatSelectView, EvoChatSelectLineView>(out EvoChatSelectLineView row);
            EvoChatSelectItem item = Make<EvoChatSelectItem>(row.transform, "Item");
            item.AvatarManager = avatars;
            item.Name = Make<TextMeshProUGUI>(item.transform, "Name");
            item.Message = Make<TextMeshProUGUI>(item.transform, "Message");
            item.Time = Make<TextMeshProUGUI>(item.transform, "Time");
            item.Avatar = MakeAvatar(item.transform);
            item.Background = Make<Image>(item.transform, "Background");
            item.Parent = view;
            Wire(row, "Template", item);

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
            Assert.Equal(Red, items[0].Name.color);
            Assert.Same(avatars.PlayerSprites[1], items[0].Avatar.AvatarImage.sprite);
            Assert.Equal("gg", items[0].Message.text);
            Assert.Equal(today.ToShortTimeString(), items[0].Time.text);
            Assert.Equal(lastWeek.DayOfWeek.ToString(), items[1].Time.text);
            Assert.Equal(old.ToShortDateString(), items[2].Time.text);
            Assert.False(items[3].Message.gameObject.activeSelf);
            Assert.False(items[3].Time.gameObject.activeSelf);

            items[2].OnClick();
            Assert.Equal(new[] { false, false, true, false }, items.Select(i => i.Background.enabled));
        }

        [Fact]
        public void AvatarManagers_GiveSpritesAndColours_AfterSerializationRoundTrip()
        {
            FrameRunner.Reset();
            PlayerAvatarManager players = PlayerAvatars();
            players.SetAIPrimaryColor(AIDifficulty.Expert, AIPersonality.Aggressive, Red);
            players.SetAISecondaryColor(AIDifficulty.Expert, AIPersonality.Aggressive, Blue);

            // Unity copies an asset by serializing it, which flattens and rebuilds the AI tables.
            PlayerAvatarManager copy = UnityEngine.Object.Instantiate(players);
            Assert.Same(players.PlayerSprites[1], copy.GetAvatarSprite(1));
            Assert.Equal(Red, copy.GetPrimaryColor(1));
            Assert.Equal(Blue, copy.GetSecondaryColor(1));
            Assert.Equal(Red, copy.GetAIPrimaryColor(AIDifficulty.Expert, AIPersonality.Balanced));
            Assert.Equal(Blue, copy.GetAISecondaryColor(AIDifficulty.Expert, AIPersonality.Balanced));

            SpeciesAvatarManager species = Asset<SpeciesAvatarManager>();
            species.OmnivoreSprites = new List<Sprite> { Art("Species/Omni0"), Art("Species/Omni1") };
            species.CarnivoreVariantTwoSprites = new List<Sprite> { Art("Species/Carni2_0"), Art("Species/Carni2_1") };
            species.OutlineSprites = new List<Sprite> { Art("Species/Outline0"), Art("Species/Outline1") };
            Assert.Same(species.OmnivoreSprites[1], species.GetAvatarSprite(1, AvatarType.Omnivore));
            Assert.Same(species.CarnivoreVariantTwoSprites[1], species.GetAvatarSprite(1, AvatarType.Carnivore, 2));
            Assert.Same(species.OutlineSprites[0], species.GetAvatarSprite(0, AvatarType.Outline));
            Assert.Same(species.OmnivoreSprites[0], species.GetAvatarSprite(0, AvatarType.Visible));
        }

        [Fact]
        public void NewsList_ShowsUnreadBold_AndMarksSelectedOrReadRows()
        {
            FrameRunner.Reset();
            EvoNewsView view = MakeList<EvoNewsView, EvoNewsLineView>(out EvoNewsLineView row);
            EvoNewsAnnouncement announcement = Make<EvoNewsAnnouncement>(row.transform, "Announcement");
            announcement.TitleText = Make<TextMeshProUGUI>(announcement.transform, "Title");
            announcement.Parent = view;
            Wire(row, "AnnounceTemplate", announcement);
            // Filled before Start, as the field guide's main menu fills it.
            view.DataSource.Add(new EvoNewsLine { ID = 2, Title = "Dunes" });
            view.DataSource.Add(new EvoNewsLine { ID = 1, Title = "Welcome", Read = true });
            view.DataSource.Add(new EvoNewsLine { ID = 0, Title = "Patch" });
            FrameRunner.Step();

            TextMeshProUGUI[] titles = Rows<EvoNewsLineView>(view).Select(r => r.GetComponentInChildren<EvoNewsAnnouncement>().TitleText).ToArray();
            Assert.Equal(new[] { "Dunes", "Welcome", "Patch" }, titles.Select(t => t.text));
            Assert.Equal(new[] { FontStyles.Bold, FontStyles.Normal, FontStyles.Bold }, titles.Select(t => t.fontStyle));
            Assert.Equal(153, titles[1].faceColor.a);

            titles[0].GetComponentInParent<EvoNewsAnnouncement>().OnSelectClick();
            titles[2].GetComponentInParent<EvoNewsAnnouncement>().OnReadClick();
            Assert.True(view.DataSource[0].Selected);
            Assert.All(titles, t => Assert.Equal(FontStyles.Normal, t.fontStyle));
            Assert.All(titles, t => Assert.Equal(153, t.faceColor.a));
        }

        [Fact]
        public void NewSpeciesGlow_ShowsTheEffectOfEachState()
        {
            FrameRunner.Reset();
            NewSpeciesGlow glow = Make<NewSpeciesGlow>(null, "Glow", false);
            glow.SpriteRenderer = glow.gameObject.AddComponent<SpriteRenderer>();
            glow.AvailableFX = new GameObject("Available");
            glow.SelectedFX = new GameObject("Selected");
            glow.ActionFx = new GameObject("Action");
            glow.gameObject.SetActive(true);
            GameObject[] effects = { glow.AvailableFX, glow.SelectedFX, glow.ActionFx };

            glow.SpriteRenderer.enabled = false;
            glow.UpdateGlow(Evo.PlaySpace.GlowState.Available);
            Assert.True(glow.SpriteRenderer.enabled);
            Assert.Equal(new[] { true, false, false }, effects.Select(e => e.activeSelf));
            glow.UpdateGlow(Evo.PlaySpace.GlowState.Selected);
            Assert.Equal(new[] { false, true, false }, effects.Select(e => e.activeSelf));
            glow.UpdateGlow(Evo.PlaySpace.GlowState.Action);
            Assert.Equal(new[] { false, true, false }, effects.Select(e => e.activeSelf));
            Assert.Equal(Evo.PlaySpace.GlowState.Action, glow.GetCurrentGlowState());
            glow.UpdateGlow(Evo.PlaySpace.GlowState.None);
            Assert.Equal(new[] { false, false, false }, effects.Select(e => e.activeSelf));
        }

        private static PlatformManager PM => PlatformManager.Instance;

        /// <summary>PlatformManager in the menu scene, registered and logged in, with 12 ranks.</summary>
        private static void Boot()
        {
            FrameRunner.Reset();
            Application.persistentDataPath = Directory.CreateTempSubdirectory("lists").FullName;
            PlayFabServer.TitleData["MaxRankingTotal"] = "12";
            PlayFabServer.TitleData["Rank1Avatar"] = "11";
            SceneManager.LoadSceneAsync(PlatformManager.MENU_SCENE);
            FrameRunner.RunUntil(() => SceneManager.GetActiveScene().buildIndex == PlatformManager.MENU_SCENE);
            new GameObject("PlatformManager").AddComponent<PlatformManager>();
            FrameRunner.Run(10);
            PM.RegisterUser("Ann", "ann@mail.org", "secret1");
            Assert.True(FrameRunner.RunUntil(() => PM.IsLoggedIn, 300));
            PM.ProfilePicture = 1;
            PM.ProfileColor = 1;
            FrameRunner.Run(5);
        }

        [Fact]
        public void Ranking_ShowsEveryRankWithThePlayersOwn_AndCloses()
        {
            Boot();
            PlayFabServer.Accounts.Single().Statistics["Ranking"] = 5;
            PlayFabServer.Accounts.Single().Statistics["Points"] = 3;
            Assert.True(FrameRunner.RunUntil(() => PM.StatRanking == 5, 1200));
            PlayerAvatarManager players = PlayerAvatars();
            SpeciesAvatarManager species = Asset<SpeciesAvatarManager>();
            for (int i = 0; i < 12; i++)
            {
                species.OmnivoreSprites.Add(Art("Species/Omnivore" + i));
                species.OutlineSprites.Add(Art("Species/Outline" + i));
            }

            RankingInfoUI ranking = Make<RankingInfoUI>(null, "RankingInfo", false);
            EvoRankingView view = MakeList<EvoRankingView, EvoRankingLineView>(out EvoRankingLineView row);
            view.transform.SetParent(ranking.transform, false);
            ranking.RankingView = view;
            EvoRankingRankMiniView mini = Make<EvoRankingRankMiniView>(row.transform, "RankMini");
            mini.AvatarManager = species;
            mini.RankTitle = Make<TextMeshProUGUI>(mini.transform, "Title");
            mini.SpeciesAvatar = Make<Image>(mini.transform, "Species");
            mini.Ribbon = Make<RectTransform>(mini.transform, "Ribbon").gameObject;
            EvoRankingCurrentRankView current = Make<EvoRankingCurrentRankView>(row.transform, "CurrentRank");
            current.SpeciesAvatarManager = species;
            current.PlayerAvatarManager = players;
            current.RankTitle = Make<TextMeshProUGUI>(current.transform, "Title");
            current.SpeciesAvatar = Make<Image>(current.transform, "Species");
            current.PlayerAvatar = MakeAvatar(current.transform);
            current.Discoveries = Enumerable.Range(0, 4).Select(i => (Transform)Make<RectTransform>(current.transform, "Discovery" + i)).ToList();
            Wire(row, "RankMiniTemplate", mini);
            Wire(row, "CurrentRankTemplate", current);
            Wire(row, "TournamentBeginsTemplate", Make<EvoRankingTournamentBeginsView>(row.transform, "TournamentBegins"));

            // The play space initializes the hidden panel; the end of the game shows it.
            view.ScrollRect.verticalNormalizedPosition = 1;
            ranking.Initialize();
            ranking.gameObject.SetActive(true);
            FrameRunner.Step();

            Component[] shown = Rows<EvoRankingLineView>(view).Select(r => (Component)r.CurrentComponent).ToArray();
            Assert.Equal(13, shown.Length);
            Assert.IsType<EvoRankingTournamentBeginsView>(shown[9]);
            Assert.Equal(11, shown.OfType<EvoRankingRankMiniView>().Count());
            EvoRankingCurrentRankView own = Assert.IsType<EvoRankingCurrentRankView>(shown[4]);
            Assert.StartsWith("Rank #5", own.RankTitle.text);
            Assert.Same(species.OmnivoreSprites[7], own.SpeciesAvatar.sprite);
            Assert.Same(players.PlayerSprites[1], own.PlayerAvatar.AvatarImage.sprite);
            Assert.Equal(new[] { true, true, true, false }, own.Discoveries.Select(d => d.gameObject.activeSelf));
            EvoRankingRankMiniView rank4 = (EvoRankingRankMiniView)shown[3], rank6 = (EvoRankingRankMiniView)shown[5];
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
        public void PlaySpaceChat_ShowsTheMessagesTwoClientsSendEachOther()
        {
            Boot();
            BackendManager friend = new GameObject("Friend").AddComponent<BackendManager>();
            friend.LoginWithAndroidDevice("device-F", true);
            Assert.True(FrameRunner.RunUntil(() => friend.IsLoggedIn, 300));
            PM.FindMatch();
            Assert.True(FrameRunner.RunUntil(() => PM.IsInGame, 300));
            friend.FindMatch();
            Assert.True(FrameRunner.RunUntil(() => friend.IsInGame && PM.PlayersInRoom == 2, 300));

            PlayerAvatarManager avatars = PlayerAvatars();
            PlaySpaceChat chat = Make<PlaySpaceChat>(null, "Chat");
            chat.ChatWindow = new ChatWindow { ParentTransform = Make<RectTransform>(chat.transform, "Window") };
            chat.MessageInput = Make<TMP_InputField>(chat.transform, "Input");
            chat.ChatView = MakeList<EvoChatView, EvoChatLineView>(out EvoChatLineView row);
            chat.ChatView.transform.SetParent(chat.ChatWindow.ParentTransform, false);
            Wire(row, "IncomingTemplate", MakeChatLine<EvoChatLineIncoming>(row.transform, avatars));
            Wire(row, "OutgoingTemplate", MakeChatLine<EvoChatLineOutgoing>(row.transform, avatars));
            ChatButton button = Make<ChatButton>(null, "ChatButton", false);
            button.Chat = chat;

            chat.InitialzeWindow(new List<PlayerState>());
            button.InitializeButton();
            Assert.True(button.gameObject.activeSelf);
            Assert.False(chat.IsChatOpen);
            button.OnChatClick();
            Assert.True(chat.IsChatOpen && chat.ChatWindow.ParentTransform.gameObject.activeSelf);

            chat.MessageInput.text = "Good game";
            chat.OnSendClick();
            FrameRunner.Run(3);
            friend.SendGameMessage("Rematch?");
            Assert.True(FrameRunner.RunUntil(() => Rows<EvoChatLineView>(chat.ChatView).Length == 2, 60));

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
}
