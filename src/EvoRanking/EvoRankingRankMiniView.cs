using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace EvoRanking
{
	/// <summary>
	/// Compact rank row, with a ribbon on this rank and the ranks above it and an outlined avatar
	/// while locked.
	/// </summary>
	public class EvoRankingRankMiniView : UIWidgets.ComponentPool<EvoRankingRankMiniView>, IEvoRankingLineComponent
	{
		public SpeciesAvatarManager AvatarManager;
	    public GameObject Ribbon;
		public I2.Loc.Localize LocalizeText;
		public TextMeshProUGUI RankTitle;
		public Image SpeciesAvatar;
		public RectTransform Background;
		public EasyLayout.EasyLayout Layout;
		public float MaxWidth = 652;
		// buffer to span off-screen
		public float MarginBuffer = 21;

	    const string TERM_RANK_RANK = "Rank_Rank";
	    const string TERM_RANK_ENDGAME = "Rank_EndGame_";

	    public IEvoRankingLineComponent IInstance(Transform parent)
		{
			return Instance(parent);
		}

		public void SetData(EvoRankingLine item)
		{
			string rankIndex = item.RankIndex < 10 ? "0" + item.RankIndex : item.RankIndex.ToString();
			// Set Rank Title
	        string rankTitle = TERM_RANK_ENDGAME + rankIndex;
	        RankTitle.SetText(I2.Loc.LocalizationManager.GetTermTranslation(TERM_RANK_RANK) 
	                           + " #" + item.RankIndex + System.Environment.NewLine 
	                           + I2.Loc.LocalizationManager.GetTermTranslation(rankTitle));
	        // Localize component does not support using variables, so to get around it we manually change the text
	        // Set Rank Image
	        // Rank 1: show all available and first locked avatars
	        // Other: Show previous avatars and one set ahead
	        int avatarIndex = item.RankIndex == 1 ? PlatformManager.Instance.Rank1Avatar : (PlatformManager.Instance.MaxRankingTotal - item.RankIndex);
	        // The ribbon shows for the player's own rank and every higher index.
	        if (item.RankIndex >= item.PlayerCurrentRank)
	            Ribbon.gameObject.SetActive(true);
	        else
	            Ribbon.gameObject.SetActive(false);
	        // Set avatar
	        if (PlatformManager.Instance.IsAvatarUnlocked(avatarIndex))
	            SpeciesAvatar.sprite = AvatarManager.GetAvatarSprite(avatarIndex, AvatarType.Omnivore);
	        else
	            SpeciesAvatar.sprite = AvatarManager.GetAvatarSprite(avatarIndex, AvatarType.Outline);
	    }

		// used for IEvoRankingLineComponent interface
		void IEvoRankingLineComponent.Free(Transform parent)
		{
			Free(parent);
		}
	}
}
