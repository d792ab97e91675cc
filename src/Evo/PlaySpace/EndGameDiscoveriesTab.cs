/*
 * Runs the end-of-game discoveries tab: it shows the player's rank card with the pips already
 * earned, then builds a DOTween sequence that flies gain and loss pips in from off screen and
 * tallies them onto the rank card. Whenever a rank fills or empties, it shuffles the two index
 * cards. Initialize must run first to read ranking and points from PlatformManager and to place
 * the existing pips. OnEndGameDiscoveriesTally then assembles the sequence. The builder methods
 * change shared counters (_ranking, _pointsShown, _rankProgressed, _totalRanksProgressed) while
 * the sequence is being built. Callbacks inside the sequence read and change _rankingShown and
 * _cardsFlipped only when they play, so the order in which sub-sequences are appended decides what
 * each card shows. After the tally it hands the final ranking and the number of ranks gained to
 * the creature creator UI.
 */
namespace Evo.PlaySpace
{
    using Core.API;
    using DarkTonic.MasterAudio;
    using DG.Tweening;
    using I2.Loc;
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Lower rank numbers are better here: a promotion decrements _ranking and a demotion
    /// increments it.
    /// </summary>
    public class EndGameDiscoveriesTab : MonoBehaviour
    {
        /// <summary>
        /// Both tab-click handlers forward to this tally, which coordinates the tabs.
        /// </summary>
        public EndGamePipTally EndGamePipTally;
        public Image TabImage;
        public Sprite LitSprite;
        public Sprite UnlitSprite;
        public Sprite HoverSprite;

        /// <summary>
        /// The two cards trade front and back places with each shuffle. These fields keep pointing
        /// at the same objects; only their anchored positions, rotations and sibling order change.
        /// </summary>
        public RectTransform CurrentIndexCard;
        public RectTransform NextIndexCard;
        /// <summary>
        /// One prefab instance is created per gain pip. Loss pips use the prefab on the next line,
        /// and both kinds are parented under a slot transform.
        /// </summary>
        public RectTransform DiscoveryGainPrefab;
        public RectTransform DiscoveryLostPrefab;
        /// <summary>
        /// For each discovery slot, child 0 is a highlight that is switched on when a pip lands
        /// there.
        /// </summary>
        public RectTransform OverallWinDiscovery;
        public RectTransform MultiplayerADayDiscovery;
        public RectTransform WinStreakDiscovery;
        /// <summary>
        /// Indexed by the number of humans beaten or lost to, so each list needs at least as many
        /// entries as that count can reach.
        /// </summary>
        public List<RectTransform> WinToHumanDiscovery;
        public List<RectTransform> LoseToHumanDiscovery;
        /// <summary>
        /// Four slots, indexed by _pointsShown, on the front card.
        /// </summary>
        public List<RectTransform> CurrentRankDiscovery;
        public List<RectTransform> NextRankDiscovery;
        public RectTransform GuidePopUpBox;
        public List<Sprite> IndexCardsSprites = new List<Sprite>();

        public Image CurrentIndexCardImage;
        public Image NextIndexCardImage;
        public Image CurrentSpeciesAvatar;
        public Image NextSpeciesAvatar;
        public Image GuidePopUpBoxSpeciesAvatar;

        public ColorAvatar PlayerAvatar;
        public TextMeshProUGUI CurrentRankTitle;
        public TextMeshProUGUI NextRankTitle;
        public TextMeshProUGUI PlayerName;
        public TextMeshProUGUI InfoWins;
        public TextMeshProUGUI InfoElo;
        public TextMeshProUGUI GuidePopUpText;
        public TextMeshProUGUI NextDiscoveryText;
        public RectTransform DiscoveryMask;

        [HideInInspector]
        public bool IsSelected = false;

        /// <summary>
        /// Besides naming a scale, this is the base fly-in duration in seconds (0.75) that
        /// DiscoveryPipsSpawnAndTweenToNewDiscoveries divides by the speed multiplier.
        /// </summary>
        private const float DISCOVERY_LARGE_SCALE = 0.75f;
        private const float DISCOVERY_NORMAL_SCALE = 0.4f;
        /// <summary>
        /// New pips start this far to the left of their slot in local space, then tween to local
        /// zero.
        /// </summary>
        private const float DISCOVERY_PIP_START_X_POSITION = -2500f;
        /// <summary>
        /// Mask height used when the player's ranking means points cannot be lost; it crops the
        /// lose row out of view.
        /// </summary>
        private const float NO_LOSE_Y = 340f;
        /// <summary>
        /// Caps the promote sound suffix, so sounds run from "Promote 1" to "Promote 5".
        /// </summary>
        private const int MAX_PROMOTE = 5;
        public const string RANKING_ADDRESS = "https://ranking-guide.example/blog/658";

        private Vector3 SCALE_PULSE = new Vector3(1.25f, 1.25f, 1.25f);
        private Vector3 SCALE_GROW = new Vector3(3f, 3f, 3f);
        /// <summary>
        /// 1.5 × 1.25 = 1.875 on each axis; this is the size a pip settles at in its rank slot.
        /// </summary>
        private Vector3 SCALE_APPLY = new Vector3(1.5f * 1.25f, 1.5f * 1.25f, 1.5f * 1.25f);
        private Vector2 FRONT_CARD_POSITION = new Vector2(260f, -66f);
        private Vector2 BACK_CARD_POSITION = new Vector2(280f, -86f);
        private Vector2 TOP_CARD_POSITION = new Vector2(270f, 120f);
        private Vector2 BOTTOM_CARD_POSITION = new Vector2(260f, -180f);
        private Vector3 FRONT_ROTATION = Vector3.zero;
        private Vector3 BACK_ROTATION = new Vector3(0f, 0f, -3);
        private Vector3 TRANSITION_ROTATION = new Vector3(0f, 0f, -1.5f);
        /// <summary>
        /// World-space Y that a pip dips to before rising into its slot.
        /// </summary>
        private float DIP_Y = -2.5f;

        /// <summary>
        /// Gain pips, in the same order as the positions that GetListOfNewGainedDiscoveryPositions
        /// collects.
        /// </summary>
        private List<RectTransform> _newDiscoveries = new List<RectTransform>();
        /// <summary>
        /// Loss pips, consumed in order by the subtraction steps through their pipIndex.
        /// </summary>
        private List<RectTransform> _lostDiscoveries = new List<RectTransform>();
        /// <summary>
        /// Four entries, one per rank slot, holding the pip that currently fills that slot (null
        /// when the slot is empty).
        /// </summary>
        private List<RectTransform> _currentDiscoveries = new List<RectTransform>();

