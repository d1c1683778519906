/*
 * Plays a sudden-death intro. The banners fade in from invisible, the sword is pushed to z 13 and
 * animated back to its stored local position, and the cracks appear when that animation completes,
 * with an earthquake sound. Hide fades all four sprites over the given time and hides each one
 * once its fade finishes.
 */
using UnityEngine;

public class SuddenDeath : MonoBehaviour {

	
	public PackedSprite bannerBack;
	public PackedSprite bannerFront;
	public PackedSprite sword;
	public PackedSprite cracks;
	
	private Vector3 _swordOriginalLocalPosition;
	
	public void Show () {
		_swordOriginalLocalPosition = sword.transform.localPosition;
		sword.transform.localPosition = new Vector3(_swordOriginalLocalPosition.x, _swordOriginalLocalPosition.y, 13);
		bannerBack.SetColor(Colors.invisible);
		bannerBack.Hide(false);
		bannerFront.SetColor(Colors.invisible);
		bannerFront.Hide(false);
		cracks.SetColor(Colors.visibleHalf);
		// The cracks are set half visible but stay hidden until the sword animation's completion
		// callback.
		cracks.Hide(true);
		sword.SetColor(Colors.visibleHalf);
		sword.Hide(false);
		
		FadeSpriteUtility.FadeIn(bannerBack, 0.3f, null, 1, false);
		FadeSpriteUtility.FadeIn(bannerFront, 0.3f, null, 1, false);
		

		AnimatePosition.Do(sword.gameObject, EZAnimation.ANIM_MODE.To, _swordOriginalLocalPosition, new
			EZAnimation.Interpolator(EZAnimation.quarticIn), 0.3f, 0.7f, null, delegate (EZAnimation anim) {
			cracks.Hide (false);
		});
		SoundManager.Current.Play(GameSounds.Earthquake);
	}
	
	public void Hide (float fadeOutTime) {
		FadeSpriteUtility.FadeOut(bannerBack, fadeOutTime, () => {
			bannerBack.Hide (true);
		} );
		FadeSpriteUtility.FadeOut(bannerFront, fadeOutTime, () => {
			bannerFront.Hide (true);
		} );

		FadeSpriteUtility.FadeOut(sword, fadeOutTime, () => {
			sword.Hide (true);
		} );
		
		FadeSpriteUtility.FadeOut(cracks, fadeOutTime, () => {
			cracks.Hide (true);
		} );
	}
}
