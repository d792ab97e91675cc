using UnityEngine;
using UnityEngine.UI;

namespace Evo.FieldGuide
{
    /// <summary>
    /// One species and colour in the species avatar picker. A locked species shows LockedButton
    /// instead of AvatarButton.
    /// </summary>
    public class FieldGuideAvatarSelectButton : MonoBehaviour
    {
        public Button AvatarButton;
        public Button LockedButton;
        public Image AvatarImage;
        public Image Background;

        [HideInInspector]
        public FieldGuideSpeciesAvatar SpeciesParent;
        [HideInInspector]
        public int AvatarIndex;
        [HideInInspector]
        public int AvatarColorIndex;

        public void OnAvatarClick()
        {
            SpeciesParent.SelectAvatar(AvatarIndex, AvatarColorIndex);
        }
    }
}
