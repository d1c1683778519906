/*
 * Reveals a SpriteText's text step by step, either word by word or in fixed-size character chunks,
 * then shows the full text. Initialize captures the text into _orgText and blanks the display.
 * ShowStoryText starts the reveal coroutine unless one is already running. Stop ends the reveal,
 * optionally showing the whole text, and clears the in-progress flag.
 */
using UnityEngine;
using System.Collections;
using System;

public class StoryText : MonoBehaviour {

	public SpriteText spriteText = null;
	private string _orgText = null;
	private bool _initialized = false;
	private bool _inProgress = false;
	
	public bool splitStepsPerWord = true;
	public int charactersPerStepIfNotUsingWords = 10;
	public float timeBetweenSteps = 0.1f;
	
	#region MonoBehaviour functions
	
	private void Start () {
		Initialize ();
	}
	
	#endregion
	public void Initialize (string txt = null) {
		// The original text is captured only on the first call; later calls ignore txt and just
		// clear the display.
		if (!_initialized) {
			if (txt != null) {
				spriteText.Text = txt;
			}
			_initialized = true;
			_orgText = spriteText.Text;
			
		}
		spriteText.Text = string.Empty;
	}
	
	
	public void ShowStoryText (bool reInitialize, string txt = null) {
		// A call made while a reveal is running is ignored, even if it passes new text.
		if (_inProgress) {
			return;
		} else {
			_inProgress = true;
			if (reInitialize) {
				Initialize (txt);
			}
			spriteText.Hide(false);
			StartCoroutine (ShowStoryTextCR());
		}
	
	}
	
	#region Coroutines
	
	private IEnumerator ShowStoryTextCR () {
		string[] chunks = null;
		
		if (splitStepsPerWord) {
			chunks = _orgText.Split (new char[]{' '});
		} else {
			// This is ceiling division: 25 characters at 10 per step gives (25+9)/10 = 3 chunks of
			// 10, 10 and 5.
			int totalChunksNeeded = (_orgText.Length + charactersPerStepIfNotUsingWords - 1)/charactersPerStepIfNotUsingWords;
			chunks = new string[totalChunksNeeded];
			for (int i = 0; i < totalChunksNeeded; ++i) {
				int firstIndex = Mathf.Clamp (i*charactersPerStepIfNotUsingWords, 0, _orgText.Length);
				int secondIndex = Mathf.Clamp ((i+1)*charactersPerStepIfNotUsingWords, 0, _orgText.Length);
				chunks[i] = _orgText.Substring(firstIndex, secondIndex - firstIndex);	
			}
		}
		
		
		float startTime = Time.time;
		string totalString = string.Empty;
		foreach (string chunk in chunks) {
			if (splitStepsPerWord) {
				totalString = totalString + chunk + " ";
			} else {
				totalString = totalString + chunk;
			}
			spriteText.Text = totalString;
			// The wait scales with chunk length over 0 to 20 characters: a 5-character chunk waits
			// a quarter of timeBetweenSteps, and 20 or more waits the full time.
			float modifiedTimeBetweenSteps = Mathf.InverseLerp (0, 20, chunk.Length) * timeBetweenSteps;
			yield return new WaitForSeconds(modifiedTimeBetweenSteps);			
		}
		Stop (true);
	}
	#endregion
	#region Public functions
	
	/// <summary>
	/// Stops the story textm yes or no to displaying the whole uninterrupted text
	/// </summary>
	/// <param name="show">
	/// A <see cref="System.Boolean"/>
	/// </param>
	public void Stop (bool show) {
		if (show) {
			spriteText.Text = _orgText;
		}
		spriteText.Hide(!show);
		_inProgress = false;
		StopAllCoroutines();
	}
	
	
	/// <summary>
	/// A function that would be called in case you want to hide the storytext unconditionally, without calling Stop. For consistency, it's still here.
	/// </summary>
	public void HideStoryText () {
		spriteText.Hide(true);
	}
	#endregion
}
