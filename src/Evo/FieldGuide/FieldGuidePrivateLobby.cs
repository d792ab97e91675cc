/*
 * Update polls the platform's accepted invitation each frame and maps its four seats onto the
 * slots in order, host first. A slot is activated when its seat fills, refreshed while it stays
 * filled, and deactivated when it empties. The start button only asks the platform to start the
 * match. The scene loads from Update once the platform reports the match started.
 */
using System.Collections.Generic;
using Core.API;
using UnityEngine;
using Zalrevia.FieldGuide;

namespace Evo.FieldGuide
{
    /// <summary>
    /// The private lobby of the online scroll, whose slots show an accepted invitation's players
    /// and cannot be edited.
    /// </summary>
    public class FieldGuidePrivateLobby : FieldGuideScrollPage
    {
        /// <summary>
        /// Slot 0 shows the host and slots 1 to 3 show players one to three. Update never fills
        /// slots past the fourth.
        /// </summary>
        public List<FieldGuidePlayerDroppable> Slots;
        /// <summary>
        /// One per AIDifficulty, in its order.
        /// </summary>
        public List<Sprite> SmallPaints;
        public Sprite FriendPaint;

        /// <summary>
        /// The enum member's name is appended to these prefixes to form the localization key.
        /// </summary>
        private const string AI_NAME = "AI_Name_";
        private const string AI_TYPE = "AI_";
        private const string LOBBY_HOST = "Lobby_Host";
        private const string LOBBY_JOINED = "Lobby_Joined";
        private const string LOBBY_INVITED = "Lobby_Invited";

        /// <summary>
        /// Set once the scene load has begun, so later frames with HasMatchStarted still true do
        /// not load it again.
        /// </summary>
        private bool _starting;

        private void Awake()
        {
            elementGroup = GetComponent<CanvasGroup>();
        }

        private void Start()
        {
            for (int i = 0; i < Slots.Count; i++)
            {
                Slots[i].LParent = this;
                Slots[i].PlayerIndex = i;
            }
        }

        /// <summary>
        /// Shows the private game's invitation: the host, then each team slot's friend (joined
        /// once in the match, gone once declined) or AI. When the host has started the match, the
        /// game scene loads.
        /// </summary>
        private void Update()
        {
            UpdateOpacity();
            PlayFabInvitation invitation = PlatformManager.Instance.AcceptedInvitation;
            if (invitation == null)
            {
                return;
            }
            string[] ids = { invitation.HostID, invitation.PlayerOneID, invitation.PlayerTwoID, invitation.PlayerThreeID };
            // The host seat has no difficulty or personality, so it can only be human.
            string[] difficulties = { null, invitation.PlayerOneDifficulty, invitation.PlayerTwoDifficulty, invitation.PlayerThreeDifficulty };
            string[] personalities = { null, invitation.PlayerOnePersonality, invitation.PlayerTwoPersonality, invitation.PlayerThreePersonality };
            for (int i = 0; i < Slots.Count && i < ids.Length; i++)
            {
                FieldGuidePlayerDroppable slot = Slots[i];
                // A seat is human when it has an id that is not in DeclinedInvitations, and AI
                // when it has no id but has a difficulty. A seat that is neither leaves its slot
                // empty.
                bool human = !string.IsNullOrEmpty(ids[i]) && !PlatformManager.Instance.DeclinedInvitations.Contains(ids[i]);
                bool ai = string.IsNullOrEmpty(ids[i]) && !string.IsNullOrEmpty(difficulties[i]);
                if (!human && !ai)
                {
                    if (slot.IsActive)
                    {
                        slot.DeactivateDroppable();
                    }
                }
                else if (!slot.IsActive)
                {
                    slot.Human = human;
                    // Negative and unique per slot (slot 0 gets -1, slot 3 gets -4), so it never
                    // equals a friends-list index, which starts at 0.
                    slot.FriendIndex = -1 - i;
                    slot.FriendID = ids[i];
                    if (ai)
                    {
                        // The invitation's strings must be AIDifficulty and AIPersonality member
                        // names, since Enum.Parse throws on any other.
                        slot.Difficulty = (AIDifficulty)System.Enum.Parse(typeof(AIDifficulty), difficulties[i]);
                        slot.Personality = (AIPersonality)System.Enum.Parse(typeof(AIPersonality), personalities[i]);
                    }
                    slot.ActivateDroppable();
                }
                else
                {
                    // A filled slot is only refreshed, and its human or AI settings stay until it
                    // is emptied.
                    slot.UpdateDroppable();
                }
            }
            if (PlatformManager.Instance.HasMatchStarted && !_starting)
            {
                _starting = true;
                Parent.Manager.LoadGameScene(FieldGuideManager.GAME_CAMERA_POSITION);
            }
        }

        /// <summary>
        /// The host starts the match; a guest waits for the host.
        /// </summary>
        public void OnStartClick()
        {
            PlatformManager.Instance.StartMatch();
        }

        public string GetNameKey(AIDifficulty difficulty, AIPersonality personality)
        {
            return AI_NAME + personality;
        }

        public string GetTypeKey(int index, bool human, bool online, AIDifficulty difficulty)
        {
            if (!human)
            {
                return AI_TYPE + difficulty;
            }
            // A human seat at the platform's HostIndex reads as host. Other human seats read as
            // joined when online and invited otherwise.
            return index == PlatformManager.Instance.HostIndex ? LOBBY_HOST : (online ? LOBBY_JOINED : LOBBY_INVITED);
        }

        public Sprite GetSmallPaint(bool human, AIDifficulty difficulty)
        {
            return human ? FriendPaint : SmallPaints[(int)difficulty];
        }
    }
}
