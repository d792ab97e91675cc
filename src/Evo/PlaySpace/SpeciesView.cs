using Core.API;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// What a species badge shows: body size, population and food eaten, and the traits (a face
    /// down trait shows as "?" on other players' species).
    /// </summary>
    public class SpeciesView : EvoBehavior
    {
        public Renderer BadgeRenderer;
        public TextMeshPro StatsText;
        public TextMeshPro TraitsText;

        private const string HIDDEN_TRAIT = "?";

        public void Refresh(ISpecies species)
        {
            StatsText.text = species.BodySize + " / " + species.Population + " / " + species.GetFood();
            bool isOwn = species.Owner.IsLocalPlayer();
            string traits = "";
            foreach (Card trait in species.Traits)
            {
                traits += (isOwn || species.HasFaceUpTrait(trait.CardType) ? trait.CardType : HIDDEN_TRAIT) + "\n";
            }
            TraitsText.text = traits;
        }

        public void TweenPropertyValueOnMaterial(string property, float value, float duration)
        {
            BadgeRenderer.material.DOFloat(value, property, duration);
        }
    }
}
