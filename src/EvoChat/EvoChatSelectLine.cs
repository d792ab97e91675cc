/*
 * EvoChatSelectLine is the data for one friend row and orders rows by recent messages.
 * EvoChatSelectLineView is the list item that borrows a pooled EvoChatSelectItem to draw that
 * data. EvoChatSelectView keeps a full list and shows the rows that pass Filter, rebuilding the
 * shown list when either one changes.
 */
using I2.Loc;
using System;
using System.Linq;
using TMPro;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace EvoChat
{
    public class EvoChatSelectLine : IItemHeight, IComparable<EvoChatSelectLine>
    {
        public bool Selected;
        public string FriendID;
        public string Username;
        public string Message;
        public DateTime Time;
        public int PlayerAvatar;
        public int PlayerColor;
        public float Height { get; set; }

        /// <summary>
        /// Puts rows with a message first, newest first, and rows without one after them,
        /// alphabetically by Username. Example: rows with messages at 10:00 and 09:00, plus
        /// message-less users Ann and Bob, sort as 10:00, 09:00, Ann, Bob.
        /// </summary>
        public int CompareTo(EvoChatSelectLine other)
        {
            bool hasMessage = !string.IsNullOrEmpty(Message);
            bool otherHasMessage = !string.IsNullOrEmpty(other.Message);

            if (!hasMessage && !otherHasMessage)
            {
                return Username.CompareTo(other.Username);
            }
            else if (hasMessage && !otherHasMessage)
            {
                return -1; // Message placed before no-message
            }
            else if (!hasMessage && otherHasMessage)
            {
                return 1; // No-message placed after message
            }
            else
            {
                return -Time.CompareTo(other.Time); // Both have messages, newest first
            }
        }
    }

    public class EvoChatSelectLineView : ListViewItem, IViewData<EvoChatSelectLine>
    {
        [SerializeField]
        protected EvoChatSelectItem Template;

        public IEvoChatSelectLineComponent CurrentComponent;

        /// <summary>
        /// The empty arrays give the base item no graphics to recolor.
        /// </summary>
        public override Graphic[] GraphicsForeground => new Graphic[0];
        public override Graphic[] GraphicsBackground => new Graphic[0];

        /// <summary>
        /// Hides the template so only pooled copies appear.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Template.gameObject.SetActive(false);
        }

        /// <summary>
        /// The first call takes a component from the template's pool under this item; later calls
        /// reuse it.
        /// </summary>
        public void SetData(EvoChatSelectLine item)
        {
            if (CurrentComponent == null)
            {
                MovedToCache();
                CurrentComponent = Template.IInstance(transform);
            }

            CurrentComponent.SetData(item);
        }

        /// <summary>
        /// Returns the component to the pool under the template's parent, so the next SetData takes
        /// a new one.
        /// </summary>
        public override void MovedToCache()
        {
            if (CurrentComponent != null)
            {
                CurrentComponent.Free(Template.transform.parent);
                CurrentComponent = null;
            }
        }
    }

    public class EvoChatSelectView : ListViewCustomHeight<EvoChatSelectLineView, EvoChatSelectLine>
    {
        private ObservableList<EvoChatSelectLine> _fullDataSource;
        private Func<EvoChatSelectLine, bool> _filter;
        private bool _isStarted; // true, if Start already called.

        /// <summary>
        /// Setting moves the change handler from the old list to the new one, so edits to a list
        /// that is no longer set do not refresh the view, and then refreshes.
        /// </summary>
        public ObservableList<EvoChatSelectLine> FullDataSource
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

        /// <summary>
        /// A null filter shows every row.
        /// </summary>
        public Func<EvoChatSelectLine, bool> Filter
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

        private void UpdateDataSource()
        {
            // With no full list the shown lines stay; before Start, Start makes them the full list.
            if (_fullDataSource == null)
                return;
            // BeginUpdate and EndUpdate bracket the clear and refill, so listeners see one change
            // rather than one per row.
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
            // _isStarted makes repeat calls return early, so the snapshot below is taken once.
            if (_isStarted)
            {
                return;
            }

            _isStarted = true;

            base.Start();

            // With no full list set, the rows already in DataSource become the full list, which is
            // then watched for changes, and the shown list is rebuilt from it.
            if (_fullDataSource == null)
            {
                _fullDataSource = new ObservableList<EvoChatSelectLine>();
                _fullDataSource.AddRange(DataSource);
                _fullDataSource.OnChange += UpdateDataSource;
                UpdateDataSource();
            }
        }

        public void ClearSelected()
        {
            // Rows the filter hides are cleared too, so none stays selected once shown again.
            ObservableList<EvoChatSelectLine> lines = _fullDataSource ?? DataSource;
            for (int i = 0; i < lines.Count; i++)
            {
                lines[i].Selected = false;
            }
        }
    }
}
