using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace EvoRanking
{
	/// <summary>
	/// Pooled row for the player's own rank: title, species avatar, the player's profile avatar and
	/// up to four discoveries.
	/// </summary>
	public class EvoRankingCurrentRankView : UIWidgets.ComponentPool<EvoRankingCurrentRankView>, IEvoRankingLineComponent
	{
		public SpeciesAvatarManager SpeciesAvatarManager;
		public PlayerAvatarManager PlayerAvatarManager;
		public List<Transform> Discoveries;
		public I2.Loc.Localize LocalizeText;
		public TextMeshProUGUI RankTitle;
		public Image SpeciesAvatar;
		public ColorAvatar PlayerAvatar;
		public RectTransform Background;
		public EasyLayout.EasyLayout Layout;
	    public Image IndexCardImage;
	    public Sprite TwoDiscoveriesSprite;
	    private Sprite _indexCardSprite;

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
			// Pads with a zero so that, for example, rank 7 uses the term Rank_EndGame_07.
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
			SpeciesAvatar.sprite = SpeciesAvatarManager.GetAvatarSprite(avatarIndex, AvatarType.Omnivore);
			// Set original Player Avatar
			PlayerAvatar.SetAvatar(PlayerAvatarManager.GetAvatarSprite(PlatformManager.Instance.ProfilePicture), 
	            PlayerAvatarManager.GetPrimaryColor(PlatformManager.Instance.ProfileColor), 
	            PlayerAvatarManager.GetSecondaryColor(PlatformManager.Instance.ProfileColor));
	        // Rank 1: two Discoveries; other ranks show the card the row was made with
	        if (_indexCardSprite == null)
	            _indexCardSprite = IndexCardImage.sprite;
	        if (item.PlayerCurrentRank == PlatformManager.Instance.MaxRankingTotal)
	            IndexCardImage.sprite = TwoDiscoveriesSprite;
	        else
	            IndexCardImage.sprite = _indexCardSprite;
	        // Set Discoveries
	        for (int i = 1; i <= 4; i++)
			{
				// Discoveries has to hold at least four entries; points above 4 light all four.
				if (i <= item.Points)
					Discoveries[i - 1].gameObject.SetActive(true);
				else
					Discoveries[i - 1].gameObject.SetActive(false);
			}
		}
		// used for IEvoRankingLineComponent interface
		void IEvoRankingLineComponent.Free(Transform parent)
		{
			Free(parent);
		}
	}
}
