using UnityEngine;
using Evo.FieldGuide;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Core.API;
using I2.Loc;

namespace Zalrevia.FieldGuide {
	/// <summary>
	/// A team slot in a lobby that receives dragged AI or friend entries and shows either an AI, a
	/// friend, an invitation player or an empty slot, depending on which parent is set.
	/// </summary>
	public class FieldGuidePlayerDroppable : MonoBehaviour, IDropHandler {
		/// <summary>
		/// The name of the player.
		/// </summary>
		public TextMeshProUGUI PlayerName;
		/// <summary>
		/// The player/AI type.
		/// </summary>
		public Localize PlayerTypeText;
		/// <summary>
		/// The avatar for this player.
		/// </summary>
		public ColorAvatar PlayerAvatar;
		/// <summary>
		/// The box this player resides in.
		/// </summary>
		public Image PlayerBox;
		/// <summary>
		/// The mask surrounding the paint brush image.
		/// </summary>
		public RectTransform PlayerPaintMask;
		/// <summary>
		/// The little paint brush.
		/// </summary>
		public Image PlayerTypePaint;
		/// <summary>
		/// Empty differentiater between Empty Player and Player Slot.
		/// </summary>
		public Image EmptyPlayer;
		/// <summary>
		/// The text that refers to empty slots.
		/// </summary>
		public Localize EmptyText;
		/// <summary>
		/// The button that removes the associated player.
		/// </summary>
		public Button RemoveButton;
		/// <summary>
		/// The animation for removing a player.
		/// </summary>
		public Animator RemoveAnimator;
		/// <summary>
		/// The particle system when dragging a player or AI.
		/// </summary>
		public ParticleSystem Glow;
		/// <summary>
		/// The particle system for when an action occurs.
		/// </summary>
		public ParticleSystem Action;
		/// <summary>
		/// The particle system for when the icon changes to the question mark.
		/// </summary>
		public ParticleSystem Dust;
		/// <summary>
		/// Determines whether the player can be interacted with.
		/// </summary>
		[HideInInspector]
		public bool Interactable;
		/// <summary>
		/// The index for the player (Team Index).
		/// </summary>
		[HideInInspector]
		public int PlayerIndex;
		/// <summary>
		/// If true, then this is a human player. Otherwise, it is an AI.
		/// </summary>
		[HideInInspector]
		public bool Human;
		/// <summary>
		/// The player's friend index.
		/// </summary>
		[HideInInspector]
		public int FriendIndex;
		/// <summary>
		/// The player's PlayFab ID.
		/// </summary>
		[HideInInspector]
		public string FriendID;
		/// <summary>
		/// The difficulty of the AI on this droppable.
		/// </summary>
		[HideInInspector]
		public AIDifficulty Difficulty;
		/// <summary>
		/// The personality of the AI on this droppable.
		/// </summary>
		[HideInInspector]
		public AIPersonality Personality;
		/// <summary>
		/// The parent for single player.
		/// </summary>
		[HideInInspector]
		public FieldGuideQuickPlay SPParent;
		/// <summary>
		/// The parent for multiplayer.
		/// </summary>
		[HideInInspector]
		public FieldGuideMultiplayer MPParent;
		/// <summary>
		/// The parent for Private Lobby.
		/// </summary>
		[HideInInspector]
		public FieldGuidePrivateLobby LParent;
		/// <summary>
		/// The animator on the droppable.
		/// </summary>
		[HideInInspector]
		public Animator DroppableAnimator;
		private GameObject _glowObject;

		/// <summary>
		/// Returns true if the droppable is currently active.
		/// </summary>
		public bool IsActive { get; private set; }

		void Awake() {
			DroppableAnimator = GetComponent<Animator>();
			// The glow object is cached so drag start and end only toggle it.
			_glowObject = Glow.gameObject;
		}

		/// <summary>
		/// Activates the droppable overriding whatever existed in the droppable before matching the desired parameters.
		/// </summary>
		public void ActivateDroppable() {
			IsActive = true;
			this.PlayerName.gameObject.SetActive(true);
			PlayerAvatar.gameObject.SetActive(true);
			PlayerPaintMask.gameObject.SetActive(true);
			PlayerBox.gameObject.SetActive(true);
			// Clear color hides the empty-slot art while keeping its object active.
			EmptyPlayer.color = Color.clear;
			EmptyText.gameObject.SetActive(false);
			RemoveButton.gameObject.SetActive(Interactable);
			// Human is read here, so Human, Difficulty, Personality and the friend fields must be
			// set before calling.
			PlayerTypePaint.sprite = GetSmallPaint(Human, Difficulty);
			
			if(Human) {
				UpdateDroppable();
			}
			else {
				this.PlayerName.text = LocalizationManager.GetTermTranslation(GetNameKey(Difficulty, Personality));
				PlayerAvatar.SetAvatar(GetAIAvatarSprite(Difficulty, Personality), GetAIPrimaryColor(Difficulty, Personality), GetAISecondaryColor(Difficulty, Personality));
				PlayerAvatar.Offline = false;
				PlayerAvatar.Busy = false;
				PlayerTypeText.SetTerm(GetTypeKey(PlayerIndex, false, false, false, Difficulty));
			}
		}

