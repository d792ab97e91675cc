using UnityEngine;
using UnityEngine.UI;

namespace Evo.PlaySpace
{
    /// <summary>
    /// The final scores tab of the end-game menu, the discoveries tab's twin.
    /// </summary>
    public class EndGameFinalScoresTab : MonoBehaviour
    {
        public EndGamePipTally EndGamePipTally;
        public Image TabImage;
        public Sprite LitSprite;
        public Sprite UnlitSprite;

        public void OnDeselectTab()
        {
            TabImage.sprite = UnlitSprite;
        }

        public void OnButtonClick()
        {
            TabImage.sprite = LitSprite;
            EndGamePipTally.OnFinalScoresTabClick();
        }
    }
}
