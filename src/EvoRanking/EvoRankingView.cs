using System.Linq;
using System.Collections.Generic;
using UIWidgets;
using System;
using UnityEngine;

namespace EvoRanking
{
	/// <summary>
	/// ListView.
	/// </summary>
	public class EvoRankingView : ListViewCustomHeight<EvoRankingLineView, EvoRankingLine>
	{
		/// <summary>
		/// Holds every line; DataSource keeps only the lines that pass _filter.
		/// </summary>
		ObservableList<EvoRankingLine> _fullDataSource;
		Func<EvoRankingLine, bool> _filter;

		/// <summary>
		/// Gets or sets the full data source.
		/// Set FullDataSource before call Start()
		/// </summary>
		/// <value>The full data source.</value>
		public ObservableList<EvoRankingLine> FullDataSource
		{
			get
			{
				return _fullDataSource;
			}

			// Unhooks the old list before hooking the new one, so its changes do not keep
			// rebuilding this view.
			set
			{
				if (_fullDataSource != null)
				{
					_fullDataSource.OnChange -= UpdateDataSource;
				}

				_fullDataSource = value;

				if (_fullDataSource != null)
				{
					_fullDataSource.OnChange += UpdateDataSource;
				}

				UpdateDataSource();
			}
		}

		/// <summary>
		/// Sets the filter.
		/// </summary>
		/// <value>The filter.</value>
		public Func<EvoRankingLine, bool> Filter
		{
			get
			{
				return _filter;
			}

			set
			{
				_filter = value;
				UpdateDataSource();
			}
		}

		/// <summary>
		/// Rebuilds the visible list within one BeginUpdate/EndUpdate, so the view refreshes once
		/// instead of once per item. Without FullDataSource the shown lines stay; Start makes them
		/// the full list.
		/// </summary>
		void UpdateDataSource()
		{
			if (_fullDataSource == null)
			{
				return;
			}
			DataSource.BeginUpdate();
			DataSource.Clear();
			if (_filter != null)
			{
				DataSource.AddRange(FullDataSource.Where(_filter));
			}
			else
			{
				DataSource.AddRange(FullDataSource);
			}

			DataSource.EndUpdate();
		}

		bool _isStarted;

		/// <summary>
		/// Start to generate default content.
		/// </summary>
		public override void Start()
		{
	        // Guards against running setup twice, since Start is public and can be called by other
	        // code.
	        if (_isStarted)
	        {
	            return;
	        }

	        _isStarted = true;

	        base.Start();

	        // Without an assigned full source, the items set in the editor become the full list.
	        if (_fullDataSource == null)
	        {
	            _fullDataSource = new ObservableList<EvoRankingLine>();
	            _fullDataSource.AddRange(DataSource);

	            _fullDataSource.OnChange += UpdateDataSource;
				UpdateDataSource();
			}
		}
	}
}
