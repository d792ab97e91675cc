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
        public List<FieldGuidePlayerDroppable> Slots;
        /// <summary>
        /// One per AIDifficulty, in its order.
        /// </summary>
        public List<Sprite> SmallPaints;
        public Sprite FriendPaint;

        private const string AI_NAME = "AI_Name_";
        private const string AI_TYPE = "AI_";
        private const string LOBBY_HOST = "Lobby_Host";
        private const string LOBBY_JOINED = "Lobby_Joined";
        private const string LOBBY_INVITED = "Lobby_Invited";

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
            return index == PlatformManager.Instance.HostIndex ? LOBBY_HOST : (online ? LOBBY_JOINED : LOBBY_INVITED);
        }

        public Sprite GetSmallPaint(bool human, AIDifficulty difficulty)
        {
            return human ? FriendPaint : SmallPaints[(int)difficulty];
        }
    }
}
