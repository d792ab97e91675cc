/*
 * Forwards a book-drop call to the assigned FieldGuideManager's OnBookDrop.
 */
using UnityEngine;

namespace Evo.FieldGuide
{
    public class FieldGuideAudio : MonoBehaviour
    {
        public FieldGuideManager Manager;

        public void PlayBookDrop()
        {
            Manager.OnBookDrop();
        }
    }
}
