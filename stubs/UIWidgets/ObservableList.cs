// Stands in for UIWidgets' ObservableList: a list that reports its changes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UIWidgets
{
    public class ObservableList<T> : IList<T>
    {
        private readonly List<T> _items = new List<T>();
        private int _updating;
        private bool _changed;

        /// <summary>Raised after each change, or once at EndUpdate for changes made inside BeginUpdate.</summary>
        public event Action OnChange;

        public void BeginUpdate()
        {
            _updating++;
        }

        public void EndUpdate()
        {
            if (_updating > 0 && --_updating == 0 && _changed)
            {
                Changed();
            }
        }

        private void Changed()
        {
            _changed = _updating > 0;
            if (!_changed)
            {
                OnChange?.Invoke();
            }
        }

        public void AddRange(IEnumerable<T> items)
        {
            _items.AddRange(items);
            Changed();
        }

        public T this[int index]
        {
            get { return _items[index]; }
            set { _items[index] = value; Changed(); }
        }

        public int Count => _items.Count;
        public bool IsReadOnly => false;
        public void Add(T item) { _items.Add(item); Changed(); }
        public void Clear() { _items.Clear(); Changed(); }
        public void Insert(int index, T item) { _items.Insert(index, item); Changed(); }
        public void RemoveAt(int index) { _items.RemoveAt(index); Changed(); }

        public bool Remove(T item)
        {
            bool removed = _items.Remove(item);
            if (removed)
            {
                Changed();
            }
            return removed;
        }

        public bool Contains(T item) => _items.Contains(item);
        public int IndexOf(T item) => _items.IndexOf(item);
        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }
}