        /// <summary>
        /// Updated while the sequence is built, so once building ends it holds the ranking after
        /// the whole tally.
        /// </summary>
        private int _ranking;
        private int _points;
        /// <summary>
        /// Follows the animation instead: it is decremented inside callbacks as each promotion
        /// actually plays.
        /// </summary>
        private int _rankingShown;
        /// <summary>
        /// Index of the next free rank slot (0–3), advanced as each addition step is built.
        /// </summary>
        private int _pointsShown;
        private int _totalRanksProgressed;
        /// <summary>
        /// Flips with every promotion at build time. It chooses which slot list receives pips and
        /// which card shuffles forward.
        /// </summary>
        private bool _rankProgressed = false;
        /// <summary>
        /// Flips at the end of each played promotion. It tells which card's title, avatar and slots
        /// belong to the rank being revealed.
        /// </summary>
        private bool _cardsFlipped = false;
        /// <summary>
        /// Counts the promote sounds played so far, so the pitch step rises with each pip.
        /// </summary>
        private int _promoteCount = 0;

        private const string TERM_RANK_CONGRATS = "Rank_Congrats";
        private const string TERM_RANK = "Rank_";
        private const string TERM_RANK_PROMOTED = "Rank_Promoted";
        private const string TERM_AI_EXPERT = "AI_Expert";
        private const string TERM_AI_HARD = "AI_Hard";
        private const string TERM_AI_MEDIUM = "AI_Medium";
        private const string TERM_AI_EASY = "AI_Easy";
        private const string TERM_RANK_BEAT = "Rank_Beat";
        private const string WORD_OR = "Word_Or";
        private const string WORD_AI = "Word_AI";
        private const string TERM_RANK_MULTIPLAYER = "Rank_Multiplayer";
        private const string TERM_RANK_ENDGAME = "Rank_EndGame_";
        private const string TERM_RANK_RANK = "Rank_Rank";
        private const string SFX_PIP = "Progression Pip";
        private const string SFX_PROMOTE = "Promote";
        private const string SFX_DEMOTE = "Demote";
        private const string SFX_SHUFFLE = "Progression Shuffle";
        private const string SFX_STATUS = "Progression Status";

        private Vector3 _nextAvatarLocalPos;
        private PlayerProgressionData _playerProgressionData;

        #region Main
        private void Awake()
        {
            // Captured before any tween moves the avatar, so GuideBoxSequence always returns
            // avatars to this original spot.
            _nextAvatarLocalPos = NextSpeciesAvatar.rectTransform.localPosition;
        }

        /// <summary>
        /// Sets ending discoveries
        /// </summary>
        /// <param name="player"></param>
        public void Initialize(PlayerState player)
        {
            // Both values start out equal to their shown copies; from here on they diverge as
            // building runs ahead of playback.
            _ranking = PlatformManager.Instance.StatRanking;
            _points = PlatformManager.Instance.StatPoints;
            _rankingShown = _ranking;
            _pointsShown = _points;

            // if no lose scenario
            if (_ranking > PlatformManager.Instance.MaxRankingLose)
            {
                // When the ranking is above MaxRankingLose, losses cannot take effect, so the lose
                // row is hidden.
                DiscoveryMask.sizeDelta = new Vector2(DiscoveryMask.sizeDelta.x, NO_LOSE_Y);
            }

            // initialize 4 current rank discoveries
            for(int i = 0; i < 4; i++)
            {
                // Four placeholders allow slots to be assigned by index later instead of being
                // appended.
                _currentDiscoveries.Add(null);
            }

            // initialize pips to match the current rank
            for(int i = 0; i < _points; i++)
            {
                // With 2 points, slots 0 and 1 each receive a filled pip parented to the slot. The
                // position argument is replaced with local zero just below.
                RectTransform discovery = Instantiate(DiscoveryGainPrefab, CurrentRankDiscovery[i].anchoredPosition3D, DiscoveryGainPrefab.rotation, CurrentRankDiscovery[i]);
                discovery.localScale = new Vector3(1f, 1f, 1f);
                discovery.localPosition = Vector3.zero;
                _currentDiscoveries[i] = discovery;
            }

            // set rank information, cards, etc.
            SetCurrentIndexCardBasedOnRank();
            // The requirement text describes how to earn the next pip at this ranking.
            SetNextDiscoveryRequirementText(_ranking);

            // Rank 1 has its own avatar; every other rank maps to MaxRankingTotal − ranking. For
            // example, with a total of 25, ranking 24 gives avatar 1.
            int avatar = _ranking == 1 ? PlatformManager.Instance.Rank1Avatar : PlatformManager.Instance.MaxRankingTotal - _ranking;
            CurrentSpeciesAvatar.sprite = EvoManager.Instance.PlaySpaceController.SpeciesAvatars.GetAvatarSprite(avatar, AvatarType.Omnivore, 0);

            PlayerAvatarManager playerAvatarManager = EvoManager.Instance.PlaySpaceController.WorldSpaceUI.PlayerAvatarManager;
            Sprite playerAvatarSprite = playerAvatarManager.GetAvatarSprite(player.PlayerAvatar);
            Color primaryColor = playerAvatarManager.GetPrimaryColor(player.PlayerColor);
            Color secondaryColor = playerAvatarManager.GetSecondaryColor(player.PlayerColor);

            PlayerName.text = player.Name;
            PlayerAvatar.Initialize();
            PlayerAvatar.SetAvatar(playerAvatarSprite, primaryColor, secondaryColor);
            InfoWins.SetText(player.Wins.ToString());
            InfoElo.SetText(player.Elo.ToString());
        }
        #endregion
        #region Misc Methods
        public void OnPipSFX() { MasterAudio.PlaySoundAndForget(SFX_PIP); }

        public void OnPromoteSFX()
        {
            if (_promoteCount < MAX_PROMOTE)
            {
                _promoteCount++;
            }
            // The counter stops at MAX_PROMOTE, so the first promote plays "Promote 1" and the
            // sixth and later play "Promote 5".
            MasterAudio.PlaySoundAndForget(SFX_PROMOTE + " " + _promoteCount);
        }

        public void OnDemoteSFX() { MasterAudio.PlaySoundAndForget(SFX_DEMOTE); }
        public void OnShuffleSFX() { MasterAudio.PlaySoundAndForget(SFX_SHUFFLE); }
        public void OnStatusSFX() { MasterAudio.PlaySoundAndForget(SFX_STATUS); }

        /// <summary>
        /// Remove the visuals / active state
        /// </summary>
        public void OnDeselectTab()
        {
            IsSelected = false;
            TabImage.sprite = UnlitSprite;
        }

