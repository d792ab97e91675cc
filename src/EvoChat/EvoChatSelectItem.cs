/*
 * One pooled row in the chat selection list, showing a friend's avatar, a name tinted with the
 * primary color, and the latest message with its time. Clicking a row clears every selection in
 * EvoChatSelectView and selects this one. The background image marks the selected row.
 */
using I2.Loc;
using System;
using TMPro;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace EvoChat
{
    public class EvoChatSelectItem : ComponentPool<EvoChatSelectItem>, IEvoChatSelectLineComponent
    {
        public PlayerAvatarManager AvatarManager;
        public TextMeshProUGUI Name;
        public TextMeshProUGUI Message;
        public TextMeshProUGUI Time;
        public ColorAvatar Avatar;
        public Image Background;
        public EvoChatSelectView Parent;
        private EvoChatSelectLine _currentItem;

        public IEvoChatSelectLineComponent IInstance(Transform parent)
        {
            return this.Instance(parent);
        }

        public void SetData(EvoChatSelectLine item)
        {
            _currentItem = item;
            Avatar.SetAvatar(AvatarManager.GetAvatarSprite(item.PlayerAvatar), AvatarManager.GetPrimaryColor(item.PlayerColor), AvatarManager.GetSecondaryColor(item.PlayerColor));
            Name.text = item.Username;
            Name.color = AvatarManager.GetPrimaryColor(item.PlayerColor);

            // With no message, both the message and the time are hidden, leaving only the name and
            // avatar.
            if (!string.IsNullOrEmpty(item.Message))
            {
                Message.gameObject.SetActive(true);
                Time.gameObject.SetActive(true);
                Message.text = item.Message;
                Time.text = FormatTime(item.Time);
            }
            else
            {
                Message.gameObject.SetActive(false);
                Time.gameObject.SetActive(false);
            }

            Background.enabled = item.Selected;
        }

        /// <summary>
        /// Clicking a row that is already selected does nothing.
        /// </summary>
        public void OnClick()
        {
            if (!_currentItem.Selected)
            {
                Parent.ClearSelected();
                _currentItem.Selected = true;
                Parent.Resize();
            }
        }

        /// <summary>
        /// A time on the current calendar day gives the short time. Otherwise, fewer than 8 whole
        /// days between today's midnight and the time gives the weekday name, so a message from
        /// three days ago shows that day's name. Anything older gives the short date. All three use
        /// the current culture.
        /// </summary>
        private string FormatTime(DateTime time)
        {
            if (time.Year == DateTime.Now.Year && time.Month == DateTime.Now.Month && time.Day == DateTime.Now.Day)
                return time.ToShortTimeString();
            else if (DateTime.Today.Subtract(time).Days < 8)
                return time.DayOfWeek.ToString();
            else
                return time.ToShortDateString();
        }

        void IEvoChatSelectLineComponent.Free(Transform parent)
        {
            this.Free(parent);
        }
    }
}
