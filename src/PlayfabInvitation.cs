/*
 * Plain data record for a game invitation. It holds the host's identity and look, the game ID and
 * a time string, then repeats identity, avatar, color, difficulty and personality fields for three
 * player slots.
 */
using UnityEngine;

public class PlayFabInvitation
{
    public string HostID;
    public string HostName;
    public int HostAvatar;
    public int HostColor;
    public string GameID;
    public string Time;
    
    public string PlayerOneID;
    public string PlayerOneName;
    public int PlayerOneAvatar;
    public int PlayerOneColor;
    public string PlayerOneDifficulty;
    public string PlayerOnePersonality;

    public string PlayerTwoID;
    public string PlayerTwoName;
    public int PlayerTwoAvatar;
    public int PlayerTwoColor;
    public string PlayerTwoDifficulty;
    public string PlayerTwoPersonality;

    public string PlayerThreeID;
    public string PlayerThreeName;
    public int PlayerThreeAvatar;
    public int PlayerThreeColor;
    public string PlayerThreeDifficulty;
    public string PlayerThreePersonality;
}
