// Stand-in for Vectrosity's VectorLine and LineType: a line renderer, so it only holds what it is given.
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous }

	public class VectorLine
	{
		public static Camera camera3D;

		public string name;
		public Vector3[] points3;
		public Material material;
		public float lineWidth;
		public LineType lineType;
		public bool continuousTexture;
		public bool active = true;
		public Color color = Color.white;
		public Vector3[] splinePoints;
		public int splineSegments;
		public bool splineLoop;

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
		{
			this.name = name;
			points3 = points;
			this.material = material;
			lineWidth = width;
			this.lineType = lineType;
		}

		public static void SetCamera3D(Camera camera)
		{
			camera3D = camera;
		}

		public void SetColor(Color color)
		{
			this.color = color;
		}

		public void MakeSpline(Vector3[] splinePoints, int segments, bool loop)
		{
			this.splinePoints = splinePoints;
			splineSegments = segments;
			splineLoop = loop;
		}

		/// <summary>
		/// Draws nothing in this stub, whereas Vectrosity's Draw3D renders the line in the 3D
		/// scene.
		/// </summary>
		public void Draw3D() { }
	}
}
