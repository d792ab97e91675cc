/*
 * Plain data records for messaging: a mailbox list with an unread total, one conversation summary
 * per sender that keeps a sortable DateTime beside its time string, and a single message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayFabMailboxes
{
    public List<PlayFabMailbox> Receivers = new List<PlayFabMailbox>();
    public int Unread;
}

public class PlayFabMailbox
{
    public string Sender;
    public string DisplayName;

    public int PlayerAvatar;
    public int PlayerColor;
    public string Message;
    public string Time;
    public int Unread;
    public Boolean Mute;
    public System.DateTime SortTime;
}

public class PlayFabMessage
{
    public string Sender;
    public string Message;
    public string Time;
}