		/// <summary>
		/// Call to update the droppable with the latest changes from PlayFab.
		/// </summary>
		public void UpdateDroppable() {
			if(IsActive && Human) {
				// Negative friend indices (-1 host, -2 player one, -3 player two, -4 player three) refer to the
				// accepted invitation, not the friends list.
				if(FriendIndex < 0) {
					this.PlayerName.text = GetName(FriendIndex);
					PlayerAvatar.SetAvatar(GetAvatarSprite(FriendIndex), GetPrimaryColor(FriendIndex), GetSecondaryColor(FriendIndex));
					if(Interactable) {
						PlayerAvatar.Offline = false;
						PlayerAvatar.Busy = false;
						PlayerTypeText.SetTerm(GetTypeKey(PlayerIndex, true, true, false, Difficulty));
					}
					else {
						// When the slot cannot be edited, "online" means the friend's ID is in the
						// current match.
						PlayerTypeText.SetTerm(GetTypeKey(PlayerIndex, true, PlatformManager.Instance.MatchIDs.Contains(FriendID), false, Difficulty));
					}
				}
				else {
					// Friends are matched by PlayFab ID rather than FriendIndex, since the list
					// order can change between updates; if no friend matches, the slot keeps its
					// old text and avatar.
					for(var i = 0; i < PlatformManager.Instance.Friends.Count; i++) {
						if(PlatformManager.Instance.Friends[i].PlayFabID.Equals(FriendID)) {
							this.PlayerName.text = GetName(i);
							PlayerAvatar.SetAvatar(GetAvatarSprite(i), GetPrimaryColor(i), GetSecondaryColor(i));
							if(Interactable) {
								PlayerAvatar.Offline = !PlatformManager.Instance.Friends[i].Online;
								PlayerAvatar.Busy = PlatformManager.Instance.Friends[i].Busy;
								PlayerTypeText.SetTerm(GetTypeKey(PlayerIndex, true, PlatformManager.Instance.Friends[i].Online, PlatformManager.Instance.Friends[i].Busy, Difficulty));
							}
							else {
								PlayerTypeText.SetTerm(GetTypeKey(PlayerIndex, true, PlatformManager.Instance.MatchIDs.Contains(FriendID), false, Difficulty));
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Deactivates the droppable.
		/// </summary>
		public void DeactivateDroppable() {
			IsActive = false;
			// Dust plays on every deactivate, including when the slot is already empty.
			Dust.Play();
			this.PlayerName.gameObject.SetActive(false);
			PlayerAvatar.gameObject.SetActive(false);
			PlayerPaintMask.gameObject.SetActive(false);
			PlayerBox.gameObject.SetActive(false);
			EmptyPlayer.color = Color.white;
			EmptyText.gameObject.SetActive(true);
			RemoveButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Call to tell the parent to remove this player.
		/// </summary>
		public void OnRemovePlayer() {
			if(!Interactable) { return; }

			// Only the single-player and multiplayer parents can remove; a private-lobby slot
			// ignores this call.
			if(SPParent != null) {
				SPParent.RemoveAI(PlayerIndex);
			}
			else if(MPParent != null) {
				MPParent.RemovePlayer(PlayerIndex);
			}
		}

		public void OnBeginDrag() {
			if(!Interactable) { return; }

			_glowObject.SetActive(true);
		}

		public void OnEndDrag() {
			if(!Interactable) { return; }

			_glowObject.SetActive(false);
		}

		public void OnDrop(PointerEventData dropData) {
			if(!Interactable) { return; }

			// pointerDrag is the object being dragged; either component may be absent, so each is
			// null-checked below.
			var aiDrag = dropData.pointerDrag.GetComponent<FieldGuideAIDraggable>();
			var friendDrag = dropData.pointerDrag.GetComponent<FieldGuideFriendDraggable>();
			if(aiDrag != null && !aiDrag.Locked) {
				// Replace
				if(PlayerName.gameObject.activeSelf) {
					if(SPParent != null) {
						SPParent.ReplaceAI(PlayerIndex, aiDrag.Difficulty, aiDrag.Personality);
					}
					else if(MPParent != null) {
						MPParent.ReplaceAI(PlayerIndex, aiDrag.Difficulty, aiDrag.Personality);
					}
				}
				// Add
				else {
					// Glow is switched off before adding, since the parent may reassign this slot
					// during AddAI.
					OnEndDrag();
					if(SPParent != null) {
						SPParent.AddAI(aiDrag.Difficulty, aiDrag.Personality);
					}
					else if(MPParent != null) {
						MPParent.AddAI(aiDrag.Difficulty, aiDrag.Personality);
					}
				}
			}
			else if(friendDrag != null) {
				// Replace
				if(PlayerName.gameObject.activeSelf){
					if(MPParent != null) {
						MPParent.ReplaceFriend(PlayerIndex, friendDrag.FriendIndex);
					}
				}
				// Add
				else {
					OnEndDrag();
					if(MPParent != null) {
						MPParent.AddFriend(friendDrag.FriendIndex);
					}
				}
			}
		}

		/// <summary>
		/// Indices -1 to -4 read the accepted invitation; any other value indexes Friends directly
		/// and throws if out of range.
		/// </summary>
		public string GetName(int friendIndex) {
			switch(friendIndex) {
				case -1:
					return PlatformManager.Instance.AcceptedInvitation.HostName;
				case -2:
					return PlatformManager.Instance.AcceptedInvitation.PlayerOneName;
				case -3:
					return PlatformManager.Instance.AcceptedInvitation.PlayerTwoName;
				case -4:
					return PlatformManager.Instance.AcceptedInvitation.PlayerThreeName;
				default:
					return PlatformManager.Instance.Friends[friendIndex].DisplayName;
			}
		}
		public string GetNameKey(AIDifficulty difficulty, AIPersonality personality) {
			if(SPParent != null) {
				return SPParent.GetNameKey(difficulty, personality);
			}
			if(MPParent != null) {
				return MPParent.GetNameKey(difficulty, personality);
			}
			if(LParent != null) {
				return LParent.GetNameKey(difficulty, personality);
			}
			return string.Empty;
		}
		/// <summary>
		/// The parents take different arguments: single player uses only difficulty, and only the
		/// private lobby uses the slot index.
		/// </summary>
		public string GetTypeKey(int index, bool human, bool online, bool busy, AIDifficulty difficulty) {
			if(SPParent != null) {
				return SPParent.GetTypeKey(difficulty);
			}
			if(MPParent != null) {
				return MPParent.GetTypeKey(human, online, busy, difficulty);
			}
			if(LParent != null) {
				return LParent.GetTypeKey(index, human, online, difficulty);
			}
			return string.Empty;
		}
		/// <summary>
		/// Only the private-lobby branch handles the invitation indices; the other parents always
		/// index Friends.
		/// </summary>
		public Sprite GetAvatarSprite(int friendIndex) {
			if(SPParent != null) {
				return SPParent.Parent.Manager.PlayerAvatars.GetAvatarSprite(PlatformManager.Instance.Friends[friendIndex].PlayerAvatar);
			}
			if(MPParent != null) {
				return MPParent.Parent.Manager.PlayerAvatars.GetAvatarSprite(PlatformManager.Instance.Friends[friendIndex].PlayerAvatar);
			}
			if(LParent != null) {
				switch(friendIndex) {
					case -1:
						return LParent.Parent.Manager.PlayerAvatars.GetAvatarSprite(PlatformManager.Instance.AcceptedInvitation.HostAvatar);
					case -2:
						return LParent.Parent.Manager.PlayerAvatars.GetAvatarSprite(PlatformManager.Instance.AcceptedInvitation.PlayerOneAvatar);
					case -3:
						return LParent.Parent.Manager.PlayerAvatars.GetAvatarSprite(PlatformManager.Instance.AcceptedInvitation.PlayerTwoAvatar);
					case -4:
						return LParent.Parent.Manager.PlayerAvatars.GetAvatarSprite(PlatformManager.Instance.AcceptedInvitation.PlayerThreeAvatar);
					default:
						return LParent.Parent.Manager.PlayerAvatars.GetAvatarSprite(PlatformManager.Instance.Friends[friendIndex].PlayerAvatar);
				}
			}
			// With no parent set, null sprite and white colors are returned.
			return null;
		}
		public Color GetPrimaryColor(int friendIndex) {
			if(SPParent != null) {
				return SPParent.Parent.Manager.PlayerAvatars.GetPrimaryColor(PlatformManager.Instance.Friends[friendIndex].PlayerColor);
			}
			if(MPParent != null) {
				return MPParent.Parent.Manager.PlayerAvatars.GetPrimaryColor(PlatformManager.Instance.Friends[friendIndex].PlayerColor);
			}
			if(LParent != null) {
				switch(friendIndex) {
					case -1:
						return LParent.Parent.Manager.PlayerAvatars.GetPrimaryColor(PlatformManager.Instance.AcceptedInvitation.HostColor);
					case -2:
						return LParent.Parent.Manager.PlayerAvatars.GetPrimaryColor(PlatformManager.Instance.AcceptedInvitation.PlayerOneColor);
					case -3:
						return LParent.Parent.Manager.PlayerAvatars.GetPrimaryColor(PlatformManager.Instance.AcceptedInvitation.PlayerTwoColor);
					case -4:
						return LParent.Parent.Manager.PlayerAvatars.GetPrimaryColor(PlatformManager.Instance.AcceptedInvitation.PlayerThreeColor);
					default:
						return LParent.Parent.Manager.PlayerAvatars.GetPrimaryColor(PlatformManager.Instance.Friends[friendIndex].PlayerColor);
				}
			}
			return Color.white;
		}
		public Color GetSecondaryColor(int friendIndex) {
			if(SPParent != null) {
				return SPParent.Parent.Manager.PlayerAvatars.GetSecondaryColor(PlatformManager.Instance.Friends[friendIndex].PlayerColor);
			}
			if(MPParent != null) {
				return MPParent.Parent.Manager.PlayerAvatars.GetSecondaryColor(PlatformManager.Instance.Friends[friendIndex].PlayerColor);
			}
			if(LParent != null) {
				switch(friendIndex) {
					case -1:
						return LParent.Parent.Manager.PlayerAvatars.GetSecondaryColor(PlatformManager.Instance.AcceptedInvitation.HostColor);
					case -2:
						return LParent.Parent.Manager.PlayerAvatars.GetSecondaryColor(PlatformManager.Instance.AcceptedInvitation.PlayerOneColor);
					case -3:
						return LParent.Parent.Manager.PlayerAvatars.GetSecondaryColor(PlatformManager.Instance.AcceptedInvitation.PlayerTwoColor);
					case -4:
						return LParent.Parent.Manager.PlayerAvatars.GetSecondaryColor(PlatformManager.Instance.AcceptedInvitation.PlayerThreeColor);
					default:
						return LParent.Parent.Manager.PlayerAvatars.GetSecondaryColor(PlatformManager.Instance.Friends[friendIndex].PlayerColor);
				}
			}
			return Color.white;
		}
		public Sprite GetAIAvatarSprite(AIDifficulty difficulty, AIPersonality personality) {
			if(SPParent != null) {
				// The trailing 0 is passed unchanged to every parent's avatar lookup.
				return SPParent.Parent.Manager.PlayerAvatars.GetAIAvatarSprite(difficulty, personality, 0);
			}
			if(MPParent != null) {
				return MPParent.Parent.Manager.PlayerAvatars.GetAIAvatarSprite(difficulty, personality, 0);
			}
			if(LParent != null) {
				return LParent.Parent.Manager.PlayerAvatars.GetAIAvatarSprite(difficulty, personality, 0);
			}
			return null;
		}
		public Color GetAIPrimaryColor(AIDifficulty difficulty, AIPersonality personality) {
			if(SPParent != null) {
				return SPParent.Parent.Manager.PlayerAvatars.GetAIPrimaryColor(difficulty, personality);
			}
			if(MPParent != null) {
				return MPParent.Parent.Manager.PlayerAvatars.GetAIPrimaryColor(difficulty, personality);
			}
			if(LParent != null) {
				return LParent.Parent.Manager.PlayerAvatars.GetAIPrimaryColor(difficulty, personality);
			}
			return Color.white;
		}
		public Color GetAISecondaryColor(AIDifficulty difficulty, AIPersonality personality) {
			if(SPParent != null) {
				return SPParent.Parent.Manager.PlayerAvatars.GetAISecondaryColor(difficulty, personality);
			}
			if(MPParent != null) {
				return MPParent.Parent.Manager.PlayerAvatars.GetAISecondaryColor(difficulty, personality);
			}
			if(LParent != null) {
				return LParent.Parent.Manager.PlayerAvatars.GetAISecondaryColor(difficulty, personality);
			}
			return Color.white;
		}
		public Sprite GetSmallPaint(bool human, AIDifficulty difficulty) {
			if(SPParent != null) {
				return SPParent.GetSmallPaint(difficulty);
			}
			if(MPParent != null) {
				return MPParent.GetSmallPaint(human, difficulty);
			}
			if(LParent != null) {
				return LParent.GetSmallPaint(human, difficulty);
			}
			return null;
		}
	}
}
