/*
 * Ranking line kinds; an unset value is RankMini, the first.
 */
namespace EvoRanking
{
	public enum EvoRankingLineType
	{
		RankMini,
		CurrentRank,
		TournamentBegins
	}
}
