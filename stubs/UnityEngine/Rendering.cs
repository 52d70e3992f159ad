// Stand-in for UnityEngine's rendering (Unity is not here): meshes, materials, textures, renderers, cameras and lights keep what is set on them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Color = 2, Depth = 3, Nothing = 4 }

	public class Shader : Object
	{
		/// <summary>
		/// A new Shader with the given name comes back for any name in this stub, unlike Unity,
		/// which gives null when no shader of that name is found.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Shader shader;
		internal Object owner;
		readonly Dictionary<string, object> props = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (var p in source.props) props[p.Key] = p.Value;
		}

		T Get<T>(string n, T d) => props.TryGetValue(n, out object v) && v is T t ? t : d;
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public void SetColor(string n, Color c) => props[n] = c;
		public Color GetColor(string n) => Get(n, Color.white);
		public void SetFloat(string n, float f) => props[n] = f;
		public float GetFloat(string n) => Get(n, 0f);
		public void SetTexture(string n, Texture t) => props[n] = t;
		public Texture GetTexture(string n) => Get<Texture>(n, null);
	}

	public class Texture : Object
	{
		public int width, height, anisoLevel = 1;
		public FilterMode filterMode = FilterMode.Bilinear;
		public float mipMapBias;
	}

	public class Texture2D : Texture
	{
		public TextureFormat format;
		public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true) { this.width = width; this.height = height; this.format = format; }
		/// <summary>
		/// ReadPixels and Apply have empty bodies in this stub, so no pixels are read or uploaded.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
		/// <summary>
		/// The same fixed bytes come back whatever the texture's size or content. Unity encodes the
		/// texture's own pixels.
		/// </summary>
		public byte[] EncodeToPNG() => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
		public bool LoadImage(byte[] data)
		{
			// Only the PNG signature letters at bytes 1 to 3 are checked. Width and height are
			// read as big-endian integers from bytes 16 to 23 of the header, and no pixels are
			// decoded. Unity decodes the whole PNG or JPG, so JPG data that Unity would load gives
			// false here.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public int depth, antiAliasing = 1;
		public bool useMipMap;
		public RenderTextureFormat format;
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Bounds bounds => new Bounds((rect.size * 0.5f - pivot) / pixelsPerUnit, rect.size / pixelsPerUnit);

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
			new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0], norms = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		List<int[]> subs = new List<int[]> { new int[0] };
		public Bounds bounds;
		internal Object owner;

		public Mesh() { }
		internal Mesh(Mesh m)
		{
			name = m.name + " Instance";
			verts = m.vertices; norms = m.normals; uvs = m.uv; bounds = m.bounds;
			subs = new List<int[]>(m.subs);
		}

		public Vector3[] vertices { get => (Vector3[])verts.Clone(); set { verts = (Vector3[])value.Clone(); RecalculateBounds(); } }
		public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = (Vector3[])value.Clone(); }
		public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = (Vector2[])value.Clone(); }
		public int vertexCount => verts.Length;
		public int subMeshCount
		{
			get => subs.Count;
			set { while (subs.Count < value) subs.Add(new int[0]); if (value < subs.Count) subs.RemoveRange(value, subs.Count - value); }
		}
		public int[] triangles
		{
			get { var all = new List<int>(); foreach (int[] s in subs) all.AddRange(s); return all.ToArray(); }
			set { subs = new List<int[]> { (int[])value.Clone() }; }
		}
		public int[] GetTriangles(int submesh) => (int[])subs[submesh].Clone();
		public void SetTriangles(int[] tris, int submesh)
		{
			if (submesh >= subs.Count) subMeshCount = submesh + 1;
			subs[submesh] = (int[])tris.Clone();
		}

		public void Clear()
		{
			verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0];
			subs = new List<int[]> { new int[0] };
			bounds = default;
		}

		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = default; return; }
			Bounds b = new Bounds(verts[0], Vector3.zero);
			foreach (Vector3 v in verts) b.Encapsulate(v);
			bounds = b;
		}

		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
		{
			var v = new List<Vector3>(); var n = new List<Vector3>(); var u = new List<Vector2>(); var s = new List<int[]>();
			foreach (CombineInstance c in combine)
			{
				if (c.mesh == null) continue;
				Matrix4x4 m = useMatrices ? c.transform : Matrix4x4.identity;
				int off = v.Count, count = c.mesh.verts.Length;
				foreach (Vector3 p in c.mesh.verts) v.Add(m.MultiplyPoint3x4(p));
				for (int i = 0; i < count; i++)
				{
					n.Add(i < c.mesh.norms.Length ? m.MultiplyVector(c.mesh.norms[i]).normalized : Vector3.zero);
					u.Add(i < c.mesh.uvs.Length ? c.mesh.uvs[i] : Vector2.zero);
				}
				int[] t = c.mesh.subs[c.subMeshIndex];
				int[] r = new int[t.Length];
				for (int i = 0; i < t.Length; i++) r[i] = t[i] + off;
				s.Add(r);
			}
			verts = v.ToArray(); norms = n.ToArray(); uvs = u.ToArray();
			subs = new List<int[]>();
			if (mergeSubMeshes) { var all = new List<int>(); foreach (int[] r in s) all.AddRange(r); subs.Add(all.ToArray()); }
			else subs.AddRange(s);
			if (subs.Count == 0) subs.Add(new int[0]);
			RecalculateBounds();
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null) sharedMesh = new Mesh { owner = this };
				else if (!ReferenceEquals(sharedMesh.owner, this)) sharedMesh = new Mesh(sharedMesh) { owner = this };
				return sharedMesh;
			}
			set => sharedMesh = value;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true, receiveShadows = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
		Material[] mats = new Material[0];

		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set => mats = new[] { value }; }
		public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }
		public Material material
		{
			get { if (mats.Length == 0) mats = new[] { new Material((Shader)null) }; return materials[0]; }
			set => sharedMaterial = value;
		}
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < mats.Length; i++)
					if (mats[i] != null && !ReferenceEquals(mats[i].owner, this)) mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)", owner = this };
				return (Material[])mats.Clone();
			}
			set => sharedMaterials = value;
		}

		protected virtual Bounds local
		{
			get { MeshFilter f = GetComponent<MeshFilter>(); return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : default; }
		}
		public Bounds bounds => WorldBox(transform, local);

		internal static Bounds WorldBox(Transform t, Bounds b)
		{
			Vector3 e = b.extents;
			Bounds r = new Bounds(t.TransformPoint(b.center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				r.Encapsulate(t.TransformPoint(b.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
			return r;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
		protected override Bounds local => sprite != null ? sprite.bounds : default;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
		public bool orthographic;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public int cullingMask = -1;
		public RenderTexture targetTexture;

		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
				{
					if (!c.enabled) continue;
					// When no enabled camera carries the MainCamera tag, the first enabled camera
					// found is returned. Unity gives null in that case.
					if (c.gameObject.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
		public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
		public float aspect => (float)pixelWidth / pixelHeight;
		/// <summary>
		/// Render and RenderWithShader have empty bodies in this stub, so nothing is drawn into
		/// targetTexture.
		/// </summary>
		public void Render() { }
		public void RenderWithShader(Shader shader, string replacementTag) { }

		Vector2 Half(float z) => orthographic
			? new Vector2(orthographicSize * aspect, orthographicSize)
			: new Vector2(Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * aspect * z, Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z);

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 h = Half(l.z);
			return new Vector3(l.x / h.x * 0.5f + 0.5f, l.y / h.y * 0.5f + 0.5f, l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 h = Half(v.z);
			return transform.position + transform.rotation * new Vector3((v.x * 2f - 1f) * h.x, (v.y * 2f - 1f) * h.y, v.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));
		public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(o, orthographic ? transform.forward : o - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}

	public static class RenderSettings
	{
		public static Material skybox;
		public static bool fog;
		public static Color fogColor = Color.grey, ambientLight = Color.grey;
	}
}
