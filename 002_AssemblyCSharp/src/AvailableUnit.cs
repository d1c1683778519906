/*
 * Pairs a selected unit with the time it was last built.
 */
using UnityEngine;

public class AvailableUnit {	
	public SelectedUnit unit;
	public float lastBuildTime;
}
