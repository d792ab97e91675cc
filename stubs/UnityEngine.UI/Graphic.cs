// Stands in for UnityEngine.UI graphics: Graphic, VertexHelper, Image, RawImage, Text.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Nothing is drawn: a mesh is never built.</summary>
    public class VertexHelper
    {
        public void Clear() { }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>
        /// Empty here; Unity marks the graphic for a rebuild before the canvas next draws.
        /// </summary>
        public virtual void SetMaterialDirty() { }
        public virtual void SetVerticesDirty() { }
        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }
}
