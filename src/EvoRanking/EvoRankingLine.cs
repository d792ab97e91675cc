using UnityEngine;

namespace EvoRanking
{
	public class EvoRankingLine : UIWidgets.IItemHeight
	{
	    /// <summary>
	    /// Ranks are numbered from 1.
	    /// </summary>
	    public int RankIndex;
	    // the player's current rank (which highlights this line)
	    public int PlayerCurrentRank;
	    // how many points have been earned overall by player
	    public int Points;
	    public EvoRankingLineType LineType;
		public float Height { get; set; }
	}
}