        /// <summary>
        /// Showcase the current discoveries gained
        /// </summary>
        public void OnButtonClick()
        {
            // This overload leaves the tab sprite unchanged; the overload below also lights the
            // tab.
            IsSelected = true;
            EndGamePipTally.OnDiscoveriesTabClick();
        }

        /// <summary>
        /// Showcase the current discoveries gained (override for auto switching tab)
        /// </summary>
        public void OnButtonClick(bool isAutoSwitch)
        {
            IsSelected = true;
            TabImage.sprite = LitSprite;
            EndGamePipTally.OnDiscoveriesTabClick();
        }

        /// <summary>
        /// Go to the blog regarding ranking system
        /// </summary>
        public void OnInformationClick()
        {
            // Opens the ranking guide page in the system browser.
            Application.OpenURL(RANKING_ADDRESS);
        }

        /// <summary>
        /// Runs the sequence for showing / tally discoveries
        /// </summary>
        public Sequence OnEndGameDiscoveriesTally(float speedMultiplier)
        {
            // Pause between the fly-in and the tally; a speed multiplier of 2 gives 0.25 s.
            float delay = 0.5f / speedMultiplier;
            // Cached so the private builders and GetListOfNewGainedDiscoveryPositions read the
            // same data.
            _playerProgressionData = EvoManager.Instance.PlaySpaceController.WorldSpaceUI.PlayerProgression.PlayerProgressionData;

            CreatureCreatorUI creatureCreatorUI = EvoManager.Instance.PlaySpaceController.UIController.CreatureCreatorUI;

            bool hasUnregisteredUnlocks = creatureCreatorUI.HasUnregisteredUnlocks();
            bool hasProgression = PlayerHasProgression();

            // Returns null when there is neither progression nor an unlock to show, so callers
            // must check before playing or appending the result.
            if (!hasProgression && !hasUnregisteredUnlocks) return null;

            // animate discovery sequeunce
            Sequence discoverySequence = DOTween.Sequence();

            if (hasProgression)
            {
                // The fly-in must be built before the tally, because the tally reads the pip lists
                // it fills.
                discoverySequence.Append(DiscoveryPipsSpawnAndTweenToNewDiscoveries(speedMultiplier));
                discoverySequence.AppendInterval(delay);
                discoverySequence.Append(DiscoveryPipsTallySequence(speedMultiplier));
            }

            // unlock sequence
            if (creatureCreatorUI.HasUnregisteredUnlocks() || creatureCreatorUI.HasUnregisteredSightings())
            {
                // The creature creator panel is turned on only when it has unlocks or sightings to
                // show.
                discoverySequence.AppendCallback(() =>
                {
                    creatureCreatorUI.gameObject.SetActive(true);
                });
            }

            // This callback runs after the tally has been built, so _ranking and
            // _totalRanksProgressed already hold their final values when it reads them.
            discoverySequence.AppendCallback(() =>
            {
                // the way unlocks are depenedent on progression needing this ugly args, bc creature unlocks are determined
                // at the marathon or tournamentscreen. We know that the player progressed ranks, use the ranking and rank progressed counter
                creatureCreatorUI.ShowUnlockedCreatures(speedMultiplier, _ranking, _totalRanksProgressed);
            });

            return discoverySequence;
        }

