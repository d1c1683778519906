/*
 * Draws a pie-chart overlay on this object's MeshFilter. A value is scaled to a 0..100 percentage
 * and turned into an angle sweeping clockwise from twelve o'clock. The rectangle of half-size
 * width by height, minus the swept wedge, is outlined as a polygon. MeshUtility.Update2DMesh then
 * triangulates that polygon, so the covered area shrinks as progress grows.
 */
using System.Collections.Generic;
using UnityEngine;

public class PiechartMesh : MonoBehaviour
{
	public float width = 0.74f;
	public float height = 0.72f;
	public float min = 0f;
	public float max = 1f;
	private float currentValue;
	private MeshFilter _meshFilter;

	// Calculate the points for each division of the pie chart based on current percentage
	private List<Vector2> CalculatePointsForPieChart(float progress)
	{
		List<Vector2> verticesFor2DMesh = new List<Vector2>();

		float tmpX = 0f;
		float tmpY = 0f;

		// Each percent is 3.6 degrees counted clockwise from 90 (straight up), so progress 25
		// gives 0 degrees, pointing right.
		float _angle = progress * -3.6f;
		_angle += 90f;

		if (_angle == 90f)
		{
			verticesFor2DMesh.Add(new Vector2(-1f * width, 1f * height));
			verticesFor2DMesh.Add(new Vector2(1f * width, 1f * height));
			verticesFor2DMesh.Add(new Vector2(1f * width, -1f * height));
			verticesFor2DMesh.Add(new Vector2(-1f * width, -1f * height));
		}
		else if (_angle < 90f && _angle >= 45f)
		{
			tmpX = Mathf.Cos(Mathf.Deg2Rad * _angle);
			tmpY = Mathf.Sin(Mathf.Deg2Rad * _angle);
			// Dividing by the sine pushes the unit direction out to the top edge: at 45 degrees
			// (progress 12.5) both components become 1 and the point lands on the top-right
			// corner.
			float sinFactor = (1f / tmpY);

			verticesFor2DMesh.Add(new Vector2(-1f * width, 1f * height));
			verticesFor2DMesh.Add(new Vector2(0f * width, 1f * height));
			verticesFor2DMesh.Add(new Vector2(0f * width, 0f * height));
			verticesFor2DMesh.Add(new Vector2(tmpX * sinFactor * width, tmpY * sinFactor * height));
			verticesFor2DMesh.Add(new Vector2(1f * width, 1f * height));
			verticesFor2DMesh.Add(new Vector2(1f * width, -1f * height));
			verticesFor2DMesh.Add(new Vector2(-1f * width, -1f * height));
		}
		else if (_angle < 45f && _angle > -45f)
		{
			tmpX = Mathf.Cos(Mathf.Deg2Rad * _angle);
			tmpY = Mathf.Sin(Mathf.Deg2Rad * _angle);
			// In this band the direction is scaled to the right edge instead; progress 25 gives
			// cos 1 and sin 0, so the point is (width, 0).
			float cosFactor = (1f / tmpX);

			verticesFor2DMesh.Add(new Vector2(-1f * width, 1f * height));
			verticesFor2DMesh.Add(new Vector2(0f * width, 1f * height));
			verticesFor2DMesh.Add(new Vector2(0f * width, 0f * height));
			verticesFor2DMesh.Add(new Vector2(tmpX * cosFactor * width, tmpY * cosFactor * height));
			verticesFor2DMesh.Add(new Vector2(1f * width, -1f * height));
			verticesFor2DMesh.Add(new Vector2(-1f * width, -1f * height));
		}
		else if (_angle <= -45f && _angle > -135f)
		{
			tmpX = Mathf.Cos(Mathf.Deg2Rad * _angle);
			tmpY = Mathf.Sin(Mathf.Deg2Rad * _angle);
			// The sine is negative here, so the negative reciprocal places the point on the bottom
			// edge.
			float sinFactor = (-1f / tmpY);

			verticesFor2DMesh.Add(new Vector2(-1f * width, 1f * height));
			verticesFor2DMesh.Add(new Vector2(0f * width, 1f * height));
			verticesFor2DMesh.Add(new Vector2(0f * width, 0f * height));
			verticesFor2DMesh.Add(new Vector2(tmpX * sinFactor * width, tmpY * sinFactor * height));
			verticesFor2DMesh.Add(new Vector2(-1f * width, -1f * height));
		}
		else if (_angle <= -135f && _angle > -225f)
		{
			tmpX = Mathf.Cos(Mathf.Deg2Rad * _angle);
			tmpY = Mathf.Sin(Mathf.Deg2Rad * _angle);
			// The cosine is negative here, so the point lands on the left edge and only the region
			// up to the top-left corner remains.
			float cosFactor = (-1f / tmpX);

			verticesFor2DMesh.Add(new Vector2(-1f * width, 1f * height));
			verticesFor2DMesh.Add(new Vector2(0f * width, 1f * height));
			verticesFor2DMesh.Add(new Vector2(0f * width, 0f * height));
			verticesFor2DMesh.Add(new Vector2(tmpX * cosFactor * width, tmpY * cosFactor * height));
		}
		else if (_angle <= -225f && _angle > -270f)
		{
			tmpX = Mathf.Cos(Mathf.Deg2Rad * _angle);
			tmpY = Mathf.Sin(Mathf.Deg2Rad * _angle);
			float sinFactor = (1f / tmpY);

			// Past -225 degrees only a triangle between the top edge and the new point remains.
			verticesFor2DMesh.Add(new Vector2(0f * width, 1f * height));
			verticesFor2DMesh.Add(new Vector2(0f * width, 0f * height));
			verticesFor2DMesh.Add(new Vector2(tmpX * sinFactor * width, tmpY * sinFactor * height));
		}

		return verticesFor2DMesh;
	}

	public void UpdatePieChartValue(float newValue)
	{
		if (newValue != currentValue)
		{
			currentValue = newValue;
			// Only max scales the value, so 0.4 with max 1 gives 40. currentValue starts at 0, so
			// an initial call with 0 leaves the mesh untouched.
			UpdatePieChartMesh(currentValue / max * 100f);
		}
	}

	private void UpdatePieChartMesh(float progress)
	{
		// Clamping limits the angle to between 90 and -270 degrees; at zero the mesh is cleared
		// instead of built.
		progress = Mathf.Clamp(progress, 0f, 100f);

		if (progress > 0f)
		{
			List<Vector2> verticesFor2DMesh = CalculatePointsForPieChart(progress);
			MeshUtility.Update2DMesh(_meshFilter, verticesFor2DMesh.ToArray());
		}
		else
		{
			_meshFilter.mesh.Clear();
		}
	}

	private void Awake()
	{
		_meshFilter = GetComponent<MeshFilter>();
	}
}
