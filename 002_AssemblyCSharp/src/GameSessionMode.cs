/*
 * Session kinds: single player 0, multiplayer 1, all AI 2.
 */
using UnityEngine;


public enum GameSessionMode
{
	SinglePlayer,
	MultiPlayer,
	AllAI1337Mode
}
