/*
 * Holds one live-tile highscore score, kept as a string set at construction.
 */
using UnityEngine;

public class LiveTileHighscoreItem
{
    public string score;

    public LiveTileHighscoreItem(string score)
    {
        this.score = score;
    }
}
