/*
 * Sets up a player's resource display once. For the left side it mirrors the bar's position, flips
 * the gold icon and background, and right-aligns the label.
 */
using UnityEngine;

public class ResourceBar : MonoBehaviour
{
	public PackedSprite bigGoldIcon;
	public SpriteText resourceLabel;
	public PackedSprite bg;
	
	private PlayerSide _playerSide;
	private bool _initialized;

	public ResourceBar()
	{
	}
	
	public void Initialize(PlayerSide playerSide)
	{
		_playerSide = playerSide;
		
		// Guarded so that repeated Initialize calls update the side without mirroring the bar a
		// second time.
		if (!_initialized)
		{
			InvertHUDIfNeeded();
		}
		
		_initialized = true;
	}
	
	public void InvertHUDIfNeeded()
	{
		if (_playerSide == PlayerSide.Left)
		{
			PositionObjectUtility.InvertLocalPositionBasedOnORootObject(transform.parent, transform);
			PositionObjectUtility.FlipObjectBasedOnORootObject(transform, bigGoldIcon.transform);
			PositionObjectUtility.FlipObjectBasedOnORootObject(transform, bg.transform);
			
			resourceLabel.transform.Translate(new Vector3(-0.2428f, 0, 0));
			resourceLabel.alignment = SpriteText.Alignment_Type.Right;
			resourceLabel.Anchor = SpriteText.Anchor_Pos.Middle_Right;
			resourceLabel.UpdateCamera();
		}
	}
}
