/*
 * Shows a crater sprite scaled by an optional factor, resizing its PackedSprite when one is
 * attached, and hides or fades it out.
 */
using UnityEngine;

public class Crater : MonoBehaviour {
	public SpriteFader crater;
	public void Show (float scale = 1f) {

		PackedSprite sprite = crater.GetComponent<PackedSprite>();
		if (sprite != null)
		{
			sprite.spriteSizeMultiplier = scale;
			sprite.Reinitialize();
		}
		crater.Show();
		crater.FadeIn(0, null, 1);
	}
	
	public void Hide () {
		crater.Hide ();
	}
	public void FadeOut(System.Action<SpriteFaderStatus> callback) {
		crater.FadeOut(0.5f, callback);
	}
}
