/*
 * Fills one leaderboard row's rank, player name and score labels, turning both integers into their
 * default string form.
 */
using UnityEngine;

public class LeaderboardDisplayItem : MonoBehaviour
{
    public SpriteText rankLabel;

    public SpriteText playerNameLabel;

    public SpriteText scoreLabel;

    public void Initialize(int rank, string playerName, int score)
    {
        this.rankLabel.Text = rank.ToString();
        this.playerNameLabel.Text = playerName;
        this.scoreLabel.Text = score.ToString();
    }
}
