/*
 * Swaps the cancel button's sprite on hover and, after DelayBeforeToolTip seconds of hovering,
 * shows the cancel tooltip through the play space UI controller; leaving hides it.
 */
using Evo;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CancelButton : MonoBehaviour
{
    public float DelayBeforeToolTip = 0f;

    public Sprite CancelHoverImage;
    public Sprite CancelDefaultImage;     
    public Image Image;

    [HideInInspector]
    public bool IsHoveredOn;

    /// <summary>
    /// Built once in Awake from DelayBeforeToolTip, so a later change to the delay does not alter
    /// the wait.
    /// </summary>
    private WaitForSeconds _waitForSecondsToolTip;
    
    private const string TOOLTIP_CANCEL_INTELLIGENCE = "Tooltip_CancelIntelligence";
	private const float _xOffsetForToolTip = 1f;
	private const float _yOffsetForToolTip = -3f;

    private void Awake()
    {
        _waitForSecondsToolTip = new WaitForSeconds(DelayBeforeToolTip);
    }   
    
    public void OnPointerEnter()
    {   
        Image.sprite =  CancelHoverImage;
        // IsHoveredOn stops a second enter from starting another coroutine while one is waiting.
        if (!IsHoveredOn)
        {
            IsHoveredOn = true;
            StartCoroutine(OnShowToolTip());
        }        
    }
    public void OnPointerExit()
    {
        Image.sprite = CancelDefaultImage;
        IsHoveredOn = false;
        DisableToolTip();
    }

    IEnumerator OnShowToolTip()
    {
        yield return _waitForSecondsToolTip;
        // If the pointer left during the wait, nothing is shown.
        if (IsHoveredOn)
        {
            EvoManager.Instance.PlaySpaceController.UIController.SetToolTipEnabled(true);
            // Subtracting (1, -3) places the tooltip one unit left of and three units above the
            // button.
            EvoManager.Instance.PlaySpaceController.UIController.SetToolTipDisplayParameters(transform.position - new Vector3(_xOffsetForToolTip, _yOffsetForToolTip), TOOLTIP_CANCEL_INTELLIGENCE);  
        }
    }

    public void DisableToolTip()
    {
        EvoManager.Instance.PlaySpaceController.UIController.SetToolTipEnabled(false);
    }
}
