/*
 * Lays out three sprites side by side around a middle piece sized from a fixed screen width, can
 * trim the outer parts and clip the middle, and fades all three together. Initialize does the
 * layout, either from Start when autoInitialize is set or when called directly. FadeIn and FadeOut
 * each cancel any running fade before starting a coroutine that writes the same alpha to all three
 * parts every frame.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Helper class to layout 1 sprite as 3 horizontal parts. It also has an animation so you can quickly fade it in or out.
/// </summary>
public class ThreePartBackground : MonoBehaviour
{
	public PackedSprite leftPart;
	public PackedSprite middlePart;
	public PackedSprite rightPart;
	
	/// <summary>
	/// When false, Initialize must be called by other code, or the parts keep their authored
	/// positions.
	/// </summary>
	public bool autoInitialize = false;
	
	public bool truncateSprites = true;			// true to truncate the sprites as well, which limit draw calls
	
	// Use this for initialization
	void Start ()
	{
		if ( this.autoInitialize )
		{
			this.Initialize();	
		}
	}
	
	public void Initialize()
	{
		// Layout is skipped entirely unless all three parts are assigned.
		if ( this.leftPart != null && this.middlePart != null && this.rightPart != null )
		{

			// Converts a fixed 1136-pixel width into world units; every offset and trim below
			// depends on this value.
			float screenWidth = MelneVelManager.CalculateWorldUnitsPerPixel() * 1136f;

			float middleWidth = this.middlePart.width;
			float paddingWidth = (screenWidth - middleWidth) / 2;
			// Side parts sit half a screen width either side of the middle part's local position,
			// whatever their own widths are.
			this.leftPart.transform.localPosition = this.middlePart.transform.localPosition - new Vector3(screenWidth/2, 0, 0);
			this.rightPart.transform.localPosition = this.middlePart.transform.localPosition + new Vector3(screenWidth/2, 0, 0);	
			
			// 0.1 world units are trimmed from each edge of the middle part, so middle width 8
			// becomes 7.8 once truncated.
			float middleCutOff = 0.1f;
			float middleTruncWidth = middleWidth - (middleCutOff*2f);
			// Width each side must fill: with screenWidth 11.36 and a truncated middle of 7.8,
			// each side gets 1.78.
			float truncateWidth = (screenWidth - middleTruncWidth) / 2f;
			float leftHeight = this.leftPart.height;
			float rightHeight = this.rightPart.height;

			// The ratio is taken against each side part's height and then applied with
			// TruncateBottom and TruncateTop; left height 4 gives 1.78 / 4 = 0.445.
			float leftPercent = truncateWidth / leftHeight;
			float rightPercent = truncateWidth / rightHeight;
			
			if ( this.truncateSprites )
			{
				this.leftPart.TruncateBottom(leftPercent);
				this.rightPart.TruncateTop(rightPercent);
			}

			// The rect starts at the middle's top-left, inset by the cut-off, and has negative
			// height so it extends downward: width 8 and height 6 give x -3.9, y 2.999, width 7.8,
			// height -6.
			Rect clipRect = new Rect(-(this.middlePart.width/2-middleCutOff), this.middlePart.height/2 - 0.001f, this.middlePart.width-middleCutOff*2f, -this.middlePart.height);
			if ( this.truncateSprites )
			{
				this.middlePart.SetLocalClippingRect (clipRect);
			}
		}
	}

	public void FadeIn(float duration=0.5f, Action completedCallback=null)
	{
		// Stops every coroutine on this component, so a fade already running ends early and its
		// completion callback never runs.
		StopAllCoroutines();
		StartCoroutine(FadeInOutCR(true, duration, completedCallback));
	}
	
	public void FadeOut(float duration=0.5f, Action completedCallback=null)
	{
		StopAllCoroutines();
		StartCoroutine(FadeInOutCR(false, duration, completedCallback));
	}
	
	IEnumerator FadeInOutCR(bool fadeIn, float duration=0.5f, Action completedCallback=null)
	{
		if ( this.leftPart != null && this.middlePart != null && this.rightPart != null )
		{
			// RGB comes from the left part only and is applied to all three, so differing tints
			// are replaced.
			Color originalColor = this.leftPart.color;
			float startTime = Time.time;
			float endTime = startTime + duration;
			
			while (true)
			{
				// InverseLerp clamps to 0..1, so alpha reaches 1 exactly. With duration 0.5 and
				// 0.25 s elapsed, alpha is 0.5; a zero or negative duration jumps straight to the
				// end value.
				float alpha = duration > 0f ? Mathf.InverseLerp(startTime, endTime, Time.time) : 1f;
				
				if ( fadeIn == false )
				{
					alpha = 1-alpha;
				}

				Color newColor = new Color(originalColor.r, originalColor.g, originalColor.b, alpha);
				this.leftPart.SetColor(newColor);
				this.middlePart.SetColor(newColor);
				this.rightPart.SetColor(newColor);
				
				// Colour is set before this check, so the final fully opaque or fully clear frame
				// is written before the loop exits.
				if ( fadeIn == true && alpha >= 1 )
				{
					break;
				}
				else if ( fadeIn == false && alpha <= 0 )
				{
					break;
				}
				
				yield return null;
			}
		}
		
		// Runs even when a part is missing and no fade took place.
		if ( completedCallback != null )
		{
			completedCallback();
		}
		
	}
}
