/*
 * Plays the local player's turn in a running game scene, as a player would, by clicking cards in
 * the hand and then species badges or their body-size and population targets, and checks the
 * rules' results. Badge finds the on-screen badge for a given species under a player's badge
 * container. The second test goes through the main menu's quick-play page, drops AI draggables
 * into its slots and starts a new single-player game from there.
 */
using System.Collections.Generic;
using System.Linq;
using Core.API;
using Evo;
using Evo.FieldGuide;
using Evo.PlaySpace;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Zalrevia.FieldGuide;

/// <summary>The local player's plays on body size and population, quick play's start.</summary>
public class LocalTurnTests
{
    private static EvoApi Api => GameScene.Api;
    private static PlaySpaceController PS => GameScene.Controller;
    private static IPlayer Local => Api.GetLocalPlayer();

    /// <summary>
    /// First throws if no badge in that player's container shows the species.
    /// </summary>
    private static PSSpecies Badge(int player, ISpecies species) => PS.BadgeContainers[player].GetComponentsInChildren<PSSpecies>().First(b => b.Species == species);

    [Fact]
    public void TheGemAndThePopulationTakeThePickedCardAndAGrownCarnivoreAttacks()
    {
        GameScene.Start();
        // The game is played on until trait play comes round and it is the local player's turn.
        Assert.True(GameScene.PlayUntil(() => Api.ActivePhase == Phase.TRAIT_PLAY && Api.CanTakeTurn(Local)));
        CardContainer hand = PS.GetLocalPlayerCardContainer();
        // The added card goes to the end of the hand, so its index is Count minus 1.
        Local.Hand.Add(new Card(CardType.Carnivore, 1));
        hand.OnCardClick(Local.Hand.Count - 1);
        // Selecting a card and then clicking a target plays that card on the target. This step
        // plays the carnivore card on the first species.
        Badge(0, Local.Species[0]).OnClick();
        hand.OnCardClick(0);
        // The next card founds a second species, and two frames let its badge appear before it is
        // looked up.
        PS.GetLocalPlayerBadgeContainer().OnNewSpeciesClick();
        FrameRunner.Run(2);
        (PSSpecies hunter, PSSpecies prey) = (Badge(0, Local.Species[0]), Badge(0, Local.Species[1]));
        int score = Local.GetScore();

        // Each play consumes card 0, so the next card moves into index 0 for the following click.
        hand.OnCardClick(0);
        hunter.GetComponentInChildren<BodySizeSelectable>().OnClick();
        hand.OnCardClick(0);
        prey.OnPopulationClick();
        Assert.Equal(("2 / 1 / 0", "1 / 2 / 0", score + 1), (hunter.SpeciesView.StatsText.text, prey.SpeciesView.StatsText.text, Local.GetScore()));

        // The rules refuse a play on another player's species: it stays as it was, the card stays picked.
        ISpecies theirs = Api.Players[1].Species[0];
        Local.Hand.Add(new Card(CardType.Foraging, 1));
        int size = theirs.BodySize;
        hand.OnCardClick(0);
        Badge(1, theirs).GetComponentInChildren<BodySizeSelectable>().OnClick();
        // The plays have used up the hand, so the refused card is the only one left and it is
        // still the selected card.
        Assert.Equal((size, 1, Local.Hand[0]), (theirs.BodySize, Local.Hand.Count, hand.SelectedCard));

        GameScene.UI.OnConfirmPlayerAction();
        // Confirming ends trait play, and the loop waits up to 3000 frames for the local player's
        // first feeding turn.
        Assert.True(FrameRunner.RunUntil(() => Api.ActivePhase == Phase.FEEDING && Api.CanTakeTurn(Local), 3000));
        (int population, int meat) = (prey.Species.Population, Local.MeatFood);
        // Clicking the carnivore and then the other species is an attack: the prey loses
        // population and the player gains one meat.
        hunter.OnClick();
        prey.OnClick();
        Assert.True(prey.Species.Population < population && Local.MeatFood == meat + 1);
    }

    [Fact]
    public void TheQuickPlayStartButtonPlaysANewGameAgainstTheAIsDroppedInItsSlots()
    {
        PlatformManager pm = GameScene.Start();
        pm.LoadMainMenu();
        // Loading a scene takes several frames, so the test polls the build index.
        Assert.True(FrameRunner.RunUntil(() => SceneManager.GetActiveScene().buildIndex == PlatformManager.MENU_SCENE, 1200));
        FieldGuideQuickPlay page = FieldGuideTests.Menu().LocalScroll.QuickplayScreen;
        // Slot 0 is emptied twice, so each remaining player moves into slot 0 in turn.
        page.Slots[0].OnRemovePlayer();
        page.Slots[0].OnRemovePlayer();
        // One draggable is reused, with its difficulty changed before each drop.
        FieldGuideAIDraggable ai = new GameObject("AI", typeof(RectTransform)).AddComponent<FieldGuideAIDraggable>();
        foreach (AIDifficulty difficulty in new[] { AIDifficulty.Expert, AIDifficulty.Advanced })
        {
            ai.Difficulty = difficulty;
            // The drop goes to the slot indexed by the current AI count, so each AI fills the next
            // free slot.
            page.Slots[pm.AICount].OnDrop(new PointerEventData(EventSystem.current) { pointerDrag = ai.gameObject });
        }

        // A sequence left selected does not make the new game one.
        pm.SelectedSequenceType = EvoSequence.SequenceType.Tutorial;
        // The old controller is remembered so that a new scene can be detected by the controller
        // changing.
        PlaySpaceController before = PS;
        page.OnStartClick();
        Assert.True(FrameRunner.RunUntil(() => PS != before && EvoManager.Instance.IsGameInitialized, 3000));
        Assert.Equal(GameFormat.SinglePlayer, Api.GetCurrentGameFormat());
        // The AIs follow the local player's seat in the order they were dropped.
        Assert.Equal(new[] { AIDifficulty.Expert, AIDifficulty.Advanced }, Api.Players.Skip(1).Select(p => ((AIPlayer)p).Difficulty));
        GameScene.PlayToEnd();
    }
}