        /// <summary>
        /// Checks if player has progression
        /// </summary>
        /// <returns></returns>
        public bool PlayerHasProgression()
        {
            //get player progression data and get the ranking bc ranking is not set by the time creature ui looks for discoveries
            _playerProgressionData = EvoManager.Instance.PlaySpaceController.WorldSpaceUI.PlayerProgression.PlayerProgressionData;

            // No tally is shown without data, without any gain or loss, or at ranking 1.
            return _playerProgressionData != null && !_playerProgressionData.NoDiscoveryLossOrGain() && _ranking > 1;
        }
        #endregion
        #region Discovery Sequences
        /// <summary>
        /// Sequence for discoveries being added to the list
        /// </summary>
        /// <returns></returns>
        private Sequence DiscoveryPipsSpawnAndTweenToNewDiscoveries(float speedMultiplier)
        {
            // With speed 1, each pip takes 0.75 s to fly in.
            float moveTime = DISCOVERY_LARGE_SCALE / speedMultiplier;
            int discoveryListCounter = 0; // total discoveries do not have a 1:1 with _newDiscoveries, we need a counter to place each discovery Pip into its current location

            Sequence appendSequence = DOTween.Sequence();

            // check discoveries and spawn a gain Pip, move it to the top of the list, and keep a list of them (to do pip tally)
            if (_playerProgressionData.OverallWinDiscovery > 0)
            {
                // The prefab is a Pip of semi transparent color called 'Gain'
                AddDiscoveryPipToList(DiscoveryGainPrefab, OverallWinDiscovery, _newDiscoveries);

                // Animate up to transparent discovery pip
                Sequence pipSequence = DOTween.Sequence();
                // The newest pip is always the last list entry, because AddDiscoveryPipToList has
                // just appended it.
                pipSequence.Append(_newDiscoveries[_newDiscoveries.Count - 1].DOLocalMove(Vector3.zero, moveTime));
                pipSequence.AppendCallback(OnPipSFX);
                pipSequence.Append(_newDiscoveries[_newDiscoveries.Count - 1].DOScale(SCALE_PULSE, 0.25f));
                pipSequence.Append(_newDiscoveries[_newDiscoveries.Count - 1].DOScale(Vector3.one, 0.25f));
                // The slot highlight turns on only after the pip has landed and pulsed.
                pipSequence.AppendCallback(() => { OverallWinDiscovery.GetChild(0).gameObject.SetActive(true); });

                // Insert when playing
                appendSequence.Insert(discoveryListCounter++ * moveTime * 0.5f, pipSequence);
            }

            // Same fly-in, pulse and highlight pattern as the overall-win pip, for the
            // multiplayer-a-day slot.
            if (_playerProgressionData.MultiplayerADayDiscovery > 0)
            {
                AddDiscoveryPipToList(DiscoveryGainPrefab, MultiplayerADayDiscovery, _newDiscoveries);

                Sequence pipSequence = DOTween.Sequence();
                pipSequence.Append(_newDiscoveries[_newDiscoveries.Count - 1].DOLocalMove(Vector3.zero, moveTime));
                pipSequence.AppendCallback(OnPipSFX);
                pipSequence.Append(_newDiscoveries[_newDiscoveries.Count - 1].DOScale(SCALE_PULSE, 0.25f));
                pipSequence.Append(_newDiscoveries[_newDiscoveries.Count - 1].DOScale(Vector3.one, 0.25f));
                pipSequence.AppendCallback(() => { MultiplayerADayDiscovery.GetChild(0).gameObject.SetActive(true); });

                // Insert when playing
                appendSequence.Insert(discoveryListCounter++ * moveTime * 0.5f, pipSequence);
            }

            // Same pattern again for the same-day win streak slot.
            if (_playerProgressionData.SameDayWinStreakDiscovery > 0)
            {
                AddDiscoveryPipToList(DiscoveryGainPrefab, WinStreakDiscovery, _newDiscoveries);

                Sequence pipSequence = DOTween.Sequence();
                pipSequence.Append(_newDiscoveries[_newDiscoveries.Count - 1].DOLocalMove(Vector3.zero, moveTime));
                pipSequence.AppendCallback(OnPipSFX);
                pipSequence.Append(_newDiscoveries[_newDiscoveries.Count - 1].DOScale(SCALE_PULSE, 0.25f));
                pipSequence.Append(_newDiscoveries[_newDiscoveries.Count - 1].DOScale(Vector3.one, 0.25f));
                pipSequence.AppendCallback(() => { WinStreakDiscovery.GetChild(0).gameObject.SetActive(true); });

                // Insert when playing
                appendSequence.Insert(discoveryListCounter++ * moveTime * 0.5f, pipSequence);
            }

            if (_playerProgressionData.BeatAHumanDiscovery > 0)
            {
                // One pip for each human beaten, placed in WinToHumanDiscovery in order. Only the
                // first three slots get a highlight callback.
                for (int i = 0; i < _playerProgressionData.BeatAHumanDiscovery; i++)
                {
                    AddDiscoveryPipToList(DiscoveryGainPrefab, WinToHumanDiscovery[i], _newDiscoveries);

                    Sequence pipSequence = DOTween.Sequence();
                    pipSequence.Append(_newDiscoveries[_newDiscoveries.Count - 1].DOLocalMove(Vector3.zero, moveTime));
                    pipSequence.AppendCallback(OnPipSFX);
                    pipSequence.Append(_newDiscoveries[_newDiscoveries.Count - 1].DOScale(SCALE_PULSE, 0.25f));
                    pipSequence.Append(_newDiscoveries[_newDiscoveries.Count - 1].DOScale(Vector3.one, 0.25f));

                    // This looks dirty, there are circular references + this class is bad... it deals with highlighting specific progressions in the WinToHumanDiscovery list
                    if (i == 0) { pipSequence.AppendCallback(() => { WinToHumanDiscovery[0].GetChild(0).gameObject.SetActive(true); }); }
                    else if (i == 1) { pipSequence.AppendCallback(() => { WinToHumanDiscovery[1].GetChild(0).gameObject.SetActive(true); }); }
                    else if (i == 2) { pipSequence.AppendCallback(() => { WinToHumanDiscovery[2].GetChild(0).gameObject.SetActive(true); }); }

                    // Insert when playing
                    appendSequence.Insert(discoveryListCounter++ * moveTime * 0.5f, pipSequence);
                }
            }

            if (_playerProgressionData.LoseToAHumanDiscovery > 0)
            {
                for (int i = 0; i < _playerProgressionData.LoseToAHumanDiscovery; i++)
                {
                    // Loss pips are added to _lostDiscoveries, so they never count toward the
                    // additions in the tally.
                    AddDiscoveryPipToList(DiscoveryLostPrefab, LoseToHumanDiscovery[i], _lostDiscoveries);

                    Sequence pipSequence = DOTween.Sequence();
                    pipSequence.Append(_lostDiscoveries[_lostDiscoveries.Count - 1].DOLocalMove(Vector3.zero, moveTime));
                    pipSequence.AppendCallback(OnPipSFX);
                    pipSequence.Append(_lostDiscoveries[_lostDiscoveries.Count - 1].DOScale(SCALE_PULSE, 0.25f));
                    pipSequence.Append(_lostDiscoveries[_lostDiscoveries.Count - 1].DOScale(Vector3.one, 0.25f));

                    // This looks dirty, there are circular references + this class is bad... it deals with highlighting specific progressions in the LoseToHumanDiscovery list
                    if (i == 0) { pipSequence.AppendCallback(() => { LoseToHumanDiscovery[0].GetChild(0).gameObject.SetActive(true); }); }
                    else if (i == 1) { pipSequence.AppendCallback(() => { LoseToHumanDiscovery[1].GetChild(0).gameObject.SetActive(true); }); }
                    else if (i == 2) { pipSequence.AppendCallback(() => { LoseToHumanDiscovery[2].GetChild(0).gameObject.SetActive(true); }); }

                    // Insert when playing
                    appendSequence.Insert(discoveryListCounter++ * moveTime * 0.5f, pipSequence);
                }
            }

            // The fly-in ends only when the last staggered pip finishes.
            return appendSequence;
        }

        /// <summary>
        /// Really ugly code for instantiating pips (and keeping them in a list)
        /// </summary>
        /// <param name="prefab"></param>
        /// <param name="parent"></param>
        /// <param name="list"></param>
        private void AddDiscoveryPipToList(RectTransform prefab, RectTransform parent, List<RectTransform> list)
        {
            // Instantiating under the parent keeps the pip moving with its slot. Its local
            // position is then pushed off screen, ready for the tween to local zero.
            list.Add(Instantiate(prefab, parent));

            list[list.Count - 1].localPosition = new Vector3(DISCOVERY_PIP_START_X_POSITION, 0f, 0f);
            list[list.Count - 1].localScale = new Vector3(1f, 1f, 1f);
        }

