using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

// Class that creates new VectorLine Spline objects and updates it.
// You can create multiple splines, returning an Id that you need to save to call the Update or Free methods.
public class DrawDottedSplineManager : MonoBehaviour
{
	public Color blueColor, redColor;
	public Material materialToUse;
	public int segments = 250;

	private int _lastUsedIndex;
	private List<SpawnedVectorLines> _spawnedLines = new List<SpawnedVectorLines>();

	#region Singleton
	private static DrawDottedSplineManager _current = null;
	public static DrawDottedSplineManager Current
	{
		get {
			return _current;
		}
	}

	private void Awake()
	{
		_current = this;
	}

	private void OnDestroy()
	{
		_current = null;
	}

	public void Initialize()
	{
		SceneDepths.SetSceneDepth(transform, SceneDepth.OnGround);
	}
	#endregion

	/// <summary>
	/// Retrieves or creates a new Vector Line for the desired player, returning an Id for the line.
	/// </summary>
	/// <returns>The identifier of the newly created object, needed to Update or Free.</returns>
	/// <param name="playerColor">The color of the player, being Red or Blue.</param>
	public int CreateSpline(PlayerColor playerColor)
	{
		// Reuses the first freed line before allocating a new one. A freed id is therefore handed
		// out again, so callers should drop an id once they have freed it.
		SpawnedVectorLines theSpawnedVectorLine = null;

		foreach (SpawnedVectorLines spawnedSplines in _spawnedLines)
		{
			if (spawnedSplines.isFree)
			{
				theSpawnedVectorLine = spawnedSplines;
				break;
			}
		}

		if (theSpawnedVectorLine == null)
		{
			theSpawnedVectorLine = new SpawnedVectorLines();
			// Ids count up from 0 and are only consumed when a new line is allocated.
			theSpawnedVectorLine.id = _lastUsedIndex++;
			// One point per segment end: with 250 segments the buffer holds 251 points.
			theSpawnedVectorLine.vectorLine = new VectorLine("Spline_" + theSpawnedVectorLine.id, new Vector3[segments + 1], materialToUse, 10f, LineType.Continuous);
			theSpawnedVectorLine.vectorLine.material = materialToUse;
			// The width is 0.1 world units converted to pixels and rounded up. For example, 32
			// pixels per unit gives 3.2, which becomes 4.
			theSpawnedVectorLine.vectorLine.lineWidth = Mathf.CeilToInt(IglooSceneManager.Current.GetPixelsPerWorldUnit() * 0.1f);
			theSpawnedVectorLine.vectorLine.continuousTexture = true;
			VectorLine.SetCamera3D(Camera.main);
			_spawnedLines.Add(theSpawnedVectorLine);
		}

		theSpawnedVectorLine.isFree = false;
		theSpawnedVectorLine.vectorLine.active = true;

		// A colour other than Blue or Red leaves a reused line with the previous owner's colour.
		if (playerColor == PlayerColor.Blue)
		{
			theSpawnedVectorLine.vectorLine.SetColor(blueColor);
		}
		else if (playerColor == PlayerColor.Red)
		{
			theSpawnedVectorLine.vectorLine.SetColor(redColor);
		}

		return theSpawnedVectorLine.id;
	}

	/// <summary>
	/// Updates the spline representation on the screen, given points and the desired identifier.
	/// </summary>
	/// <param name="splineId">The spline identifier to update.</param>
	/// <param name="splinePoints">The spline points to draw.</param>
	public void UpdateSpline(int splineId, Vector3[] splinePoints)
	{
		// Fewer than two points cannot form a spline, so the line keeps its last drawn shape.
		if (splinePoints.Length < 2)
		{
			return;
		}

		foreach (SpawnedVectorLines spawnedSplines in _spawnedLines)
		{
			// Only lines in use can match, so updating a freed id does nothing.
			if (!spawnedSplines.isFree)
			{
				if (spawnedSplines.id == splineId)
				{
					if (spawnedSplines.vectorLine != null)
					{
						spawnedSplines.vectorLine.MakeSpline(splinePoints, segments, false);
						spawnedSplines.vectorLine.Draw3D();
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Frees the spline with the given identifier.
	/// </summary>
	/// <param name="splineId">The identifier of the spline to free.</param>
	public void FreeSpline(int splineId)
	{
		foreach (SpawnedVectorLines spawnedSplines in _spawnedLines)
		{
			if (!spawnedSplines.isFree)
			{
				if (spawnedSplines.id == splineId)
				{
					if (spawnedSplines.vectorLine != null)
					{
						// The line stays in the pool, hidden, and can be reused by CreateSpline.
						spawnedSplines.isFree = true;
						spawnedSplines.vectorLine.active = false;
						break;
					}
				}
			}
		}
	}
}
