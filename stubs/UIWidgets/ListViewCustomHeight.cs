// Stands in for UIWidgets' ListViewCustomHeight: one row per item of DataSource, made from DefaultItem.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UIWidgets
{
    public class ListViewCustomHeight<TComponent, TItem> : MonoBehaviour
        where TComponent : ListViewItem, IViewData<TItem>
        where TItem : IItemHeight
    {
        public TComponent DefaultItem;
        public Transform Container;
        public ScrollRect ScrollRect;

        private ObservableList<TItem> _dataSource;
        private readonly List<TComponent> _rows = new List<TComponent>();
        private int _shown;
        private bool _started;

        /// <summary>Items may be added before Start; rows are made from Start on.</summary>
        public ObservableList<TItem> DataSource
        {
            get
            {
                if (_dataSource == null)
                {
                    _dataSource = new ObservableList<TItem>();
                    _dataSource.OnChange += UpdateView;
                }
                return _dataSource;
            }
        }

        public virtual void Start()
        {
            _started = true;
            DefaultItem.gameObject.SetActive(false);
            UpdateView();
        }

        /// <summary>Binds every shown row to its item again.</summary>
        public void Resize()
        {
            UpdateView();
        }

        private void UpdateView()
        {
            if (!_started)
            {
                return;
            }
            // Every item gets its own row under Container, and ScrollRect is never read;
            // UIWidgets' list builds rows only for the items that fit the visible area.
            for (int i = 0; i < DataSource.Count; i++)
            {
                if (i == _rows.Count)
                {
                    TComponent row = Instantiate(DefaultItem);
                    row.transform.SetParent(Container, false);
                    _rows.Add(row);
                }
                _rows[i].gameObject.SetActive(true);
                _rows[i].SetData(DataSource[i]);
            }
            for (int i = DataSource.Count; i < _shown; i++)
            {
                _rows[i].MovedToCache();
                _rows[i].gameObject.SetActive(false);
            }
            _shown = DataSource.Count;
        }
    }
}
