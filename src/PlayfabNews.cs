/*
 * Plain data records for a list of news items, each with an ID, a date string, a title and a
 * message.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayFabNewsItems
{
    public List<PlayFabNewsItem> Items = new List<PlayFabNewsItem>();
}

public class PlayFabNewsItem
{
    public int ID;
    public string Date;
    public string Title;
    public string Message;
}
