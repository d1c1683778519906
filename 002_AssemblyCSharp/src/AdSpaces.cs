/*
 * Defines a shared static string naming the post-game interstitial ad space.
 */
using UnityEngine;

public class AdSpaces
{
	public static string POST_GAME_INTERSTITIAL = "Post game interstitial";
}
