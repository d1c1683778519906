/*
 * Draws a cast progress bar in the player HUD. A red fill sprite's width is a fraction of its
 * inspector width, anchored at the end on its player's side, and a glow sprite is kept at the
 * fill's moving edge.
 */
using UnityEngine;

public class CastBar : MonoBehaviour
{	
	public PackedSprite castbarBg;
	public PackedSprite castbarRed;
	public PackedSprite castbarGlow;
	
	public float castBarRedWidth;
	
	public PlayerHUDManager playerHudManager;
	
	Transform _transform;
	float _maxCastBarRedWidth = 0.0f;
	
	// Use this for initialization
	void Awake()
	{
		_transform = transform;
		// The inspector width is saved as the full-bar width that UpdateCastBar scales.
		_maxCastBarRedWidth = castBarRedWidth;
	}
	
	public void Initialize()
	{
		if(playerHudManager.player.PlayerSide == PlayerSide.Right)
		{
			castbarRed.SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_RIGHT);
			// Anchored at its right end and placed at half the full width, the fill grows
			// leftward; the left-side branch mirrors this.
			castbarRed.transform.localPosition = new Vector3(_maxCastBarRedWidth / 2, castbarRed.transform.localPosition.y, castbarRed.transform.localPosition.z);
		}
		else
		{
			castbarRed.SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_LEFT);
			castbarRed.transform.localPosition = new Vector3(-(_maxCastBarRedWidth / 2), castbarRed.transform.localPosition.y, castbarRed.transform.localPosition.z);
		}
	}
	
	public void SetPosition(Vector3 newPosition)
	{
		_transform.position = new Vector3(newPosition.x, _transform.position.y, newPosition.z);
	}
	
	public void Hide()
	{
		castbarBg.Hide(true);
        castbarRed.Hide(true);
		castbarGlow.Hide(true);
	}
	
	public void Show()
	{
		// The bar is reset to empty before showing, so an old fill is not briefly displayed.
		UpdateCastBar(0f);
		castbarBg.Hide(false);
        castbarRed.Hide(false);
		castbarGlow.Hide(false);
	}
	
	public void UpdateCastBar(float val)
	{
		// With a full width of 200 and val 0.25, the fill is 50 wide and the glow sits at x 50, or
		// at -50 on the right side.
		castbarRed.SetSize(_maxCastBarRedWidth * val, castbarRed.height);
		
		if(playerHudManager.player.PlayerSide == PlayerSide.Right)
		{
			castbarGlow.transform.localPosition = new Vector3(-castbarRed.width, castbarGlow.transform.localPosition.y , castbarGlow.transform.localPosition.z);
		}
		else
		{
			castbarGlow.transform.localPosition = new Vector3(castbarRed.width, castbarGlow.transform.localPosition.y, castbarGlow.transform.localPosition.z);
		}
	}
}
