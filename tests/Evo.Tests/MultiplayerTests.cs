/*
 * Plays online matches between the game scene's PlatformManager and a second BackendManager for
 * Bob, which the test drives itself. Table deals Bob's own copy of the game from the shared match
 * seed, seats and AI settings. It sends only his seat's moves as game events and replays the other
 * humans' moves from the full list the backend hands back. Each frame, Step applies new relayed
 * moves, runs the AIs whose turn it is and makes Bob's single scripted action, so the two tables
 * advance in lockstep. PlayToEnd drives both sides to the end and compares JSON snapshots of the
 * two games. Online logs in this device, sets its server statistics and registers Bob, and each
 * test passes it as the callback of GameScene.Start.
 */
using System.Collections.Generic;
using System.Linq;
using AI;
using Core.API;
using Evo;
using Evo.FieldGuide;
using Evo.PlaySpace;
using EvoNews;
using PlayFab;
using UnityEngine;
using Xunit;
using Zalrevia.FieldGuide;
using static SceneParts;

/// <summary>
/// An online match between this device (PlatformManager, the game scene) and Bob's device, a
/// BackendManager of its own whose seat the test plays on a table dealt as his client deals it.
/// </summary>
public class MultiplayerTests
{
    /// <summary>Bob's client: his table, his moves sent as game events, the others' moves and the AIs' turns applied.</summary>
    private class Table
    {
        internal readonly EvoApi Api;
        /// <summary>
        /// The backend callback replaces this list with every move so far, and it is never appended
        /// to locally.
        /// </summary>
        private List<string> _moves = new List<string>();
        /// <summary>
        /// Counts how many entries of the list have already been applied, so each Step replays only
        /// new moves.
        /// </summary>
        private int _played;

        internal Table(BackendManager bob)
        {
            // The seat is Bob's position in the match seat list. The same seed is given to both
            // clients so that each deals the same game.
            int seed = bob.MatchSeed, seat = bob.MatchSeats.IndexOf(bob.MyPlayFabID);
            Api = new EvoApi(GameFormat.MP, -1, seat, seed);
            for (int i = 0; i < bob.MatchSeats.Count; i++)
            {
                // Bob's seat is Local and every other human seat is a Proxy that takes relayed
                // moves.
                Api.AddPlayer(new Player(i, i == seat ? PlayerType.Local : PlayerType.Proxy, OriginalPlayerType.Human, bob.MatchNames[i], Api));
            }
            for (int i = 0; i < bob.MatchAIDifficulties.Count; i++)
            {
                int n = Api.Players.Count;
                // AIs are seated after the humans, each seeded with the match seed plus its seat
                // number; for example, seed 100 and seat 2 give 102.
                Api.AddPlayer(new AIPlayer(n, OriginalPlayerType.AI, bob.MatchAIDifficulties[i], bob.MatchAIPersonalities[i], "AI", true, Api) { Controller = new AIController(seed + n) });
            }
            // Only moves from Bob's own seat are sent, because proxy and AI moves are produced or
            // replayed on each side.
            Api.Moved += move => { if (move.Seat == seat) bob.SendGameMove(JsonUtility.ToJson(move)); };
            bob.OnGameMove += moves => _moves = moves;
            // The handlers are attached and local events enabled before StartGame, so moves made
            // as the game starts are not lost.
            bob.EnableLocalEvents();
            Api.StartGame();
        }

        /// <summary>One frame: the moves relayed so far, the AIs' turns, then Bob's food card, pass, or plant food (unless he starves).</summary>
        internal bool Step(bool feed = true)
        {
            for (; _played < _moves.Count; _played++)
            {
                GameMove move = JsonUtility.FromJson<GameMove>(_moves[_played]);
                // Only proxy seats' moves are applied, since Bob's own and the AIs' moves already
                // happened on this table. When a move fails, the loop breaks before _played
                // advances, so the same move is tried again next frame.
                if (Api.Players[move.Seat].PlayerType == PlayerType.Proxy && !Api.ApplyMove(move))
                {
                    break;
                }
            }
            // Where is evaluated lazily, so each AI's turn check runs just before that AI would
            // act.
            foreach (AIPlayer ai in Api.Players.OfType<AIPlayer>().Where(Api.CanTakeTurn))
            {
                ai.Controller.TakeTurn(Api, ai);
            }
            IPlayer bob = Api.GetLocalPlayer();
            // With feed false, eater is null, so Bob skips every feeding turn and his species
            // starve.
            ISpecies eater = feed ? bob.Species.FirstOrDefault(Api.CanEatFromWateringHole) : null;
            if (Api.CanTakeTurn(bob))
            {
                // Bob plays his first hand card as food, ends trait play at once, and in feeding
                // either feeds the first species that can eat or skips. The result is discarded.
                _ = Api.ActivePhase == Phase.FOOD_CARD ? Api.PlayFoodCard(bob, bob.Hand[0]) : Api.ActivePhase == Phase.TRAIT_PLAY ? Api.EndTraitsPlayTurn(bob)
                    : eater != null ? Api.Feed(bob, eater) : Api.SkipFeedingTurn(bob);
            }
            return Api.ActivePhase == Phase.GAME_END;
        }
    }