        /// <summary>
        /// Sequence for pip stacking
        /// Case 1) Losing ranks before gaining
        /// Case 2) Gaining ranks before losing
        /// Case 3) Losing ranks without gaining
        /// </summary>
        private Sequence DiscoveryPipsTallySequence(float speedMultiplier)
        {
            float moveTime = 0.5f / speedMultiplier;
            Sequence pipSequence = DOTween.Sequence();
            // Read again from the player progression component rather than from the cached field;
            // both refer to the same source.
            PlayerProgressionData playerProgressionData = EvoManager.Instance.PlaySpaceController.WorldSpaceUI.PlayerProgression.PlayerProgressionData;
            int lostDiscoveryCounter = 0;

            int pipToTransferIndex = 0; // the counter for transferring discoveries (Case 2) 

            // Get a list of positions we can use to tween to when we are subtracting pips
            List<Vector3> newDiscoveryPositionList = new List<Vector3>();
            // The positions come out in the same order as the gain pips in _newDiscoveries,
            // because both use the same checks in the same order. That lets index i pair a gain
            // pip with its own slot position.
            GetListOfNewGainedDiscoveryPositions(newDiscoveryPositionList);

            // Loses before gaining, progress
            // Discoveries that need to be removed across all discoveries
            if (playerProgressionData.LoseToAHumanDiscovery > 0 && _newDiscoveries.Count > 0)
            {
                // Losses first cancel gains. With 3 gains and 1 loss, loss pip 0 flies onto gain
                // pip 0 and both disappear, and gains 1 and 2 are tallied. With 1 gain and 3
                // losses, one pair cancels, nothing is tallied, and 2 losses fall on the current
                // rank.
                int difference = Mathf.Min(playerProgressionData.LoseToAHumanDiscovery, _newDiscoveries.Count);
                lostDiscoveryCounter += difference;
                pipToTransferIndex += difference;

                // We have new discoveries to subtract at all
                for (int i = 0; i < difference; i++)
                {
                    // If we have enough new destinations to move to...
                    pipSequence.Append(PipToCurrentRankSubtractionSequence(_lostDiscoveries, _newDiscoveries[i], i, newDiscoveryPositionList[i], speedMultiplier, i, false));
                }
            }

            // Then we need to add the discoveries
            // Add to current discoveries
            // Have to make sure this counter is set over because we need to take out the lost discoveries index
            for (int i = pipToTransferIndex; i < _newDiscoveries.Count; i++)
            {
                // Begins after the cancelled gains, so each surviving gain pip fills one rank
                // slot.
                pipSequence.Append(PipToCurrentRankAdditionSequence(_newDiscoveries, speedMultiplier, i));
            }

            // Then just loses for the rest of the discoveries
            if (playerProgressionData.LoseToAHumanDiscovery > 0 && lostDiscoveryCounter < playerProgressionData.LoseToAHumanDiscovery)
            {
                // _pointsShown has already been advanced by the additions built above, so this is
                // the last filled slot once they play.
                int currentIndex = _pointsShown - 1; // starting from current points ONLY because this comes after adding new discoveries

                for (int i = lostDiscoveryCounter; i < playerProgressionData.LoseToAHumanDiscovery; i++)
                {
                    if (currentIndex < 0)
                    {
                        // Get more discoveries to subtract
                        // If we have empty space, demote by one rank, and subtract
                        if (_ranking < PlatformManager.Instance.MaxRankingLose)
                        {
                            // After a demotion the refilled card is taken apart from its last
                            // slot, for example index 3 when PointsToRank is 4.
                            currentIndex = PlatformManager.Instance.PointsToRank - 1;

                            // Demote rank. Leaving at this point will flip the rank and subtract the pips
                            pipSequence.Append(FlipIndexCardsOnRegression(speedMultiplier));
                        }
                        else // else we fulfilled all the discoveries we should lose
                        {
                            // Remaining losses are dropped once no further demotion is allowed.
                            break;
                        }
                    }
                    // The tween targets the slot's world position. The pip to hide is looked up
                    // again when the callback runs, so a pip placed by a regression refill is the
                    // one removed.
                    pipSequence.Append(PipToCurrentRankSubtractionSequence(_lostDiscoveries, _currentDiscoveries[currentIndex], currentIndex, CurrentRankDiscovery[currentIndex].position, speedMultiplier, i, true));
                    currentIndex--;
                }
            }

            return pipSequence;
        }

        /// <summary>
        /// Sequence for adding _newDiscoveries Pip's to the discoveries gained
        /// </summary>
        private Sequence PipToCurrentRankAdditionSequence(List<RectTransform> list, float speedMultiplier, int pipIndex)
        {
            Sequence discoverySequence = DOTween.Sequence();
            float time = 0.5f / speedMultiplier;

            // Y dips and then rises into the slot while the scale grows and then settles, which
            // produces an arc.
            discoverySequence.Append(list[pipIndex].DOMoveY(DIP_Y, time / 2f));
            discoverySequence.Join(list[pipIndex].DOScale(SCALE_GROW, time / 2f));
            discoverySequence.Append(list[pipIndex].DOMoveY(CurrentRankDiscovery[_pointsShown].position.y, time / 2f));
            discoverySequence.Join(list[pipIndex].DOScale(SCALE_APPLY, time / 2f));
            // X runs over the full duration from time 0, alongside both Y halves.
            discoverySequence.Insert(0f, list[pipIndex].DOMoveX(CurrentRankDiscovery[_pointsShown].position.x, time)); // since we cannot Join (Y presedence), insert

            // Chosen at build time: after an odd number of promotions the pips go to the other
            // card's slots.
            List<RectTransform> discoveryListToUse = _rankProgressed ? NextRankDiscovery : CurrentRankDiscovery;

            // The slot is recorded at build time, so later steps that are built see it as filled
            // before it has visibly landed.
            _currentDiscoveries[_pointsShown] = list[pipIndex];
            discoverySequence.AppendCallback(OnPromoteSFX);
            // The slot is taken now: by the time the callback fires, _pointsShown has moved on.
            int slot = _pointsShown;
            discoverySequence.AppendCallback(() => { list[pipIndex].SetParent(discoveryListToUse[slot]); });

            // Advances to the next slot for the next addition step to be built.
            _pointsShown++;

            // if we have filled up to the the total ranking points, flip (there is an exception for rank 24)
            if (_pointsShown == 4 || _pointsShown == 2 && _ranking == 24)
            {
                // A rank fills at 4 pips, or at 2 pips on rank 24 (&& binds tighter than ||). For
                // example, rank 24 with 1 point plus one gain reaches 2 and promotes to 23 with
                // the slots reset to 0.
                _pointsShown = 0;
                _ranking--;
                _totalRanksProgressed++;

                // The flip is built while _rankProgressed still has its old value, which decides
                // which card shuffles forward; the toggle comes after.
                discoverySequence.Append(FlipIndexCardsOnProgression(speedMultiplier));
                _rankProgressed = !_rankProgressed;
            }

            return discoverySequence;
        }

