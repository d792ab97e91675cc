// Stands in for UIWidgets' ComponentPool: copies of a template component, reused once freed.
using System.Collections.Generic;
using UnityEngine;

namespace UIWidgets
{
    public class ComponentPool<T> : MonoBehaviour where T : ComponentPool<T>
    {
        private readonly List<T> _free = new List<T>();
        private T _template;

        /// <summary>Called on the template: a freed copy or a new clone, active under parent.</summary>
        public T Instance(Transform parent)
        {
            T item;
            if (_free.Count > 0)
            {
                item = _free[_free.Count - 1];
                _free.RemoveAt(_free.Count - 1);
            }
            else
            {
                item = Instantiate((T)this);
                item._template = (T)this;
            }
            item.transform.SetParent(parent, false);
            item.gameObject.SetActive(true);
            return item;
        }

        /// <summary>Called on a copy: hides it under parent and gives it back to its template.</summary>
        public void Free(Transform parent)
        {
            gameObject.SetActive(false);
            transform.SetParent(parent, false);
            _template._free.Add((T)this);
        }
    }
}
