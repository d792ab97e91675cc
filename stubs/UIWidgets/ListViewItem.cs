// Stands in for UIWidgets' ListViewItem: the base of a list row.
using UnityEngine;
using UnityEngine.UI;

namespace UIWidgets
{
    public class ListViewItem : MonoBehaviour
    {
        public virtual Graphic[] GraphicsForeground => new Graphic[0];
        public virtual Graphic[] GraphicsBackground => new Graphic[0];

        protected virtual void Awake()
        {
        }

        /// <summary>Called when the row stops showing an item and goes to the cache.</summary>
        public virtual void MovedToCache()
        {
        }
    }
}
