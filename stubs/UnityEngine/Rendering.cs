/*
 * Stand-ins for Unity's rendering types (the engine is not here, and nothing is drawn): renderers, materials,
 * shaders, textures, meshes, text meshes and the render settings are plain holders of the values set on them
 * (a renderer's material, as in Unity, is its own copy once read).
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] materials = new Material[0];

		public Material sharedMaterial
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set { if (materials.Length == 0) materials = new Material[1]; materials[0] = value; }
		}
		[NonSerialized] bool m_OwnMaterial;

		/// <summary>As in Unity: the first read gives the renderer its own copy of its material (a new one when it has none).</summary>
		public Material material
		{
			get
			{
				if (!m_OwnMaterial)
				{
					Material shared = sharedMaterial;
					sharedMaterial = shared != null ? new Material(shared) { name = shared.name + " (Instance)" } : new Material((Shader)null);
					m_OwnMaterial = true;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				m_OwnMaterial = true;
			}
		}

		/// <summary>The world-space box around the mesh drawn (an empty box at the object when there is none).</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.mesh : null;
				if (mesh == null)
					return new Bounds(transform.position, Vector3.zero);
				Bounds local = mesh.bounds, world = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
				for (int i = 0; i < 8; i++)
					world.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? local.max.x : local.min.x, (i & 2) != 0 ? local.max.y : local.min.y, (i & 4) != 0 ? local.max.z : local.min.z)));
				return world;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones = new Transform[0];
		public Transform rootBone;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public float startWidth = 1f, endWidth = 1f;
		public Color startColor = Color.white, endColor = Color.white;

		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class Material : Object
	{
		public Shader shader;
		public int renderQueue = 2000;
		internal Dictionary<string, object> m_Properties = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			m_Properties = new Dictionary<string, object>(source.m_Properties);
			m_Name = source.m_Name;
		}

		T Get<T>(string name) { object v; return m_Properties.TryGetValue(name, out v) && v is T ? (T)v : default(T); }

		public Color color { get { return Get<Color>("_Color"); } set { m_Properties["_Color"] = value; } }
		public Texture mainTexture { get { return Get<Texture>("_MainTex"); } set { m_Properties["_MainTex"] = value; } }
		public Vector2 mainTextureOffset { get { return Get<Vector2>("_MainTex_Offset"); } set { m_Properties["_MainTex_Offset"] = value; } }
		public Vector2 mainTextureScale { get { return m_Properties.ContainsKey("_MainTex_Scale") ? Get<Vector2>("_MainTex_Scale") : Vector2.one; } set { m_Properties["_MainTex_Scale"] = value; } }

		public void SetFloat(string name, float value) { m_Properties[name] = value; }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();

		public static void SetGlobalTexture(string name, Texture value) { s_Globals[name] = value; }
		public static void SetGlobalFloat(string name, float value) { s_Globals[name] = value; }
		public static void SetGlobalVector(string name, Vector4 value) { s_Globals[name] = value; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		/// <summary>Nothing is rendered, so there are no pixels to read.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public int depth;

		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
	}

	public class Sprite : Object { }

	/// <summary>Holds its arrays; setting the vertices recalculates the bounds, as in Unity.</summary>
	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public Bounds bounds;

		public Vector3[] vertices { get { return m_Vertices; } set { m_Vertices = value ?? new Vector3[0]; RecalculateBounds(); } }

		public void MarkDynamic() { }

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class TextMesh : Component
	{
		public string text = "";
		public float characterSize = 1f;
		public Color color = Color.white;
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static Color fogColor;
		public static float fogStartDistance;
		public static float fogEndDistance = 300f;
		public static Color ambientLight;
		public static float ambientIntensity = 1f;
	}

	/// <summary>Immediate drawing: nothing is drawn.</summary>
	public static class GL
	{
		public static bool invertCulling;
	}

	/// <summary>Drawing calls: nothing is drawn (no renderer).</summary>
	public static class Graphics
	{
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
		public static void Blit(Texture source, Material mat) { }
	}

	/// <summary>Editor scene-view drawing: holds the colour and matrix; nothing is drawn.</summary>
	public static class Gizmos
	{
		public static Color color;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
	}
}
