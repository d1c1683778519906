/*
 * Fades a GameObject and its children in and out. Start hides it instantly, and each BringIn or
 * BringOut stops any running fade before starting its own, so fades never overlap.
 */
using UnityEngine;

public class FadeItIn : MonoBehaviour {

	public float fadeInDuration = 1;
	public float fadeOutDuration = 1;

	public EZAnimation.EASING_TYPE fadeEasing = EZAnimation.EASING_TYPE.Linear;

	private Color _startColor;
	private Vector3 _endColor;

	// Use this for initialization
	void Start () {
		Initialize();
	}
	
	void Initialize() {
		this.gameObject.FadeOutIncludeChildren(0);
	}
	
	public void BringIn() {
		BringIn(fadeInDuration);
	}

	public void BringIn(float duration) {
		this.gameObject.StopFadeInOutIncludeChildren();
		gameObject.FadeInIncludeChildren(duration);
	}
	
	public void BringOut() {
		BringOut(fadeOutDuration);
	}

	public void BringOut(float duration) {
		this.gameObject.StopFadeInOutIncludeChildren();
		this.gameObject.FadeOutIncludeChildren(duration);
	}
}
