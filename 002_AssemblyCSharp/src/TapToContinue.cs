/*
 * Blinks a text sprite, showing and hiding it for blinkInterval seconds each, until stopped.
 * StartTapToContinue ignores calls while it is already running, and StopTapToContinue halts the
 * coroutine and hides the text.
 */
using UnityEngine;
using System.Collections;

public class TapToContinue : MonoBehaviour {
	
	// Inspector
	public SpriteText tapToContinueText;
	public float blinkInterval = 1.0f;
	
	// State
	private bool _tapToContinueRunning = false;
	
	public bool IsShowing {
		get {
			return _tapToContinueRunning;
		}
	}
	
	// Monobehaviour events.
	private void Awake() {
		tapToContinueText.Hide(true);
	}
	
	// Public functions.
	public void StartTapToContinue() {
		if (_tapToContinueRunning) {
			return;
		}
		StartCoroutine(TapToContinueCR());
	}
	
	private IEnumerator TapToContinueCR() {
		// Set inside the coroutine, and it still takes effect before StartCoroutine returns,
		// because the coroutine runs up to its first yield.
		_tapToContinueRunning = true;
		while (_tapToContinueRunning) {
			tapToContinueText.Hide(false);
			yield return new WaitForSeconds(blinkInterval);
			tapToContinueText.Hide(true);
			yield return new WaitForSeconds(blinkInterval);
		}
	}
	
	public void StopTapToContinue() {
		StopAllCoroutines();
		_tapToContinueRunning = false;
		tapToContinueText.Hide(true);
	}
}
