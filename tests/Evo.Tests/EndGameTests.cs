/*
 * Tests the end of a game using the GameScene helpers and the accounts held by PlayFabServer.
 * Ranked starts a game for a logged-in player, writes rank statistics to the single server account
 * and waits until PM reads them back. When a roster is given, it also replaces the AIs. End builds
 * a separate EvoApi with a chosen finish order and swaps it into EvoManager for one OnGameEndEvent
 * call. This checks progression rules without playing. PlayToWin instead plays a real game against
 * opponents switched to Passive, after which the tests inspect the tally, discoveries tab,
 * creature showcase and menu buttons.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.API;
using Core.EvoCs;
using Evo;
using Evo.PlaySpace;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The end of a game: rank progression, the final tally, the discoveries tab, the creature
/// showcase and the menu after the tally.
/// </summary>
public class EndGameTests
{
    private static PlatformManager PM => PlatformManager.Instance;
    private static EndGamePipTally Tally => GameScene.UI.EndGamePipTally;
    private static EndGameDiscoveriesTab Tab => Tally.DiscoveriesTab;
    private static PlayerProgression Progression => GameScene.Controller.WorldSpaceUI.PlayerProgression;
    /// <summary>
    /// Rank titles are joined with the platform's newline, while other texts in these tests use
    /// "\n".
    /// </summary>
    private static string NL => System.Environment.NewLine;

    /// <summary>
    /// A game started for a player logged in at this rank and these points, against the AIs given
    /// (or GameScene's two).
    /// </summary>
    private static void Ranked(int ranking, int points, params AIDifficulty[] roster)
    {
        GameScene.Start(pm =>
        {
            pm.Login(true);
            Assert.True(FrameRunner.RunUntil(() => pm.IsLoggedIn, 600));
            // Statistics are set inside the start callback, after login and before the game is
            // configured.
            Rank(ranking, points);
            // With an empty roster the existing AIs stay; otherwise every AI is removed by taking
            // index 0 until none remain, and the given ones are added.
            while (roster.Length > 0 && pm.AICount > 0)
            {
                pm.RemoveAI(0);
            }
            foreach (AIDifficulty difficulty in roster)
            {
                pm.AddAI(difficulty, AIPersonality.Balanced);
            }
        });
    }

    /// <summary>The server's statistics for the player, once a heartbeat has read them.</summary>
    private static void Rank(int ranking, int points, int winStreak = 0)
    {
        // Single throws unless exactly one account exists, so this relies on only the logged-in
        // player being registered.
        PlayFabAccount account = PlayFabServer.Accounts.Single();
        account.Statistics["Ranking"] = ranking;
        account.Statistics["Points"] = points;
        account.Statistics["WinStreak"] = winStreak;
        // Statistics reach PM only on a heartbeat, so this waits up to 1200 frames for all three
        // to match.
        Assert.True(FrameRunner.RunUntil(() => PM.StatRanking == ranking && PM.StatPoints == points && PM.StatWinStreak == winStreak, 1200));
    }

    /// <summary>
    /// The progression at the end of a game of this format: the players finish in the order given
    /// ("Local", a human's name, or an AI difficulty), each a species ahead of the next.
    /// </summary>
    private static PlayerProgressionData End(GameFormat format, params string[] finish)
    {
        EvoApi played = EvoManager.Instance.EvoAPI;
        // The local seat is the index of "Local" in the finish order; IndexOf gives -1 when it is
        // absent.
        EvoApi game = new EvoApi(format, -1, System.Array.IndexOf(finish, "Local"), 0);
        for (int i = 0; i < finish.Length; i++)
        {
            // Names that parse as an AIDifficulty become AI players; every other name is a human,
            // local for "Local" and proxy otherwise.
            Player player = System.Enum.TryParse(finish[i], out AIDifficulty difficulty)
                ? new AIPlayer(i, OriginalPlayerType.AI, difficulty, AIPersonality.Balanced, finish[i], true, game)
                : new Player(i, finish[i] == "Local" ? PlayerType.Local : PlayerType.Proxy, OriginalPlayerType.Human, finish[i], game);
            // Player i gets finish.Length - i species, so "Local", "Bo" gives two and one species,
            // putting each finisher ahead of the next.
            for (int s = i; s < finish.Length; s++)
            {
                player.Species.Add(new Species(player));
            }
            game.AddPlayer(player);
        }
        // The played game is restored straight after the call so later steps still see the running
        // game.
        EvoManager.Instance.EvoAPI = game;
        Progression.OnGameEndEvent();
        EvoManager.Instance.EvoAPI = played;
        // Read after the swap back; tests expect null when the result counts for nothing.
        return Progression.PlayerProgressionData;
    }

    /// <summary>An opponent that only puts down its food card and passes.</summary>
    private class Passive : AI.IAIController
    {
        public void TakeTurn(EvoApi api, AIPlayer player)
        {
            // Food card phase plays the first card in hand, trait play ends the turn, and any
            // other phase is treated as feeding and skipped.
            if (api.ActivePhase == Phase.FOOD_CARD)
            {
                api.PlayFoodCard(player, player.Hand[0]);
            }
            else if (api.ActivePhase == Phase.TRAIT_PLAY)
            {
                api.EndTraitsPlayTurn(player);
            }
            else
            {
                api.SkipFeedingTurn(player);
            }
        }
    }

    /// <summary>
    /// Plays to the end against passive opponents: in trait play every card goes to a new species
    /// (up to three) or as a trait, in feeding a hungry species eats.
    /// </summary>
    private static void PlayToWin()
    {
        EvoApi api = GameScene.Api;
        IPlayer local = api.GetLocalPlayer();
        CardContainer hand = GameScene.Controller.GetLocalPlayerCardContainer();
        BadgeContainer badges = GameScene.Controller.GetLocalPlayerBadgeContainer();
        foreach (AIPlayer ai in api.Players.OfType<AIPlayer>())
        {
            // Controllers are replaced before any turn is played, so the AIs never compete.
            ai.Controller = new Passive();
        }
        Assert.True(GameScene.PlayUntil(() =>
        {
            if (api.CanTakeTurn(local) && api.ActivePhase == Phase.TRAIT_PLAY)
            {
                // Counting down means each index still points at a card even if playing one
                // removes it from the hand.
                for (int i = local.Hand.Count - 1; i >= 0; i--)
                {
                    hand.OnCardClick(i);
                    // A new species is made while there are fewer than three; clicking every badge
                    // afterwards offers the selected card to each species as a trait.
                    if (local.Species.Count < 3)
                    {
                        badges.OnNewSpeciesClick();
                    }
                    foreach (PSSpecies badge in badges.GetComponentsInChildren<PSSpecies>())
                    {
                        badge.OnClick();
                    }
                }
            }
            // The first badge whose species can eat from the watering hole, or null when none can.
            PSSpecies hungry = badges.GetComponentsInChildren<PSSpecies>().FirstOrDefault(b => api.CanEatFromWateringHole(b.Species));
            // The Unity object's bool conversion is false for null, so feeding is skipped when
            // nothing is hungry.
            if (api.CanTakeTurn(local) && api.ActivePhase == Phase.FEEDING && hungry)
            {
                hungry.OnClick();
            }
            // PlayUntil keeps stepping until the game reaches its end phase.
            return api.ActivePhase == Phase.GAME_END;
        }));
    }

    /// <summary>
    /// The text under the first child of the given row child; children 6 to 9 hold the pip totals
    /// and 11 the score.
    /// </summary>
    private static Text Total(Transform row, int child) => row.GetChild(child).GetChild(0).GetComponent<Text>();

    [Fact]
    public void SinglePlayerWinAtTheBottomRankPromotesUnlocksTheAvatarAndTheNextGameStartsThere()
    {
        // Rank 24 with one point, against one Beginner AI.
        Ranked(24, 1, AIDifficulty.Beginner);
        PlayToWin();

        Assert.Equal(1, Progression.PlayerProgressionData.OverallWinDiscovery);
        // The win promotes from 24 to 23 and the points start again at zero.
        Assert.Equal((23, 0), (Progression.Ranking, Progression.Points));
        Assert.True(PM.IsAvatarUnlocked(1));
        Assert.Equal(1, PM.SelectedAvatar);
        // Thirty seconds lets the tally finish at normal speed before the fireworks are checked.
        FrameRunner.RunSeconds(30f);
        Assert.True(Tally.WinnerIsLocal && Tally.FireworksSystem.gameObject.activeSelf);
        Tally.OnRestartGameClick();
        Assert.True(FrameRunner.RunUntil(() => EvoManager.Instance.IsGameInitialized, 3000));
        // The next game starts at rank 23 both on the server and in the progression.
        Assert.Equal((23, 23), (PM.StatRanking, Progression.Ranking));
    }

    [Fact]
    public void AWonGeneratedScenarioKeepsItsPoint()
    {
        Ranked(20, 0);
        (PM.SelectedSequenceType, PM.SelectedSequenceIndex) = (EvoSequence.SequenceType.Tutorial, 2);
        Tally.OnRestartGameClick();
        Assert.True(FrameRunner.RunUntil(() => GameScene.Controller.IsScenario && EvoManager.Instance.IsGameInitialized, 3000));
        PlayToWin();
        // The point from the win stays locally at once, and reaches the server after a heartbeat.
        Assert.Equal(1, Progression.Points);
        Assert.True(FrameRunner.RunUntil(() => PM.StatPoints == 1, 1200));
    }

    [Fact]
    public void ProgressionInMultiplayerAddsAPointForTheWinTheStreakAndEachHumanBeatenPromotingOnTheWay()
    {
        Ranked(20, 3);
        // A win streak of 2 is set first; a multiplayer game with only the local player yields no
        // progression.
        Rank(20, 3, 2);
        Assert.Null(End(GameFormat.MP, "Local"));

        // Win, streak and beating Bo add three to the three points held. Rank 20 has four slots,
        // so four fill it and two carry into rank 19.
        PlayerProgressionData data = End(GameFormat.MP, "Local", "Bo");

        Assert.Equal((1, 1, 1, 0), (data.OverallWinDiscovery, data.SameDayWinStreakDiscovery, data.BeatAHumanDiscovery, data.LoseToAHumanDiscovery));
        Assert.Equal((19, 2), (Progression.Ranking, Progression.Points));
        Assert.True(PM.IsAvatarUnlocked(5));
    }

    [Fact]
    public void LosingToAHumanCostsNothingAboveMaxRankingLoseAndBelowItDemotesFromZero()
    {
        Ranked(12, 0);
        // At rank 12 a loss to a human changes neither rank nor points.
        Assert.True(End(GameFormat.MP, "Bo", "Local").NoDiscoveryLossOrGain());
        Assert.Equal((12, 0), (Progression.Ranking, Progression.Points));

        Rank(8, 0);
        Assert.Equal(1, End(GameFormat.MP, "Bo", "Local").LoseToAHumanDiscovery);
        // At rank 8 with no points the loss demotes to rank 9 with three points, one short of its
        // four.
        Assert.Equal((9, 3), (Progression.Ranking, Progression.Points));
    }

    [Fact]
    public void SinglePlayerWinsCountOnlyAgainstTheRanksDifficultyAndNotAtMaxRankingSingle()
    {
        Ranked(18, 0);
        // At rank 18 beating a Beginner gives no progression, and at 13 neither does beating an
        // Expert.
        Assert.Null(End(GameFormat.SinglePlayer, "Local", "Beginner"));
        Assert.Equal(0, Progression.Points);

        Rank(13, 0);
        Assert.Null(End(GameFormat.SinglePlayer, "Local", "Expert"));
        Assert.Equal((13, 0), (Progression.Ranking, Progression.Points));
    }

    [Fact]
    public void TallyOfAPlayedGameShowsEachPlayersPipTotalsRanksTheRowsAndFastForwards()
    {
        GameScene.Start();
        GameScene.PlayToEnd();
        List<Dictionary<EvoStat, int>> stats = EvoManager.Instance.GameController.GetGameStatistics().GetLoggedStats();
        EvoStat[] kinds = { EvoStat.PlayerTraitScore, EvoStat.PlayerPopulationScore, EvoStat.PlayerGainedMeatFood, EvoStat.PlayerGainedPlantFood };
        // One pip step per unit of the largest count of each kind; maxima 3, 5, 2 and 4 give 14
        // steps.
        int steps = kinds.Sum(kind => stats.Max(counted => counted[kind]));

        // At 1x the rows are ranked after 5.75 s and 0.1 s a pip step; at 20x each step takes a frame.
        Tally.OnFFButtonClick();
        // After fast-forward, 2.5 seconds plus one frame per step is enough for the ranking to
        // finish.
        FrameRunner.RunSeconds(2.5f + steps * FrameRunner.DeltaTime);

        List<IPlayer> board = new List<IPlayer>();
        GameScene.Api.GetGameEndLeaderboard(board);
        Assert.True(Tally.Menu.gameObject.activeSelf);
        Assert.Equal(board.Count, Tally.FinalScoresContentParent.childCount);
        foreach (RectTransform row in Tally.FinalScoresContentParent)
        {
            // Row child 2 holds the player's name, which ties the row to a leaderboard entry.
            IPlayer player = board.Single(p => p.PlayerName == row.GetChild(2).GetComponent<Text>().text);
            int place = board.IndexOf(player);
            // A zero count shows as an empty text rather than "0".
            Assert.Equal(kinds.Select(kind => stats[player.PlayerNum][kind]).Select(n => n > 0 ? n.ToString() : ""), new[] { 6, 7, 8, 9 }.Select(c => Total(row, c).text));
            Assert.Equal(player.GetScore().ToString(), Total(row, 11).text);
            // Rows drop 160 per place from 265, so the third place sits at -55.
            Assert.Equal(265f - place * 160f, row.anchoredPosition.y, 2);
            Image rank = row.GetChild(4).GetComponent<Image>();
            // Every row but the last shows a rank image, using the sprite for its place.
            Assert.Equal(place < board.Count - 1, rank.enabled);
            Assert.True(!rank.enabled || rank.sprite == Tally.RankedSprites[place]);
        }
        Transform local = Tally.FinalScoresContentParent.Cast<Transform>().Single(r => r.GetChild(2).GetComponent<Text>().text == GameScene.Api.GetLocalPlayer().PlayerName);
        Assert.Equal(Tally.PlayerAvatars.GetAvatarSprite(PM.ProfilePicture), local.GetComponentInChildren<ColorAvatar>().AvatarImage.sprite);
        // Fireworks show exactly when the local player leads the board.
        Assert.Equal(board[0].IsLocalPlayer(), Tally.FireworksSystem.gameObject.activeSelf);
    }

    [Fact]
    public void TallyOrdersByScoreThenTraitsThenPopulationAndStacksEachPipTypesSection()
    {
        // The extra Expert AI makes four seats, matching the four rows of counts below.
        GameScene.Start(pm => pm.AddAI(AIDifficulty.Expert, AIPersonality.Defensive));
        List<Dictionary<EvoStat, int>> stats = EvoManager.Instance.GameController.GetGameStatistics().GetLoggedStats();
        // Totals are 4, 5, 4 and 4. Seat 1 leads, then traits 2 over 1 put seat 2 next, and
        // population 2 over 1 puts seat 3 before seat 0, giving order 1, 2, 3, 0.
        int[][] counted = { new[] { 1, 1, 1, 1 }, new[] { 0, 2, 2, 1 }, new[] { 2, 1, 0, 1 }, new[] { 1, 2, 0, 1 } };
        for (int seat = 0; seat < counted.Length; seat++)
        {
            int[] c = counted[seat];
            stats[seat][EvoStat.PlayerTraitScore] = c[0];
            stats[seat][EvoStat.PlayerPopulationScore] = c[1];
            stats[seat][EvoStat.PlayerGainedMeatFood] = c[2];
            stats[seat][EvoStat.PlayerGainedPlantFood] = c[3];
            stats[seat][EvoStat.PlayerTotalScore] = c.Sum();
        }
        for (int i = 0; i < Tally.SlicedSections.Length; i++)
        {
            // Each section texture is filled with red equal to its index over 20, so a sampled
            // pixel reveals which section it came from.
            Tally.SlicedSections[i].SetPixels(0, 0, 1024, 64, Enumerable.Repeat(new Color(i / 20f, 0f, 0f, 1f), 1024 * 64).ToArray());
        }

        Tally.EndGameTally(20f);
        FrameRunner.RunSeconds(2.5f);

        string[] names = GameScene.Api.Players.Select(p => p.PlayerName).ToArray();
        Assert.Equal(new[] { names[1], names[2], names[3], names[0] }, Tally.FinalScoresContentParent.Cast<RectTransform>().OrderByDescending(r => r.anchoredPosition.y).Select(r => r.GetChild(2).GetComponent<Text>().text));
        Texture2D stack = (Texture2D)Tally.FinalScoresContentParent.Cast<Transform>().Single(r => r.GetChild(2).GetComponent<Text>().text == names[2]).GetChild(5).GetComponent<Image>().material.mainTexture;
        // Multiplying red by 20 and rounding recovers the section index at each sampled x in seat
        // 2's stacked bar.
        Assert.Equal(new[] { 0, 1, 3, 11 }, new[] { 0, 8, 16, 24 }.Select(x => Mathf.RoundToInt(stack.GetPixels(x, 0, 1, 1)[0].r * 20f)));
    }

    [Fact]
    public void DiscoveriesTabShowsTheRankLaysEachGainedPipInTheNextSlotFlipsToTheNewRankWithItsSpeciesAndBackOnALoss()
    {
        Ranked(20, 3);
        Assert.Equal("Rank #20" + NL + "Title 20", Tab.CurrentRankTitle.text);
        Assert.Equal("Beat Beginner AI\nor\nWin a multiplayer game", Tab.NextDiscoveryText.text);
        // Three points at rank 20 fill three of its four slots.
        Assert.Equal(new[] { 1, 1, 1, 0 }, Tab.CurrentRankDiscovery.Select(slot => slot.childCount));
        Assert.Equal(340f, Tab.DiscoveryMask.sizeDelta.y);

        // PlayerProgression's result for a multiplayer win on a streak: two gained pips.
        Progression.PlayerProgressionData = new PlayerProgressionData { OverallWinDiscovery = 1, SameDayWinStreakDiscovery = 1 };
        // The tab opens by itself after one second; seven seconds lets the promotion pop-up
        // appear.
        Tally.AutoSwitchToDiscoveriesTab(1f);
        FrameRunner.RunSeconds(7f);
        Assert.True(Tally.DiscoveriesContentParent.gameObject.activeSelf);
        Assert.False(Tally.FinalScoresContentParent.gameObject.activeSelf);
        Assert.True(Tab.GuidePopUpBox.gameObject.activeSelf);
        Assert.Equal("Congratulations, Title 20! \nYou are promoted to\nTitle 19!", Tab.GuidePopUpText.text);
        Assert.Equal("Rank 19" + NL + "Title 19", Tab.NextRankTitle.text);

        FrameRunner.RunSeconds(6f);
        // Six more seconds fill rank 20's last slot, lay the second pip in rank 19's first slot
        // and open the showcase.
        Assert.Equal(new[] { 1, 1, 1, 1 }, Tab.CurrentRankDiscovery.Select(slot => slot.childCount));
        Assert.Equal(1, Tab.NextRankDiscovery[0].childCount);
        Assert.True(GameScene.UI.CreatureCreatorUI.gameObject.activeSelf);

        Tally.FinalScoresTab.OnButtonClick();
        Assert.True(Tally.FinalScoresContentParent.gameObject.activeSelf);
        // Switching tabs swaps which one shows its unlit sprite.
        Assert.Equal(Tab.UnlitSprite, Tab.TabImage.sprite);
        Tab.OnButtonClick();
        Assert.False(Tally.FinalScoresContentParent.gameObject.activeSelf);
        Assert.Equal(Tally.FinalScoresTab.UnlitSprite, Tally.FinalScoresTab.TabImage.sprite);
        Tab.OnClickRankingInformation();
        Assert.True(GameScene.UI.RankingInfoUI.gameObject.activeSelf);
        GameScene.UI.RankingInfoUI.OnCloseButton();

        // A loss to a human at rank 8 with no points: the card turns back to rank 9, full but one.
        Rank(8, 0);
        // A new game is started before the second tally is run on the discoveries tab.
        Tally.OnRestartGameClick();
        Assert.True(FrameRunner.RunUntil(() => EvoManager.Instance.IsGameInitialized, 3000));
        Progression.PlayerProgressionData = new PlayerProgressionData { LoseToAHumanDiscovery = 1 };
        Tab.OnEndGameDiscoveriesTally(1f);
        FrameRunner.RunSeconds(5f);
        Assert.True(Tab.LoseToHumanDiscovery[0].GetChild(0).gameObject.activeSelf);
        Assert.Equal("Rank 9" + NL + "Title 9", Tab.NextRankTitle.text);
        Assert.Equal(new[] { true, true, true, false }, Tab.NextRankDiscovery.Select(slot => slot.GetChild(0).gameObject.activeSelf));
    }

    [Fact]
    public void ShowcaseKeepsTheCreatureOfAThreeTraitSpeciesAndPagesThroughSightingsAndUnlocks()
    {
        Ranked(20, 0);
        IPlayer local = GameScene.Api.GetLocalPlayer();
        // Three face-up traits qualify this species to be kept as a showcase creature.
        Species creature = new Species(local) { FaceUpCount = 3 };
        creature.Traits.AddRange(new[] { CardType.LongNeck, CardType.Burrowing, CardType.CoOperation }.Select(trait => new Card(trait, 1)));
        local.Species.Add(creature);
        Assert.True(GameScene.PlayUntil(() => GameScene.Api.ActivePhase == Phase.TRAIT_PLAY));
        CreatureCreatorUI showcase = GameScene.UI.CreatureCreatorUI;

        showcase.OnGameEndEvent();
        // Closing the first page moves on to the next one instead of hiding the panel; only
        // closing the last page hides it.
        showcase.ShowUnlockedCreatures(1f, 19, 1);

        Assert.True(showcase.gameObject.activeSelf);
        Assert.Equal("CC_Carnivore_Climbing_PackHunting_19", showcase.CreatureSketch.sprite.name);
        Assert.Equal(showcase.SightedHeaderSprite, showcase.Header.sprite);
        // The sighting page hides the name, commission line and left arrow.
        Assert.False(showcase.CreatureName.gameObject.activeSelf || showcase.CommissionedText.gameObject.activeSelf || showcase.LeftArrow.gameObject.activeSelf);
        Assert.True(showcase.RightArrow.gameObject.activeSelf);
        showcase.OnClickCloseButton();
        Assert.Equal("CC_Burrowing_LongNeck_Cooperation_1", showcase.CreatureSketch.sprite.name);
        Assert.Equal("CC_Title_Burrowing-LongNeck-Cooperation_1", showcase.CreatureName.sprite.name);
        Assert.Equal(showcase.UnlockedHeaderSprite, showcase.Header.sprite);
        // Unlock pages show a commissioned line.
        Assert.Equal("Commissioned by Jordan Fielding", showcase.CommissionedText.text);
        showcase.OnClickLeftArrowButton();
        Assert.Equal("CC_Carnivore_Climbing_PackHunting_19", showcase.CreatureSketch.sprite.name);
        Assert.False(showcase.LeftArrow.gameObject.activeSelf);
        showcase.OnClickRightArrowButton();
        Assert.True(showcase.CreatureName.gameObject.activeSelf);
        Assert.False(showcase.RightArrow.gameObject.activeSelf);
        showcase.OnClickCloseButton();
        Assert.False(showcase.gameObject.activeSelf);

        // The next game ending on the same panel pages its own creatures from the first.
        showcase.OnGameEndEvent();
        showcase.ShowUnlockedCreatures(1f, 19, 1);
        Assert.True(showcase.gameObject.activeSelf);
        Assert.Equal("CC_Carnivore_Climbing_PackHunting_19", showcase.CreatureSketch.sprite.name);
        Assert.False(showcase.LeftArrow.gameObject.activeSelf);
        showcase.OnClickCloseButton();
        Assert.Equal("CC_Burrowing_LongNeck_Cooperation_1", showcase.CreatureSketch.sprite.name);

        // Booting again reads back from the server, where the database was saved with only the
        // level 0 creature unlocked.
        StartTests.Boot();
        Assert.True(JsonUtility.FromJson<CreatureCreatorDatabase>(PlayFabServer.Accounts.Single().Data["creature_creator_database"]).CreatureCreatorData[0].IsUnlocked);
        Assert.Equal(new[] { 0 }, PM.CreatureCreatorDatabase.CreatureCreatorData.Where(c => c.IsUnlocked).Select(c => c.ProgressionLevel));
    }

    [Fact]
    public void AfterTheTallyNewGameReloadsMainMenuLeavesShareHandsOnTheScreenshotAndASequenceChoosesItsNextPart()
    {
        GameScene.Start();
        Assert.True(Tally.NewGameButton.gameObject.activeSelf);
        Tally.OnShareClick();
        FrameRunner.Step();
        // Share hands over exactly one file, a screenshot written under the temporary cache path.
        string shot = Assert.Single(NativeShare.LastShared.Files);
        Assert.StartsWith(Application.temporaryCachePath, shot);
        Assert.True(File.Exists(shot));

        // The first controller is kept so the wait can tell when a new game has replaced it.
        PlaySpaceController first = GameScene.Controller;
        Tally.OnRestartGameClick();
        Assert.True(FrameRunner.RunUntil(() => GameScene.Controller != first && EvoManager.Instance.IsGameInitialized, 3000));
        Tally.OnMainMenuClick();
        Assert.True(FrameRunner.RunUntil(() => SceneManager.GetActiveScene().buildIndex == PlatformManager.MENU_SCENE, 3000));

        GameScene.Start(pm => pm.SelectedSequenceType = EvoSequence.SequenceType.Tutorial);
        // In a sequence the main menu button is hidden. Restarting advances the sequence index to
        // 1, and leaving goes to the campaign scene and clears the sequence type.
        Assert.False(Tally.MainMenuButton.gameObject.activeSelf);
        Tally.OnRestartGameClick();
        Assert.True(FrameRunner.RunUntil(() => PM.SelectedSequenceIndex == 1 && EvoManager.Instance.IsGameInitialized, 3000));
        Tally.OnMainMenuClick();
        Assert.True(FrameRunner.RunUntil(() => SceneManager.GetActiveScene().buildIndex == PlatformManager.CAMPAIGN_SCENE, 3000));
        Assert.Equal(EvoSequence.SequenceType.None, PM.SelectedSequenceType);
    }
}
