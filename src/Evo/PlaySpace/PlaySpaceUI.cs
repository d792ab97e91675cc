using Core.API;
using DarkTonic.MasterAudio;
using EvoSequence;
using Facebook.Unity;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evo.PlaySpace
{
    /// <summary>
    /// Screen-space UI for the play space. Nothing here works until InitializeUI has set
    /// _playSpace, and Update does nothing until then.
    /// </summary>
    public class PlaySpaceUI : MonoBehaviour
    {
		// view/ GUI components.
		public RectTransform CanvasRectTransform;
		public DiscardDroppable DiscardDroppable;
		public TextMeshPro StatusBarText;
		public Localize StatusBarLocalization;
		public GameOverView GameOverView;
		public ToolTip ToolTip;
		public GameHistoryLog GameHistoryLog;
		public MobileUI MobileUI;
		public AspectRatioFitter RatioController;
		public EndGamePipTally EndGamePipTally;
		public PlaySpaceChat PlaySpaceChat;
		public ChatButton PlaySpaceChatButton;
		public SettingsButton PlaySpaceSettingsButton;
		public BackgroundMatchmaker BackgroundMatchmaker;
		public GameObject DisconnectAlert;
		public Localize DisconnectText;
		public GameInvitationDialog InviteDialog;
		public CreatureCreatorUI CreatureCreatorUI;
		public RankingInfoUI RankingInfoUI;

		/// <summary>
		/// Null until InitializeUI runs. Update checks it so the frames before initialization are
		/// skipped.
		/// </summary>
		private PlaySpaceController _playSpace;
		private Camera _mainCamera;

		// UI Elements used for animated scripted sequences.
		private SequenceIntroUI _sequenceIntro;
		private SequenceFadeUI _sequenceFade;
		private SequenceGuideUI _sequenceGuide;
		/// <summary>
		/// Remembers whether the sequence text was still typing last frame, so the frame typing
		/// stops can push the finished text once more.
		/// </summary>
		private bool _wasTyping;
		private bool _isIntroVisible;

		// Log items.
		private int _waitLabelIndex;
		private string _searchingEllipses;
		/// <summary>
		/// Starts well in the past so the first comparison against elapsed time counts as due
		/// straight away.
		/// </summary>
		private float _updateEllipseTime = -10f;
		private const float UPDATE_ELLIPSE_TIME = 0.5f; //update the ellipse animation twice per second

		// Audio sound effect keys.
		public const string CONFIRM_BUTTON = "Confirm";
		public const string END_TURN_BUTTON = "End_Turn";
		public const string SKIP_TURN_BUTTON = "Skip_Turn";

		// Status bar terms.
		public const string DISCARD_FOOD_CARD_TEXT = "Discard_Food_Card_Text";
		public const string DISCARD_FOOD_CONFIRM_TEXT = "Discard_Food_Confirm_Text";
		public const string DISCARD_INTELLIGENCE_TEXT = "Discard_Intelligence_Text";
		public const string DISCARD_HORNS_TEXT = "Discard_Horns_Text";
		public const string DISCARD_CARNIVORE_CONFIRM_TEXT = "Discard_Carnivore_Confirm_Text";
		public const string DISCARD_CARNIVORE_ONE_TEXT = "Discard_Carnivore_One_Text";
		public const string DISCARD_CARNIVORE_TWO_TEXT = "Discard_Carnivore_Two_Text";
		public const string DISCARD_CARNIVORE_THREE_TEXT = "Discard_Carnivore_Three_Text";
		public const string DISCARD_WAITING = "Discard_Waiting";
		public const string STATUS_FAT_TISSUE = "Status_Fat_Tissue";
		public const string STATUS_FOOD_CARD_START = "Status_Food_Card_Start";
		public const string STATUS_FOOD_CARD_LAST_ROUND = "Status_Food_Card_Last_Round";
		public const string STATUS_HERBIVORE_INTELLIGENCE = "Status_Herbivore_Intelligence";
		public const string STATUS_SELECT_HERBIVORE = "Status_Select_Herbivore";
		public const string STATUS_TRAIT_PLAY_START = "Status_Trait_Play_Start";
		public const string STATUS_WAITING = "Status_Waiting";
		public const string STATUS_CAN_SKIP_INTELLIGENCE_OMNIVORE = "Status_Can_Skip_Intelligence_Omnivore";
		public const string STATUS_CARNIVORE_INTELLIGENCE_OR_END_TURN = "Status_Carnivore_Intelligence";
		public const string STATUS_ROUND_1 = "Status_Round1";
		public const string STATUS_STARTS_FIRST = "Status_Starts_First";
		public const string STATUS_ATTACK_OWN_SPECIES = "Status_Attack_Own_Species";
		public const string DISCONNECT_NORMAL = "Disconnect_Message";
		public const string DISCONNECT_INACTIVE = "Disconnect_Inactivity";

		/// <summary>
		/// Margins for the discard instructions. They are not read anywhere in this class.
		/// </summary>
		private const int DISCARD_INSTRUCTIONS_BORDER_X = 220;
		private const int DISCARD_INSTRUCTIONS_BORDER_Y = 60;

		private GameObject _statusBarObject;
		private RectTransform _undoRectTransform;
		/// <summary>
		/// The carnivore currently lifted and highlighted for intelligence. Non-null means its
		/// height and highlight must be undone when discard is disabled.
		/// </summary>
		private PSSpecies _intelligentAttacker;
		private bool _isMultiplayer = false;
		/// <summary>
		/// True only while the status bar shows a player name, so a host change can rewrite it.
		/// Setting the bar from a term clears it.
		/// </summary>
		private bool _statusBarShowingPlayerName = false;
		/// <summary>
		/// Game ID of the last invitation shown. Comparing against it keeps the dialog from
		/// reopening every frame for the same invitation.
		/// </summary>
		private string _invitationID = null;
		/// <summary>
		/// Once true, Update returns at once so the main menu load is requested only once.
		/// </summary>
		private bool _invitationAccepted = false;
		/// <summary>
		/// Latches after the first disconnect or inactivity alert so the alert and the kick
		/// coroutine start only once.
		/// </summary>
		private bool _disconnectActive;

		private const float MAX_RATIO = 16f / 9f;

		private void Awake()
		{
			// Cached once here because InitializeUI reads its aspect.
			_mainCamera = Camera.main;
		}

		/// <summary>
		/// Initializes all elements of the user interface, including the world space set.
		/// </summary>
		public void InitializeUI(List<PlayerState> players, PlaySpaceController playSpace, GameFormat gameFormat, bool isGameMultiplayer, string historySave)
		{
			// Matches the UI aspect to the camera, so the sequence UI parented under
			// RatioController lines up with the screen.
			RatioController.aspectRatio = _mainCamera.aspect;
			_playSpace = playSpace;

			_isMultiplayer = isGameMultiplayer;
			_statusBarObject = StatusBarLocalization.gameObject;

			_playSpace.WorldSpaceUI.InitializeUI(players, playSpace);
			this.PlaySpaceChat.InitialzeWindow(players);
			PlaySpaceChatButton.InitializeButton();
            PlaySpaceSettingsButton.InitializeButton();
			
			this.RankingInfoUI.Initialize();

			GameOverView.InitializeView(players);
			// Sequence and Scenario games never initialize a history log.
			if (gameFormat != GameFormat.Sequence &&
				gameFormat != GameFormat.Scenario)
			{
				this.GameHistoryLog.InitializeLog(players, historySave);
			}
			this.EndGamePipTally.Initialize(players);
			// Only games with the background matchmaker chosen start it in its searching state.
			if (PlatformManager.Instance.BGMatchmakerSelected)
			{
				this.BackgroundMatchmaker.SetInitialSearchingState();
			}
			// Player pieces are shown in any non-sequence game, and in sequences only when the
			// sequence allows it.
			MobileUI.PopulatePlayers(players, !_playSpace.IsSequenceMode || _playSpace.SequenceManager.ShowDinoMeeple);
		}

		/// <summary>
		/// Reacts when there is an attempt to discard a fat tissue card.
		/// </summary>
		public void OnConfirmButtonClickForFoodCard()
		{
			// Does nothing unless a card has been dropped on the discard area and is waiting for
			// confirmation.
			if (DiscardDroppable.IsWaitingForConfirmation)
			{
				_playSpace.WorldSpaceUI.SetEndTurnButtonEnabled(false);
				// Input is locked and the bar shows the local name until everyone has played. If
				// proxies still owe a food card, the name is replaced by the waiting term.
				ShowLocalPlayerNameOnStatusBar();
				_playSpace.GetLocalPlayerCardContainer().SetEnabled(false);
				if (!EvoManager.Instance.EvoAPI.HaveProxyPlayersPlayedFoodCard())
				{
					SetStatusBarTerm(DISCARD_WAITING);
				}
				DiscardDroppable.OnConfirmation();
				_playSpace.TurnTimer.OnLocalPlayerTookTurn();
			}
		}

		/// <summary>
		/// Does universal action an action depending on the current phase when the player clicks the confirm button.
		/// </summary>
		public void OnConfirmPlayerAction(bool shouldDisableEndTurn = true)
		{
			IPlayer localPlayer = EvoManager.Instance.EvoAPI.GetLocalPlayer();
			// Nothing happens, not even the sound, when it isn't the local player's turn. Each
			// phase then decides what confirm means.
			if (EvoManager.Instance.EvoAPI.CanTakeTurn(localPlayer))
			{
				MasterAudio.PlaySoundAndForget(CONFIRM_BUTTON);
				_playSpace.TurnTimer.OnLocalPlayerTookTurn();
				switch (EvoManager.Instance.EvoAPI.ActivePhase)
				{
					case Phase.FOOD_CARD:
						{
							OnConfirmButtonClickForFoodCard();
							break;
						}
					case Phase.TRAIT_PLAY:
						{
							// Show pause menu button after player takes their turn.
							if (shouldDisableEndTurn)
							{
								_playSpace.WorldSpaceUI.SetEndTurnButtonEnabled(false);
							}
							_playSpace.SetShouldTimersStartOnPlayerTurn(false);
							_playSpace.WorldSpaceUI.SetUndoButtonEnabled(false);
							ShowLocalPlayerNameOnStatusBar();
							_playSpace.GetLocalPlayerBadgeContainer().SetNewSpeciesButtonsActive(false);
							_playSpace.GetLocalPlayerCardContainer().SetEnabled(false);
							EvoManager.Instance.EvoAPI.EndTraitsPlayTurn(localPlayer);
							break;
						}
					case Phase.FEEDING:
						{
							// In feeding, confirm completes a pending intelligence discard if
							// there is one. Otherwise it skips the feeding turn.
							if(DiscardDroppable.IsWaitingForConfirmation)
							{
								DiscardDroppable.OnConfirmation();
							}
							else
							{
								_playSpace.OnLocalPlayerTookFeedingAction(false);
								EvoManager.Instance.EvoAPI.SkipFeedingTurn(localPlayer);
							}
						
							break;
						}
				}
			}
		}

		/// <summary>
		/// Sets the discard area enabled/disabled.
		/// </summary>
		public void SetDiscardAreaEnabled(bool enable)
		{
			this.DiscardDroppable.gameObject.SetActive(enable);
		}

		/// <summary>
		/// Enables discard for carnivore or omnivore intelligence.
		/// </summary>
		public void EnableIntelligenceDiscard(bool highlightCards, PSSpecies attacker = null)
		{
			_playSpace.GetLocalPlayerCardContainer().SetEnabled(true);
			SetDiscardAreaEnabled(true);

			// Highlight cards.
			if (highlightCards)
			{
				_playSpace.SceneAnimator.EnqueueCardHighlighting(true);
				_playSpace.SceneAnimator.LightAnimator.HighlightObjectsAndAdjustLight(PlatformManager.Instance.AnimationSpeed);
			}

			// Highlight attacking carnivore.
			if (attacker != null)
			{
				_playSpace.WorldSpaceUI.SetCancelButtonEnabled(true);
				// The height change and highlight run only when no attacker is already active, so
				// re-enabling for a new attacker never stacks the lift.
				if (_intelligentAttacker == null)
				{
					attacker.SpeciesAnimator.CarnivoreAnimator.AdjustCarnivoreHeightForIntelligence(true);
					attacker.SpeciesView.TweenPropertyValueOnMaterial("_Highlighting", .6f, 1f);
				}
				_intelligentAttacker = attacker;
				_playSpace.SetFoodCardArrowLooping(true);
			}
			else if (EvoManager.Instance.EvoAPI.GetLocalPlayer().HasOnlyHungryIntelligentOmnivoresToFeed())
			{
				_playSpace.SetFoodCardArrowLooping(true);
			}
		}

		/// <summary>
		/// Disables discard for carnivore or omnivore intelligence.
		/// </summary>
		public void DisableIntelligenceDiscard(bool wasCanceled, bool completedCarnivoreIntelligence)
		{
			_playSpace.SceneAnimator.EnqueueCardHighlighting(false);
			_playSpace.SceneAnimator.LightAnimator.HighlightObjectsAndAdjustLight(PlatformManager.Instance.AnimationSpeed);
			_playSpace.GetLocalPlayerCardContainer().SetEnabled(false);
			_playSpace.WorldSpaceUI.SetEndTurnButtonEnabled(false);
			_playSpace.WorldSpaceUI.SetCancelButtonEnabled(false);
			SetDiscardAreaEnabled(false);
			ShowLocalPlayerNameOnStatusBar();
			_playSpace.IsIntelligenceActive = false;
			_playSpace.SetFoodCardArrowLooping(false);
			// Runs after IsIntelligenceActive is cleared, so the skip check sees intelligence as
			// finished.
			_playSpace.CheckSkipTurn(); //someone needs to skip turn if they didn't play intelligence;
			if (wasCanceled)
			{
				DiscardDroppable.OnCancel();
				IPlayer localPlayer = EvoManager.Instance.EvoAPI.GetLocalPlayer();
				// Cancelling returns to omnivore intelligence discard while hungry omnivores can
				// still use it.
				if(localPlayer.HasHungryOmnivoresWithAvailableIntelligenceFood())
				{
					DiscardDroppable.SetupMultipleCardDropForOmnivoreIntelligence(localPlayer.HasOnlyHungryIntelligentOmnivoresToFeed());
				}
			}
			if (_intelligentAttacker != null)
			{
				// A carnivore that completed its intelligence attack keeps its raised height. Only
				// a cancelled or unfinished one is lowered.
				if (!completedCarnivoreIntelligence)
				{
					_intelligentAttacker.SpeciesAnimator.CarnivoreAnimator.AdjustCarnivoreHeightForIntelligence(false);
				}
				_intelligentAttacker.SpeciesView.TweenPropertyValueOnMaterial("_Highlighting", 0, 1f);
				// Cleared so the next EnableIntelligenceDiscard with an attacker applies the lift
				// again.
				_intelligentAttacker = null;
			}
		}

		/// <summary>
		/// Sets the status bar text using a string and optionally can set a boolean indicating that it is a player name (to be changed at host drop).
		/// </summary>
		/// <param name="text">The String to use as text.</param>
		/// <param name="showingName">Boolean indicating whether to display a player name (to be changed at host drop).</param>
		public void SetStatusBarText(string text, bool showingName = false)
		{
			_statusBarShowingPlayerName = showingName;
			// Plain text always uses the default font size and box. Only the two terms below get
			// the overflow sizing.
			ResetStatusBarTextMeshToDefault();
			_statusBarObject.SetActive(true);
			StatusBarText.SetText(text);
		}

		/// <summary>
		/// Sets the status bar text using a localization terms and optionally sets a boolean indicating that it is a player name (to be changed at host drop).
		/// </summary>
		/// <param name="term">The localization term to use as text.</param>
		public void SetStatusBarTerm(string term)
		{
			_statusBarShowingPlayerName = false;
			// Sizing is applied before the term is set, so the new text lays out in the new box.
			AdjustStatusBarTextMeshForOverflow(term);
			_statusBarObject.SetActive(true);
			StatusBarLocalization.SetTerm(term);
		}

		/// <summary>
		/// Ajusts the status bar text to fit on the status bar if it overflows.
		/// </summary>
		/// <param name="term">The localization term to use as text.</param>
		private void AdjustStatusBarTextMeshForOverflow(string term)
		{
			// These two terms use font 5 instead of 6. The skip-omnivore term also widens the box
			// from 13 to 20 units.
			if (term == STATUS_CAN_SKIP_INTELLIGENCE_OMNIVORE)
			{
				StatusBarText.fontSize = 5f;
				StatusBarText.rectTransform.sizeDelta = new Vector2(20f, 1f);
			}
			else if (term == STATUS_HERBIVORE_INTELLIGENCE)
			{
				StatusBarText.fontSize = 5f;
				StatusBarText.rectTransform.sizeDelta = new Vector2(13f, 1f);
			}
			else
            {
				ResetStatusBarTextMeshToDefault();
            }
		}

		/// <summary>
		/// Resets the status bar text to the default values;
		/// </summary>
		private void ResetStatusBarTextMeshToDefault()
		{
			StatusBarText.fontSize = 6f;
			StatusBarText.rectTransform.sizeDelta = new Vector2(13f, 1f);
		}

		public void ShowLocalPlayerNameOnStatusBar()
		{
			_statusBarObject.SetActive(true);
			// Marks the text as a player name so StatusBarSetNameOnPlayerDrop can replace it.
			SetStatusBarText(EvoManager.Instance.EvoAPI.GetLocalPlayer().PlayerName.ToUpper(), true);
		}

		/// <summary>
		/// After a host drop, the name is rewritten only if the bar is showing a name and the new
		/// host is the local player.
		/// </summary>
		public void StatusBarSetNameOnPlayerDrop(IPlayer newHost)
		{
			if (_statusBarShowingPlayerName && newHost != null && newHost.IsLocalPlayer())
			{
				SetStatusBarText(newHost.PlayerName.ToUpper(), true);
			}
		}

		/// <summary>
		/// Initializes things in UI space for a sequence.
		/// </summary>
		public void InitializeSequence(SequenceStep initialStep)
		{
			// Skip this is not sequence mode.
			if (!_playSpace.IsSequenceMode)
			{
				return;
			}

			// Handle the intro.
			if (_playSpace.SequenceManager.HasIntroduction && _playSpace.SequenceManager.IsIntroVisible)
			{
				_isIntroVisible = true;

				// Initialize the intro.
				_sequenceIntro = Instantiate(Resources.Load<SequenceIntroUI>("ScriptedSequence/UI/SequenceIntro"));
				// Passing false keeps the prefab's local layout instead of its world position
				// under the aspect-ratio parent.
				_sequenceIntro.transform.SetParent(RatioController.transform, false);
				_sequenceIntro.Controller = _playSpace.SequenceManager;
				_sequenceIntro.InitializeUI();
			}

			// Handle the rest of the scripted sequence if it is scripted.
			if (_playSpace.IsScriptedSequence)
			{
				// Initialize the fade.
				_sequenceFade = Instantiate(Resources.Load<SequenceFadeUI>("ScriptedSequence/UI/SequenceFade"));
				_sequenceFade.transform.SetParent(RatioController.transform, false);
				_sequenceFade.InitializeUI();

				// Initialize the guide.
				_sequenceGuide = Instantiate(Resources.Load<SequenceGuideUI>("ScriptedSequence/UI/SequenceHost"));
				_sequenceGuide.transform.SetParent(RatioController.transform, false);
				_sequenceGuide.Controller = _playSpace.SequenceManager;
				_sequenceGuide.InitializeUI();

				_playSpace.WorldSpaceUI.InitializeSequence();
				// Passing true means the first step does not update the guide bubble.
				ShowNextSequenceStep(initialStep, true);
			}
		}

		/// <summary>
		/// Shows the next step in the sequence.
		/// </summary>
		/// <param name="nextStep">The step to show.</param>
		/// <param name="initial">Is the initial step of a scripted sequence?</param>
		public void ShowNextSequenceStep(SequenceStep nextStep, bool initial)
		{
			// Skip this is not sequence mode.
			if (!_playSpace.IsSequenceMode)
			{
				return;
			}

			// A step with a completion condition sets the confirm and undo buttons itself. Leaving
			// such a step in trait play hands them back based on user control.
			if (_playSpace.SequenceManager.DoesStepHaveCondition)
			{
				_playSpace.WorldSpaceUI.SetEndTurnButtonEnabled(nextStep.EnableConfirmButton);
				_playSpace.WorldSpaceUI.SetUndoButtonEnabled(nextStep.EnableUndoButton);
			}
			else if (EvoManager.Instance.EvoAPI.ActivePhase == Phase.TRAIT_PLAY && _playSpace.SequenceManager.DidLastStepHaveCondition)
			{
				_playSpace.WorldSpaceUI.SetEndTurnButtonEnabled(_playSpace.SequenceManager.DoesUserHaveControl);
				_playSpace.WorldSpaceUI.SetUndoButtonEnabled(_playSpace.SequenceManager.DoesUserHaveControl);
			}

			// Update bubble text.
			if (!initial)
			{
				_sequenceGuide.UpdateBubble(_playSpace.SequenceManager.CompleteText, _playSpace.SequenceManager.CurrentStep.ShownExpression, _playSpace.SequenceManager.DoesNextStepHaveCondition);
			}

			// Make the background transparent or non-blocking.
			if (_playSpace.SequenceManager.DoesUserHaveATapGate)
			{
				_sequenceFade.EnableFader();
			}
			else
			{
				_sequenceFade.DisableFader();
			}
		}

		/// <summary>
		/// Reacts when the next button is clicked on the centered guide.
		/// </summary>
		public void SequenceNextButtonClickedOnCenteredGuide()
		{
			_sequenceFade.DisableFader();
		}

		/// <summary>
		/// Shows the sequence failure condition.
		/// </summary>
		public void ShowSequenceFailure()
		{
			// Skip this is not sequence mode.
			if (!_playSpace.IsSequenceMode)
			{
				return;
			}

			// Turn input off.
			_playSpace.WorldSpaceUI.SetEndTurnButtonEnabled(false);
			_playSpace.WorldSpaceUI.SetUndoButtonEnabled(false);

			// Update bubble text.
			_sequenceGuide.UpdateBubble(_playSpace.SequenceManager.CompleteText, _playSpace.SequenceManager.CurrentStep.FailExpression, true);

			// Show background overlay.
			_sequenceFade.EnableFader();
		}

		/// <summary>
		/// Shows the next button.
		/// </summary>
		public void ShowSequenceNextButton()
		{
			_sequenceGuide.SetNextButtonEnabled(true);
		}

		/// <summary>
		/// Animates the card.
		/// </summary>
		/// <param name="trigger"></param>
		public void AnimateCard(string trigger)
		{
			_playSpace.WorldSpaceUI.AnimateCard(trigger);
		}

		/// <summary>
		/// Animates the telestrator arrow.
		/// </summary>
		public void AnimateTelestratorArrow(Vector2 anchorMin, Vector2 anchorMax, Vector3 position, Vector2 size, float rotation)
		{
			_playSpace.WorldSpaceUI.AnimateTelestratorArrow(anchorMin, anchorMax, position, size, rotation);
		}

		/// <summary>
		/// Animates the telestrator circle.
		/// </summary>
		public void AnimateTelestratorCircle(Vector2 anchorMin, Vector2 anchorMax, Vector3 position, Vector2 size)
		{
			_playSpace.WorldSpaceUI.AnimateTelestratorCircle(anchorMin, anchorMax, position, size);
		}

		/// <summary>
		/// Animates the telestrator cross out.
		/// </summary>
		public void AnimateTelestratorCrossOut(Vector2 anchorMin, Vector2 anchorMax, Vector3 position, Vector2 size)
		{
			_playSpace.WorldSpaceUI.AnimateTelestratorCrossOut(anchorMin, anchorMax, position, size);
		}

		/// <summary>
		/// Shows the tooltip.
		/// </summary>
		public void ShowTooltip(string term, Vector2 boxPosition, Vector2 arrowPosition, float arrowRotation)
		{
			_playSpace.WorldSpaceUI.ShowTooltip(term, boxPosition, arrowPosition, arrowRotation);
		}

		/// <summary>
		/// Resets the card.
		/// </summary>
		public void ResetCard()
		{
			_playSpace.WorldSpaceUI.ResetCard();
		}

		/// <summary>
		/// Resets the telestrator arrow.
		/// </summary>
		public void ResetTelestratorArrow()
		{
			_playSpace.WorldSpaceUI.ResetTelestratorArrow();
		}

		/// <summary>
		/// Resets the telestrator circle.
		/// </summary>
		public void ResetTelestratorCircle()
		{
			_playSpace.WorldSpaceUI.ResetTelestratorCircle();
		}

		/// <summary>
		/// Resets the telestrator cross out.
		/// </summary>
		public void ResetTelestratorCrossOut()
		{
			_playSpace.WorldSpaceUI.ResetTelestratorCrossOut();
		}

		/// <summary>
		/// Resets the tooltip.
		/// </summary>
		public void ResetTooltip()
		{
			_playSpace.WorldSpaceUI.ResetTooltip();
		}

		/// <summary>
		/// Shows the sequence completion condition.
		/// </summary>
		public void ShowSequenceCompletion()
		{
			_playSpace.WorldSpaceUI.ShowSequenceCompletion();

			// Update bubble text.
			_sequenceGuide.OnSequenceComplete();
		}

		/// <summary>
		/// Sets the tool tip on/off
		/// </summary>
		/// <param name="isEnabled">boolean true (show tooltip) or false(hide tooltip)</param>
		public void SetToolTipEnabled(bool isEnabled)
		{
			// While the override is set, requests to hide are ignored. Showing clears the
			// override.
			if (!isEnabled && OverrideDisableToolTip)
			{
				return;
			}
			if (!isEnabled )
			{
				// need to delay the turn off so animations can finish
				this.ToolTip.PlayToolTipOffAnimation();
			}
			else
			{
				OverrideDisableToolTip = false;
				this.ToolTip.gameObject.SetActive(isEnabled);
			}
		}

		/// <summary>
		/// Sets the tool tip's parameters with the given world position.
		/// </summary>
		/// <param name="worldPosition">World position.</param>
		public void SetToolTipDisplayParameters(Vector3 worldPosition, string localizeTerm, bool isTerm = true, bool drawOnOppositeX = false)
		{
			this.ToolTip.SetAnchoredPosition(worldPosition, CanvasRectTransform, drawOnOppositeX);
			if (isTerm)
			{
				this.ToolTip.SetLocalizeTerm(localizeTerm);
			}
			else
			{
				this.ToolTip.SetLocalizeText(localizeTerm);
			}
		}

		public bool OverrideDisableToolTip;
		public bool OverrideDisableToolTipHoveredOutOnce;

		private void Update()
		{
			// Does nothing before initialization or after an invitation was accepted, because the
			// scene is then leaving for the main menu.
			if (_playSpace == null || _invitationAccepted)
			{
				return;
			}
			#region Handle Invitations
			// Invitations are only offered in single-player games, and each new game ID opens the
			// dialog once.
			if (!_isMultiplayer && PlatformManager.Instance.CurrentInvitation != null && !PlatformManager.Instance.CurrentInvitation.GameID.Equals(_invitationID))
			{
				// Set the current invitation game ID to the new ID and show the dialog.
				_invitationID = PlatformManager.Instance.CurrentInvitation.GameID;
				InviteDialog.InitializeDialog();
			}
			else if (_invitationID != null && PlatformManager.Instance.InPrivateGame)
			{
				// Load again so next update you're not trying to load.
				_invitationAccepted = true;
				PlatformManager.Instance.LoadMainMenu();
			}
			#endregion
			#region Handle Animated Scripted Sequence Updates
			// Update scripted sequence things.
			if (_playSpace.IsSequenceMode && _playSpace.SequenceManager.HasIntroduction && _isIntroVisible)
			{
				if (_playSpace.SequenceManager.IsTyping)
				{
					_sequenceIntro.UpdateText(_playSpace.SequenceManager.CurrentText, _playSpace.SequenceManager.IntroductionHasCard, _playSpace.SequenceManager.IntroductionCard);
				}
				else if (_wasTyping)
				{
					_sequenceIntro.UpdateText(_playSpace.SequenceManager.CurrentText, _playSpace.SequenceManager.IntroductionHasCard, _playSpace.SequenceManager.IntroductionCard);
				}
				else if (!_playSpace.SequenceManager.IsIntroVisible && _isIntroVisible)
				{
					_isIntroVisible = false;
					_sequenceIntro.gameObject.SetActive(false);
				}
				_wasTyping = _playSpace.SequenceManager.IsTyping;
			}
			else if (_playSpace.IsScriptedSequence)
			{
				if (_playSpace.SequenceManager.IsTyping)
				{
					_sequenceGuide.UpdateText(_playSpace.SequenceManager.CurrentText);
				}
				else if (_wasTyping)
				{
					_sequenceGuide.UpdateText(_playSpace.SequenceManager.CurrentText);
					if (_playSpace.SequenceManager.HasTooltip)
					{
						ShowTooltip(_playSpace.SequenceManager.CurrentStep.TooltipText, _playSpace.SequenceManager.CurrentStep.TooltipBoxAnchoredPosition, _playSpace.SequenceManager.CurrentStep.TooltipArrowAnchoredPosition, _playSpace.SequenceManager.CurrentStep.TooltipArrowRotation);
					}
				}
				_wasTyping = _playSpace.SequenceManager.IsTyping;
			}
			#endregion
			#region Handle Multiplayer Disconnects
			// Update multiplayer things.
			if (_isMultiplayer && !_disconnectActive)
			{
				if (PlatformManager.Instance.LostConnection)
				{
					_disconnectActive = true;
					DisconnectText.SetTerm(DISCONNECT_NORMAL);
					DisconnectAlert.SetActive(true);
				}
				else if (PlatformManager.Instance.InactivityKick)
				{
					_disconnectActive = true;
					DisconnectText.SetTerm(DISCONNECT_INACTIVE);
					DisconnectAlert.SetActive(true);
					StartCoroutine(KickInactivePlayer());
				}
			}
			#endregion
        }
		private IEnumerator KickInactivePlayer()
		{
			// Gives the player 5 seconds to read the disconnect alert before leaving.
			yield return new WaitForSeconds(5f);
			PlatformManager.Instance.LoadMainMenu();
		}
	}
}
