/*
 * Plays a configured sound whenever the UIButton on the same GameObject reports a tap. The handler
 * is attached in OnEnable and detached in OnDisable. OnEnable fetches the button itself because
 * Unity runs it before Start.
 */
using UnityEngine;

public class PlaySoundOnButtonClick : MonoBehaviour
{
		public GameSounds soundNameToPlayOnTap;
		private UIButton _uiButton;

		private void Start ()
		{
				FetchUIButton ();
		}

		private void FetchUIButton ()
		{
				_uiButton = gameObject.GetComponent<UIButton> ();
		}

		private void OnEnable ()
		{
				if (_uiButton == null) {
						FetchUIButton ();
				}

				if (_uiButton != null) {
						_uiButton.AddInputDelegate (ButtonSoundInputDelegate);
				}
		}
	
		private void OnDisable ()
		{
				if (_uiButton != null) {
						_uiButton.RemoveInputDelegate (ButtonSoundInputDelegate);
				}
		}

		private void ButtonSoundInputDelegate (ref POINTER_INFO ptr)
		{
				// Only taps play the sound, and nothing plays when no SoundManager exists.
				if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
						if (SoundManager.Current != null) {
								SoundManager.Current.Play (soundNameToPlayOnTap);
						}
				}
		}
}
