using System.Collections;
using I2.Loc;
using TMPro;
using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// The hover tooltip on the screen canvas: placed over a world position, showing a term or a
    /// text, and hidden after its closing animation.
    /// </summary>
    public class ToolTip : EvoBehavior
    {
        public RectTransform Box;
        public Localize Localize;
        public TextMeshProUGUI Text;
        public Animator Animator;
        public float OffAnimationTime = 0.25f;

        private const string TOOLTIP_OFF = "ToolTipOff";

        public void PlayToolTipOffAnimation()
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            Animator.SetTrigger(TOOLTIP_OFF);
            StartCoroutine(TurnOffAfterAnimation());
        }

        /// <summary>
        /// Puts the box at the screen point of the world position, measured on the canvas from its
        /// centre; drawing on the opposite x side puts the box to the left of the point.
        /// </summary>
        public void SetAnchoredPosition(Vector3 worldPosition, RectTransform canvasRectTransform, bool drawOnOppositeX)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(worldPosition);
            Vector2 canvasSize = canvasRectTransform.sizeDelta;
            Box.pivot = new Vector2(drawOnOppositeX ? 1f : 0f, 0f);
            Box.anchoredPosition = new Vector2((screen.x / Screen.width - 0.5f) * canvasSize.x, (screen.y / Screen.height - 0.5f) * canvasSize.y);
        }

        public void SetLocalizeTerm(string term)
        {
            StopAllCoroutines();
            Localize.SetTerm(term);
        }

        public void SetLocalizeText(string text)
        {
            StopAllCoroutines();
            Text.text = text;
        }

        private IEnumerator TurnOffAfterAnimation()
        {
            yield return new WaitForSeconds(OffAnimationTime);
            gameObject.SetActive(false);
        }
    }
}
