// Stand-in for the Unity engine's rendering types (UnityEngine), written for this project: Camera (with its
// projection for the point conversions), Renderer and its kinds, Material, Shader, Texture/Texture2D,
// Sprite, Mesh/MeshFilter/CombineInstance/BoneWeight, Light, RenderSettings, QualitySettings, Screen,
// Graphics and GeometryUtility. State only: nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		internal float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; } = -1f;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);

		// Normalised viewport rectangle on the screen.
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		internal Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
		}

		public int pixelWidth { get { return Mathf.RoundToInt(rect.width * Screen.width); } }
		public int pixelHeight { get { return Mathf.RoundToInt(rect.height * Screen.height); } }

		public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

		// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineLoop.LiveObjects())
				{
					if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		// Half extents of the view at distance 1 (perspective) or the absolute half extents (orthographic).
		Vector2 HalfExtents(float distance)
		{
			if (orthographic) return new Vector2(orthographicSize * aspect, orthographicSize);
			float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
			return new Vector2(h * aspect, h);
		}

		// Viewport (0..1, z = distance from the camera) to world.
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfExtents(position.z);
			Vector3 local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfExtents(local.z);
			float vx = half.x == 0f ? 0.5f : (local.x / half.x + 1f) * 0.5f;
			float vy = half.y == 0f ? 0.5f : (local.y / half.y + 1f) * 0.5f;
			return new Vector3(vx, vy, local.z);
		}

		Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width == 0f ? 0f : (position.x - r.x) / r.width, r.height == 0f ? 0f : (position.y - r.y) / r.height, position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		public Ray ViewportPointToRay(Vector3 position)
		{
			if (orthographic)
			{
				Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
				return new Ray(origin, transform.forward);
			}
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, 1f));
			return new Ray(transform.position, far - transform.position);
		}
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public class Renderer : Component
	{
		Material[] m_materials = new Material[0];
		[NonSerialized] bool m_instanced;

		public bool enabled { get; set; } = true;
		public int lightmapIndex { get; set; } = -1;

		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set
			{
				if (m_materials.Length == 0) m_materials = new Material[1];
				m_materials[0] = value;
				m_instanced = false;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_materials.Clone(); }
			set
			{
				m_materials = value == null ? new Material[0] : (Material[])value.Clone();
				m_instanced = false;
			}
		}

		// This renderer's own copies of its materials (made on first access, as in Unity).
		public Material material
		{
			get
			{
				Instance();
				return m_materials.Length > 0 ? m_materials[0] : null;
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Instance();
				return (Material[])m_materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		void Instance()
		{
			if (m_instanced) return;
			m_instanced = true;
			for (int i = 0; i < m_materials.Length; i++)
			{
				if (m_materials[i] == null) continue;
				Material copy = new Material(m_materials[i]);
				copy.name = m_materials[i].name + " (Instance)";
				m_materials[i] = copy;
			}
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
		public Bounds localBounds { get; set; }
		public bool updateWhenOffscreen { get; set; }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Shader : Object { }

	public class Material : Object
	{
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public Material(Shader shader)
		{
			this.shader = shader;
			name = "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			foreach (KeyValuePair<string, Texture> p in source.textures) textures[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in source.offsets) offsets[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in source.scales) scales[p.Key] = p.Value;
			foreach (KeyValuePair<string, Color> p in source.colors) colors[p.Key] = p.Value;
			foreach (KeyValuePair<string, float> p in source.floats) floats[p.Key] = p.Value;
		}

		internal Material() : this((Shader)null) { }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = -1;

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return textures.TryGetValue(propertyName, out t) ? t : null;
		}
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}
		public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }

		public Color GetColor(string propertyName)
		{
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }

		public float GetFloat(string propertyName)
		{
			float f;
			return floats.TryGetValue(propertyName, out f) ? f : 0f;
		}
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }

		public bool HasProperty(string propertyName)
		{
			return textures.ContainsKey(propertyName) || colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName);
		}

		internal override Object CloneAsset()
		{
			Material copy = new Material(this);
			copy.name = name + "(Clone)";
			return copy;
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
		public int anisoLevel { get; set; } = 1;
	}

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12,
		RGBA4444 = 13,
		BGRA32 = 14
	}

	// A texture: its size and the encoded image bytes it was loaded from (no pixels are decoded).
	public sealed class Texture2D : Texture
	{
		byte[] encoded;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			mipmapCount = mipmap ? 1 : 0;
		}

		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }

		// Reads the image size from PNG or JPEG data; false (and an 8x8 texture, as Unity shows) otherwise.
		public bool LoadImage(byte[] data)
		{
			encoded = data;
			int w, h;
			if (data != null && ImageSize.TryRead(data, out w, out h))
			{
				width = w;
				height = h;
				return true;
			}
			width = 8;
			height = 8;
			return false;
		}

		public byte[] EncodeToPNG() { return encoded; }

		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		internal static Texture2D Blank(string name)
		{
			Texture2D t = new Texture2D(8, 8);
			t.name = name ?? "";
			return t;
		}
	}

	static class ImageSize
	{
		public static bool TryRead(byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47)
			{
				width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return true;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte marker = d[i + 1];
					if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
					int len = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = (d[i + 5] << 8) | d[i + 6];
						width = (d[i + 7] << 8) | d[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; internal set; }
		public Rect rect { get; internal set; }
		public float pixelsPerUnit { get; internal set; } = 100f;

		// Local bounds in world units, centred on the pivot (centre).
		public Bounds bounds
		{
			get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); }
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			s.pixelsPerUnit = pixelsPerUnit;
			s.name = texture == null ? "" : texture.name;
			return s;
		}

		internal static Sprite Blank(string name)
		{
			Sprite s = Create(Texture2D.Blank(name), new Rect(0f, 0f, 8f, 8f), new Vector2(0.5f, 0.5f));
			s.name = name ?? "";
			return s;
		}
	}

	public struct BoneWeight
	{
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
		public float weight0, weight1, weight2, weight3;
	}

	public struct CombineInstance
	{
		Matrix4x4 m_transform;
		bool m_hasTransform;

		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform
		{
			get { return m_hasTransform ? m_transform : Matrix4x4.identity; }
			set { m_transform = value; m_hasTransform = true; }
		}
	}

	// Mesh data as arrays (getters return copies, as in Unity) with sub-meshes of triangle indices.
	public sealed class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		Vector4[] m_tangents = new Vector4[0];
		Vector2[] m_uv = new Vector2[0];
		Color[] m_colors = new Color[0];
		BoneWeight[] m_boneWeights = new BoneWeight[0];
		Matrix4x4[] m_bindposes = new Matrix4x4[0];
		List<int[]> m_subMeshes = new List<int[]> { new int[0] };

		public Mesh() { name = ""; }

		public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = Copy(value); RecalculateBounds(); } }
		public Vector3[] normals { get { return (Vector3[])m_normals.Clone(); } set { m_normals = Copy(value); } }
		public Vector4[] tangents { get { return (Vector4[])m_tangents.Clone(); } set { m_tangents = Copy(value); } }
		public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = Copy(value); } }
		public Color[] colors { get { return (Color[])m_colors.Clone(); } set { m_colors = Copy(value); } }
		public BoneWeight[] boneWeights { get { return (BoneWeight[])m_boneWeights.Clone(); } set { m_boneWeights = Copy(value); } }
		public Matrix4x4[] bindposes { get { return (Matrix4x4[])m_bindposes.Clone(); } set { m_bindposes = Copy(value); } }
		public int vertexCount { get { return m_vertices.Length; } }
		public Bounds bounds { get; set; }

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		// All sub-meshes' triangles; setting makes one sub-mesh.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] s in m_subMeshes) all.AddRange(s);
				return all.ToArray();
			}
			set
			{
				int[] t = Copy(value);
				foreach (int i in t)
					if (i < 0 || i >= m_vertices.Length)
					{
						Debug.LogError("Mesh.triangles: some indices are referencing out of bounds vertices.");
						return;
					}
				m_subMeshes = new List<int[]> { t };
			}
		}

		public int subMeshCount
		{
			get { return m_subMeshes.Count; }
			set
			{
				while (m_subMeshes.Count < value) m_subMeshes.Add(new int[0]);
				while (m_subMeshes.Count > value && m_subMeshes.Count > 1) m_subMeshes.RemoveAt(m_subMeshes.Count - 1);
			}
		}

		public int[] GetTriangles(int submesh) { return (int[])m_subMeshes[submesh].Clone(); }

		public void SetTriangles(int[] triangles, int submesh)
		{
			subMeshCount = Mathf.Max(subMeshCount, submesh + 1);
			m_subMeshes[submesh] = Copy(triangles);
		}

		public void Clear()
		{
			m_vertices = new Vector3[0];
			m_normals = new Vector3[0];
			m_tangents = new Vector4[0];
			m_uv = new Vector2[0];
			m_colors = new Color[0];
			m_boneWeights = new BoneWeight[0];
			m_subMeshes = new List<int[]> { new int[0] };
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(m_vertices[0], Vector3.zero);
			foreach (Vector3 v in m_vertices) b.Encapsulate(v);
			bounds = b;
		}

		public void RecalculateNormals() { }

		public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }

		// Appends each instance's vertex data and the triangles of its sub-mesh (moved by its transform when
		// useMatrices); one sub-mesh in all when mergeSubMeshes, else one per instance.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> verts = new List<Vector3>();
			List<Vector3> norms = new List<Vector3>();
			List<Vector4> tans = new List<Vector4>();
			List<Vector2> uvs = new List<Vector2>();
			List<BoneWeight> weights = new List<BoneWeight>();
			List<int[]> subs = new List<int[]>();
			List<int> merged = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null) continue;
				int offset = verts.Count;
				Matrix4x4 mat = ci.transform;
				foreach (Vector3 v in m.m_vertices) verts.Add(useMatrices ? mat.MultiplyPoint3x4(v) : v);
				foreach (Vector3 n in m.m_normals) norms.Add(useMatrices ? mat.MultiplyVector(n).normalized : n);
				foreach (Vector4 t in m.m_tangents)
				{
					if (!useMatrices) { tans.Add(t); continue; }
					Vector3 d = mat.MultiplyVector(new Vector3(t.x, t.y, t.z)).normalized;
					tans.Add(new Vector4(d.x, d.y, d.z, t.w));
				}
				uvs.AddRange(m.m_uv);
				weights.AddRange(m.m_boneWeights);
				int[] src = ci.subMeshIndex >= 0 && ci.subMeshIndex < m.m_subMeshes.Count ? m.m_subMeshes[ci.subMeshIndex] : new int[0];
				int[] shifted = new int[src.Length];
				for (int i = 0; i < src.Length; i++) shifted[i] = src[i] + offset;
				if (mergeSubMeshes) merged.AddRange(shifted);
				else subs.Add(shifted);
			}
			m_vertices = verts.ToArray();
			m_normals = norms.ToArray();
			m_tangents = tans.ToArray();
			m_uv = uvs.ToArray();
			m_boneWeights = weights.ToArray();
			m_subMeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : (subs.Count > 0 ? subs : new List<int[]> { new int[0] });
			RecalculateBounds();
		}

		internal override Object CloneAsset()
		{
			Mesh copy = new Mesh();
			copy.name = name + "(Clone)";
			copy.m_vertices = (Vector3[])m_vertices.Clone();
			copy.m_normals = (Vector3[])m_normals.Clone();
			copy.m_tangents = (Vector4[])m_tangents.Clone();
			copy.m_uv = (Vector2[])m_uv.Clone();
			copy.m_colors = (Color[])m_colors.Clone();
			copy.m_boneWeights = (BoneWeight[])m_boneWeights.Clone();
			copy.m_bindposes = (Matrix4x4[])m_bindposes.Clone();
			copy.m_subMeshes = new List<int[]>();
			foreach (int[] s in m_subMeshes) copy.m_subMeshes.Add((int[])s.Clone());
			copy.bounds = bounds;
			return copy;
		}
	}

	public sealed class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public LightShadows shadows { get; set; } = LightShadows.None;
	}

	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
	public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; } = 0f;
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static float haloStrength { get; set; } = 0.5f;
		public static float flareStrength { get; set; } = 1f;
		public static Material skybox { get; set; }
	}

	public static class QualitySettings
	{
		public static int currentLevel { get; private set; } = 3;
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { currentLevel = index; }
		public static int GetQualityLevel() { return currentLevel; }
	}

	// The screen size of the simulated device (settable for tests).
	public static class Screen
	{
		public static int width { get; set; } = 960;
		public static int height { get; set; } = 640;
		public static float dpi { get { return 326f; } }
		public static int sleepTimeout { get; set; }
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture) { }
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color) { }
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material mat) { }
	}

	// Frustum planes of a camera (pointing inwards) and the box test against them.
	public static class GeometryUtility
	{
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Transform t = camera.transform;
			Vector3 pos = t.position;
			float n = camera.nearClipPlane, f = camera.farClipPlane;
			Vector3 nbl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, n));
			Vector3 nbr = camera.ViewportToWorldPoint(new Vector3(1f, 0f, n));
			Vector3 ntl = camera.ViewportToWorldPoint(new Vector3(0f, 1f, n));
			Vector3 ntr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, n));
			Vector3 fbl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, f));
			Vector3 fbr = camera.ViewportToWorldPoint(new Vector3(1f, 0f, f));
			Vector3 ftl = camera.ViewportToWorldPoint(new Vector3(0f, 1f, f));
			Vector3 ftr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, f));
			Vector3 fwd = t.forward;
			return new Plane[]
			{
				new Plane(nbl, ntl, ftl),   // left
				new Plane(nbr, fbr, ftr),   // right
				new Plane(nbl, fbl, fbr),   // bottom
				new Plane(ntl, ntr, ftr),   // top
				new Plane(fwd, pos + fwd * n),   // near
				new Plane(-fwd, pos + fwd * f)   // far
			};
		}

		// True when the box is at least partly on the inner side of every plane.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center, e = bounds.extents;
			foreach (Plane p in planes)
			{
				Vector3 nrm = p.normal;
				float r = e.x * Mathf.Abs(nrm.x) + e.y * Mathf.Abs(nrm.y) + e.z * Mathf.Abs(nrm.z);
				if (p.GetDistanceToPoint(c) + r < 0f) return false;
			}
			return true;
		}
	}
}
