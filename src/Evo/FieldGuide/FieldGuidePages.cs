using UnityEngine;

namespace Evo.FieldGuide
{
    /// <summary>
    /// Base of the field guide's pages. PageData is the page's root object, which the manager shows
    /// and hides when it changes pages.
    /// </summary>
    public class FieldGuidePages : MonoBehaviour
    {
        public FieldGuideManager FieldGuideManager;
        public GameObject PageData;
    }
}
