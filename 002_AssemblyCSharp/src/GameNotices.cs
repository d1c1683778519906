/*
 * Short notice texts as constants: base attack, missile and magic readiness, peasant training.
 */
using UnityEngine;

public static class GameNotices
{
	public const string BASE_IS_UNDER_ATTACK = "Base under attack";
	public const string MISSILE_READY = "Missile ready";
	public const string MAGIC_READY = "Ice Blast ready";
	public const string BUILD_PEASANTS = "Train peasants";
}
