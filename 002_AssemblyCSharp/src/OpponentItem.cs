/*
 * Drives one opponent portrait card. It switches the portrait animation by player color or to a
 * "Shaved" look, and it shows or hides the lock graphics and texts by changing only their alpha.
 * Start hides the lock overlay, so a card starts unlocked until SetLocked(true) is called.
 */
using UnityEngine;

public class OpponentItem : MonoBehaviour
{
	public bool isNotAvailableItem;
	public PackedSprite[] lockGraphics;
	public SpriteText[] lockTexts;
	public PackedSprite portraitSprite;

	/// <summary>
	/// Both lock colors share the same mid-grey RGB and differ only in alpha, so locking fades the
	/// overlay in without changing its tint.
	/// </summary>
	private Color _invisible = new Color(0.5f, 0.5f, 0.5f, 0f);
	private Color _visible = new Color(0.5f, 0.5f, 0.5f, 1f);
	
	private void Start()
	{
		SetLocked(false);
	}

	public void SetColor(PlayerColor color)
	{
		// Plays the animation named after the color only when the sprite has one; otherwise
		// nothing changes.
		if (portraitSprite != null && portraitSprite.GetAnim(color.ToString()) != null)
		{
			portraitSprite.PlayAnim(color.ToString());
		}
	}

	public void SetLocked(bool locked)
	{
		if (locked)
		{
			foreach(PackedSprite sprite in lockGraphics)
			{
				sprite.SetColor(_visible);
			}
			
			foreach(SpriteText text in lockTexts)
			{
				text.SetColor(_visible);
			}
		}
		else
		{
			foreach(PackedSprite sprite in lockGraphics)
			{
				sprite.SetColor(_invisible);
			}
			
			foreach(SpriteText text in lockTexts)
			{
				text.SetColor(_invisible);
			}
		}
	}

	public void SetShaved(bool shaved)
	{
		if (portraitSprite != null)
		{
			if (shaved)
			{
				if (portraitSprite.GetAnim("Shaved") != null)
				{
					portraitSprite.PlayAnim("Shaved");
				}
			}
			else
			{
				// Turning shaved off reverts to the static frame, not to a color animation.
				portraitSprite.RevertToStatic();
			}
		}
	}
}
