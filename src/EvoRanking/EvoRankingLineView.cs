/*
 * Gives each list row one pooled component chosen by the line's type. SetData takes a fresh
 * instance from the matching template's pool when the row has none or its type changed, then hands
 * it the line. MovedToCache returns the instance to its pool when the list caches the row.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace EvoRanking
{
	public class EvoRankingLineView : UIWidgets.ListViewItem, UIWidgets.IViewData<EvoRankingLine>
	{
	    // This is each section of the component
	    public IEvoRankingLineComponent CurrentComponent;
	    private EvoRankingLineType _lineType;
	    [SerializeField]
	    protected EvoRankingRankMiniView RankMiniTemplate;
	    [SerializeField]
	    protected EvoRankingCurrentRankView CurrentRankTemplate;
	    [SerializeField]
	    protected EvoRankingTournamentBeginsView TournamentBeginsTemplate;

		public override UnityEngine.UI.Graphic[] GraphicsForeground { get { return new Graphic[] { }; } }
		public override UnityEngine.UI.Graphic[] GraphicsBackground { get { return new Graphic[] { }; } }

		/// <summary>
		/// Templates are hidden, so only the pooled instances they spawn appear.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			RankMiniTemplate.gameObject.SetActive(false);
			CurrentRankTemplate.gameObject.SetActive(false);
			TournamentBeginsTemplate.gameObject.SetActive(false);
		}
		// sets the type of the component to be created and presented;
		public void SetData(EvoRankingLine item)
		{
	        // A row whose type is unchanged keeps its component and only refreshes its data.
	        if (CurrentComponent == null || item.LineType != _lineType)
	        {
	            MovedToCache();
	            _lineType = item.LineType;
				switch (_lineType)
				{
					case EvoRankingLineType.RankMini:
						CurrentComponent = RankMiniTemplate.IInstance(transform);
						break;
					case EvoRankingLineType.CurrentRank:
						CurrentComponent = CurrentRankTemplate.IInstance(transform);
						break;
					case EvoRankingLineType.TournamentBegins:
						CurrentComponent = TournamentBeginsTemplate.IInstance(transform);
						break;

				}
			}
			CurrentComponent.SetData(item);
		}
		// when not visible, free the component and put in the cache FIFO for next use
		public override void MovedToCache()
		{
			if (CurrentComponent != null)
			{
				// Freed under the templates' parent, so the instance waits beside the templates
				// for reuse.
				CurrentComponent.Free(RankMiniTemplate.transform.parent);
				CurrentComponent = null;
			}
		}
	}
}
