/*
 * Transition styles between slideshow slides: cross-fade or fade to black.
 */
using UnityEngine;

public enum SlideshowTransitionEffect
{
	CrossFade = 0,
	FadeToBlack = 1
}
