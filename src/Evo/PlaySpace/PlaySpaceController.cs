using System.Collections.Generic;
using System.Linq;
using AI;
using Core.API;
using EvoSequence;
using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// The game scene's controller. Start makes the game from what PlatformManager holds (the AI
    /// roster in the save, or the selected sequence), hands it to EvoManager and the UI, and deals
    /// the first round, or puts down the saved game the player chose to resume; then it shows each
    /// phase and turn on the table, keeps the game in the save, lets the computer players take
    /// their turns one at a time in Update, and at the game's end applies the result and starts the
    /// final tally.
    /// </summary>
    public class PlaySpaceController : MonoBehaviour
    {
        public PlaySpaceUI UIController;
        public WorldSpaceUI WorldSpaceUI;
        public TurnTimer TurnTimer;
        public SceneAnimator SceneAnimator;
        public SequenceManager SequenceManager;
        public SpeciesAvatarManager SpeciesAvatars;
        public BadgeContainer[] BadgeContainers;
        public CardContainer[] CardContainers;
        public EvoArrow FoodCardArrow;
        /// <summary>
        /// Game seconds between two computer moves at animation speed 1.
        /// </summary>
        public float AITurnDelay = 0.5f;

        [HideInInspector]
        public bool IsIntelligenceActive;

        private const int LOCAL_PLAYER_INDEX = 0;
        private const string DEFAULT_PLAYER_NAME = "Player";

        private EvoApi _evoApi;
        private int _localPlayerIndex = LOCAL_PLAYER_INDEX;
        /// <summary>
        /// In a match, the PlayFab ids of its humans in their seats' order; null in a game of one.
        /// </summary>
        private List<string> _seatIDs;
        private int _movesPlayed;
        /// <summary>
        /// The moves relayed before this scene dealt the table (after a reload or a rejoin): all of
        /// them go back on it, this player's own too.
        /// </summary>
        private int _movesBefore;
        private bool _shouldTimersStartOnPlayerTurn = true;
        private bool _isFoodCardArrowLooping;
        private float _nextAITurnTime;
        private ISpecies _hunter;
        private ISpecies _prey;

        public bool IsSequenceMode { get; private set; }
        public bool IsScriptedSequence { get; private set; }
        public bool IsScenario { get; private set; }

        private void Start()
        {
            PlatformManager platform = PlatformManager.Instance;
            EvoManager manager = EvoManager.Instance;
            IsSequenceMode = platform.SelectedSequenceType == SequenceType.Tutorial;
            GameSnapshot saved = TakeSavedGame(platform);
            List<AIDifficulty> difficulties = new List<AIDifficulty>();
            List<AIPersonality> personalities = new List<AIPersonality>();
            int seed;
            if (IsSequenceMode)
            {
                SequenceManager.Initialize(platform.SelectedSequenceIndex, saved != null ? saved.Step : -1);
                IsScriptedSequence = SequenceManager.IsScripted;
                IsScenario = !IsScriptedSequence;
                seed = SequenceManager.Seed;
                foreach (int difficulty in SequenceManager.AIs)
                {
                    difficulties.Add((AIDifficulty)difficulty);
                    personalities.Add(AIPersonality.Balanced);
                }
            }
            else if (platform.IsInGame && platform.HasMatchStarted && platform.MatchSeats.Contains(platform.MyPlayFabID))
            {
                // Every client of the match seats its humans in the room's order, then the team's
                // AIs, and deals from the match's seed (the room must be reached for them).
                seed = platform.MatchSeed;
                _seatIDs = platform.MatchSeats;
                _localPlayerIndex = _seatIDs.IndexOf(platform.MyPlayFabID);
                difficulties = platform.MatchAIDifficulties;
                personalities = platform.MatchAIPersonalities;
            }
            else
            {
                seed = Random.Range(0, int.MaxValue);
                for (int i = 0; i < platform.AICount; i++)
                {
                    difficulties.Add(platform.GetAIDifficulty(i));
                    personalities.Add(platform.GetAIPersonality(i));
                }
            }
            if (saved != null)
            {
                difficulties = saved.Players.Skip(1).Select(player => player.Difficulty).ToList();
                personalities = saved.Players.Skip(1).Select(player => player.Personality).ToList();
            }

            GameFormat format = IsSequenceMode ? GameFormat.Sequence : (_seatIDs != null ? GameFormat.MP : GameFormat.SinglePlayer);
            _evoApi = new EvoApi(format, IsSequenceMode ? platform.SelectedSequenceIndex : -1, _localPlayerIndex, seed);
            manager.EvoAPI = _evoApi;
            manager.PlaySpaceController = this;
            manager.LocalPlayerIndex = _localPlayerIndex;
            manager.GameController = new GameController(_evoApi);

            List<PlayerState> players = new List<PlayerState>();
            if (_seatIDs != null)
            {
                AddMatchHumans(platform, seed, players);
            }
            else
            {
                string name = string.IsNullOrEmpty(platform.PlayerAlias) ? DEFAULT_PLAYER_NAME : platform.PlayerAlias;
                _evoApi.AddPlayer(new Player(LOCAL_PLAYER_INDEX, PlayerType.Local, OriginalPlayerType.Human, name, _evoApi));
                players.Add(new PlayerState { Name = name, Type = PlayerType.Local.ToString(), PlayerAvatar = platform.ProfilePicture, PlayerColor = platform.ProfileColor, Wins = platform.StatWinsTotal, Elo = platform.StatElo });
            }
            for (int i = 0; i < difficulties.Count; i++)
            {
                int seat = _evoApi.Players.Count;
                AIPlayer ai = new AIPlayer(seat, OriginalPlayerType.AI, difficulties[i], personalities[i], personalities[i] + " " + seat, true, _evoApi);
                ai.Controller = new AIController(seed + seat);
                _evoApi.AddPlayer(ai);
                players.Add(new PlayerState { Name = ai.PlayerName, Type = PlayerType.AI.ToString(), Difficulty = difficulties[i].ToString(), Personality = personalities[i].ToString() });
            }
            for (int i = 0; i < _evoApi.Players.Count; i++)
            {
                BadgeContainers[i].Initialize(_evoApi.Players[i], i == _localPlayerIndex);
                CardContainers[i].Initialize(_evoApi.Players[i]);
            }

            _evoApi.PhaseChanged += OnPhaseChanged;
            _evoApi.TurnChanged += OnTurnChanged;
            if (_seatIDs != null)
            {
                _evoApi.Moved += OnMoved;
                platform.EnableBackendGameEvents();
                _movesBefore = platform.GameMoves.Count;
            }
            UIController.InitializeUI(players, this, format, platform.IsInGame, saved != null ? saved.History : null);
            WorldSpaceUI.PlayerProgression.Initialize();
            SetFoodCardArrowLooping(false);
            if (IsSequenceMode)
            {
                UIController.InitializeSequence(SequenceManager.CurrentStep);
                // Without an introduction to close, the first step starts at once.
                if (IsScriptedSequence && !SequenceManager.IsIntroVisible)
                {
                    SequenceManager.CloseIntroduction();
                }
            }
            manager.IsGameInitialized = true;
            if (saved == null)
            {
                _evoApi.StartGame();
                if (_seatIDs != null)
                {
                    PlayMatchMoves(true);
                }
            }
            else
            {
                _evoApi.Restore(saved);
                ShowPhase();
                OnTurnChanged();
            }
        }

        /// <summary>
        /// The match's humans: this device's player local, the others proxies whose moves come
        /// from the match. A proxy is an AI seat hosted elsewhere, so that the AI can play on for a
        /// human who leaves.
        /// </summary>
        private void AddMatchHumans(PlatformManager platform, int seed, List<PlayerState> players)
        {
            List<string> ids = platform.MatchIDs;
            for (int i = 0; i < _seatIDs.Count; i++)
            {
                int matchIndex = ids.IndexOf(_seatIDs[i]);
                string name = matchIndex >= 0 && !string.IsNullOrEmpty(platform.MatchNames[matchIndex]) ? platform.MatchNames[matchIndex] : DEFAULT_PLAYER_NAME;
                Player player = i == _localPlayerIndex ? new Player(i, PlayerType.Local, OriginalPlayerType.Human, name, _evoApi)
                    : new AIPlayer(i, OriginalPlayerType.Human, AIDifficulty.Beginner, AIPersonality.Balanced, name, false, _evoApi) { PlayerType = PlayerType.Proxy, Controller = new AIController(seed + i) };
                _evoApi.AddPlayer(player);
                players.Add(new PlayerState { Name = name, Type = player.PlayerType.ToString(), PlayerAvatar = matchIndex >= 0 ? platform.MatchAvatars[matchIndex] : 0, PlayerColor = matchIndex >= 0 ? platform.MatchColors[matchIndex] : 0 });
            }
        }

        /// <summary>
        /// The local player's moves go to the match, but for those it relayed before.
        /// </summary>
        private void OnMoved(GameMove move)
        {
            if (move.Seat == _localPlayerIndex && _movesPlayed >= _movesBefore)
            {
                PlatformManager.Instance.SendGameMove(JsonUtility.ToJson(move));
            }
        }

        /// <summary>
        /// Puts the other humans' moves on the table in the order the match relayed them, each once
        /// the table has reached it. Catching up (a table dealt after moves were made), the
        /// computer players take their turns between them at once, so that the player meets the
        /// table as it stands.
        /// </summary>
        private void PlayMatchMoves(bool catchUp)
        {
            List<string> moves = PlatformManager.Instance.GameMoves;
            while (_movesPlayed < moves.Count)
            {
                GameMove move = JsonUtility.FromJson<GameMove>(moves[_movesPlayed]);
                if ((_movesPlayed >= _movesBefore && _evoApi.Players[move.Seat].PlayerType != PlayerType.Proxy) || _evoApi.ApplyMove(move))
                {
                    _movesPlayed++;
                }
                else if (!catchUp || !ReplaceLeftPlayers(moves) && !TakeAITurn())
                {
                    break;
                }
            }
            ReplaceLeftPlayers(moves);
        }

        /// <summary>
        /// A human no longer in the match (left or dropped) is played on by the AI after their last
        /// move. True when one was.
        /// </summary>
        private bool ReplaceLeftPlayers(List<string> moves)
        {
            bool replaced = false;
            List<string> inMatch = PlatformManager.Instance.MatchIDs;
            List<int> waiting = moves.Skip(_movesPlayed).Select(move => JsonUtility.FromJson<GameMove>(move).Seat).ToList();
            for (int i = 0; i < _seatIDs.Count; i++)
            {
                AIPlayer seat = _evoApi.Players[i] as AIPlayer;
                if (seat != null && seat.PlayerType == PlayerType.Proxy && !inMatch.Contains(_seatIDs[i]) && !waiting.Contains(i))
                {
                    seat.PlayerType = PlayerType.AI;
                    seat.IsHostedLocally = replaced = true;
                    UIController.EndGamePipTally.SetNameOnPlayerDrop(seat);
                }
            }
            return replaced;
        }

        /// <summary>
        /// The saved game when the player chose to resume it. The resume flags go off; turning off
        /// ReloadSavedSequence also clears the selected sequence, which the resumed one keeps.
        /// </summary>
        private GameSnapshot TakeSavedGame(PlatformManager platform)
        {
            string save = IsSequenceMode ? (platform.ReloadSavedSequence ? platform.SavedSequence : null) : (platform.ReloadSavedGame ? platform.SavedGame : null);
            platform.ReloadSavedGame = false;
            if (platform.ReloadSavedSequence)
            {
                int index = platform.SelectedSequenceIndex;
                platform.ReloadSavedSequence = false;
                platform.SelectedSequenceType = SequenceType.Tutorial;
                platform.SelectedSequenceIndex = index;
            }
            return string.IsNullOrEmpty(save) ? null : JsonUtility.FromJson<GameSnapshot>(save);
        }

        /// <summary>
        /// Keeps the game in the save after each phase and turn change, and clears it at the game's
        /// end; a game being left (no longer initialized) keeps its last save.
        /// </summary>
        private void SaveGame()
        {
            // A match is kept by the server, not in the save.
            if (!EvoManager.Instance.IsGameInitialized || _seatIDs != null)
            {
                return;
            }
            string json = null;
            if (_evoApi.ActivePhase != Phase.GAME_END)
            {
                GameSnapshot save = _evoApi.GetSnapshot();
                save.Step = SequenceManager.StepIndex;
                save.History = UIController.GameHistoryLog.History;
                json = JsonUtility.ToJson(save);
            }
            if (IsSequenceMode)
            {
                PlatformManager.Instance.SavedSequenceIndex = json != null ? SequenceManager.SequenceIndex : -1;
                PlatformManager.Instance.SavedSequence = json;
            }
            else
            {
                PlatformManager.Instance.SavedGame = json;
            }
        }

        private void Update()
        {
            if (_evoApi == null || _evoApi.IsSaveStateNull())
            {
                return;
            }
            if (_seatIDs != null)
            {
                PlayMatchMoves(false);
            }
            if (_isFoodCardArrowLooping)
            {
                FoodCardArrow.UpdateArrow(Camera.main.WorldToScreenPoint(UIController.DiscardDroppable.transform.position));
            }
            // The computer waits while a tap-gated sequence step is being read.
            if (_evoApi.ActivePhase == Phase.GAME_END || Time.time < _nextAITurnTime || (IsScriptedSequence && SequenceManager.DoesUserHaveATapGate))
            {
                return;
            }
            TakeAITurn();
        }

        /// <summary>
        /// The first computer player whose turn it is takes it; false when none can.
        /// </summary>
        private bool TakeAITurn()
        {
            foreach (IPlayer player in _evoApi.Players)
            {
                AIPlayer ai = player as AIPlayer;
                if (ai != null && ai.IsHostedLocally && _evoApi.CanTakeTurn(ai))
                {
                    _nextAITurnTime = Time.time + AITurnDelay / PlatformManager.Instance.AnimationSpeed;
                    ai.Controller.TakeTurn(_evoApi, ai);
                    return true;
                }
            }
            return false;
        }

        public CardContainer GetLocalPlayerCardContainer()
        {
            return CardContainers[_localPlayerIndex];
        }

        public BadgeContainer GetLocalPlayerBadgeContainer()
        {
            return BadgeContainers[_localPlayerIndex];
        }

        public void SetShouldTimersStartOnPlayerTurn(bool shouldStart)
        {
            _shouldTimersStartOnPlayerTurn = shouldStart;
        }

        /// <summary>
        /// Loops the arrow that shows where a card goes to be discarded.
        /// </summary>
        public void SetFoodCardArrowLooping(bool isLooping)
        {
            _isFoodCardArrowLooping = isLooping;
            FoodCardArrow.gameObject.SetActive(isLooping);
        }

        /// <summary>
        /// Before the local player's feeding action (feeding, intelligence or passing) reaches the
        /// rules: the turn's input is put away and the status bar shows the player's name.
        /// </summary>
        public void OnLocalPlayerTookFeedingAction(bool usedIntelligence)
        {
            TurnTimer.OnLocalPlayerTookTurn();
            WorldSpaceUI.SetEndTurnButtonEnabled(false);
            UIController.ShowLocalPlayerNameOnStatusBar();
            if (IsIntelligenceActive || usedIntelligence)
            {
                UIController.DisableIntelligenceDiscard(false, false);
            }
        }

        /// <summary>
        /// A click on a species badge in the local player's turn. In trait play it puts the card
        /// picked in the hand on the species. In feeding it feeds a plant eater from the watering
        /// hole, picks one of the player's carnivores to hunt with (offering intelligence when it
        /// opens targets), or, with a hunter picked, attacks the species.
        /// </summary>
        public void OnSpeciesClicked(PSSpecies badge)
        {
            IPlayer localPlayer = _evoApi.GetLocalPlayer();
            ISpecies species = badge.Species;
            if (!_evoApi.CanTakeTurn(localPlayer))
            {
                return;
            }
            if (_evoApi.ActivePhase == Phase.TRAIT_PLAY)
            {
                PlaySelectedCard(_evoApi.PlayTrait, species);
            }
            else if (species.Owner == localPlayer && species.HasFaceUpTrait(CardType.Carnivore))
            {
                _hunter = species;
                _prey = null;
                // Intelligence is offered when it opens targets the carnivore can't attack otherwise.
                if (_evoApi.GetTargets(species, true).Count > _evoApi.GetTargets(species, false).Count)
                {
                    IsIntelligenceActive = true;
                    UIController.EnableIntelligenceDiscard(true, badge);
                    UIController.DiscardDroppable.SetupForCarnivoreIntelligence();
                }
            }
            else if (_hunter != null && _evoApi.CanAttack(_hunter, species, false))
            {
                ISpecies hunter = _hunter;
                _hunter = null;
                OnLocalPlayerTookFeedingAction(false);
                _evoApi.Attack(localPlayer, hunter, species);
            }
            else if (_hunter != null && IsIntelligenceActive && _evoApi.CanAttack(_hunter, species, true))
            {
                _prey = species;
                if (UIController.DiscardDroppable.IsWaitingForConfirmation)
                {
                    UIController.DiscardDroppable.OnConfirmation();
                }
            }
            else if (species.Owner == localPlayer && _evoApi.CanEatFromWateringHole(species))
            {
                OnLocalPlayerTookFeedingAction(false);
                _evoApi.Feed(localPlayer, species);
            }
        }

        /// <summary>
        /// A click on a species' body-size gem in trait play: the card picked in the hand is
        /// discarded to raise the species' body size.
        /// </summary>
        public void OnBodySizeClicked(PSSpecies badge)
        {
            PlaySelectedCard(_evoApi.IncreaseBodySize, badge.Species);
        }

        /// <summary>
        /// A click on a species' population in trait play: the card picked in the hand is
        /// discarded to raise the species' population.
        /// </summary>
        public void OnPopulationClicked(PSSpecies badge)
        {
            PlaySelectedCard(_evoApi.IncreasePopulation, badge.Species);
        }

        /// <summary>
        /// Plays the card picked in the hand on the species; a play the rules take puts the card
        /// down and shows the table, one they refuse keeps the card picked.
        /// </summary>
        private void PlaySelectedCard(System.Func<IPlayer, Card, ISpecies, bool> play, ISpecies species)
        {
            CardContainer hand = GetLocalPlayerCardContainer();
            if (hand.SelectedCard != null && play(_evoApi.GetLocalPlayer(), hand.SelectedCard, species))
            {
                hand.SelectedCard = null;
                RefreshTable();
            }
        }

        /// <summary>
        /// The carnivore picked attacks the species picked, the card discarded for intelligence; it
        /// keeps its lift. False while no species is picked.
        /// </summary>
        public bool AttackWithIntelligence(Card discard)
        {
            if (_prey == null)
            {
                return false;
            }
            ISpecies hunter = _hunter, prey = _prey;
            _hunter = _prey = null;
            UIController.DisableIntelligenceDiscard(false, true);
            OnLocalPlayerTookFeedingAction(false);
            _evoApi.Attack(_evoApi.GetLocalPlayer(), hunter, prey, discard);
            return true;
        }

        /// <summary>
        /// Passes the local player's feeding turn when nothing is left that it could feed.
        /// </summary>
        public void CheckSkipTurn()
        {
            IPlayer localPlayer = _evoApi.GetLocalPlayer();
            if (_evoApi.ActivePhase == Phase.FEEDING && _evoApi.CanTakeTurn(localPlayer) && !IsIntelligenceActive && !_evoApi.CanFeed(localPlayer))
            {
                _evoApi.SkipFeedingTurn(localPlayer);
            }
        }

        private void OnPhaseChanged()
        {
            Phase phase = _evoApi.ActivePhase;
            UIController.GameHistoryLog.AddEntry(phase == Phase.FOOD_CARD ? "Round " + _evoApi.CurrentRound : phase.ToString());
            ShowPhase();
            if (IsScriptedSequence)
            {
                SequenceManager.OnPhaseChanged(phase);
            }
            SaveGame();
        }

        private void ShowPhase()
        {
            Phase phase = _evoApi.ActivePhase;
            RefreshTable();
            SceneAnimator.AnnouncePhase(phase, _evoApi.IsRoundLast());
            // The computer waits while the banner shows the new phase.
            _nextAITurnTime = Time.time + AITurnDelay / PlatformManager.Instance.AnimationSpeed;
            WorldSpaceUI.SetEndTurnButtonEnabled(false);
            GetLocalPlayerBadgeContainer().SetNewSpeciesButtonsActive(false);
            GetLocalPlayerCardContainer().SetEnabled(false);
            if (phase == Phase.FOOD_CARD)
            {
                _shouldTimersStartOnPlayerTurn = true;
                UIController.SetStatusBarTerm(_evoApi.IsRoundLast() ? PlaySpaceUI.STATUS_FOOD_CARD_LAST_ROUND : PlaySpaceUI.STATUS_FOOD_CARD_START);
                if (_evoApi.CanTakeTurn(_evoApi.GetLocalPlayer()))
                {
                    GetLocalPlayerCardContainer().SetEnabled(true);
                    UIController.SetDiscardAreaEnabled(true);
                    UIController.DiscardDroppable.SetupForFoodCard();
                    StartLocalTimer();
                }
            }
            else if (phase == Phase.GAME_END)
            {
                OnGameEnd();
            }
        }

        /// <summary>
        /// Shows whose turn it is; on the local player's it brings out the input of the phase.
        /// </summary>
        private void OnTurnChanged()
        {
            SaveGame();
            RefreshTable();
            IPlayer current = _evoApi.CurrentPlayer;
            if (current == null || !current.IsLocalPlayer())
            {
                return;
            }
            _shouldTimersStartOnPlayerTurn = true;
            StartLocalTimer();
            WorldSpaceUI.SetEndTurnButtonEnabled(true);
            if (_evoApi.ActivePhase == Phase.TRAIT_PLAY)
            {
                UIController.SetStatusBarTerm(PlaySpaceUI.STATUS_TRAIT_PLAY_START);
                GetLocalPlayerBadgeContainer().SetNewSpeciesButtonsActive(true);
                GetLocalPlayerCardContainer().SetEnabled(true);
            }
            else if (current.HasHungryOmnivoresWithAvailableIntelligenceFood())
            {
                IsIntelligenceActive = true;
                UIController.EnableIntelligenceDiscard(true);
                UIController.DiscardDroppable.SetupMultipleCardDropForOmnivoreIntelligence(current.HasOnlyHungryIntelligentOmnivoresToFeed());
            }
            else
            {
                UIController.SetStatusBarTerm(PlaySpaceUI.STATUS_SELECT_HERBIVORE);
            }
        }

        private void StartLocalTimer()
        {
            if (_shouldTimersStartOnPlayerTurn && _seatIDs != null && PlatformManager.Instance.IsInGame)
            {
                TurnTimer.StartTimer(PlatformManager.Instance.OptionTurnTime);
            }
        }

        private void RefreshTable()
        {
            for (int i = 0; i < _evoApi.Players.Count; i++)
            {
                BadgeContainers[i].Refresh();
                CardContainers[i].Refresh();
            }
            WorldSpaceUI.SetWateringHoleFood(_evoApi.WateringHoleFood);
        }

        /// <summary>
        /// In this order: rank progression (which records the creatures unlocked), the result of a
        /// single-player game (a scenario is one) to PlatformManager, then the final tally.
        /// </summary>
        private void OnGameEnd()
        {
            WorldSpaceUI.PlayerProgression.OnGameEndEvent();
            if (_evoApi.GetCurrentGameFormat() == GameFormat.SinglePlayer || IsScenario)
            {
                List<IPlayer> leaderboard = new List<IPlayer>();
                _evoApi.GetGameEndLeaderboard(leaderboard);
                IPlayer localPlayer = _evoApi.GetLocalPlayer();
                PlatformManager.Instance.OnRegisterSPGame(new GameResultState { Won = leaderboard[0] == localPlayer, Score = localPlayer.GetScore(), PlayerCount = _evoApi.Players.Count, Ranking = WorldSpaceUI.PlayerProgression.Ranking, Points = WorldSpaceUI.PlayerProgression.Points });
            }
            UIController.EndGamePipTally.EndGameTally(PlatformManager.Instance.AnimationSpeed);
        }
    }
}
