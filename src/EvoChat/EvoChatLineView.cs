/*
 * Shows one chat line through a pooled component. The component is kept across SetData calls while
 * the line's direction stays the same. On first use or on a change of direction, the old component
 * is freed into the templates' parent and a new one is taken from the matching template.
 */
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace EvoChat
{
    /// <summary>
    /// One row of EvoChatView, holding a pooled incoming or outgoing message view chosen by the
    /// line's Incoming flag.
    /// </summary>
    public class EvoChatLineView : ListViewItem, IViewData<EvoChatLine>
    {
        [SerializeField]
        protected EvoChatLineIncoming IncomingTemplate;
        [SerializeField]
        protected EvoChatLineOutgoing OutgoingTemplate;

        public IEvoChatLineComponent CurrentComponent;
        private bool _incoming;

        /// <summary>
        /// Empty arrays, so the base item is handed no graphics.
        /// </summary>
        public override Graphic[] GraphicsForeground => new Graphic[0];
        public override Graphic[] GraphicsBackground => new Graphic[0];

        protected override void Awake()
        {
            base.Awake();
            // The templates stay hidden; only the instances taken from them show.
            IncomingTemplate.gameObject.SetActive(false);
            OutgoingTemplate.gameObject.SetActive(false);
        }

        public void SetData(EvoChatLine item)
        {
            // The component is swapped only when the direction changes.
            if (CurrentComponent == null || item.Incoming != _incoming)
            {
                MovedToCache();
                _incoming = item.Incoming;
                CurrentComponent = _incoming ? IncomingTemplate.IInstance(transform) : OutgoingTemplate.IInstance(transform);
            }

            CurrentComponent.SetData(item);
        }

        /// <summary>
        /// Clearing CurrentComponent makes the next SetData take a new instance whatever the
        /// direction.
        /// </summary>
        public override void MovedToCache()
        {
            if (CurrentComponent != null)
            {
                CurrentComponent.Free(IncomingTemplate.transform.parent);
                CurrentComponent = null;
            }
        }
    }
}
