/*
 * Plain data record for one friend: identity, avatar and color indices, rating figures, and busy
 * and online flags.
 */
using System;
using UnityEngine;

public class PlayFabFriend
{
    public string PlayFabID;
    public string DisplayName;

    public int PlayerAvatar;
    public int PlayerColor;
    public int Elo;
    public int Ranking;
    public int Points;
    public int Wins;
    public Boolean Busy;
    public Boolean Online;
}
