/*
 * These tests drive the Evo play space end to end through the GameScene, FrameRunner and Until
 * helpers. GameScene.Start loads the game scene, optionally configuring the platform manager
 * first. The tests then poll state with Until, advance time with FrameRunner, or let the match run
 * with PlayUntil and PlayToEnd before asserting. The static accessors below are evaluated on every
 * access, so after a scene reload they follow whatever GameScene currently holds. The cases cover
 * the phase flow, tooltips, intelligence discards, the tutorial sequence, invitations and
 * disconnects, the food card arrow, badge pooling, the settings menu and saved games.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.API;
using Evo;
using Evo.PlaySpace;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SceneParts;

/// <summary>The play space, from the loading scene to GAME_END, and its parts.</summary>
public class PlaySpaceTests
{
    /// <summary>
    /// Expression-bodied accessors, so a test that reloads the scene reads the new API, UI and
    /// controller rather than stale references.
    /// </summary>
    private static EvoApi Api => GameScene.Api;
    private static PlaySpaceUI UI => GameScene.UI;
    private static PlaySpaceController PS => GameScene.Controller;
    private static IPlayer Local => Api.GetLocalPlayer();
    private static CardContainer Hand => PS.GetLocalPlayerCardContainer();
    /// <summary>
    /// Takes the first PSSpecies component found under the local player's badge container, so it is
    /// the species badge the local player starts with.
    /// </summary>
    private static PSSpecies Badge => PS.GetLocalPlayerBadgeContainer().GetComponentInChildren<PSSpecies>();

    /// <summary>
    /// Waits, with a limit of 1200, until the active build index is the given scene and the
    /// initialized flag is true exactly when that scene is the game scene, so arriving in the menu
    /// also requires the game to be torn down.
    /// </summary>
    private static void InScene(int scene) => Assert.True(Until(() => SceneManager.GetActiveScene().buildIndex == scene && EvoManager.Instance.IsGameInitialized == (scene == PlatformManager.GAME_SCENE), 1200));
    /// <summary>
    /// Lets the match play on through PlayUntil until the phase matches and the local player may
    /// act. It returns the outcome so each caller asserts it.
    /// </summary>
    private static bool LocalTurnIn(Phase phase) => GameScene.PlayUntil(() => Api.ActivePhase == phase && Api.CanTakeTurn(Local));
    /// <summary>
    /// The path is relative to the given component's transform and may name nested children, as in
    /// "Bubble/Text".
    /// </summary>
    private static T Find<T>(Component ui, string path) where T : Component => ui.transform.Find(path).GetComponent<T>();

    /// <summary>
    /// Reads the tooltip text half a second after hovering, or null when the tooltip is hidden, so
    /// an Assert.Equal against it fails on a missing tooltip. It then hovers out and waits again,
    /// which is why callers can expect the tooltip to be hidden afterwards.
    /// </summary>
    private static string ToolTipAfterHover(Evo.PlaySpace.Selectable target)
    {
        target.OnHoverOver();
        FrameRunner.RunSeconds(0.5f);
        string shown = UI.ToolTip.gameObject.activeSelf ? UI.ToolTip.Text.text : null;
        target.OnHoverOut();
        FrameRunner.RunSeconds(0.5f);
        return shown;
    }

    [Fact]
    public void LoadPlaySpaceStartsTheRosterGameAndGivesTheLocalPlayerTheTurn()
    {
        PlatformManager pm = GameScene.Start(m =>
        {
            m.Login(true);
            Assert.True(Until(() => m.IsLoggedIn));
        });
        string[] names = { "Player", "Aggressive 1", "Balanced 2" };
        Assert.Equal(names, Api.Players.Select(p => p.PlayerName));
        // The third roster entry must be an AI player, and the cast fails the test if it is not.
        Assert.Equal(AIDifficulty.Beginner, ((AIPlayer)Api.Players[2]).Difficulty);
        Assert.Equal(GameFormat.SinglePlayer, Api.GetCurrentGameFormat());
        Assert.Equal("Choose a food card.", UI.StatusBarText.text);
        // The ranking view holds one more row than the platform manager's MaxRankingTotal.
        Assert.Equal(pm.MaxRankingTotal + 1, UI.RankingInfoUI.RankingView.DataSource.Count);
        // Inside Assert.False, the || requires both the chat window and the game over view to be
        // hidden.
        Assert.False(UI.PlaySpaceChat.ChatWindow.ParentTransform.gameObject.activeSelf || UI.GameOverView.gameObject.activeSelf);
        Assert.Equal(names, UI.EndGamePipTally.PlayerData.Select(d => d.PlayerName));
        Assert.True(Api.ActivePhase == Phase.FOOD_CARD && Api.CanTakeTurn(Local) && Hand.IsEnabled && UI.DiscardDroppable.gameObject.activeSelf);
    }

    [Fact]
    public void ConfirmPlaysTheFoodCardEndsTheTraitTurnAndSkipsFeeding()
    {
        GameScene.Start();
        // Selecting the first hand card is enough to show the end turn button.
        Hand.OnCardClick(0);
        Assert.True(PS.WorldSpaceUI.EndTurnButton.activeSelf);
        UI.OnConfirmPlayerAction();
        Assert.Equal("Waiting for the other players' food cards...", UI.StatusBarText.text);
        Assert.False(Api.CanTakeTurn(Local));
        // A second confirm while waiting on the other players leaves the phase at FOOD_CARD.
        UI.OnConfirmPlayerAction();
        Assert.Equal(Phase.FOOD_CARD, Api.ActivePhase);

        Assert.True(Until(() => Api.ActivePhase == Phase.TRAIT_PLAY && PS.WorldSpaceUI.EndTurnButton.activeSelf));
        UI.OnConfirmPlayerAction();
        Assert.False(PS.WorldSpaceUI.EndTurnButton.activeSelf);
        // Confirming with no trait played passes the trait turn, and the status bar then shows
        // "PLAYER".
        Assert.Equal("PLAYER", UI.StatusBarText.text);

        Assert.True(Until(() => Api.ActivePhase == Phase.FEEDING && Api.CanTakeTurn(Local)));
        int food = Api.WateringHoleFood;
        UI.OnConfirmPlayerAction();
        // Confirming without choosing food passes the feeding turn, and the watering hole keeps
        // the food count read just before.
        Assert.Equal((food, "PLAYER"), (Api.WateringHoleFood, UI.StatusBarText.text));
        Assert.False(Api.CanTakeTurn(Local));
    }

    [Fact]
    public void IntelligenceDiscardTheStatusBarAndTheTooltips()
    {
        GameScene.Start();
        // A fresh deck object with both CardDeck and CardDeckSelectable, used only for its hover
        // tooltip.
        CardDeckSelectable deck = new GameObject("Deck", typeof(CardDeck)).AddComponent<CardDeckSelectable>();
        Assert.Equal("Round: 1, Cards: " + Api.CardsInDeck, ToolTipAfterHover(deck));
        Assert.False(UI.ToolTip.gameObject.activeSelf);

        Assert.True(LocalTurnIn(Phase.TRAIT_PLAY));
        PSSpecies badge = Badge;
        BodySizeSelectable gem = badge.GetComponentInChildren<BodySizeSelectable>();
        Assert.Equal("Body size: a carnivore must be bigger to attack.", ToolTipAfterHover(gem));
        // Each trait card is appended to the hand, selected by its index Count - 1 and then played
        // onto the badge by clicking it.
        foreach (string trait in new[] { CardType.HardShell, CardType.Carnivore, CardType.PackHunting })
        {
            Local.Hand.Add(new Card(trait, 1));
            Hand.OnCardClick(Local.Hand.Count - 1);
            badge.OnClick();
        }
        int size = badge.Species.BodySize;
        // The expected text is built from the species' current values. For a size of 2 and a
        // population of 3 it reads "Body size : 2\nDefense : 6\nAttack : 5".
        Assert.Equal($"Body size : {size}\nDefense : {size + 4}\nAttack : {size + badge.Species.Population}", ToolTipAfterHover(gem));

        UI.SetStatusBarTerm(PlaySpaceUI.STATUS_CAN_SKIP_INTELLIGENCE_OMNIVORE);
        Assert.Equal("Discard for intelligence or feed another species.", UI.StatusBarText.text);
        Assert.Equal((5f, new Vector2(20f, 1f)), (UI.StatusBarText.fontSize, UI.StatusBarText.rectTransform.sizeDelta));

        UI.EnableIntelligenceDiscard(true, badge);
        FrameRunner.RunSeconds(1f);
        Assert.True(UI.DiscardDroppable.gameObject.activeSelf && PS.FoodCardArrow.gameObject.activeSelf && Hand.IsEnabled && Hand.Highlight.activeSelf);
        // After a second of animation, the intelligence discard mode dims the scene light to 0.35
        // and lifts the carnivore animator to a local Y of 0.5.
        Assert.Equal((0.35f, 0.5f), (PS.SceneAnimator.LightAnimator.SceneLight.intensity, badge.SpeciesAnimator.CarnivoreAnimator.transform.localPosition.y));
        PS.WorldSpaceUI.CancelButton.OnPointerEnter();
        // Two frames give the cancel button's pointer-enter time to update the tooltip.
        FrameRunner.Run(2);
        Assert.Equal("Cancel intelligence", UI.ToolTip.Text.text);

        PS.WorldSpaceUI.OnCancelClick();
        FrameRunner.RunSeconds(1f);
        Assert.False(PS.WorldSpaceUI.CancelButton.gameObject.activeSelf || UI.DiscardDroppable.gameObject.activeSelf || PS.FoodCardArrow.gameObject.activeSelf);
        Assert.Equal(("PLAYER", 6f), (UI.StatusBarText.text, UI.StatusBarText.fontSize));
        Assert.Equal((1f, 0f), (PS.SceneAnimator.LightAnimator.SceneLight.intensity, badge.SpeciesAnimator.CarnivoreAnimator.transform.localPosition.y));
    }

    [Fact]
    public void AnIntelligentCarnivoreLiftsDiscardsAndAttacksADefendedSpecies()
    {
        GameScene.Start();
        Assert.True(LocalTurnIn(Phase.TRAIT_PLAY));
        PSSpecies hunter = Badge;
        // The prey is the first species of the second player, given Hard Shell directly through
        // its trait list rather than through a card play.
        ISpecies prey = Api.Players[1].Species[0];
        prey.Traits.Add(new Card(CardType.HardShell, 1));
        foreach (string trait in new[] { CardType.Carnivore, CardType.Intelligence })
        {
            Local.Hand.Add(new Card(trait, 1));
            Hand.OnCardClick(Local.Hand.Count - 1);
            hunter.OnClick();
        }
        // Size 5 beats the AI's first-round size (4 at most), but not with Hard Shell.
        for (int i = 0; i < 4; i++)
        {
            Local.Hand.Add(new Card(CardType.Foraging, 1));
            // The call is asserted on each pass, so a refused increase stops the test at the pass
            // that failed.
            Assert.True(Api.IncreaseBodySize(Local, Local.Hand.Last(), hunter.Species));
        }
        // A hungry plant eater with Intelligence is offered its discard as the feeding turn starts, beside other food.
        Local.Hand.AddRange(new[] { new Card(CardType.Foraging, 1), new Card(CardType.Intelligence, 1) });
        // Hand[^2] is the Foraging card just added, used to found a new species. The last card,
        // Intelligence, then goes onto that new species.
        Assert.True(Api.AddSpecies(Local, Local.Hand[^2]) && Api.PlayTrait(Local, Local.Hand.Last(), Local.Species.Last()));
        UI.OnConfirmPlayerAction();
        // Waits up to 3000 while the AI players finish trait play, so the feeding turn reaches the
        // local player.
        Assert.True(Until(() => Api.ActivePhase == Phase.FEEDING && Api.CanTakeTurn(Local), 3000));
        Assert.Equal(("Discard for intelligence or feed another species.", true), (UI.StatusBarText.text, UI.DiscardDroppable.gameObject.activeSelf));
        // The carnivore's local Y is 0.5 while it is lifted for an attack and 0 at rest.
        Func<float> lift = () => hunter.SpeciesAnimator.CarnivoreAnimator.transform.localPosition.y;
        hunter.OnClick();
        FrameRunner.RunSeconds(1f);
        // Picking the carnivore switches the status bar to the end-your-turn wording and lifts it
        // within a second.
        Assert.Equal(("Discard for intelligence or end your turn.", 0.5f), (UI.StatusBarText.text, lift()));
        PS.WorldSpaceUI.OnCancelClick();
        FrameRunner.RunSeconds(1f);
        Assert.Equal(0f, lift());

        (int population, Card discard) = (prey.Population, Local.Hand[0]);
        hunter.OnClick();
        Hand.OnCardClick(0);
        // The prey badge is found among the second player's badges by matching its species object,
        // not by position.
        PS.BadgeContainers[1].GetComponentsInChildren<PSSpecies>().First(b => b.Species == prey).OnClick();
        // The round may end at once, so the prey may have shrunk further to what it ate.
        Assert.True(prey.Population < population && !Local.Hand.Contains(discard));
        // The attack leaves one meat food on the local player and closes the cancel button.
        Assert.Equal((1, false), (Local.MeatFood, PS.WorldSpaceUI.CancelButton.gameObject.activeSelf));
        FrameRunner.RunSeconds(1f);
        Assert.Equal(0.5f, lift());
    }

    [Fact]
    public void TheTutorialTypesItsIntroductionGuidesFailsAgainAndCompletes()
    {
        GameScene.Start(m => m.SelectedSequenceType = EvoSequence.SequenceType.Tutorial);
        SequenceIntroUI intro = UI.GetComponentInChildren<SequenceIntroUI>();
        // Half a second into the intro, the text is only partly typed, between 10 and 30
        // characters.
        FrameRunner.RunSeconds(0.5f);
        string text = Find<TextMeshProUGUI>(intro, "Text").text;
        Assert.InRange(text.Length, 10, 30);
        FrameRunner.RunSeconds(3f);
        // Three seconds later, the full text still starts with the earlier partial text, so the
        // text was typed in place and not replaced.
        Assert.StartsWith(text, Find<TextMeshProUGUI>(intro, "Text").text);
        Assert.EndsWith("the best fed wins.", Find<TextMeshProUGUI>(intro, "Text").text);
        Assert.Equal("LongNeck", Find<Image>(intro, "Card").sprite.name);

        // The first attempt plays no trait, fails the tutorial and restarts the scene. The second
        // follows the guide through to completion.
        for (int attempt = 0; attempt < 2; attempt++)
        {
            // The intro UI is found again on each pass, because the restart after the first
            // attempt creates new UI objects.
            Find<Button>(UI.GetComponentInChildren<SequenceIntroUI>(), "Continue").onClick.Invoke();
            FrameRunner.RunSeconds(5f);
            SequenceGuideUI guide = UI.GetComponentInChildren<SequenceGuideUI>();
            Animator host = Find<Animator>(guide, "Host");
            Image fade = UI.GetComponentInChildren<SequenceFadeUI>().GetComponent<Image>();
            Assert.Null(UI.GetComponentInChildren<SequenceIntroUI>());
            Assert.StartsWith("Each round starts with a food card.", Find<TextMeshProUGUI>(guide, "Bubble/Text").text);
            Assert.Equal("Tooltip_Sequence_FoodCard", PS.WorldSpaceUI.TooltipText.Term);
            Assert.Contains("ShowCard", PS.WorldSpaceUI.SequenceCard.Triggers);

            Assert.True(LocalTurnIn(Phase.TRAIT_PLAY));
            Assert.Equal("Point", host.Triggers.Last());
            Assert.True(PS.WorldSpaceUI.TelestratorCircle.gameObject.activeSelf);
            if (attempt == 0)
            {
                Assert.True(GameScene.PlayUntil(() => Api.ActivePhase == Phase.FEEDING));
                Assert.Equal("Sad", host.Triggers.Last());
                // A failed tutorial leaves the host in "Sad" and the fade image blocking raycasts
                // until Next is pressed.
                Assert.True(fade.raycastTarget);
                PlaySpaceController failed = PS;
                Find<Button>(guide, "Next").onClick.Invoke();
                // Captures the failed controller so the wait can tell when the reloaded scene has
                // replaced it.
                Assert.True(Until(() => PS != failed && EvoManager.Instance.IsGameInitialized));
                continue;
            }
            Hand.OnCardClick(0);
            Badge.OnClick();
            // Plays the first card onto the badge, then runs the match until the sequence manager
            // sets up a tap gate for the user.
            Assert.True(GameScene.PlayUntil(() => PS.SequenceManager.DoesUserHaveATapGate));
            Assert.Equal((0.5f, true), (fade.color.a, fade.raycastTarget));
            bool played = Api.HaveProxyPlayersPlayedFoodCard();
            FrameRunner.RunSeconds(5f);
            // Five seconds pass while the gate is up, and the proxy players' food card state must
            // stay as it was.
            Assert.Equal(played, Api.HaveProxyPlayersPlayedFoodCard());
            fade.GetComponent<Button>().onClick.Invoke();
            // Two clicks are made on the fade before the assertion that it no longer blocks
            // raycasts.
            fade.GetComponent<Button>().onClick.Invoke();
            Assert.False(fade.raycastTarget);
            GameScene.PlayToEnd();
            // Waits up to 3000 after the match ends for the completion object, then checks the
            // guide's closing line.
            Assert.True(Until(() => PS.WorldSpaceUI.SequenceCompletion.activeSelf, 3000));
            Assert.Equal("Well done! You have finished your first game.", Find<TextMeshProUGUI>(guide, "Bubble/Text").text);
        }
    }

    [Fact]
    public void AnAcceptedInvitationLeavesForTheMenuAndALostOnlineGameShowsTheAlertUntilTheMenuWhoseResumeAlertRejoinsIt()
    {
        BackendManager bob = null;
        PlatformManager pm = GameScene.Start(m =>
        {
            bob = new GameObject("Bob").AddComponent<BackendManager>();
            // Bob's backend is kept across scene loads so that his connection survives the move to
            // the menu and back.
            UnityEngine.Object.DontDestroyOnLoad(bob.gameObject);
            bob.RegisterUser("Bob", "bob@mail.org", "secret1");
            m.RegisterUser("Ann", "ann@mail.org", "secret1");
            Assert.True(Until(() => m.IsLoggedIn && bob.IsConnected));
        });
        Assert.False(UI.InviteDialog.gameObject.activeSelf);
        // Bob invites the local player by its PlayFab ID, and the dialog must open within 1200 and
        // name Bob as host.
        bob.SendPrivateGameInvite(new List<string> { pm.MyPlayFabID });
        Assert.True(Until(() => UI.InviteDialog.gameObject.activeSelf, 1200));
        Assert.Equal("Bob", UI.InviteDialog.HostNameText.text);
        UI.InviteDialog.OnAcceptClick();
        // Accepting the invite leaves the game scene for the menu and marks the platform manager
        // as in a private game.
        InScene(PlatformManager.MENU_SCENE);
        Assert.True(pm.InPrivateGame);

        bob.StartMatch();
        Assert.True(Until(() => pm.HasMatchStarted));
        pm.LoadPlaySpace();
        InScene(PlatformManager.GAME_SCENE);
        Assert.False(UI.DisconnectAlert.activeSelf);
        PlayFab.PlayFabServer.Refuse = true;
        // With PlayFabServer.Refuse set, the disconnect alert must appear and show the localized
        // DISCONNECT_NORMAL text.
        Assert.True(Until(() => UI.DisconnectAlert.activeSelf));
        Assert.Equal(I2.Loc.LocalizationManager.GetTermTranslation(PlaySpaceUI.DISCONNECT_NORMAL), UI.DisconnectText.GetComponent<TMPro.TMP_Text>().text);
        FrameRunner.RunSeconds(60f);
        InScene(PlatformManager.MENU_SCENE);
        // Sixty seconds after the alert, the scene returns to the menu while the platform manager
        // still reports an active game that it is not in.
        Assert.True(pm.HasActiveGame && !pm.IsInGame);

        // Back online, the resume alert's yes rejoins the match and opens its game scene.
        PlayFab.PlayFabServer.Refuse = false;
        Evo.FieldGuide.FieldGuideManager menu = FieldGuideTests.Menu();
        menu.ResumeMultiAlert();
        // Confirming the resume alert must rejoin the match and load the game scene.
        menu.OnAlertConfirm();
        InScene(PlatformManager.GAME_SCENE);
        Assert.True(pm.IsInGame && pm.HasMatchStarted);
    }

    [Fact]
    public void TheArrowBadgePoolBannerAndSettingsDoTheirPart()
    {
        PlatformManager pm = GameScene.Start();
        EvoArrow arrow = PS.FoodCardArrow;
        arrow.transform.position = new Vector3(0f, 0f, -6f);
        // Fixed positions for the arrow and the discard target make the checks below independent
        // of the scene layout.
        UI.DiscardDroppable.transform.position = new Vector3(5f, 0f, 3f);
        PS.SetFoodCardArrowLooping(true);
        FrameRunner.Run(10);
        Vector3 start = arrow.transform.position, target = arrow.target, eye = Camera.main.transform.position;
        // The target lies on the camera's line of sight to the discard target, within 0.001 in
        // direction, but not necessarily at that target's own position.
        Assert.True(((target - eye).normalized - (UI.DiscardDroppable.transform.position - eye).normalized).magnitude < 0.001f);
        // The arrowhead sits at the target, and the target marker sits 0.1 below it.
        Assert.Equal((target, target + new Vector3(0f, -0.1f, 0f)), (arrow.arrowHead.position, arrow.targetMarker.position));
        Transform[] dashes = arrow.GetComponentsInChildren<ArrowDash>().Select(d => d.transform).ToArray();
        // The dash count is ceil((distance - 1.5) / 1.5). A 6.2 unit arrow gives ceil(4.7 / 1.5),
        // which is ceil(3.13), or 4 dashes.
        Assert.Equal(Mathf.CeilToInt(((target - start).magnitude - 1.5f) / 1.5f), dashes.Length);
        // Rebuilds the arrow's path as a three-point spline whose midpoint is raised by
        // curveHeight.
        Prime31.ZestKit.Spline curve = new Prime31.ZestKit.Spline(new[] { start, (target - start) * 0.5f + start + new Vector3(0f, arrow.curveHeight, 0f), target });
        curve.buildPath();
        // The head's local -X axis must point back toward the spline point at 0.9, so the head
        // follows the curve's end direction.
        Assert.True((arrow.arrowHead.rotation * new Vector3(-1f, 0f, 0f) - (curve.getPointOnPath(0.9f) - target).normalized).magnitude < 0.01f);
        arrow.SetArrowColor(EvoArrow.ArrowColor.red);
        // Assert.Same checks that the red texture instance is on every dash, the head and the
        // marker.
        Assert.All(dashes.Append(arrow.arrowHead).Append(arrow.targetMarker), t => Assert.Same(arrow.arrowRed, t.GetComponent<Renderer>().material.mainTexture));

        BadgePool pool = PS.GetLocalPlayerBadgeContainer().BadgePool;
        PSSpecies badge = pool.GetSpeciesFromPool();
        badge.Initialize(Local.Species[0], PS.GetLocalPlayerBadgeContainer());
        pool.AddSpeciesToPool(badge);
        // Returning a badge to the pool clears its species and deactivates it, and the next
        // request hands back that same instance.
        Assert.True(badge.Species == null && !badge.gameObject.activeSelf);
        Assert.Same(badge, pool.GetSpeciesFromPool());

        PhaseIndicator banner = PS.SceneAnimator.PhaseIndicator;
        Assert.Equal("PhaseAnimation", banner.ObjectAnimator.State);
        // Completing the phase animation disables the banner's animator.
        banner.OnCompletePhaseAnimation();
        Assert.False(banner.ObjectAnimator.enabled);

        PlaySpaceSettings menu = (PlaySpaceSettings)UI.PlaySpaceSettingsButton.SettingsMenu;
        Assert.True(UI.PlaySpaceSettingsButton.gameObject.activeSelf && UI.PlaySpaceSettingsButton.transform.localScale == Vector3.one);
        UI.PlaySpaceSettingsButton.OnSettingsClick();
        Assert.True(menu.IsSettingsOpen && menu.ScreenBlocker.gameObject.activeSelf);
        menu.OnMenuOpenFinished();
        // Quit asks for the Leave_Confirm message. After that is cancelled, the main menu button
        // goes straight to the menu scene in this flow.
        menu.OnQuitClick();
        Assert.Equal("Leave_Confirm", menu.LeaveMessage.Term);
        menu.OnLeaveCancel();
        menu.OnMainMenuClick();
        InScene(PlatformManager.MENU_SCENE);

        pm.SelectedSequenceType = EvoSequence.SequenceType.Tutorial;
        // With tutorial progress at 2, leaving asks for the tutorial wording, and confirming goes
        // to the campaign scene and resets progress to 0.
        pm.TutorialProgress = 2;
        pm.LoadPlaySpace();
        InScene(PlatformManager.GAME_SCENE);
        menu = (PlaySpaceSettings)UI.PlaySpaceSettingsButton.SettingsMenu;
        menu.OnMainMenuClick();
        Assert.Equal("Leave_Tutorial_Confirm", menu.LeaveMessage.Term);
        menu.OnLeaveConfirm();
        Assert.True(Until(() => SceneManager.GetActiveScene().buildIndex == PlatformManager.CAMPAIGN_SCENE));
        Assert.Equal(0, pm.TutorialProgress);
    }

    [Fact]
    public void FoodCardsGoDownAtOnceThenTraitPlayGoesRoundUntilAllHavePassed()
    {
        GameScene.Start();
        Assert.Null(Api.CurrentPlayer);
        // During the food card phase there is no current player, and every player may act at once.
        Assert.All(Api.Players, p => Assert.True(Api.CanTakeTurn(p)));
        Hand.OnCardClick(0);
        UI.OnConfirmPlayerAction();
        Assert.True(Api.ActivePhase == Phase.FOOD_CARD && !Api.CanTakeTurn(Local));

        Assert.True(Until(() => Api.ActivePhase == Phase.TRAIT_PLAY));
        Assert.Same(Local, Api.CurrentPlayer);
        Assert.False(Api.CanTakeTurn(Api.Players[1]));
        UI.OnConfirmPlayerAction();
        // Trait play then goes in seat order: the local player, then Players[1], then Players[2],
        // after which round 1 moves to feeding.
        Assert.Same(Api.Players[1], Api.CurrentPlayer);
        Assert.True(Until(() => Api.CurrentPlayer != Api.Players[1]));
        Assert.True(Api.CurrentPlayer == Api.Players[2] && Api.ActivePhase == Phase.TRAIT_PLAY);
        Assert.True(Until(() => Api.CurrentPlayer != Api.Players[2]));
        Assert.True(Api.ActivePhase == Phase.FEEDING && Api.CurrentRound == 1);
    }

    [Fact]
    public void APassedPlayerFeedsNoMoreThisRoundAndTheNextRoundStartsWithTheNextPlayer()
    {
        GameScene.Start();
        Assert.True(LocalTurnIn(Phase.FEEDING));
        int round = Api.CurrentRound, hand = Local.Hand.Count;
        UI.OnConfirmPlayerAction();
        // The wait ends when the phase moves on or the local player is offered feeding again, and
        // the next assertion rules out the latter.
        Assert.True(Until(() => Api.ActivePhase != Phase.FEEDING || Api.CanTakeTurn(Local), 3000));
        Assert.Equal((Phase.FOOD_CARD, round + 1), (Api.ActivePhase, Api.CurrentRound));
        Assert.EndsWith("\nRound " + (round + 1), UI.GameHistoryLog.LogText.text);
        // The new round deals 3 cards plus one per local species, so with 2 species the hand grows
        // by 5.
        Assert.Equal(hand + 3 + Local.Species.Count, Local.Hand.Count);
        Assert.True(GameScene.PlayUntil(() => Api.ActivePhase == Phase.TRAIT_PLAY));
        // The first trait player moves one seat each round. After round 1, round % 3 is 1, so
        // Players[1] starts.
        Assert.Same(Api.Players[round % 3], Api.CurrentPlayer);
    }

    [Fact]
    public void TheRoundThatEmptiesTheDeckIsTheLastAndGameEndRanksThePlayersByScore()
    {
        GameScene.Start();
        CardDeckSelectable deck = new GameObject("Deck", typeof(CardDeck)).AddComponent<CardDeckSelectable>();
        // Plays until IsRoundLast reports true, which happens as the last round's food card phase
        // begins.
        Assert.True(GameScene.PlayUntil(Api.IsRoundLast));
        Assert.Equal(Phase.FOOD_CARD, Api.ActivePhase);
        Assert.Equal("Last round! Choose a food card.", UI.StatusBarText.text);
        Assert.Equal("PhaseAnimationLastRound", PS.SceneAnimator.PhaseIndicator.ObjectAnimator.State);
        Assert.Equal("Last round", ToolTipAfterHover(deck));
        int round = Api.CurrentRound;

        GameScene.PlayToEnd();
        // The game ends within that same round, with no current player and no player able to act.
        Assert.True(Api.CurrentRound == round && Api.CurrentPlayer == null && !Api.Players.Any(Api.CanTakeTurn));
        List<IPlayer> board = new List<IPlayer>();
        Api.GetGameEndLeaderboard(board);
        Assert.Equal(Api.Players.ToHashSet(), board.ToHashSet());
        Func<IPlayer, (int, int, int)> rank = p => (p.GetScore(), p.GetTraitCount(), p.GetPopulationCount());
        // Value tuples compare element by element, so adjacent entries are ordered by score, then
        // trait count, then population. (10, 3, 5) may precede (10, 2, 9) but not follow it.
        Assert.All(board.Zip(board.Skip(1)), pair => Assert.True(rank(pair.First).CompareTo(rank(pair.Second)) >= 0));
    }
    /// <summary>
    /// A one-line snapshot of round, phase, deck, watering hole and each player's name, score, hand
    /// size and species (size/population/food/traits). Tests compare it before and after a reload
    /// to show the full state was restored.
    /// </summary>
    private static string Table() => $"{Api.CurrentRound} {Api.ActivePhase} {Api.CardsInDeck} {Api.WateringHoleFood} " + string.Join("; ", Api.Players.Select(p =>
        $"{p.PlayerName} {p.GetScore()} {p.Hand.Count} " + string.Join(",", p.Species.Select(s => $"{s.BodySize}/{s.Population}/{s.GetFood()}/" + string.Join("+", s.Traits.Select(t => t.CardType))))));

    [Fact]
    public void ALeftGameIsSavedAsPlayedResumesFromTheMenuAndIsClearedAtItsEnd()
    {
        PlatformManager pm = GameScene.Start();
        Assert.True(GameScene.PlayUntil(() => Api.CurrentRound == 2 && Api.ActivePhase == Phase.TRAIT_PLAY && Api.CanTakeTurn(Local)));
        (string table, string history) = (Table(), UI.GameHistoryLog.LogText.text);
        ((PlaySpaceSettings)UI.PlaySpaceSettingsButton.SettingsMenu).OnMainMenuClick();
        InScene(PlatformManager.MENU_SCENE);
        // StartTests.Boot starts the platform again and returns a new platform manager, which must
        // find the saved game.
        pm = StartTests.Boot();
        InScene(PlatformManager.MENU_SCENE);
        Assert.True(pm.HasSavedGame);
        pm.ReloadSavedGame = true;
        pm.LoadPlaySpace();
        InScene(PlatformManager.GAME_SCENE);
        // The restored table and history must match the snapshot, and ReloadSavedGame is cleared
        // once the load has used it.
        Assert.Equal((table, history, false), (Table(), UI.GameHistoryLog.LogText.text, pm.ReloadSavedGame));
        Assert.True(Hand.IsEnabled && PS.WorldSpaceUI.EndTurnButton.activeSelf);
        GameScene.PlayToEnd();
        // Finishing the resumed game removes the save.
        Assert.False(pm.HasSavedGame);
    }

    [Fact]
    public void ASavedSequenceResumesOnTheNextStartDuringTheTutorial()
    {
        // A tuple assignment sets the sequence type, sequence index and tutorial progress in one
        // statement before the scene starts.
        PlatformManager pm = GameScene.Start(m => (m.SelectedSequenceType, m.SelectedSequenceIndex, m.TutorialProgress) = (EvoSequence.SequenceType.Tutorial, 2, 2));
        Assert.True(LocalTurnIn(Phase.FEEDING));
        string table = Table();
        pm = StartTests.Boot();
        // Because a sequence was saved, this boot goes straight to the game scene instead of the
        // menu.
        InScene(PlatformManager.GAME_SCENE);
        Assert.Equal((table, EvoSequence.SequenceType.Tutorial, 2, false), (Table(), pm.SelectedSequenceType, pm.SelectedSequenceIndex, pm.ReloadSavedSequence));
        Assert.True(PS.IsScenario && pm.HasSavedSequence);
    }
}
