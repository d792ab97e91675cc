/*
 * Tracks the local player's rank and points, and at game end turns the final leaderboard into
 * point changes and a tally of which discoveries fired. OnGameEndEvent reloads rank and points
 * from PlatformManager stats, then hands off to a single-player or multiplayer handler. Each
 * handler adjusts Points, and the Points setter does promotion, demotion, analytics logging and
 * avatar unlocks. Initialize or OnGameEndEvent must run before use, or rank stays at the default
 * 24 with zero points.
 */
using System;
using UnityEngine;
using Core.API;
using System.Collections.Generic;

namespace Evo.PlaySpace
{
    /// <summary>
    /// Lower Ranking numbers are better ranks: promotion decrements Ranking toward 1 and demotion
    /// increments it.
    /// </summary>
    public class PlayerProgression : MonoBehaviour
    {
        [HideInInspector]
        public PlayerProgressionData PlayerProgressionData;

        private int _points;
        /// <summary>
        /// Default rank, used only until Initialize or OnGameEndEvent loads the stored stat.
        /// </summary>
        private int _ranking = 24;

        /// <summary>
        /// Filled at game end in finishing order; index 0 is treated as the winner.
        /// </summary>
        private List<IPlayer> _gameEndLeaderboard = new List<IPlayer>();

        public int Points
        {
            get { return _points; }
            set
            {
                // Above MaxRankingLose (the ranks furthest from 1) any decrease is ignored, so points
                // never fall there; only ranks numbered below MaxRankingLose can be demoted, as the
                // discoveries tab shows.
                if (Ranking > PlatformManager.Instance.MaxRankingLose && _points > value)
                {
                    return;
                }

                _points = value;
                // Promotion needs an exact match with PointsToRank, except at MaxRankingTotal,
                // where reaching 2 points is enough; the handlers only step Points by one, so the
                // match is hit on the way up.
                if (value == PlatformManager.Instance.PointsToRank ||
                    (value == 2 && Ranking == PlatformManager.Instance.MaxRankingTotal))
                {
                    // Reset before Ranking changes, so the new rank starts at zero points.
                    _points = 0;
                    Ranking--;

                    Dictionary<string, object> logEvent = new Dictionary<string, object>();
                    logEvent.Clear();
                    logEvent.Add("version", Application.version);
                    logEvent.Add("os", SystemInfo.operatingSystem);
                    // The event name carries the new rank, so promoting from 13 to 12 logs
                    // "rankGained12".
                    EvoAnalytics.LogCustomEvent("rankGained" + Ranking, logEvent);

                    // Rank 1 has its own avatar; otherwise the index is MaxRankingTotal minus the
                    // new rank, so with MaxRankingTotal 24 a promotion to 20 unlocks avatar 4.
                    int avatar = Ranking == 1 ? PlatformManager.Instance.Rank1Avatar : PlatformManager.Instance.MaxRankingTotal - Ranking;
                    if (!PlatformManager.Instance.IsAvatarUnlocked(avatar))
                    {
                        PlatformManager.Instance.UnlockAvatar(avatar);
                        if (PlatformManager.Instance.AutoUpdateAvatar)
                        {
                            PlatformManager.Instance.UpdateSpeciesAvatar(avatar, PlatformManager.Instance.SelectedAvatarColor);
                        }
                    }
                }
                else if (value == -1 && Ranking < PlatformManager.Instance.MaxRankingLose)
                {
                    // A drop to -1 demotes only while Ranking is below MaxRankingLose, and the
                    // player arrives on the lower rank with 3 points; at MaxRankingLose itself the
                    // MP handler avoids reaching -1 by checking Points > 0 first.
                    _points = 3;
                    Ranking++;

                    Dictionary<string, object> logEvent = new Dictionary<string, object>();
                    logEvent.Clear();
                    logEvent.Add("version", Application.version);
                    logEvent.Add("os", SystemInfo.operatingSystem);
                    EvoAnalytics.LogCustomEvent("rankLost" + Ranking, logEvent);
                }
            }
        }