        /// <summary>
        /// Sequence for subtraction of discoveries from existing discoveries
        /// </summary>
        private Sequence PipToCurrentRankSubtractionSequence(List<RectTransform> list, RectTransform transformToRemove, int discoveryToRemoveIndex, Vector3 tweenPosition, float speedMultiplier, int pipIndex, bool isRemovingFromCurrentDiscoveries)
        {
            Sequence discoverySequence = DOTween.Sequence();
            float time = 0.5f / speedMultiplier;

            // Removing from a rank slot uses the same dip-and-arc path as an addition and then
            // fades out. Cancelling against a gain pip is a straight move followed by a fade.
            if (isRemovingFromCurrentDiscoveries)
            {
                discoverySequence.Append(list[pipIndex].DOMoveY(DIP_Y, time / 2f));
                discoverySequence.Join(list[pipIndex].DOScale(SCALE_GROW, time / 2f));
                discoverySequence.Append(list[pipIndex].DOMoveY(tweenPosition.y, time / 2f));
                discoverySequence.Join(list[pipIndex].DOScale(SCALE_APPLY, time / 2f));
                discoverySequence.Insert(0f, list[pipIndex].DOMoveX(tweenPosition.x, time)); // since we cannot Join (Y presedence), insert
                discoverySequence.Append(list[pipIndex].DOScale(SCALE_GROW, time / 2f));
                discoverySequence.Join(list[pipIndex].GetComponent<Image>().DOColor(Color.clear, time / 2f));
            }
            else
            {
                discoverySequence.Append(list[pipIndex].DOMove(tweenPosition, time));
                discoverySequence.Append(list[pipIndex].DOScale(SCALE_GROW, time / 2f));
                discoverySequence.Join(list[pipIndex].GetComponent<Image>().DOColor(Color.clear, time / 2f));
            }

            discoverySequence.AppendCallback(OnDemoteSFX);
            // Hiding is deferred to playback so both pips stay visible until the fade completes.
            discoverySequence.AppendCallback(() => { RemoveDiscovery(list[pipIndex], transformToRemove, discoveryToRemoveIndex, isRemovingFromCurrentDiscoveries); });
            return discoverySequence;
        }

        /// <summary>
        /// Hides the lost discovery pip and the discovery it removes
        /// </summary>
        private void RemoveDiscovery(RectTransform discoveryLostTransform, RectTransform transformToRemove, int discoveryToRemove, bool isRemovingFromCurrentDiscoveries)
        {
            discoveryLostTransform.gameObject.SetActive(false);

            // The flag chooses the list to read, and the lookup happens at call time, so it finds
            // whichever pip occupies the index then.
            RectTransform activeDiscovery = isRemovingFromCurrentDiscoveries ? _currentDiscoveries[discoveryToRemove] : _newDiscoveries[discoveryToRemove];

            activeDiscovery.gameObject.SetActive(false);
        }
        #endregion
        #region Rank
        /// <summary>
        /// Flip index cards on ranking change
        /// </summary>
        private Sequence FlipIndexCardsOnProgression(float speedMultiplier)
        {
            Sequence flipSequence = DOTween.Sequence();
            flipSequence.Append(FlipIndexCardsOnProgressionSwitchCards(speedMultiplier));

            // Reads the already decremented _ranking. A locked avatar for the new rank adds the
            // guide box pop-up to the flip.
            int avatar = _ranking == 1 ? PlatformManager.Instance.Rank1Avatar : PlatformManager.Instance.MaxRankingTotal - _ranking;
            if (!PlatformManager.Instance.IsAvatarUnlocked(avatar))
            {
                flipSequence.Append(GuideBoxSequence(speedMultiplier));
            }

            flipSequence.AppendCallback(() =>
            {
                // Flips only after the shuffle and any guide box have finished, so the setup of
                // the next promotion targets the other card.
                _cardsFlipped = !_cardsFlipped;
            });

            // Inserted at time 0, so the titles, avatars and pop-up text update as the shuffle
            // starts.
            flipSequence.InsertCallback(0f, () => FlipIndexCardsOnProgressionSetup());

            return flipSequence;
        }

        private void FlipIndexCardsOnProgressionSetup()
        {
            // Setup card text and pooped visuals
            string formattedRank = (_rankingShown < 10 ? "0" : string.Empty) + _rankingShown;
            // Both strings are built from _rankingShown before it is decremented. For example, at
            // 10 they are "10" and "09", and at 12 they are "12" and "11".
            string previousFormattedRank = (_rankingShown <= 10 ? "0" : string.Empty) + (_rankingShown - 1);

            // Brings the shown rank one step closer to _ranking as each promotion plays.
            _rankingShown--;
            SetGuideBoxEnabled(false);
            SetNextIndexCard(_rankingShown);

            int avatar = _rankingShown == 1 ? PlatformManager.Instance.Rank1Avatar : PlatformManager.Instance.MaxRankingTotal - _rankingShown;
            // When the cards are flipped, the current card is the one moving to the back; its
            // slots are hidden and it receives the new avatar. Otherwise the next card does.
            if (_cardsFlipped)
            {
                for (int i = 0; i < CurrentRankDiscovery.Count; i++)
                {
                    CurrentRankDiscovery[i].gameObject.SetActive(false);
                }
                CurrentSpeciesAvatar.sprite = EvoManager.Instance.PlaySpaceController.SpeciesAvatars.GetAvatarSprite(avatar, AvatarType.Omnivore, 0);
            }
            else
            {
                NextSpeciesAvatar.sprite = EvoManager.Instance.PlaySpaceController.SpeciesAvatars.GetAvatarSprite(avatar, AvatarType.Omnivore, 0);
            }

            // if avatar is not unlocked, show unlock card
            if (!PlatformManager.Instance.IsAvatarUnlocked(avatar))
            {
                // A locked avatar stays hidden and is placed where the guide box avatar sits, so
                // GuideBoxSequence can later reveal it and slide it home.
                SetNextSpeciesAvatarEnabled(false);

                // Keep next card at same position
                if (_cardsFlipped) { CurrentSpeciesAvatar.rectTransform.position = GuidePopUpBoxSpeciesAvatar.rectTransform.position; }
                else { NextSpeciesAvatar.rectTransform.position = GuidePopUpBoxSpeciesAvatar.rectTransform.position; }

                // The message combines the congratulation and rank term for the old shown rank,
                // the promotion term, and the rank term for the new rank.
                GuidePopUpText.text = LocalizationManager.GetTermTranslation(TERM_RANK_CONGRATS) + " " + LocalizationManager.GetTermTranslation(TERM_RANK + formattedRank) + "! \n" + LocalizationManager.GetTermTranslation(TERM_RANK_PROMOTED) + "\n" + LocalizationManager.GetTermTranslation(TERM_RANK + previousFormattedRank) + "!";
                GuidePopUpBoxSpeciesAvatar.sprite = EvoManager.Instance.PlaySpaceController.SpeciesAvatars.GetAvatarSprite(avatar, AvatarType.Omnivore, 0);
            }
        }

