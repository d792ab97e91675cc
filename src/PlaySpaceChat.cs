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

        lines.BeginUpdate();
        if (messages.Count < lines.Count)
        {
            lines.Clear();
        }
        for (int i = lines.Count; i < messages.Count; i++)
        {
            lines.Add(CreateLine(senders[i], messages[i]));
        }
        lines.EndUpdate();
        ChatView.ScrollRect.verticalNormalizedPosition = 0;
    }

    private EvoChatLine CreateLine(string senderID, string message)
    {
        PlatformManager platform = PlatformManager.Instance;
        EvoChatLine line = new EvoChatLine();
        line.Incoming = senderID != platform.MyPlayFabID;
        line.Message = message;
        line.Time = DateTime.Now;
        line.PlayerID = senderID;
        int index = platform.MatchIDs.IndexOf(senderID);
        if (index >= 0)
        {
            line.PlayerAvatar = platform.MatchAvatars[index];
            line.PlayerColor = platform.MatchColors[index];
        }
        return line;
    }
}
