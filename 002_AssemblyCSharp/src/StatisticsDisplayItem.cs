/*
 * Fills one row of the statistics table: the stat name, each player's value, a star on the better
 * side and an optional background stripe. StatisticsTab calls Initialize for each row the scroll
 * list draws.
 */
using UnityEngine;

public class StatisticsDisplayItem : MonoBehaviour
{
    public PackedSprite background;
    public SpriteText statNameLabel;
    public SpriteText leftPlayerStatisticValueLabel;
    public SpriteText rightPlayerStatisticValueLabel;
    public PackedSprite bestResultLeftStar;
    public PackedSprite bestResultRightStar;

    public void Initialize(string statName, Stat leftPlayerStat, Stat rightPlayerStat, PlayerSide bestPlayerSide, bool showBg)
    {
        statNameLabel.Text = statName;
        UpdateStatValueLabel(leftPlayerStat, leftPlayerStatisticValueLabel);
        UpdateStatValueLabel(rightPlayerStat, rightPlayerStatisticValueLabel);

        // None, or any side other than Left and Right, hides both stars; the background is hidden
        // when showBg is false.
        if (bestPlayerSide == PlayerSide.Left)
        {
            bestResultLeftStar.Hide(false);
            bestResultRightStar.Hide(true);
        }
        else if (bestPlayerSide == PlayerSide.Right)
        {
            bestResultLeftStar.Hide(true);
            bestResultRightStar.Hide(false);
        }
        else
        {
            bestResultLeftStar.Hide(true);
            bestResultRightStar.Hide(true);
        }

        background.Hide(!showBg);
    }

    /// <summary>
    /// Float stats are floored for display, so 12.9 shows "12". A value type outside the three
    /// cases leaves the label as it was.
    /// </summary>
    private void UpdateStatValueLabel(Stat stat, SpriteText statValueLabel)
    {
        switch (stat.valueType)
        {
            case (StatValueType.IntValue):
                statValueLabel.Text = stat.intValue.ToString();
                break;
            case (StatValueType.FloatValue):
                statValueLabel.Text = Mathf.FloorToInt(stat.floatValue).ToString();
                break;
            case (StatValueType.StringValue):
                statValueLabel.Text = stat.stringValue.ToString();
                break;
        }
    }
}
