// Stand-in for the engine's assets (Resources, TextAsset, Texture2D, Sprite, Material, Shader, Mesh,
// AudioClip, AnimationCurve, ScriptableObject): they hold their values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static string m_root;

		// folder of the data files shipped with the game: src/Resources, found above the program's folder,
		// else above the working folder, else above this source file (builds placed outside the tree)
		public static string Root
		{
			get
			{
				if (m_root != null) return m_root;
				foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), SourceDir() })
					for (var d = string.IsNullOrEmpty(start) ? null : new DirectoryInfo(start); d != null; d = d.Parent)
					{
						var p = Path.Combine(d.FullName, "src", "Resources");
						if (Directory.Exists(p)) return m_root = p;
					}
				return null;
			}
			set => m_root = value;
		}
		static string SourceDir([System.Runtime.CompilerServices.CallerFilePath] string file = "") => Path.GetDirectoryName(file);

		// stand-in addition: the scene builder registers its prefabs and assets here
		public static void Register(string path, Object asset) { registered[path] = asset; }
		internal static void Clear() => registered.Clear();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			if (registered.TryGetValue(path, out var asset) && asset && type.IsInstanceOfType(asset)) return asset;
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				var text = TextFile(path);
				if (text != null) return new TextAsset(text) { name = Path.GetFileName(path) };
			}
			string name = Path.GetFileName(path);
			if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(2, 2) { name = name }, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f), 100f);
			if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(2, 2) { name = name };
			if (type == typeof(AudioClip)) return new AudioClip { name = name };
			if (type == typeof(Material)) return new Material((Shader)null) { name = name };
			return null;
		}
		public static T[] LoadAll<T>(string path) where T : Object
			=> registered.Where(kv => (kv.Key == path || kv.Key.StartsWith(path.TrimEnd('/') + "/")) && kv.Value is T).Select(kv => (T)kv.Value).ToArray();
		public static Object[] LoadAll(string path) => LoadAll<Object>(path);
		public static void UnloadAsset(Object asset) { }
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

		static string TextFile(string path)
		{
			var root = Root;
			if (root == null) return null;
			foreach (var ext in new[] { ".txt", ".json", ".bytes", "" })
			{
				var file = Path.Combine(root, path + ext);
				if (File.Exists(file)) return File.ReadAllText(file, Encoding.UTF8);
			}
			return null;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone => true;
		public float progress => 1f;
		public bool allowSceneActivation { get; set; } = true;
	}

	public class TextAsset : Object
	{
		readonly string m_text;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_text = text ?? ""; }
		public string text => m_text;
		public byte[] bytes => Encoding.UTF8.GetBytes(m_text);
		public override string ToString() => m_text;
	}

	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public int anisoLevel { get; set; } = 1;
	}

	public class Texture2D : Texture
	{
		byte[] data;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }
		public TextureFormat format { get; } = TextureFormat.RGBA32;

		// keeps the bytes; a PNG gives its size, other images leave the size as it was
		public bool LoadImage(byte[] bytes) => LoadImage(bytes, false);
		public bool LoadImage(byte[] bytes, bool markNonReadable)
		{
			if (bytes == null || bytes.Length == 0) return false;
			data = bytes;
			if (bytes.Length >= 24 && bytes[0] == 0x89 && bytes[1] == (byte)'P' && bytes[2] == (byte)'N' && bytes[3] == (byte)'G')
			{
				width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
				height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
			}
			return true;
		}
		public byte[] EncodeToPNG() => data;
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void SetPixel(int x, int y, Color color) { }
		public Color GetPixel(int x, int y) => Color.clear;
		public bool Resize(int width, int height) { this.width = width; this.height = height; return true; }
		public static Texture2D whiteTexture => new Texture2D(4, 4) { name = "white" };
		public static Texture2D blackTexture => new Texture2D(4, 4) { name = "black" };
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect => rect;
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
			=> new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
	}

	public class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
		public static int PropertyToID(string name) => Animator.StringToHash(name);
		public int renderQueue { get; set; } = 2000;
		public bool isSupported => true;
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			props = new Dictionary<string, object>(source.props);
			renderQueue = source.renderQueue;
		}
		// old engines compiled shader source here; the stand-in keeps it as the shader's name
		public Material(string contents) { shader = new Shader { name = contents }; }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;

		public void SetFloat(string name, float value) => props[name] = value;
		public float GetFloat(string name) => props.TryGetValue(name, out var v) && v is float f ? f : 0f;
		public void SetInt(string name, int value) => props[name] = (float)value;
		public int GetInt(string name) => (int)GetFloat(name);
		public void SetColor(string name, Color value) => props[name] = value;
		public Color GetColor(string name) => props.TryGetValue(name, out var v) && v is Color c ? c : Color.white;
		public void SetVector(string name, Vector4 value) => props[name] = value;
		public Vector4 GetVector(string name) => props.TryGetValue(name, out var v) && v is Vector4 c ? c : Vector4.zero;
		public void SetTexture(string name, Texture value) => props[name] = value;
		public Texture GetTexture(string name) => props.TryGetValue(name, out var v) ? v as Texture : null;
		public bool HasProperty(string name) => props.ContainsKey(name);
		public bool SetPass(int pass) => true;
		internal override Object CloneAsset() => new Material(this);
	}

	public class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		public Mesh() { }
		public Vector3[] vertices { get => (Vector3[])m_vertices.Clone(); set => m_vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
		public int vertexCount => m_vertices.Length;
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public Bounds bounds { get; set; }
		public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); }
		public void SetVertices(List<Vector3> v) => vertices = v.ToArray();
		public void SetTriangles(int[] t, int submesh) => triangles = t;
		public void MarkDynamic() { }
		public void RecalculateNormals() { }
		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(m_vertices[0], Vector3.zero);
			foreach (var v in m_vertices) b.Encapsulate(v);
			bounds = b;
		}
		public void Clear() { m_vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
		internal override Object CloneAsset()
		{
			var m = (Mesh)MemberwiseClone();
			m.m_vertices = (Vector3[])m_vertices.Clone();
			return m;
		}
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
		public int samples { get; set; }
		public int channels { get; set; } = 1;
		public int frequency { get; set; } = 44100;
	}

	public class Font : Object { }

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

	// evaluated with Hermite curves between keys, clamped outside them
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public int length => keys.Length;
		public WrapMode preWrapMode { get; set; }
		public WrapMode postWrapMode { get; set; }
		public int AddKey(float time, float value)
		{
			var l = keys.ToList();
			l.Add(new Keyframe(time, value));
			keys = l.OrderBy(k => k.time).ToArray();
			return Array.FindIndex(keys, k => k.time == time);
		}
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
			int i = 0;
			while (keys[i + 1].time < time) i++;
			Keyframe a = keys[i], b = keys[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent
			       + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float s = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, s), new Keyframe(timeEnd, valueEnd, s, 0));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
			=> new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			foreach (var msg in new[] { "Awake", "OnEnable" })
			{
				var m = type.GetMethod(msg, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				try { m?.Invoke(so, System.Reflection.BindingFlags.DoNotWrapExceptions, null, null, null); }
				catch (Exception e) { Debug.LogException(e); }
			}
			return so;
		}
	}
}
