/*
 * Shows a delayed tooltip over a species' body size gem with the base body size, plus derived
 * defense and attack values when the matching traits apply. Hovering over sets IsHoveredOn and
 * starts a coroutine that waits DelayBeforeToolTip seconds and then builds the text. Hovering out
 * or selecting clears IsHoveredOn and hides the tooltip. The flag stops a second coroutine from
 * starting while one is pending, and a tooltip never appears if the hover ends during the delay.
 * Start sets Species and the cached wait, so it must run before any hover.
 */
using System.Collections;
using Core.API;
using UnityEngine;
using Evo.PlaySpace;
using I2.Loc;

namespace Evo.PlaySpace
{
public class BodySizeSelectable : SpeciesSelectable
{
    public float DelayBeforeToolTip;
    private WaitForSeconds _waitForSecondsToolTip;

    [HideInInspector]
    public bool IsHoveredOn;

    // tool tips
    private const string TOOLTIP_BODYSIZE = "Tooltip_BodySize";
    private const string TOOLTIP_BASE_BS = "Tooltip_BaseBS";
    private const string TOOLTIP_DEFENSE_BS = "Tooltip_DefenseBS";
    private const string TOOLTIP_ATTACK_BS = "Tooltip_AttackBS";

    private void Start()
    {
        SelectType = SelectableType.BodySize;
        _DragType = DraggableType.Arrow;
        Species = GetComponentInParent<PSSpecies>();
        _waitForSecondsToolTip = new WaitForSeconds(DelayBeforeToolTip);
    }

    public override void OnHoverOver()
    {
		// When the species cannot be hovered, the base hover handling is skipped as well.
		if (!base.Species.CanHoverOver)
			return;

        if (!IsHoveredOn)
        {
            IsHoveredOn = true;
            StartCoroutine(OnShowToolTip());
        }
        base.OnHoverOver();
    }

    public override void OnHoverOut()
    {
        // Base hover-out only runs when this gem was actually in its hovered state.
        if(IsHoveredOn)
        {
            DisableHoverState();          
            base.OnHoverOut();
        }
    }

    void DisableHoverState()
    {
        IsHoveredOn = false;
        // turn off from tool tip
        DisableToolTip();
    }

    public override bool CanSelect(Vector3 worldPosition)
    {
        return base.CanSelect(worldPosition);
    }

    public override Draggable OnSelect(Vector3 inputPosition, bool allowDrag)
    {
        //turn off tool tip
        DisableHoverState();
        return base.OnSelect(inputPosition, allowDrag);
    }

    public override void OnDeselect()
    {
        base.OnDeselect();
    }

    private IEnumerator OnShowToolTip()
    {
        // The cached WaitForSeconds from Start is reused on every hover.
        yield return _waitForSecondsToolTip;
        if(IsHoveredOn)
        {
            bool showAdditional = false;
            string tooltip = LocalizationManager.GetTermTranslation(TOOLTIP_BASE_BS) + " : " + Species.Species.BodySize;
            if (ShowDefenseToolTip())
            {
                // With Hard Shell the defense value is body size plus 4, so body size 3 shows 7.
                tooltip += "\n" + LocalizationManager.GetTermTranslation(TOOLTIP_DEFENSE_BS) + " : " + (Species.Species.BodySize + 4);
                showAdditional = true;
            }
            if(ShowAttackToolTip())
            {
                showAdditional = true;
                // The attack value is body size plus population, so body size 3 and population 2
                // show 5.
                tooltip += "\n" + LocalizationManager.GetTermTranslation(TOOLTIP_ATTACK_BS) + " : " + (Species.Species.BodySize + Species.Species.Population);
            }

            // When neither extra line applies, the generic body size term replaces the whole text,
            // so the base value is never shown alone.
            if (!showAdditional)
                tooltip = LocalizationManager.GetTermTranslation(TOOLTIP_BODYSIZE);

            EvoManager.Instance.PlaySpaceController.UIController.SetToolTipEnabled(true);
            EvoManager.Instance.PlaySpaceController.UIController.SetToolTipDisplayParameters(Species.BodySizeGem.position, tooltip, false);
        }
    }

    private bool ShowDefenseToolTip()
    {
        if (Species.Species.HasFaceUpTrait(CardType.HardShell))
            return true;

        // A face-down Hard Shell only counts on the local player's own species, because only that
        // player may see it.
        if(Species.Species.HasTrait(CardType.HardShell) && Species.BadgeContainer.IsLocalPlayerContainer())
            return true;

        return false;
    }

    private bool ShowAttackToolTip()
    {
        if (Species.Species.HasFaceUpTrait(CardType.PackHunting) && Species.Species.HasFaceUpTrait(CardType.Carnivore))
            return true;

        // A face-down pair of traits only counts for the local player's own species.
        if (Species.Species.HasTrait(CardType.PackHunting) && Species.Species.HasTrait(CardType.Carnivore) && Species.BadgeContainer.IsLocalPlayerContainer())
            return true;

        return false;
    }

    /// <summary>
    /// A click on the gem plays the card picked in the hand on the species' body size.
    /// </summary>
    public void OnClick()
    {
        EvoManager.Instance.PlaySpaceController.OnBodySizeClicked(Species);
    }

    public void DisableToolTip()
    {
        EvoManager.Instance.PlaySpaceController.UIController.SetToolTipEnabled(false);

    }
}
}
