// Stand-in for the engine's assets (Resources, TextAsset, Texture2D, Sprite, Material, Shader, Mesh,
// AudioClip, AnimationCurve, ScriptableObject): they hold their values.
using System;
using System.Collections.Generic;
using System.IO;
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
			// Unity gives null for a path with no asset; here a sprite, texture, clip or material
			// is made for any path, with a 2 by 2 texture where one is needed.
			if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(2, 2) { name = name }, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f), 100f);
			if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(2, 2) { name = name };
			if (type == typeof(AudioClip)) return new AudioClip { name = name };
			if (type == typeof(Material)) return new Material((Shader)null) { name = name };
			return null;
		}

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

	public class TextAsset : Object
	{
		readonly string m_text;
		public TextAsset(string text) { m_text = text ?? ""; }
		public string text => m_text;
		public override string ToString() => m_text;
	}

	public enum TextureWrapMode { Clamp = 1 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// a PNG gives its size, other images leave the size as it was
		public bool LoadImage(byte[] bytes) => LoadImage(bytes, false);
		public bool LoadImage(byte[] bytes, bool markNonReadable)
		{
			// Unity returns false for data it cannot decode; here any non-empty byte array gives
			// true.
			if (bytes == null || bytes.Length == 0) return false;
			if (bytes.Length >= 24 && bytes[0] == 0x89 && bytes[1] == (byte)'P' && bytes[2] == (byte)'N' && bytes[3] == (byte)'G')
			{
				width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
				height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
			}
			return true;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
			=> new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
	}

	public class Shader : Object
	{
		/// <summary>
		/// Unity gives null for a shader name it does not know; here every name yields a new
		/// shader.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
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
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		public void SetFloat(string name, float value) => props[name] = value;
		public void SetTexture(string name, Texture value) => props[name] = value;
		public Texture GetTexture(string name) => props.TryGetValue(name, out var v) ? v as Texture : null;
		public bool SetPass(int pass) => true;
		internal override Object CloneAsset() => new Material(this);
	}

	public class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		public Mesh() { }
		public Vector3[] vertices { get => (Vector3[])m_vertices.Clone(); set => m_vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
		public int vertexCount => m_vertices.Length;
		/// <summary>
		/// These hand back the stored array itself, where Unity returns a copy, so changing the
		/// returned array changes this mesh.
		/// </summary>
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Bounds bounds { get; set; }
		public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); }
		public void MarkDynamic() { }
		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(m_vertices[0], Vector3.zero);
			foreach (var v in m_vertices) b.Encapsulate(v);
			bounds = b;
		}
		internal override Object CloneAsset()
		{
			var m = (Mesh)MemberwiseClone();
			m.m_vertices = (Vector3[])m_vertices.Clone();
			return m;
		}
	}

	public class AudioClip : Object
	{
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
	}

	// evaluated with Hermite curves between keys, clamped outside them
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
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
	}

	public class ScriptableObject : Object
	{
	}
}