    /// <summary>Logs this device in (its server statistics set) and registers Bob's device.</summary>
    private static BackendManager Online(PlatformManager pm, int ranking)
    {
        pm.Login(true);
        Assert.True(FrameRunner.RunUntil(() => pm.IsLoggedIn, 600));
        // The account is found on the fake server, and its statistics are changed there rather
        // than on the client.
        PlayFabAccount account = PlayFabServer.Find(pm.MyPlayFabID);
        account.Statistics["Ranking"] = ranking;
        account.Statistics["MPCurrency"] = 1;
        Assert.True(FrameRunner.RunUntil(() => pm.StatRanking == ranking && pm.StatMPCurrency == 1, 1200));
        BackendManager bob = new GameObject("Bob").AddComponent<BackendManager>();
        // Bob's object is kept across scene loads, since the menu and game scenes are loaded while
        // he is in use.
        Object.DontDestroyOnLoad(bob.gameObject);
        bob.RegisterUser("Bob", "bob@mail.org", "secret1");
        Assert.True(FrameRunner.RunUntil(() => bob.IsLoggedIn && bob.IsConnected, 600));
        return bob;
    }

    /// <summary>Plays both clients to the end; the two tables are the same.</summary>
    private static void PlayToEnd(Table table)
    {
        // The && short-circuits: the game scene's phase is checked only once Bob's table reports
        // that it has ended.
        Assert.True(GameScene.PlayUntil(() => table.Step() && GameScene.Api.ActivePhase == Phase.GAME_END));
        Assert.Equal(Snapshot(table.Api), Snapshot(GameScene.Api));
    }

    private static string Snapshot(EvoApi api)
    {
        GameSnapshot save = api.GetSnapshot();
        // Difficulty and personality are zeroed on every player so that only the rest of the game
        // state is compared.
        save.Players.ForEach(p => (p.Difficulty, p.Personality) = (0, 0));
        return JsonUtility.ToJson(save);
    }

    private static PlayerProgressionData Progression => GameScene.Controller.WorldSpaceUI.PlayerProgression.PlayerProgressionData;

    [Fact]
    public void TheTeamPageWithNoFriendSearchesAQuickMatchWhileThePlayerPlaysAloneThenDealsItAlikeOnBothClients()
    {
        BackendManager bob = null;
        PlatformManager pm = GameScene.Start(p => bob = Online(p, 8));
        pm.LoadMainMenu();
        Assert.True(FrameRunner.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == PlatformManager.MENU_SCENE, 1200));
        PlaySpaceController before = GameScene.Controller;
        // With no friend added, the start button opens a single-player game while a quick match is
        // searched for in the background.
        FieldGuideTests.Menu().OnlineScroll.MultiplayerScreen.OnStartClick();
        Assert.True(FrameRunner.RunUntil(() => GameScene.Controller != before && EvoManager.Instance.IsGameInitialized, 3000));
        BackgroundMatchmaker search = GameScene.UI.BackgroundMatchmaker;
        Assert.True(search.SearchingPanel.activeSelf);
        Assert.Equal(GameFormat.SinglePlayer, GameScene.Api.GetCurrentGameFormat());

        bob.FindMatch();
        // Bob's search is what lets the background matchmaker find a match.
        Assert.True(FrameRunner.RunUntil(() => search.FoundPanel.activeSelf, 3000));
        search.OnJoinClick();
        // Joining switches to an MP game, and the test waits until its save state exists.
        Assert.True(FrameRunner.RunUntil(() => GameScene.Api?.GetCurrentGameFormat() == GameFormat.MP && !GameScene.Api.IsSaveStateNull(), 3000));
        IPlayer ann = GameScene.Api.GetLocalPlayer(), bobSeat = GameScene.Api.Players[1];
        Assert.Equal((PlayerType.Proxy, OriginalPlayerType.Human, "Bob"), (bobSeat.PlayerType, bobSeat.OriginalType, bobSeat.PlayerName));
        Assert.Equal(2, GameScene.Api.Players.Count);

