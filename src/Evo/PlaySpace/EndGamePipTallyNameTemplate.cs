/*
 * A data-only holder: its public fields gather one tally row's UI references with the row's
 * changing tally state, such as stack position, point total and a sliced texture with its pixels.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evo.PlaySpace
{
    /// <summary>
    /// The parts of one nameplate row of the final tally, and the state of its pip stack.
    /// </summary>
    public class EndGamePipTallyNameTemplate
    {
        public int PlayerIndex;
        public RectTransform ParentTransform;
        public Text PlayerNameText;
        public ColorAvatar AvatarLogic;
        public Image RankingSprite;
        public Image Pipstack;
        public Texture2D TextureInstance;
        public RectTransform TransferPipTransform;
        public Image TransferPip;
        public Text TraitsCircleTotalText;
        public Text PopulationCircleTotalText;
        public Text MeatFoodCircleTotalText;
        public Text PlantFoodCircleTotalText;
        public RectTransform EqualsSign;
        public Text TotalPointsUIText;
        public RectTransform FoodBagSpawnPoint;
        public int CurrentHorizontalStackPosition;
        /// <summary>
        /// Nothing here keeps TotalPoints in step with TotalPointsUIText; whoever updates one must
        /// update the other.
        /// </summary>
        public int TotalPoints;
        public Texture2D CurrentSlicedSection;
        public Color[] CurrentSlicedPixels;
    }
}
