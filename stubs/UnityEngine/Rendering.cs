// Stand-in for the Unity engine: cameras, renderers and render assets. They keep what is set on them and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
	public enum TextAlignment { Left, Center, Right }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
		}
		public static Camera[] allCameras { get { return Engine.FindObjects(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToArray(); } }

		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
		public RenderTexture targetTexture { get; set; }
		float? m_aspect;
		public float aspect { get { return m_aspect ?? (pixelHeight > 0 ? pixelWidth / pixelHeight : 1f); } set { m_aspect = value; } }
		public Rect pixelRect
		{
			get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }

		float HalfHeight(float distance) { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance; }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(v.z);
			if (h == 0f) h = 1e-6f;
			return new Vector3(v.x / (h * aspect) * 0.5f + 0.5f, v.y / h * 0.5f + 0.5f, v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			float h = HalfHeight(p.z);
			Vector3 v = new Vector3((p.x - 0.5f) * 2f * h * aspect, (p.y - 0.5f) * 2f * h, p.z);
			return transform.position + transform.rotation * v;
		}
		public Vector3 ViewportToScreenPoint(Vector3 p) { Rect r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
		public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Ray ViewportPointToRay(Vector3 p)
		{
			if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
			return new Ray(transform.position, ViewportToWorldPoint(new Vector3(p.x, p.y, 1f)) - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 p) { Ray ray = ViewportPointToRay(ScreenToViewportPoint(p)); Physics.CastFrom(this, ray); return ray; }
		public void Render() { }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
		/// <summary>
		/// Any name gives a new Shader here, a fresh one on each call. Unity returns null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			foreach (KeyValuePair<string, object> p in source.m_props) m_props[p.Key] = p.Value;
			name = source.name;
		}
		public Material(string contents) { shader = Shader.Find("Standard"); }
		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_offset", Vector2.zero); } set { m_props["_MainTex_ST_offset"] = value; } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_ST_scale", Vector2.one); } set { m_props["_MainTex_ST_scale"] = value; } }
		T Get<T>(string key, T def) { return m_props.TryGetValue(key, out object v) && v is T t ? t : def; }
		/// <summary>
		/// Always true here. Unity answers true only when the material's shader has a property of
		/// that name.
		/// </summary>
		public bool HasProperty(string name) { return true; }
		public void SetColor(string name, Color c) { m_props[name] = c; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetFloat(string name, float v) { m_props[name] = v; }
		public void SetInt(string name, int v) { m_props[name] = v; }
		public void SetTexture(string name, Texture t) { m_props[name] = t; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 v) { m_props[name + "_offset"] = v; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 v) { m_props[name + "_scale"] = v; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] m_pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; m_pixels = new Color[Math.Max(0, width * height)]; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
		public int depth { get; set; }
		/// <summary>
		/// Returns true and allocates nothing here. In Unity this creates the texture on the
		/// graphics device.
		/// </summary>
		public bool Create() { return true; }
	}

	public class Cubemap : Texture { }

	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
		}
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
				Vector3 center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0);
				return new Bounds(center, size);
			}
		}
	}

	public class Font : Object
	{
		public Material material { get; set; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Bounds bounds { get; set; }
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
		/// <summary>
		/// Empty here, since this Mesh keeps no normals. Unity computes them from the vertices and
		/// triangles.
		/// </summary>
		public void RecalculateNormals() { }
	}

	public class MeshFilter : Component
	{
		Mesh m_mesh;
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get { return m_mesh ?? (m_mesh = sharedMesh ?? new Mesh()); } set { m_mesh = value; } }
	}

	public class Renderer : Component
	{
		Material[] m_materials = new Material[0];
		bool m_instanced;
		bool m_enabled = true;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public Material sharedMaterial { get { return m_materials.Length > 0 ? m_materials[0] : null; } set { m_materials = value != null ? new[] { value } : new Material[0]; m_instanced = false; } }
		public Material[] sharedMaterials { get { return (Material[])m_materials.Clone(); } set { m_materials = (Material[])value.Clone(); m_instanced = false; } }
		// As in the engine, the first use of material(s) gives this renderer its own copies of the shared materials.
		public Material material
		{
			get { if (m_materials.Length == 0) m_materials = new[] { new Material(Shader.Find("Standard")) }; return materials[0]; }
			set { sharedMaterial = value; m_instanced = true; }
		}
		public Material[] materials
		{
			get
			{
				if (!m_instanced) m_materials = m_materials.Select(m => m != null ? new Material(m) : new Material(Shader.Find("Standard"))).ToArray();
				m_instanced = true;
				return (Material[])m_materials.Clone();
			}
			set { sharedMaterials = value; m_instanced = true; }
		}
		public int sortingOrder { get; set; }
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		/// <summary>
		/// A zero-size box at the transform's position here, unlike Unity, where this is the
		/// world-space box around the rendered geometry.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[0];
		public bool useWorldSpace { get; set; } = true;
		public int positionCount { get { return m_positions.Length; } set { Array.Resize(ref m_positions, value); } }
		public void SetVertexCount(int count) { positionCount = count; }
		public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
		public TextAnchor anchor { get; set; }
		public Font font { get; set; }
		public float tabSize { get; set; } = 4f;
		public bool richText { get; set; } = true;
		public float offsetZ { get; set; }
		public TextAlignment alignment { get; set; }
	}
}
