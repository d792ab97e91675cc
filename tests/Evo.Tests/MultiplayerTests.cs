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
        private List<string> _moves = new List<string>();
        private int _played;

        internal Table(BackendManager bob, params AIDifficulty[] ais)
        {
            int seed = bob.MatchSeed, seat = bob.MatchIDs.IndexOf(bob.MyPlayFabID);
            Api = new EvoApi(GameFormat.MP, -1, seat, seed);
            for (int i = 0; i < bob.MatchIDs.Count; i++)
            {
                Api.AddPlayer(new Player(i, i == seat ? PlayerType.Local : PlayerType.Proxy, OriginalPlayerType.Human, bob.MatchNames[i], Api));
            }
            foreach (AIDifficulty difficulty in ais)
            {
                int n = Api.Players.Count;
                Api.AddPlayer(new AIPlayer(n, OriginalPlayerType.AI, difficulty, AIPersonality.Balanced, "AI", true, Api) { Controller = new AIController(seed + n) });
            }
            Api.Moved += move => { if (move.Seat == seat) bob.SendGameMove(JsonUtility.ToJson(move)); };
            bob.OnGameMove += moves => _moves = moves;
            bob.EnableLocalEvents();
            Api.StartGame();
        }

        /// <summary>One frame: the moves relayed so far, the AIs' turns, then Bob's food card, pass, or plant food.</summary>
        internal bool Step()
        {
            for (; _played < _moves.Count; _played++)
            {
                GameMove move = JsonUtility.FromJson<GameMove>(_moves[_played]);
                if (Api.Players[move.Seat].PlayerType == PlayerType.Proxy && !Api.ApplyMove(move))
                {
                    break;
                }
            }
            foreach (AIPlayer ai in Api.Players.OfType<AIPlayer>().Where(Api.CanTakeTurn))
            {
                ai.Controller.TakeTurn(Api, ai);
            }
            IPlayer bob = Api.GetLocalPlayer();
            ISpecies eater = bob.Species.FirstOrDefault(Api.CanEatFromWateringHole);
            if (Api.CanTakeTurn(bob))
            {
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
        PlayFabAccount account = PlayFabServer.Find(pm.MyPlayFabID);
        account.Statistics["Ranking"] = ranking;
        account.Statistics["MPCurrency"] = 1;
        Assert.True(FrameRunner.RunUntil(() => pm.StatRanking == ranking && pm.StatMPCurrency == 1, 1200));
        BackendManager bob = new GameObject("Bob").AddComponent<BackendManager>();
        Object.DontDestroyOnLoad(bob.gameObject);
        bob.RegisterUser("Bob", "bob@mail.org", "secret1");
        Assert.True(FrameRunner.RunUntil(() => bob.IsLoggedIn && bob.IsConnected, 600));
        return bob;
    }

    /// <summary>Plays both clients to the end; the two tables are the same.</summary>
    private static void PlayToEnd(Table table)
    {
        Assert.True(GameScene.PlayUntil(() => table.Step() && GameScene.Api.ActivePhase == Phase.GAME_END));
        Assert.Equal(Snapshot(table.Api), Snapshot(GameScene.Api));
    }

    private static string Snapshot(EvoApi api)
    {
        GameSnapshot save = api.GetSnapshot();
        save.Players.ForEach(p => (p.Difficulty, p.Personality) = (0, 0));
        return JsonUtility.ToJson(save);
    }

    private static PlayerProgressionData Progression => GameScene.Controller.WorldSpaceUI.PlayerProgression.PlayerProgressionData;

    [Fact]
    public void AQuickMatchFoundWhilePlayingAloneIsDealtAlikeOnBothClientsAndCountsAsMultiplayer()
    {
        BackendManager bob = null;
        PlatformManager pm = GameScene.Start(p =>
        {
            bob = Online(p, 8);
            p.FindMatch();
        });
        BackgroundMatchmaker search = GameScene.UI.BackgroundMatchmaker;
        Assert.True(search.SearchingPanel.activeSelf);
        Assert.Equal(GameFormat.SinglePlayer, GameScene.Api.GetCurrentGameFormat());

        bob.FindMatch();
        Assert.True(FrameRunner.RunUntil(() => search.FoundPanel.activeSelf, 3000));
        search.OnJoinClick();
        Assert.True(FrameRunner.RunUntil(() => GameScene.Api?.GetCurrentGameFormat() == GameFormat.MP && !GameScene.Api.IsSaveStateNull(), 3000));
        IPlayer ann = GameScene.Api.GetLocalPlayer(), bobSeat = GameScene.Api.Players[1];
        Assert.Equal((PlayerType.Proxy, OriginalPlayerType.Human, "Bob"), (bobSeat.PlayerType, bobSeat.OriginalType, bobSeat.PlayerName));
        Assert.Equal(2, GameScene.Api.Players.Count);

        PlayToEnd(new Table(bob));
        // Ann passed every turn, so Bob won: a human lost to, and the match counts for the day.
        List<IPlayer> board = new List<IPlayer>();
        GameScene.Api.GetGameEndLeaderboard(board);
        Assert.Equal(new[] { bobSeat, ann }, board);
        Assert.Equal((1, 0, 1), (Progression.MultiplayerADayDiscovery, Progression.BeatAHumanDiscovery, Progression.LoseToAHumanDiscovery));
    }
}
