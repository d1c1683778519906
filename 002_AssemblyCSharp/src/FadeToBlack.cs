/*
 * Keeps a single black sprite, reachable through Current. FadeIn shows it and fades it toward
 * alpha, while FadeOut fades it away and hides it again. Initialize places it at the origin at the
 * given height.
 */
using UnityEngine;

// Class that fades to black the screen when loading or ending a game.
public class FadeToBlack : MonoBehaviour
{
	private float _yIndexDepth;
	public PackedSprite blackSprite;

	#region Singleton
	private static FadeToBlack _current = null;
	public static FadeToBlack Current
	{
		get {
			return _current;
		}
	}

	private void Awake()
	{
		_current = this;
		blackSprite.Hide(true);
	}

	public void Initialize(float yIndexDepth)
	{
		transform.position = Vector3.zero;
		_yIndexDepth = yIndexDepth;
		blackSprite.Hide(true);
		blackSprite.transform.position = new Vector3(0f, _yIndexDepth, 0f);
	}
	#endregion

	public void FadeIn(float duration, System.Action callBack = null, float alpha = -1f)
	{
		blackSprite.Hide(false);
		FadeSpriteUtility.FadeIn(blackSprite, duration, null, alpha, false);
		// The callback runs on a separate timer after duration rather than from the fade's own
		// completion, which here is passed null.
		InvokeUtility.RunActionDelayed(delegate {
			if (callBack != null) {
				callBack();
			}
		}, duration, this);
	}

	public void FadeOut(float duration, System.Action callBack = null)
	{
		blackSprite.Hide(false);
		FadeSpriteUtility.FadeOut(blackSprite, duration, delegate {
			blackSprite.Hide(true);
			if (callBack != null) {
				callBack();
			}
		});
	}

	private void OnDestroy()
	{
		_current = null;
	}
}
