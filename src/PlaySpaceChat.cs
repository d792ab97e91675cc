using System;
using System.Collections.Generic;
using Core.API;
using EvoChat;
using TMPro;
using UIWidgets;
using UnityEngine;

/// <summary>
/// The in-match chat window. It shows the match's conversation from PlatformManager, senders
/// known by their PlayFab ids and the local player's own lines as outgoing, and sends what the
/// player types.
/// </summary>
public class PlaySpaceChat : MonoBehaviour
{
    public ChatWindow ChatWindow;
    public EvoChatView ChatView;
    public TMP_InputField MessageInput;

    public bool IsChatOpen { get; private set; }

    public void InitialzeWindow(List<PlayerState> players)
    {
        ChatView.FullDataSource = new ObservableList<EvoChatLine>();
        CloseChat();
    }

    public void OpenChat()
    {
        IsChatOpen = true;
        ChatWindow.ParentTransform.gameObject.SetActive(true);
    }

    public void CloseChat()
    {
        IsChatOpen = false;
        ChatWindow.ParentTransform.gameObject.SetActive(false);
    }

    public void OnSendClick()
    {
        if (!string.IsNullOrEmpty(MessageInput.text))
        {
            PlatformManager.Instance.SendGameMessage(MessageInput.text);
            MessageInput.text = string.Empty;
        }
    }

    private void Update()
    {
        if (ChatView.FullDataSource == null)
        {
            return;
        }

        // The manager holds the whole conversation; the lines not shown yet are added in one change.
        List<string> senders = PlatformManager.Instance.GameMessageSenders;
        List<string> messages = PlatformManager.Instance.GameMessages;
        ObservableList<EvoChatLine> lines = ChatView.FullDataSource;
        if (messages.Count == lines.Count)
        {
            return;
        }

        PlatformManager platform = PlatformManager.Instance;
        List<string> ids = platform.MatchIDs;
        List<int> avatars = platform.MatchAvatars;
        List<int> colors = platform.MatchColors;
        lines.BeginUpdate();
        if (messages.Count < lines.Count)
        {
            lines.Clear();
        }
        for (int i = lines.Count; i < messages.Count; i++)
        {
            lines.Add(CreateLine(senders[i], messages[i], ids, avatars, colors));
        }
        lines.EndUpdate();
        ChatView.ScrollRect.verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// A chat line, outgoing when this player sent it, with the sender's avatar and colour found
    /// by the sender's place among the players' ids.
    /// </summary>
    public static EvoChatLine CreateLine(string senderID, string message, List<string> ids, List<int> avatars, List<int> colors)
    {
        EvoChatLine line = new EvoChatLine();
        line.Incoming = senderID != PlatformManager.Instance.MyPlayFabID;
        line.Message = message;
        line.Time = DateTime.Now;
        line.PlayerID = senderID;
        int index = ids.IndexOf(senderID);
        if (index >= 0)
        {
            line.PlayerAvatar = avatars[index];
            line.PlayerColor = colors[index];
        }
        return line;
    }
}
