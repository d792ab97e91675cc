/*
 * Plain data record grouping a player's rating, rank, points, and win and game counts.
 */
using UnityEngine;

public class PlayFabHeartbeatStats
{
    public int Elo;
    public int Ranking;
    public int Points;
    public int WinsTotal;
    public int WinStreak;
    public int GamesFinished;
    public int Games;
}