        /// <summary>
        /// Sequence for switching cards
        /// </summary>
        private Sequence FlipIndexCardsOnProgressionSwitchCards(float speedMultiplier)
        {
            // Runs immediately while the sequence is being built, not during playback, so the
            // requirement text switches to the new ranking before the shuffle plays.
            SetNextDiscoveryRequirementText(_ranking);

            // animate shuffle sequence
            float rotateTime = 1f / speedMultiplier;
            Sequence rotateSequence = DOTween.Sequence();

            // [SFX]
            // if we progressed in rank, switch the next index card to top, to the front. Else next index card back, current index card front
            if (_rankProgressed)
            {
                // Both branches animate the same way with the roles swapped: the front card drops,
                // the back card rises, their draw order swaps midway, and they settle into the
                // back and front positions.
                rotateSequence.Append(NextIndexCard.DOAnchorPos(BOTTOM_CARD_POSITION, rotateTime / 2f));
                rotateSequence.Join(NextIndexCard.DOLocalRotate(TRANSITION_ROTATION, rotateTime / 2f));
                rotateSequence.Join(CurrentIndexCard.DOAnchorPos(TOP_CARD_POSITION, rotateTime / 2f));
                rotateSequence.Join(CurrentIndexCard.DOLocalRotate(TRANSITION_ROTATION, rotateTime / 2f));
                rotateSequence.AppendCallback(() =>
                {                    
                    // Swapping sibling indices at the midpoint makes the rising card draw over the
                    // other as it comes forward.
                    int nextCardIndex = NextIndexCard.GetSiblingIndex();
                    NextIndexCard.SetSiblingIndex(CurrentIndexCard.GetSiblingIndex());
                    CurrentIndexCard.SetSiblingIndex(nextCardIndex);
                });

                rotateSequence.Append(NextIndexCard.DOAnchorPos(BACK_CARD_POSITION, rotateTime / 2f));
                rotateSequence.Join(NextIndexCard.DOLocalRotate(BACK_ROTATION, rotateTime / 2f));
                rotateSequence.Join(CurrentIndexCard.DOAnchorPos(FRONT_CARD_POSITION, rotateTime / 2f));
                rotateSequence.Join(CurrentIndexCard.DOLocalRotate(FRONT_ROTATION, rotateTime / 2f));

                // Play sfx on insert
                rotateSequence.InsertCallback(0f, OnShuffleSFX);
            }
            else
            {                
                rotateSequence.Append(CurrentIndexCard.DOAnchorPos(BOTTOM_CARD_POSITION, rotateTime / 2f));
                rotateSequence.Join(CurrentIndexCard.DOLocalRotate(TRANSITION_ROTATION, rotateTime / 2f));
                rotateSequence.Join(NextIndexCard.DOAnchorPos(TOP_CARD_POSITION, rotateTime / 2f));
                rotateSequence.Join(NextIndexCard.DOLocalRotate(TRANSITION_ROTATION, rotateTime / 2f));
                rotateSequence.AppendCallback(() =>
                {
                    int currentCardIndex = CurrentIndexCard.GetSiblingIndex();
                    CurrentIndexCard.SetSiblingIndex(NextIndexCard.GetSiblingIndex());
                    NextIndexCard.SetSiblingIndex(currentCardIndex);
                });

                rotateSequence.Append(CurrentIndexCard.DOAnchorPos(BACK_CARD_POSITION, rotateTime / 2f));
                rotateSequence.Join(CurrentIndexCard.DOLocalRotate(BACK_ROTATION, rotateTime / 2f));
                rotateSequence.Join(NextIndexCard.DOAnchorPos(FRONT_CARD_POSITION, rotateTime / 2f));
                rotateSequence.Join(NextIndexCard.DOLocalRotate(FRONT_ROTATION, rotateTime / 2f));

                // Play sfx on insert
                rotateSequence.InsertCallback(0f, OnShuffleSFX);
            }
            return rotateSequence;
        }

        /// <summary>
        /// Sequence for popping up the guide box for a newly reached species
        /// </summary>
        /// <returns></returns>
        private Sequence GuideBoxSequence(float speedMultiplier)
        {
            Sequence sequence = DOTween.Sequence();
            float time = 0.5f / speedMultiplier;

            // pop up the prompt box and avatar, then move the avatar to the next card position
            sequence.AppendCallback(() => SetGuideBoxEnabled(true));
            // Scales the pop-up box up from its current scale to full size.
            sequence.Append(GuidePopUpBox.DOScale(Vector3.one, time));
            sequence.AppendCallback(() => SetNextSpeciesAvatarEnabled(true));
            // Holds the pop-up for 3 seconds, shortened by the speed multiplier.
            sequence.AppendInterval(3f / speedMultiplier);

            // tween current avatar to next position
            if (_rankProgressed)
            {
                sequence.Append(CurrentSpeciesAvatar.rectTransform.DOLocalMove(_nextAvatarLocalPos, time));
            }
            else
            {
                sequence.Append(NextSpeciesAvatar.rectTransform.DOLocalMove(_nextAvatarLocalPos, time));
            }

            sequence.Join(GuidePopUpBox.DOScale(Vector3.zero, time));

            // throw rank up to insert
            sequence.InsertCallback(0f, OnStatusSFX);
            return sequence;
        }

        private void SetGuideBoxEnabled(bool enable)
        {
            GuidePopUpBox.gameObject.SetActive(enable);
        }

        private void SetNextSpeciesAvatarEnabled(bool enable)
        {
            // Uses the same card choice as FlipIndexCardsOnProgressionSetup, so it shows the
            // avatar that was hidden there.
            if (_cardsFlipped)
            {
                CurrentSpeciesAvatar.gameObject.SetActive(enable);
            }
            else
            {
                NextSpeciesAvatar.gameObject.SetActive(enable);
            }
        }

