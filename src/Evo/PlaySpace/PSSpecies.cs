using Core.API;
using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// A species badge on the table. BadgePool hands it out and takes it back; Initialize ties it
    /// to a species of the rules and to the player's badge container.
    /// </summary>
    public class PSSpecies : EvoBehavior
    {
        [HideInInspector]
        public ISpecies Species;
        [HideInInspector]
        public BadgeContainer BadgeContainer;
        [HideInInspector]
        public bool CanHoverOver;
        [HideInInspector]
        public SpeciesAnimator SpeciesAnimator;
        [HideInInspector]
        public SpeciesView SpeciesView;
        [HideInInspector]
        public Transform BodySizeGem;

        public void Initialize(ISpecies species, BadgeContainer badgeContainer)
        {
            Species = species;
            BadgeContainer = badgeContainer;
            CanHoverOver = true;
            SpeciesAnimator = GetComponentInChildren<SpeciesAnimator>(true);
            SpeciesView = GetComponentInChildren<SpeciesView>(true);
            BodySizeGem = GetComponentInChildren<BodySizeSelectable>(true).transform;
        }

        public void OnClick()
        {
            EvoManager.Instance.PlaySpaceController.OnSpeciesClicked(this);
        }

        /// <summary>
        /// A click on the species' population plays the card picked in the hand on it.
        /// </summary>
        public void OnPopulationClick()
        {
            EvoManager.Instance.PlaySpaceController.OnPopulationClicked(this);
        }

        public void Reset()
        {
            Species = null;
            BadgeContainer = null;
            CanHoverOver = false;
        }
    }
}
