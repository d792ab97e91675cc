using UnityEngine;

namespace EvoRanking
{
	/// <summary>
	/// A pooled ranking view that EvoRankingLineView shows for one line type.
	/// </summary>
	public interface IEvoRankingLineComponent
	{
		IEvoRankingLineComponent IInstance(Transform parent);
		void SetData(EvoRankingLine item);
		void Free(Transform parent);
	}
}