        public int Ranking
        {
            get { return _ranking; }
            set
            {
                // Zero and negative values are ignored, so the rank never goes past 1 even if a
                // promotion fires there.
                if (value > 0)
                {
                    _ranking = value;
                }
            }
        }

        public void Initialize()
        {
            _ranking = PlatformManager.Instance.StatRanking;
            _points = PlatformManager.Instance.StatPoints;
        }

        public void OnGameEndEvent()
        {
            // Stats are reloaded so that tallying starts from the persisted values rather than any
            // in-memory changes.
            _ranking = PlatformManager.Instance.StatRanking;
            _points = PlatformManager.Instance.StatPoints;

            EvoManager.Instance.PlaySpaceController.UIController.CreatureCreatorUI.OnGameEndEvent();

            _gameEndLeaderboard.Clear();
            IPlayer localPlayer = EvoManager.Instance.EvoAPI.GetLocalPlayer();
            int playerCount = EvoManager.Instance.EvoAPI.Players.Count;

            // With fewer than two players or an AI local player nothing is tallied, and
            // PlayerProgressionData keeps whatever it held before.
            if (playerCount < 2 || localPlayer.IsAI())
            {
                return;
            }

            EvoManager.Instance.EvoAPI.GetGameEndLeaderboard(_gameEndLeaderboard);
            GameFormat currentFormat = EvoManager.Instance.EvoAPI.GetCurrentGameFormat();

            // Formats other than these four leave PlayerProgressionData unchanged.
            if (currentFormat == GameFormat.SinglePlayer ||
				currentFormat == GameFormat.Scenario ||
				currentFormat == GameFormat.Sequence)
            {
                PlayerProgressionData = OnHandlePlayerProgressionSP(localPlayer, currentFormat);
            }
            else if (currentFormat == GameFormat.MP)
            {
                PlayerProgressionData = OnHandlePlayerProgressionMP(localPlayer);
            }
        }

        private PlayerProgressionData OnHandlePlayerProgressionSP(IPlayer localPlayer, GameFormat format)
        {
            // This guard also keeps GetMinAIDifficultyForNextProgression from reaching its throw.
            if (Ranking <= PlatformManager.Instance.MaxRankingSingle)
            {
                return null;
            }

            // Among sequences, only indices 2 and 3 count toward progression.
            bool isGeneratedScenarioSequence = EvoManager.Instance.EvoAPI.GetSequenceIndex() == 2 
                || EvoManager.Instance.EvoAPI.GetSequenceIndex() == 3;

            if (format == GameFormat.Sequence && !isGeneratedScenarioSequence)
            {
                return null;
            }

            // if this player did not win, return null
            if (_gameEndLeaderboard[0] != localPlayer)
            {
                return null;
            }

            // The win counts only if a beaten AI met the difficulty this rank requires.
            if (!DefeatedAIDifficulty(GetMinAIDifficultyForNextProgression()))
            {
                return null;
            }

            PlayerProgressionData data = new PlayerProgressionData();
            data.OverallWinDiscovery++;
            // This increment may trigger a promotion through the Points setter.
            Points++;
            return data;
        }

        private AIDifficulty GetMinAIDifficultyForNextProgression()
        {
            // Thresholds are checked from the weakest band down, so better ranks demand harder AI
            // opponents.
            if (Ranking > PlatformManager.Instance.MaxRankingBeginner)
            {
                return AIDifficulty.Beginner;
            }
            else if (Ranking > PlatformManager.Instance.MaxRankingIntermediate)
            {
                return AIDifficulty.Intermediate;
            }
            else if (Ranking > PlatformManager.Instance.MaxRankingAdvanced)
            {
                return AIDifficulty.Advanced;
            }
            else if (Ranking > PlatformManager.Instance.MaxRankingSingle)
            {
                return AIDifficulty.Expert;
            }

            throw new Exception("Can't progress with AI beyond 13");
        }

