/*
 * Holds one live-tile leaderboard entry's rank, name and score, all as strings, given in that
 * constructor order.
 */
using UnityEngine;

public class LiveTileLeaderboardItem
{
    public string name;

    public string score;

    public string rank;

    public LiveTileLeaderboardItem(string rank, string name, string score)
    {
        this.rank = rank;
        this.name = name;
        this.score = score;
    }
}
