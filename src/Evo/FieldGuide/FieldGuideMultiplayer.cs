using System.Collections.Generic;
using Core.API;
using UnityEngine;
using Zalrevia.FieldGuide;

namespace Evo.FieldGuide
{
    /// <summary>
    /// The multiplayer page of the online scroll: the player's team of friends and AI, one per
    /// slot.
    /// </summary>
    public class FieldGuideMultiplayer : FieldGuideScrollPage
    {
        public List<FieldGuidePlayerDroppable> Slots;
        /// <summary>
        /// One per AIDifficulty, in its order.
        /// </summary>
        public List<Sprite> SmallPaints;
        public Sprite FriendPaint;

        private const string AI_NAME = "AI_Name_";
        private const string AI_TYPE = "AI_";
        private const string FRIEND_ONLINE = "Friend_Online";
        private const string FRIEND_OFFLINE = "Friend_Offline";
        private const string FRIEND_BUSY = "Friend_Busy";

        private void Awake()
        {
            elementGroup = GetComponent<CanvasGroup>();
        }

        private void Start()
        {
            for (int i = 0; i < Slots.Count; i++)
            {
                Slots[i].MPParent = this;
                Slots[i].PlayerIndex = i;
                Slots[i].Interactable = true;
                subAvatars.Add(Slots[i].PlayerAvatar);
                Slots[i].DeactivateDroppable();
            }
        }

        public void AddAI(AIDifficulty difficulty, AIPersonality personality)
        {
            SetAI(Slots.Find(slot => !slot.IsActive), difficulty, personality);
        }

        public void ReplaceAI(int index, AIDifficulty difficulty, AIPersonality personality)
        {
            SetAI(Slots[index], difficulty, personality);
        }

        public void AddFriend(int friendIndex)
        {
            SetFriend(Slots.Find(slot => !slot.IsActive), friendIndex);
        }

        public void ReplaceFriend(int index, int friendIndex)
        {
            SetFriend(Slots[index], friendIndex);
        }

        public void RemovePlayer(int index)
        {
            Slots[index].DeactivateDroppable();
        }

        /// <summary>
        /// With friends on the team, invites them and the team's AIs to a private game, whose lobby
        /// the main menu then opens. Without, joins the quick match, whose search runs on while the
        /// player plays alone.
        /// </summary>
        public void OnStartClick()
        {
            List<FieldGuidePlayerDroppable> team = Slots.FindAll(slot => slot.IsActive);
            List<string> friends = team.FindAll(slot => slot.Human).ConvertAll(slot => slot.FriendID);
            List<FieldGuidePlayerDroppable> ais = team.FindAll(slot => !slot.Human);
            if (friends.Count > 0)
            {
                PlatformManager.Instance.SendPrivateGameInvite(friends, ais.ConvertAll(slot => slot.Difficulty), ais.ConvertAll(slot => slot.Personality));
            }
            else
            {
                PlatformManager.Instance.FindMatch();
                Parent.Manager.LoadGameScene(FieldGuideManager.GAME_CAMERA_POSITION);
            }
        }

        public string GetNameKey(AIDifficulty difficulty, AIPersonality personality)
        {
            return AI_NAME + personality;
        }

        public string GetTypeKey(bool human, bool online, bool busy, AIDifficulty difficulty)
        {
            if (!human)
            {
                return AI_TYPE + difficulty;
            }
            return busy ? FRIEND_BUSY : (online ? FRIEND_ONLINE : FRIEND_OFFLINE);
        }

        public Sprite GetSmallPaint(bool human, AIDifficulty difficulty)
        {
            return human ? FriendPaint : SmallPaints[(int)difficulty];
        }

        /// <summary>
        /// A null slot means the team is full.
        /// </summary>
        private void SetAI(FieldGuidePlayerDroppable slot, AIDifficulty difficulty, AIPersonality personality)
        {
            if (slot == null)
            {
                return;
            }

            slot.Human = false;
            slot.Difficulty = difficulty;
            slot.Personality = personality;
            slot.ActivateDroppable();
        }

        /// <summary>
        /// A friend already on the team is not added twice.
        /// </summary>
        private void SetFriend(FieldGuidePlayerDroppable slot, int friendIndex)
        {
            string friendID = PlatformManager.Instance.Friends[friendIndex].PlayFabID;
            if (slot == null || Slots.Exists(other => other.IsActive && other.Human && other.FriendID == friendID))
            {
                return;
            }

            slot.Human = true;
            slot.FriendIndex = friendIndex;
            slot.FriendID = friendID;
            slot.ActivateDroppable();
        }
    }
}
