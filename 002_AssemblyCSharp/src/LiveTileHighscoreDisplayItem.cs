/*
 * Shows one live-tile highscore entry by writing its score string to the label.
 */
using UnityEngine;

public class LiveTileHighscoreDisplayItem : MonoBehaviour
{
    public SpriteText scoreLabel;

    public void Initialize(LiveTileHighscoreItem item)
    {
        this.scoreLabel.Text = item.score.ToString();
    }
}