        /// <summary>
        /// Flip index cards on ranking change
        /// </summary>
        private Sequence FlipIndexCardsOnRegression(float speedMultiplier)
        {
            // A demotion increments _ranking while building, so later loss checks in
            // DiscoveryPipsTallySequence see the lower rank.
            _ranking++;
            SetNextIndexCard(_ranking);
            // Unlike promotion, this always uses MaxRankingTotal − ranking, with no rank-1 case; a
            // demotion moves to a higher number, away from rank 1.
            NextSpeciesAvatar.sprite = EvoManager.Instance.PlaySpaceController.SpeciesAvatars.GetAvatarSprite(PlatformManager.Instance.MaxRankingTotal - _ranking, AvatarType.Omnivore, 0);

            // animate shuffle sequence
            float rotateTime = 1f / speedMultiplier;
            Sequence shuffleSequence = DOTween.Sequence();

            // we have a progress rank visual / avatar (even if regression), when we regress, change the next rank title
            // instantiate pips to match the current rank
            shuffleSequence.AppendCallback(() =>
            {
                SetNextDiscoveryRequirementText(_ranking);
                // When the callback plays, all four slots of the card coming forward are refilled.
                // The lost points are then removed from these new pips, because RemoveDiscovery
                // looks them up at play time.
                for (int i = 0; i < 4; i++)
                {
                    RectTransform discovery = Instantiate(DiscoveryGainPrefab, NextRankDiscovery[i].anchoredPosition3D, DiscoveryGainPrefab.rotation, NextRankDiscovery[i]);
                    discovery.localScale = new Vector3(1f, 1f, 1f);
                    discovery.localPosition = Vector3.zero;
                    _currentDiscoveries[i] = discovery;
                }
            });

            // front card to top, back card to bottom
            shuffleSequence.Append(CurrentIndexCard.DOAnchorPos(TOP_CARD_POSITION, rotateTime / 2f));
            shuffleSequence.Join(CurrentIndexCard.DOLocalRotate(TRANSITION_ROTATION, rotateTime / 2f));
            shuffleSequence.Join(NextIndexCard.DOAnchorPos(BOTTOM_CARD_POSITION, rotateTime / 2f));
            shuffleSequence.Join(NextIndexCard.DOLocalRotate(TRANSITION_ROTATION, rotateTime / 2f));

            // back card to next position (front)
            shuffleSequence.AppendCallback(() => 
            {
                // The draw order is swapped between the two halves so the card coming forward is
                // drawn on top.
                int currentCardIndex = CurrentIndexCard.GetSiblingIndex();
                CurrentIndexCard.SetSiblingIndex(NextIndexCard.GetSiblingIndex());
                NextIndexCard.SetSiblingIndex(currentCardIndex);
            });            

            shuffleSequence.Append(CurrentIndexCard.DOAnchorPos(BACK_CARD_POSITION, rotateTime / 2f));
            shuffleSequence.Join(CurrentIndexCard.DOLocalRotate(BACK_ROTATION, rotateTime / 2f));
            shuffleSequence.Join(NextIndexCard.DOAnchorPos(FRONT_CARD_POSITION, rotateTime / 2f));
            shuffleSequence.Join(NextIndexCard.DOLocalRotate(FRONT_ROTATION, rotateTime / 2f));          

            // [SFX] Play sfx on insert
            shuffleSequence.InsertCallback(0f, OnShuffleSFX);

            return shuffleSequence;
        }
        #endregion
        #region Utilities
        /// <summary>
        /// Gets a list of positions of where we have discoveries
        /// </summary>
        private void GetListOfNewGainedDiscoveryPositions(List<Vector3> positionList)
        {
            if (_playerProgressionData.OverallWinDiscovery > 0)
            {
                // Only gain categories are collected; losses have no target here because they fly
                // onto these positions or onto rank slots.
                positionList.Add(OverallWinDiscovery.position);
            }

            if (_playerProgressionData.MultiplayerADayDiscovery > 0)
            {
                positionList.Add(MultiplayerADayDiscovery.position);
            }

            if (_playerProgressionData.SameDayWinStreakDiscovery > 0)
            {
                positionList.Add(WinStreakDiscovery.position);
            }

            if (_playerProgressionData.BeatAHumanDiscovery > 0)
            {
                // One position per human beaten, matching the pips created from
                // WinToHumanDiscovery.
                for (int i = 0; i < _playerProgressionData.BeatAHumanDiscovery; i++)
                {
                    positionList.Add(WinToHumanDiscovery[i].position);
                }
            }
        }

        /// <summary>
        /// Switch the cards based on ranking
        /// </summary>
        private void SetCurrentIndexCardBasedOnRank()
        {
            if (_ranking == 24)
            {
                // Only rank 24 sets a card sprite; any other rank keeps the sprite already
                // assigned.
                CurrentIndexCardImage.sprite = IndexCardsSprites[0];
            }

            // Single-digit ranks are zero-padded, so 7 looks up "Rank_EndGame_07".
            string formattedRank = (_ranking < 10 ? "0" + _ranking.ToString() : _ranking.ToString());
            CurrentRankTitle.SetText(LocalizationManager.GetTermTranslation(TERM_RANK_RANK) + " #" + _ranking + System.Environment.NewLine + LocalizationManager.GetTermTranslation(TERM_RANK_ENDGAME + formattedRank));
        }

        /// <summary>
        /// Switch the cards based on ranking
        /// </summary>
        private void SetNextIndexCard(int newRank)
        {
            // The title goes on whichever card is behind at that moment, so the rank being
            // revealed appears on the card that shuffles forward.
            if (_cardsFlipped)
            {
                string formattedRank = (newRank < 10 ? "0" + newRank.ToString() : newRank.ToString());
                CurrentRankTitle.SetText(LocalizationManager.GetTermTranslation(TERM_RANK_RANK) + " " + newRank + System.Environment.NewLine + LocalizationManager.GetTermTranslation(TERM_RANK_ENDGAME + formattedRank));
            }
            else
            {
                string formattedRank = (newRank < 10 ? "0" + newRank.ToString() : newRank.ToString());
                NextRankTitle.SetText(LocalizationManager.GetTermTranslation(TERM_RANK_RANK) + " " + newRank + System.Environment.NewLine + LocalizationManager.GetTermTranslation(TERM_RANK_ENDGAME + formattedRank));
            }
        }

        /// <summary>
        /// Switches requirement text based on rank
        /// </summary>
        private void SetNextDiscoveryRequirementText(int rank)
        {
            string winAgainstTermAI = string.Empty;
            bool hasAIRequirement = true;

            // The bands are: above 21 asks for any AI; 20–21 easy; 18–19 medium; 16–17 hard; 14–15
            // expert; 13 and below multiplayer only. For example, rank 19 asks to beat a medium AI
            // or win a multiplayer game.
            if (rank > 21)
            {
                winAgainstTermAI = WORD_AI;
            }
            else if (rank > 19)
            {
                winAgainstTermAI = TERM_AI_EASY;
            }
            else if (rank > 17)
            {
                winAgainstTermAI = TERM_AI_MEDIUM;
            }
            else if (rank > 15)
            {
                winAgainstTermAI = TERM_AI_HARD;
            }
            else if (rank > 13)
            {
                winAgainstTermAI = TERM_AI_EXPERT;
            }
            else
            {
                hasAIRequirement = false;
            }

            // Built for every rank but used only when an AI requirement applies; the multiplayer
            // line is always appended.
            string aiRequirement = LocalizationManager.GetTermTranslation(TERM_RANK_BEAT) + " " + LocalizationManager.GetTermTranslation(winAgainstTermAI) + "\n" + LocalizationManager.GetTermTranslation(WORD_OR) + "\n";
            NextDiscoveryText.text = (hasAIRequirement ? aiRequirement : string.Empty) + LocalizationManager.GetTermTranslation(TERM_RANK_MULTIPLAYER);
        }

        public void OnClickRankingInformation()
        {
            // Shows the in-game ranking information panel.
            EvoManager.Instance.PlaySpaceController.UIController.RankingInfoUI.gameObject.SetActive(true);
        }
        #endregion
    }
}
