/*
 * Chat message list that keeps every EvoChatLine in a full list and shows only those that pass
 * Filter, using the same mechanics as EvoChatSelectView.
 */
using System;
using System.Linq;
using UIWidgets;
using UnityEngine;

namespace EvoChat
{
    public class EvoChatView : ListViewCustomHeight<EvoChatLineView, EvoChatLine>
    {
        private ObservableList<EvoChatLine> _fullDataSource;
        private Func<EvoChatLine, bool> _filter;
        private bool _isStarted; // true, if Start already called.

        /// <summary>
        /// Setting detaches the handler from the old list, attaches it to the new one and
        /// refreshes, so only the current list's changes reach the view.
        /// </summary>
        public ObservableList<EvoChatLine> FullDataSource
        {
            get
            {
                return _fullDataSource;
            }
            set
            {
                if (_fullDataSource != null)
                    _fullDataSource.OnChange -= UpdateDataSource;
                _fullDataSource = value;
                if (_fullDataSource != null)
                    _fullDataSource.OnChange += UpdateDataSource;
                UpdateDataSource();
            }
        }

        public Func<EvoChatLine, bool> Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // A null filter shows all lines.
                _filter = value;
                UpdateDataSource();
            }
        }

        private void UpdateDataSource()
        {
            // With no full list the shown lines stay; before Start, Start makes them the full list.
            if (_fullDataSource == null)
                return;
            // The clear and refill sit in one update, so listeners see a single change.
            DataSource.BeginUpdate();
            DataSource.Clear();
            if (_filter != null)
            {
                DataSource.AddRange(FullDataSource.Where(Filter));
            }
            else
            {
                DataSource.AddRange(FullDataSource);
            }
            DataSource.EndUpdate();
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        public override void Start()
        {
            // Start runs its body once; _isStarted returns early on later calls.
            if (_isStarted)
            {
                return;
            }

            _isStarted = true;

            base.Start();

            // Without an assigned full list, the lines already shown are copied into a new list
            // that is then watched for changes.
            if (_fullDataSource == null)
            {
                _fullDataSource = new ObservableList<EvoChatLine>();
                _fullDataSource.AddRange(DataSource);
                _fullDataSource.OnChange += UpdateDataSource;
                UpdateDataSource();
            }
        }
    }
}
