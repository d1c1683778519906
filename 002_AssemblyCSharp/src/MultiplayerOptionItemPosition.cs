/*
 * Pairs an option type with the Transform that marks where its row goes.
 */
using UnityEngine;

[System.Serializable]
public class MultiplayerOptionItemPosition
{
	public MultiPlayerOptionsEnums optionType;
	public Transform optionPosition;
}
