// Stands in for UnityEngine.UI ScrollRect and AspectRatioFitter (no layout is computed).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        private float _vertical = 1f;

        /// <summary>0 is the bottom, 1 the top; only held, as nothing scrolls here.</summary>
        public float verticalNormalizedPosition { get { return _vertical; } set { _vertical = Mathf.Clamp01(value); } }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio { get; set; } = 1f;
    }
}
