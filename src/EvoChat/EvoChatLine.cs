/*
 * EvoChatLine holds one chat message, and the incoming and outgoing components are pooled UI rows
 * that show it. Both size their bubble the same way: the text's preferred width plus MarginBuffer,
 * capped at MaxWidth. The bubble is centered when the text fits and left-aligned when capped.
 */
using I2.Loc;
using System;
using TMPro;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace EvoChat
{
    /// <summary>
    /// Height comes from the UIWidgets IItemHeight interface used by the custom-height list.
    /// </summary>
    public class EvoChatLine : IItemHeight
    {
        public bool Incoming;
        public string Message;
        public DateTime Time;
        public string PlayerID;
        public int PlayerAvatar;
        public int PlayerColor;
        public float Height { get; set; }
    }

    public class EvoChatLineIncoming : ComponentPool<EvoChatLineIncoming>, IEvoChatLineComponent
    {
        public PlayerAvatarManager AvatarManager;
        public TextMeshProUGUI Message;
        public ColorAvatar Avatar;
        public RectTransform Background;
        public EasyLayout.EasyLayout Layout;
		public float MaxWidth = 652.0f;
		public float MarginBuffer = 21.0f;
		

		/// <summary>
		/// IInstance takes a pooled copy under parent; the explicit Free below returns it.
		/// </summary>
		public IEvoChatLineComponent IInstance(Transform parent)
        {
            return this.Instance(parent);
        }

        public void SetData(EvoChatLine item)
        {
            Message.SetText(item.Message);
            Avatar.SetAvatar(AvatarManager.GetAvatarSprite(item.PlayerAvatar), AvatarManager.GetPrimaryColor(item.PlayerColor), AvatarManager.GetSecondaryColor(item.PlayerColor));
            // Example: a preferred width of 600 gives 621, under 652, so the bubble is 621 wide
            // and centered. A width of 700 gives 721, so the bubble is capped at 652 and
            // left-aligned. Only the width changes; the background keeps its height.
            Vector2 messageSize = Message.GetPreferredValues();
            float totalWidth = messageSize.x + MarginBuffer;
            bool maxed = totalWidth > MaxWidth;
            Background.sizeDelta = new Vector2(maxed ? MaxWidth : totalWidth, Background.sizeDelta.y);
            Layout.RowAlign = maxed ? EasyLayout.HorizontalAligns.Left : EasyLayout.HorizontalAligns.Center;
        }

        void IEvoChatLineComponent.Free(Transform parent)
        {
            this.Free(parent);
        }
    }

    public class EvoChatLineOutgoing : ComponentPool<EvoChatLineOutgoing>, IEvoChatLineComponent
    {
        public PlayerAvatarManager AvatarManager;
        public TextMeshProUGUI Message;
        public ColorAvatar Avatar;
        public RectTransform Background;
        public EasyLayout.EasyLayout Layout;
		public float MaxWidth = 652.0f;
        public float MarginBuffer = 21.0f;
		

        public IEvoChatLineComponent IInstance(Transform parent)
        {
            return this.Instance(parent);
        }

        /// <summary>
        /// Same sizing as EvoChatLineIncoming.SetData.
        /// </summary>
        public void SetData(EvoChatLine item)
        {
            Message.SetText(item.Message);
            Avatar.SetAvatar(AvatarManager.GetAvatarSprite(item.PlayerAvatar), AvatarManager.GetPrimaryColor(item.PlayerColor), AvatarManager.GetSecondaryColor(item.PlayerColor));
            Vector2 messageSize = Message.GetPreferredValues();
            float totalWidth = messageSize.x + MarginBuffer;
            bool maxed = totalWidth > MaxWidth;
            Background.sizeDelta = new Vector2(maxed ? MaxWidth : totalWidth, Background.sizeDelta.y);
            Layout.RowAlign = maxed ? EasyLayout.HorizontalAligns.Left : EasyLayout.HorizontalAligns.Center;
        }

        void IEvoChatLineComponent.Free(Transform parent)
        {
            this.Free(parent);
        }
    }
}
