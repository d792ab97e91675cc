using System.Collections.Generic;
using System.Linq;
using EvoChat;
using TMPro;
using UIWidgets;

namespace Evo.FieldGuide
{
    /// <summary>
    /// The chat page: private messages with friends. The picker holds each friend with the newest
    /// message of their conversation, one row selected; the conversation shows the selected
    /// friend's mail, this player's own lines outgoing; the typed line goes to that friend. Both
    /// follow the friends and mail that the backend's heartbeat brings.
    /// </summary>
    public class FieldGuideChat : FieldGuidePages
    {
        public EvoChatSelectView SelectView;
        public EvoChatView ChatView;
        public TMP_InputField MessageInput;

        private List<PlayFabFriend> _friends;
        private PlayFabMailboxes _mailbox;
        private string _selectedID;

        private string SelectedID => SelectView.DataSource.Where(line => line.Selected).Select(line => line.FriendID).FirstOrDefault();

        private void Start()
        {
            ChatView.FullDataSource = new ObservableList<EvoChatLine>();
        }

        private void Update()
        {
            // The backend replaces its friends list and mailbox with each answer that brings them.
            PlatformManager platform = PlatformManager.Instance;
            bool changed = platform.Friends != _friends || platform.Mailbox != _mailbox;
            if (changed)
            {
                _friends = platform.Friends;
                _mailbox = platform.Mailbox;
                ShowFriends(SelectedID);
            }

            string selectedID = SelectedID;
            if (changed || selectedID != _selectedID)
            {
                ShowConversation(selectedID);
            }
        }

        /// <summary>
        /// The selected friend stays selected; when none is, the first row is.
        /// </summary>
        private void ShowFriends(string selectedID)
        {
            List<EvoChatSelectLine> lines = _friends.Select(friend =>
            {
                PlayFabMailbox mail = _mailbox.Receivers.FirstOrDefault(receiver => receiver.Sender == friend.PlayFabID) ?? new PlayFabMailbox();
                return new EvoChatSelectLine
                {
                    Selected = friend.PlayFabID == selectedID,
                    FriendID = friend.PlayFabID,
                    Username = friend.DisplayName,
                    Message = mail.Message,
                    Time = mail.SortTime.ToLocalTime(),
                    PlayerAvatar = friend.PlayerAvatar,
                    PlayerColor = friend.PlayerColor
                };
            }).OrderBy(line => line).ToList();
            if (lines.Count > 0 && !lines.Any(line => line.Selected))
            {
                lines[0].Selected = true;
            }

            ObservableList<EvoChatSelectLine> data = new ObservableList<EvoChatSelectLine>();
            data.AddRange(lines);
            SelectView.FullDataSource = data;
        }

        /// <summary>
        /// The conversation shown is built again only when another friend is selected or its mail
        /// has changed, then scrolled to the newest line.
        /// </summary>
        private void ShowConversation(string friendID)
        {
            PlatformManager platform = PlatformManager.Instance;
            List<PlayFabMessage> inbox = platform.GetInbox(friendID);
            if (friendID == _selectedID && inbox.Count == ChatView.FullDataSource.Count)
            {
                return;
            }

            _selectedID = friendID;
            PlayFabFriend friend = _friends.FirstOrDefault(f => f.PlayFabID == friendID) ?? new PlayFabFriend();
            List<string> ids = new List<string> { friendID, platform.MyPlayFabID };
            List<int> avatars = new List<int> { friend.PlayerAvatar, platform.ProfilePicture };
            List<int> colors = new List<int> { friend.PlayerColor, platform.ProfileColor };
            ObservableList<EvoChatLine> lines = new ObservableList<EvoChatLine>();
            lines.AddRange(inbox.Select(message => PlaySpaceChat.CreateLine(message.Sender, message.Message, ids, avatars, colors)));
            ChatView.FullDataSource = lines;
            ChatView.ScrollRect.verticalNormalizedPosition = 0;
        }

        public void OnSendClick()
        {
            string friendID = SelectedID;
            if (friendID != null && !string.IsNullOrEmpty(MessageInput.text))
            {
                PlatformManager.Instance.SendPrivateMessage(friendID, MessageInput.text);
                MessageInput.text = string.Empty;
            }
        }
    }
}
