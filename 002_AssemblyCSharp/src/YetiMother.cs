/*
 * Unity component holding two inspector-set string arrays, with no behavior.
 */
using UnityEngine;

public class YetiMother : MonoBehaviour
{
	public string[] childNames;
	public string[] attacks;
}
