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
		/// <summary>
		/// Internal in this stub, unlike Unity, where nearClipPlane and orthographic are public.
		/// </summary>
		internal float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		internal bool orthographic { get; set; }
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

		float m_aspect = -1f;

		// Width over height: the viewport's unless set.
		public float aspect
		{
			get { return m_aspect > 0f ? m_aspect : (pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight); }
			set { m_aspect = value; }
		}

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

		// Half extents of the view at that distance (perspective), or at any distance (orthographic).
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

		/// <summary>
		/// Private in this stub, unlike Unity, where ScreenToViewportPoint is public.
		/// </summary>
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
		Shader shader;
		Color m_color = Color.white;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_color = source.m_color;
			foreach (KeyValuePair<string, Texture> p in source.textures) textures[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in source.offsets) offsets[p.Key] = p.Value;
		}

		public Texture mainTexture
		{
			get
			{
				Texture t;
				return textures.TryGetValue("_MainTex", out t) ? t : null;
			}
			set { textures["_MainTex"] = value; }
		}

		public Vector2 mainTextureOffset
		{
			get
			{
				Vector2 v;
				return offsets.TryGetValue("_MainTex", out v) ? v : Vector2.zero;
			}
			set { offsets["_MainTex"] = value; }
		}

		public Color color { get { return m_color; } set { m_color = value; } }

		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }

		internal override Object CloneAsset()
		{
			Material copy = new Material(this);
			copy.name = name + "(Clone)";
			return copy;
		}
	}

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	// A texture: its size, and the encoded image bytes it was loaded from (no pixels are decoded).
	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		// Reads the image size from PNG or JPEG data; false (and an 8x8 texture, as Unity shows) otherwise.
		public bool LoadImage(byte[] data)
		{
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
		internal Texture2D texture;
		internal Rect rect;
		internal float pixelsPerUnit = 100f;

		// Local bounds in world units, centred on the pivot (centre).
		public Bounds bounds
		{
			get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); }
		}

		internal static Sprite Create(Texture2D texture, string name)
		{
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = new Rect(0f, 0f, texture.width, texture.height);
			s.name = name ?? "";
			return s;
		}

		internal static Sprite Blank(string name) { return Create(Texture2D.Blank(name), name); }
	}

	public struct BoneWeight
	{
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
		public float weight0, weight1, weight2, weight3;
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
	}

	// Mesh data as arrays (getters return copies, as in Unity) with sub-meshes of triangle indices.
	public sealed class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		Vector4[] m_tangents = new Vector4[0];
		Vector2[] m_uv = new Vector2[0];
		BoneWeight[] m_boneWeights = new BoneWeight[0];
		Matrix4x4[] m_bindposes = new Matrix4x4[0];
		List<int[]> m_subMeshes = new List<int[]> { new int[0] };

		public Mesh() { name = ""; }

		public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = Copy(value); } }
		public Vector3[] normals { get { return (Vector3[])m_normals.Clone(); } set { m_normals = Copy(value); } }
		public Vector4[] tangents { get { return (Vector4[])m_tangents.Clone(); } set { m_tangents = Copy(value); } }
		public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = Copy(value); } }
		public BoneWeight[] boneWeights { get { return (BoneWeight[])m_boneWeights.Clone(); } set { m_boneWeights = Copy(value); } }
		public Matrix4x4[] bindposes { get { return (Matrix4x4[])m_bindposes.Clone(); } set { m_bindposes = Copy(value); } }

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		// All sub-meshes' triangles; setting makes one sub-mesh (indices must be below the vertex count).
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

		/// <summary>
		/// An out-of-range submesh throws from the list indexer in this stub; Unity logs an error
		/// and returns an empty array instead.
		/// </summary>
		public int[] GetTriangles(int submesh) { return (int[])m_subMeshes[submesh].Clone(); }

		public int subMeshCount
		{
			get { return m_subMeshes.Count; }
			set
			{
				while (m_subMeshes.Count < value) m_subMeshes.Add(new int[0]);
				while (m_subMeshes.Count > value && m_subMeshes.Count > 1) m_subMeshes.RemoveAt(m_subMeshes.Count - 1);
			}
		}

		// Appends each instance's vertex data and the triangles of its sub-mesh: one sub-mesh in all when
		// mergeSubMeshes, else one per instance. No instance transforms are kept here, so useMatrices has no
		// effect (every instance is taken as placed at the origin).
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
				verts.AddRange(m.m_vertices);
				norms.AddRange(m.m_normals);
				tans.AddRange(m.m_tangents);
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
		}

		internal override Object CloneAsset()
		{
			Mesh copy = new Mesh();
			copy.name = name + "(Clone)";
			copy.m_vertices = (Vector3[])m_vertices.Clone();
			copy.m_normals = (Vector3[])m_normals.Clone();
			copy.m_tangents = (Vector4[])m_tangents.Clone();
			copy.m_uv = (Vector2[])m_uv.Clone();
			copy.m_boneWeights = (BoneWeight[])m_boneWeights.Clone();
			copy.m_bindposes = (Matrix4x4[])m_bindposes.Clone();
			copy.m_subMeshes = new List<int[]>();
			foreach (int[] s in m_subMeshes) copy.m_subMeshes.Add((int[])s.Clone());
			return copy;
		}
	}

	public sealed class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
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
	}

	public static class QualitySettings
	{
		static int level = 3;
		/// <summary>
		/// Only stores the index, which nothing reads; Unity applies the settings of that quality
		/// level.
		/// </summary>
		public static void SetQualityLevel(int index) { level = index; }
	}

	// The screen of the simulated device (960 x 640).
	public static class Screen
	{
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
	}

	public static class Graphics
	{
		/// <summary>
		/// Both overloads draw nothing and ignore every argument; Unity draws the texture to the
		/// screen.
		/// </summary>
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
