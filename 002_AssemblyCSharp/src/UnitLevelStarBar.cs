/*
 * Drives a row of star sprites that show a unit's upgrade level: filled stars for levels reached,
 * and the rest either hidden or shown in their static look.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitLevelStarBar : MonoBehaviour
{
    public List<PackedSprite> stars;
	
	// Set active stars
	public void SetStars(int numberOfActiveStars, bool hideLockedStars)
	{
        for (int i = 0; i < stars.Count; i++)
        {
            PackedSprite star = stars[i];
            if (star != null)
            {
                // Example: with five stars and 2 active, indices 0 and 1 are filled; indices 2 to
                // 4 are hidden or reset to static, depending on hideLockedStars.
                if (i < numberOfActiveStars)
                {
                    star.Hide(false);
                    star.PlayAnim("Filled");
                }
                else if (hideLockedStars)
                {
                    star.Hide(true);
                }
                else
                {
                    star.Hide(false);
                    star.RevertToStatic();
                }
            }
        }
    }

    public void Hide(bool hide)
    {
        foreach (PackedSprite star in stars)
        {
            star.Hide(hide);
        }
    }
}
