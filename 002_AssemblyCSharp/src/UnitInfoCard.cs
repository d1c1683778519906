/*
 * Fills a unit info card for one unit type, upgrade level and player colour. The icon and full
 * body shot play animations named by the unit type followed by the colour, so a Knight in Red
 * plays "KnightRed", while the flare background plays the colour name alone. The star bar receives
 * the upgrade level and hideStarsIfAllEmpty, which defaults to true.
 */
using UnityEngine;

public class UnitInfoCard : MonoBehaviour
{

	public UpdateSpriteShaderWithAlphaFromDifferentTexture unitIcon;
	public PackedSprite colorFlareBg;
	public PackedSprite fullBodyShot;

	public UnitLevelStarBar unitLevelStarBar;

	public CurvedText unitName;
	public SpriteText unitDescription;
	public SpriteText unitFlavorText;

	public void Initialize(UnitTypeInfo unitTypeInfo, int upgradeLevel, PlayerColor playerColor, bool hideStarsIfAllEmpty = true)
	{
		unitName.Initialize(unitTypeInfo.GetUnitFormatedName(playerColor), false);
		unitDescription.Text = unitTypeInfo.GetUnitShortDescription();
		unitFlavorText.Text = unitTypeInfo.GetUnitFlavorDescription(playerColor);


		unitIcon.PlayAnim(unitTypeInfo.unitType.ToString() + playerColor.ToString());

		colorFlareBg.PlayAnim(playerColor.ToString());

		fullBodyShot.PlayAnim(unitTypeInfo.unitType.ToString() + playerColor.ToString());

		unitLevelStarBar.SetStars(upgradeLevel, hideStarsIfAllEmpty);
	}
}
