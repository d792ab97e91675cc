using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// On a final-tally rank sprite: once the player is marked as having forfeited, hovering it
    /// explains the flag.
    /// </summary>
    public class ForfeitToolTip : MonoBehaviour
    {
        [HideInInspector]
        public bool ShowToolTip;

        private const string TOOLTIP_FORFEIT = "Tooltip_Forfeit";

        public void OnPointerEnter()
        {
            if (ShowToolTip)
            {
                EvoManager.Instance.PlaySpaceController.UIController.SetToolTipEnabled(true);
                EvoManager.Instance.PlaySpaceController.UIController.SetToolTipDisplayParameters(transform.position, TOOLTIP_FORFEIT);
            }
        }

        public void OnPointerExit()
        {
            EvoManager.Instance.PlaySpaceController.UIController.SetToolTipEnabled(false);
        }
    }
}