        private bool DefeatedAIDifficulty(AIDifficulty minDifficultyToProgress)
        {

            // Starts at 1 to skip the winner; one AI at or above the minimum is enough, which
            // relies on the AIDifficulty enum being ordered from easiest to hardest.
            for (int i = 1; i < _gameEndLeaderboard.Count; i++)
            {
                if (_gameEndLeaderboard[i].IsAI())
                {
                    AIPlayer ai = (AIPlayer)_gameEndLeaderboard[i];
                    if (ai.Difficulty >= minDifficultyToProgress)
                    {
                        return true;
                    }

                }
            }
            return false;
        }

        private PlayerProgressionData OnHandlePlayerProgressionMP(IPlayer localPlayer)
        {
            // Private games never affect progression.
            if (PlatformManager.Instance.InPrivateGame)
            {
                return null;
            }

            PlayerProgressionData data = new PlayerProgressionData();

            // A positive multiplayer currency stat grants one extra point.
            if (PlatformManager.Instance.StatMPCurrency > 0)
            {
                data.MultiplayerADayDiscovery++;
                Points++;
            }

            int localPlayerLocation = _gameEndLeaderboard.IndexOf(localPlayer);
            if (localPlayerLocation == 0)
            {
                data.OverallWinDiscovery++;
                Points++;

                if (PlatformManager.Instance.StatWinStreak > 0)
                {
                    data.SameDayWinStreakDiscovery++;
                    Points++;
                }
            }

            // i = localPlayerLocation + 1, because we want to look at all the players below the local player
            for (int i = localPlayerLocation + 1; i < _gameEndLeaderboard.Count; i++)
            {
                // Each human finishing below the local player is worth one point.
                if (!_gameEndLeaderboard[i].IsAI())
                {
                    data.BeatAHumanDiscovery++;
                    Points++;
                }
            }

            for (int i = 0; i < _gameEndLeaderboard.Count; i++)
            {
                if (i == localPlayerLocation)
                {
                    continue;
                }

                // Seats now run by AI but originally human count as beaten humans whether they
                // finished above or below, yet add no points.
                if (_gameEndLeaderboard[i].IsAI() && 
                   _gameEndLeaderboard[i].OriginalType != OriginalPlayerType.AI)
                {
                    data.BeatAHumanDiscovery++;
                }
            }

            // Each human above the local player costs one point; losses are applied after all
            // gains in this method, so the Points check sees the updated value and stops at zero
            // on MaxRankingLose.
            for (int i = 0; i < localPlayerLocation; i++)
            {
                if (!_gameEndLeaderboard[i].IsAI())
                {
                    if (Ranking < PlatformManager.Instance.MaxRankingLose || 
                        (Ranking == PlatformManager.Instance.MaxRankingLose && Points > 0) )
                    {
                        data.LoseToAHumanDiscovery++;
                        Points--;
                    }
                }
            }
            
            return data;
        }
    }

    /// <summary>
    /// Counts how many times each discovery fired in one game, with one entry per point gained or
    /// lost, except BeatAHumanDiscovery, which also counts former-human AI seats that earned no
    /// point.
    /// </summary>
    public class PlayerProgressionData
    {
        public int OverallWinDiscovery;
        public int BeatAHumanDiscovery;
        public int LoseToAHumanDiscovery;
        public int MultiplayerADayDiscovery;
        public int SameDayWinStreakDiscovery;

        /// <summary>
        /// True only when all five counters are zero, meaning the game changed nothing to show.
        /// </summary>
        public bool NoDiscoveryLossOrGain()
        {
            if (OverallWinDiscovery == 0 && BeatAHumanDiscovery == 0 &&
                LoseToAHumanDiscovery == 0 && MultiplayerADayDiscovery == 0 &&
                SameDayWinStreakDiscovery == 0)
            {
                return true;
            }

            return false;
        }
    }
}
