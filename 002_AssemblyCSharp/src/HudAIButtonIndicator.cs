/*
 * Shows a unit icon, frame and upgrade stars for an AI player's unit button, and can mirror itself
 * for a left-hand HUD.
 */
using UnityEngine;

public class HudAIButtonIndicator : MonoBehaviour
{
	public Transform buttonContainer;
	public PackedSprite buttonFrame;
	public PackedSprite buttonIcon;
	public UnitLevelStarBar unitLevelStarBar;

	public UnitType buttonUnitType = UnitType.Archer;
	public PlayerColor buttonColor;

	/// <summary>
	/// Color and unit type are stored before UpdateButtonIcon runs, because it reads both to pick
	/// the animation.
	/// </summary>
	public void Initialize(PlayerColor playerColor, UnitType unitType, int upgradeLevel)
	{
		buttonColor = playerColor;
		buttonUnitType = unitType;
		unitLevelStarBar.SetStars(upgradeLevel, true);

		UpdateButtonIcon();
	}

	public void InvertHUD(Transform unitBarTransform)
	{
		PositionObjectUtility.InvertLocalPositionBasedOnORootObject(unitBarTransform, buttonContainer);
        PositionObjectUtility.FlipObjectBasedOnORootObject(buttonContainer, buttonFrame.transform);
        PositionObjectUtility.FlipObjectBasedOnORootObject(buttonContainer, buttonIcon.transform);
    }

	public void UpdateButtonIcon()
	{
		// The animation name is the unit type's enum name followed by the color's enum name.
		buttonIcon.PlayAnim(buttonUnitType.ToString() + buttonColor.ToString());
	}
}