        PlayToEnd(new Table(bob));
        // Ann passed every turn, so Bob won: a human lost to, and the match counts for the day.
        List<IPlayer> board = new List<IPlayer>();
        GameScene.Api.GetGameEndLeaderboard(board);
        Assert.Equal(new[] { bobSeat, ann }, board);
        // The three counters are the daily multiplayer, beat-a-human and lose-to-a-human
        // discoveries.
        Assert.Equal((1, 0, 1), (Progression.MultiplayerADayDiscovery, Progression.BeatAHumanDiscovery, Progression.LoseToAHumanDiscovery));
    }

    [Fact]
    public void APrivateMatchFromTheTeamPageFillsTheLobbyAndSeatsTheTeamsAIOnBothClients()
    {
        BackendManager bob = null;
        PlatformManager pm = GameScene.Start(p =>
        {
            bob = Online(p, 8);
            p.AddFriend(bob.MyPlayFabID);
            Assert.True(FrameRunner.RunUntil(() => p.Friends.Count == 1, 600));
            FieldGuideOnlineScroll online = FieldGuideTests.Menu().OnlineScroll;
            // One frame passes before the friend is added by index 0 in the friend list.
            FrameRunner.Step();
            online.MultiplayerScreen.AddFriend(0);
            online.MultiplayerScreen.AddAI(AIDifficulty.Intermediate, AIPersonality.Aggressive);
            online.MultiplayerScreen.OnStartClick();
            List<FieldGuidePlayerDroppable> slots = online.PrivateLobbyScreen.Slots;
            // The host's start sends Bob an invitation, and his slot shows as invited until he
            // accepts.
            Assert.True(FrameRunner.RunUntil(() => bob.CurrentInvitation != null && slots[1].PlayerTypeText.Term == "Lobby_Invited", 1200));
            Assert.True(online.PrivateLobbyScreen.Visible && !online.MultiplayerScreen.Visible);
            // Slot 2 holds the Intermediate, Aggressive AI, shown by that name, and slot 3 stays
            // empty.
            Assert.Equal(("Host", "Bob", "The Hunter", false), (slots[0].PlayerTypeText.Term.Replace("Lobby_", ""), slots[1].PlayerName.text, slots[2].PlayerName.text, slots[3].IsActive));

            bob.AcceptInvitation();
            Assert.True(FrameRunner.RunUntil(() => slots[1].PlayerTypeText.Term == "Lobby_Joined", 600));
            online.PrivateLobbyScreen.OnStartClick();
            Assert.True(FrameRunner.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == PlatformManager.GAME_SCENE, 1200));
        });
        Assert.True(FrameRunner.RunUntil(() => !GameScene.Api.IsSaveStateNull(), 600));
        Assert.Equal(new[] { PlayerType.Local, PlayerType.Proxy, PlayerType.AI }, GameScene.Api.Players.Select(player => player.PlayerType));
        Assert.Equal(AIDifficulty.Intermediate, ((AIPlayer)GameScene.Api.Players[2]).Difficulty);

        // Halfway the scene reloads, as after a lost connection: the table is dealt again and every move put back on it.
        Table table = new Table(bob);
        // Both tables are played until Bob's game ends or round 8 is reached, whichever comes
        // first.
        Assert.True(GameScene.PlayUntil(() => table.Step() || GameScene.Api.CurrentRound == 8));
        PlaySpaceController before = GameScene.Controller;
        pm.ReloadPlaySpace();
        Assert.True(FrameRunner.RunUntil(() => GameScene.Controller != before && EvoManager.Instance.IsGameInitialized, 3000));
        PlayToEnd(table);
        // The private match leaves no progression data to update.
        Assert.Null(Progression);
    }

    [Fact]
    public void APlayerWhoLeavesMidGameIsPlayedOnByTheAIAndFlaggedAsForfeitedAtTheEnd()
    {
        BackendManager bob = null;
        GameScene.Start(p =>
        {
            // Ranking 24 is used for the next two tests, instead of the 8 used by the others.
            bob = Online(p, 24);
            p.FindMatch();
            Assert.True(FrameRunner.RunUntil(() => p.IsInGame, 600));
            bob.FindMatch();
            Assert.True(FrameRunner.RunUntil(() => p.HasMatchStarted, 3000));
        });
        EvoApi api = GameScene.Api;
        Table table = new Table(bob);
        // Bob lets his species starve until round 10, then leaves; Ann feeds hers.
        Assert.True(GameScene.PlayUntil(() =>
        {
            // Bob's table keeps stepping only while he is in the match, and he leaves once his
            // table reaches round 10.
            if (bob.IsInGame && table.Api.CurrentRound < 10)
            {
                table.Step(false);
            }
            else if (bob.IsInGame)
            {
                bob.LeaveMatch();
            }
            if (api.ActivePhase == Phase.FEEDING && api.CanTakeTurn(api.GetLocalPlayer()))
            {
                // Ann clicks the first of her species that can eat, and nothing happens when none
                // can.
                GameScene.Controller.GetLocalPlayerBadgeContainer().GetComponentsInChildren<PSSpecies>().FirstOrDefault(badge => api.CanEatFromWateringHole(badge.Species))?.OnClick();
            }
            return api.ActivePhase == Phase.GAME_END;
        }));
        // After leaving, Bob's seat is played as AI, but its original type stays Human.
        Assert.Equal((PlayerType.AI, OriginalPlayerType.Human), (api.Players[1].PlayerType, api.Players[1].OriginalType));

        EndGamePipTally tally = GameScene.UI.EndGamePipTally;
        tally.OnFFButtonClick();
        Transform flagged = null;
        // The loop polls until a final-score row's forfeit tooltip is set, and flagged keeps that
        // row.
        Assert.True(FrameRunner.RunUntil(() => (flagged = tally.FinalScoresContentParent.Cast<Transform>().FirstOrDefault(row => row.GetComponentInChildren<ForfeitToolTip>().ShowToolTip)) != null, 3000));
        Assert.Equal("Bob AI", flagged.GetChild(2).GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void APlayerWhoLetsTheTurnClockRunOutIsRemovedForInactivityAndSentToTheMenu()
    {
        BackendManager bob = null;
        PlatformManager pm = GameScene.Start(p =>
        {
            bob = Online(p, 24);
            // A turn time of 20 is set, and the test waits until the client reports it.
            p.SetCustomPlayerSettings(20, false, false, false, 0, 0);
            Assert.True(FrameRunner.RunUntil(() => p.OptionTurnTime == 20, 600));
            p.FindMatch();
            Assert.True(FrameRunner.RunUntil(() => p.IsInGame, 600));
            bob.FindMatch();
            Assert.True(FrameRunner.RunUntil(() => p.HasMatchStarted, 3000));
        });
        Table table = new Table(bob);
        // Bob's table keeps playing while Ann never acts. The loop also requires that his game has
        // not ended, until the disconnect alert shows.
        Assert.True(FrameRunner.RunUntil(() => !table.Step() && GameScene.UI.DisconnectAlert.activeSelf, 3000));
        Assert.Equal(I2.Loc.LocalizationManager.GetTermTranslation(PlaySpaceUI.DISCONNECT_INACTIVE), GameScene.UI.DisconnectText.GetComponent<TMPro.TMP_Text>().text);
        // Ann must be out of the match on both sides, including Bob's list of match IDs.
        Assert.False(pm.IsInGame || pm.HasActiveGame || bob.MatchIDs.Contains(pm.MyPlayFabID));
        Assert.True(FrameRunner.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == PlatformManager.MENU_SCENE, 1200));
    }

    [Fact]
    public void AGuestWhoAcceptsWaitsInTheLobbyUntilTheHostStartsThenPlaysTheSecondSeat()
    {
        BackendManager bob = null;
        GameScene.Start(p =>
        {
            bob = Online(p, 8);
            FieldGuideOnlineScroll online = FieldGuideTests.Menu().OnlineScroll;
            // Here Bob hosts and invites this device, so the local player is the guest.
            bob.SendPrivateGameInvite(new List<string> { p.MyPlayFabID });
            Assert.True(FrameRunner.RunUntil(() => p.CurrentInvitation != null, 1200));
            p.AcceptInvitation();
            List<FieldGuidePlayerDroppable> slots = online.PrivateLobbyScreen.Slots;
            Assert.True(FrameRunner.RunUntil(() => online.PrivateLobbyScreen.Visible && slots[1].PlayerTypeText.Term == "Lobby_Joined", 600));
            Assert.Equal(("Lobby_Host", "Bob"), (slots[0].PlayerTypeText.Term, slots[0].PlayerName.text));

            // The guest's start click does not start the match, even after 60 frames.
            online.PrivateLobbyScreen.OnStartClick();
            FrameRunner.Run(60);
            Assert.False(p.HasMatchStarted);
            bob.StartMatch();
            Assert.True(FrameRunner.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == PlatformManager.GAME_SCENE, 1200));
        });
        Assert.True(FrameRunner.RunUntil(() => !GameScene.Api.IsSaveStateNull(), 600));
        // The host takes seat 0 as a Proxy and the guest plays the second seat as Local.
        Assert.Equal(new[] { PlayerType.Proxy, PlayerType.Local }, GameScene.Api.Players.Select(player => player.PlayerType));
        PlayToEnd(new Table(bob));
    }
}
