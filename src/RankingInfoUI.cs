/*
 * Fills the ranking view with one line per rank from the platform's stored rank and points, and
 * hides the panel on close.
 */
using EvoRanking;
using UnityEngine;

public class RankingInfoUI : MonoBehaviour
{
    public EvoRankingView RankingView;

    private EvoRankingLine _lineToAdd;
    private int _currentRank;
    private int _currentPoints;

    public void Initialize()
    {
        _currentRank = PlatformManager.Instance.StatRanking;
        _currentPoints = PlatformManager.Instance.StatPoints;

        // Ranks run 1 to MaxRankingTotal inclusive, and every line carries the player's rank and
        // points.
        for (int i = 1; i <= PlatformManager.Instance.MaxRankingTotal; i++)
        {
            _lineToAdd = new EvoRankingLine();
            _lineToAdd.RankIndex = i;
            _lineToAdd.PlayerCurrentRank = _currentRank;
            _lineToAdd.Points = _currentPoints;
            _lineToAdd.LineType = EvoRankingLineType.RankMini;

            if (_currentRank == i)
            {
                _lineToAdd.LineType = EvoRankingLineType.CurrentRank;
            }

            AddLineToDataSource(_lineToAdd);

            // Puts a TournamentBegins marker between ranks 9 and 10; it is never added if the
            // total is under 9.
            if (i == 9)
            {
                _lineToAdd = new EvoRankingLine();
                _lineToAdd.LineType = EvoRankingLineType.TournamentBegins;
                AddLineToDataSource(_lineToAdd);
            }
        }
    }

    void AddLineToDataSource(EvoRankingLine line)
    {
        RankingView.DataSource.Add(line);
        // Zero is the bottom of a Unity ScrollRect, so the view scrolls to the newest line after
        // each add.
        RankingView.ScrollRect.verticalNormalizedPosition = 0;
    }

    public void OnCloseButton()
    {
        this.gameObject.SetActive(false);
    }
}
