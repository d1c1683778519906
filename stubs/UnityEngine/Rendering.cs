// Stand-in for Unity's UnityEngine rendering: renderers, materials, shaders, textures, meshes and cameras (plain holders).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true, receiveShadows = true;
		public Material sharedMaterial;
		bool _ownMaterial;

		/// <summary>This renderer's own copy of the shared material, made on first use as in Unity.</summary>
		public Material material
		{
			get
			{
				if (!_ownMaterial && sharedMaterial != null)
					sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
				_ownMaterial = true;
				return sharedMaterial;
			}
			set { sharedMaterial = value; _ownMaterial = true; }
		}

		/// <summary>The world box of the mesh of this object's MeshFilter (an empty box at the
		/// position without one).</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null)
					return new Bounds(transform.position, Vector3.zero);
				Bounds b = filter.sharedMesh.bounds;
				return Bounds.World(transform, b.center, b.extents);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer { }

	public class Shader : Object { }

	public class Material : Object
	{
		readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

		public Shader shader;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			_properties = new Dictionary<string, object>(source._properties);
		}

		public Color color
		{
			get { return _properties.TryGetValue("_Color", out object c) ? (Color)c : Color.white; }
			set { _properties["_Color"] = value; }
		}
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Texture GetTexture(string propertyName) { return _properties.TryGetValue(propertyName, out object t) ? (Texture)t : null; }
		public void SetTexture(string propertyName, Texture texture) { _properties[propertyName] = texture; }
		public void SetMatrix(string propertyName, Matrix4x4 matrix) { _properties[propertyName] = matrix; }
	}

	// Unity's numbering; the names are distinct switch labels in the memory profiler.
	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14,
		PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ATC_RGB4 = 35, ATC_RGBA8 = 36,
		ATF_RGB_DXT1 = 38, ATF_RGBA_JPG = 39, ATF_RGB_JPG = 40
	}

	public enum FilterMode { Point, Bilinear }

	public class Texture : Object
	{
		public FilterMode filterMode = FilterMode.Bilinear;
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public TextureFormat format = TextureFormat.ARGB32;
		public int mipmapCount;

		/// <summary>A texture of that size with a full mip chain, as Unity makes it.</summary>
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			for (int s = Math.Max(width, height); s > 0; s >>= 1)
				mipmapCount++;
		}
	}

	public class Cubemap : Texture
	{
		public TextureFormat format = TextureFormat.ARGB32;
	}

	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		public Color[] colors = new Color[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Bounds bounds;

		/// <summary>Setting the vertices recalculates the bounds, as in Unity.</summary>
		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set
			{
				_vertices = (Vector3[])value.Clone();
				bounds = new Bounds(_vertices.Length > 0 ? _vertices[0] : Vector3.zero, Vector3.zero);
				foreach (Vector3 v in _vertices)
					bounds.Encapsulate(v);
			}
		}

		public void Clear()
		{
			_vertices = new Vector3[0];
			colors = new Color[0];
			uv = new Vector2[0];
			triangles = new int[0];
			bounds = new Bounds();
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		bool _ownMesh;

		/// <summary>This filter's own copy of the shared mesh (a new mesh without one), made on first use as in Unity.</summary>
		public Mesh mesh
		{
			get
			{
				if (!_ownMesh)
				{
					Mesh copy = new Mesh();
					if (sharedMesh != null)
					{
						copy.name = sharedMesh.name + " Instance";
						copy.vertices = sharedMesh.vertices;
						copy.colors = (Color[])sharedMesh.colors.Clone();
						copy.uv = (Vector2[])sharedMesh.uv.Clone();
						copy.triangles = (int[])sharedMesh.triangles.Clone();
					}
					sharedMesh = copy;
					_ownMesh = true;
				}
				return sharedMesh;
			}
		}
	}

	/// <summary>An orthographic camera looking along its transform's forward axis.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>Enabled cameras on active objects.</summary>
		public static Camera[] allCameras
		{
			get { return ((Camera[])FindObjectsOfType(typeof(Camera))).Where(c => c.enabled && c.gameObject.activeInHierarchy).ToArray(); }
		}
		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main { get { return allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera"); } }
		public static Camera mainCamera { get { return main; } }

		public float pixelWidth { get { return rect.width * Screen.width; } }
		public float pixelHeight { get { return rect.height * Screen.height; } }
		float HalfWidth { get { return orthographicSize * pixelWidth / pixelHeight; } }

		/// <summary>Screen pixels (z = distance in front of the camera) to world.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float nx = (p.x - rect.x * Screen.width) / pixelWidth * 2f - 1f, ny = (p.y - rect.y * Screen.height) / pixelHeight * 2f - 1f;
			return transform.position + transform.rotation * new Vector3(nx * HalfWidth, ny * orthographicSize, p.z);
		}

		/// <summary>World to screen pixels (z = distance in front of the camera).</summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(rect.x * Screen.width + (local.x / HalfWidth + 1f) / 2f * pixelWidth, rect.y * Screen.height + (local.y / orthographicSize + 1f) / 2f * pixelHeight, local.z);
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
	}
}
