/*
 * Pooled ranking row that ignores its line data: SetData does nothing, so the row shows only its
 * prefab content.
 */
using UnityEngine;

namespace EvoRanking
{
	public class EvoRankingTournamentBeginsView : UIWidgets.ComponentPool<EvoRankingTournamentBeginsView>, IEvoRankingLineComponent
	{
		public IEvoRankingLineComponent IInstance(Transform parent)
		{
			return Instance(parent);
		}

		public void SetData(EvoRankingLine item)
		{
		}
		// used for IEvoRankingLineComponent interface
		void IEvoRankingLineComponent.Free(Transform parent)
		{
			Free(parent);
		}
	}
}
