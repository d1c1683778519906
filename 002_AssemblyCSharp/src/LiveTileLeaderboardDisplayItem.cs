/*
 * Copies a live-tile leaderboard entry's rank, name and score strings into three labels unchanged.
 */
using UnityEngine;

public class LiveTileLeaderboardDisplayItem : MonoBehaviour
{
    public SpriteText rankLabel;

    public SpriteText nameLabel;

    public SpriteText scoreLabel;

    public void Initialize(LiveTileLeaderboardItem item)
    {
        this.rankLabel.Text = item.rank;
        this.nameLabel.Text = item.name;
        this.scoreLabel.Text = item.score;
    }
}
