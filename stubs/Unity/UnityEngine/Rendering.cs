// Stand-in for the engine's rendering, audio, animation and 2D physics components: they hold their values.
// Camera maps screen and world with a plain orthographic view.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;

		// the scene's enabled cameras, first those tagged MainCamera
		static readonly List<Camera> instances = new List<Camera>();
		public Camera() { instances.Add(this); }
		public static Camera[] allCameras
		{
			get
			{
				instances.RemoveAll(c => c.destroyed);
				return instances.Where(c => c.m_go != null && c.isActiveAndEnabled).ToArray();
			}
		}
		public static Camera main
		{
			get
			{
				var all = allCameras;
				// When no camera is tagged MainCamera, this falls back to the first enabled
				// camera; Unity returns null then.
				return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
			}
		}

		float UnitsPerPixel => Screen.height == 0 ? 0f : 2f * orthographicSize / Screen.height;
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var c = transform.position;
			float k = UnitsPerPixel;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			var c = transform.position;
			float k = UnitsPerPixel;
			if (k == 0f) return Vector3.zero;
			return new Vector3((w.x - c.x) / k + Screen.width / 2f, (w.y - c.y) / k + Screen.height / 2f, w.z - c.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(ViewportToScreenPoint(v));
	}

	public class Renderer : Component
	{
		[System.NonSerialized] bool ownsMaterial;
		Material m_shared;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get => m_shared; set { m_shared = value; ownsMaterial = false; } }
		// the engine gives each renderer its own copy of the material on first use
		public Material material
		{
			get
			{
				if (!ownsMaterial && m_shared != null) { m_shared = new Material(m_shared); ownsMaterial = true; }
				return m_shared;
			}
			set { m_shared = value; ownsMaterial = true; }
		}
		protected virtual Bounds LocalBounds => new Bounds();
		// local bounds placed and scaled by the transform
		public Bounds bounds
		{
			get
			{
				var lb = LocalBounds;
				var s = transform.lossyScale;
				// Only the transform's position and scale shape the box; Unity's world bounds also
				// grow to enclose the rotated shape.
				return new Bounds(transform.TransformPoint(lb.center), new Vector3(System.Math.Abs(lb.size.x * s.x), System.Math.Abs(lb.size.y * s.y), System.Math.Abs(lb.size.z * s.z)));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		protected override Bounds LocalBounds => GetComponent<MeshFilter>()?.sharedMesh?.bounds ?? new Bounds();
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		protected override Bounds LocalBounds
		{
			get
			{
				if (sprite == null) return new Bounds();
				float ppu = sprite.pixelsPerUnit == 0 ? 100f : sprite.pixelsPerUnit;
				var size = new Vector3(sprite.rect.width / ppu, sprite.rect.height / ppu, 0f);
				var center = new Vector3(size.x / 2f - sprite.pivot.x / ppu, size.y / 2f - sprite.pivot.y / ppu, 0f);
				return new Bounds(center, size);
			}
		}
	}

	public class MeshFilter : Component
	{
		[System.NonSerialized] bool ownsMesh;
		Mesh m_shared;
		public Mesh sharedMesh { get => m_shared; set { m_shared = value; ownsMesh = false; } }
		public Mesh mesh
		{
			get
			{
				if (m_shared == null) { m_shared = new Mesh(); ownsMesh = true; }
				else if (!ownsMesh) { m_shared = (Mesh)m_shared.CloneAsset(); ownsMesh = true; }
				return m_shared;
			}
			set { m_shared = value; ownsMesh = true; }
		}
	}

	public class Animator : Behaviour
	{
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();

		// FNV-1a of the name; remembered so the played state can be read back by name
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
			lock (names) names[(int)h] = name;
			return (int)h;
		}
		static string NameOf(int hash) { lock (names) return names.TryGetValue(hash, out var n) ? n : null; }

		// stand-in addition: the clips' animation events a scene holds: state name -> methods its object gets when the state plays
		public Dictionary<string, List<string>> events = new Dictionary<string, List<string>>();

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			// All of the state's methods are posted at once, whatever the layer and
			// normalizedTime; Unity fires each animation event at its own time in the clip.
			if (NameOf(stateNameHash) is string state && events.TryGetValue(state, out var methods))
				Engine.Post(() => { if (this != null) foreach (var m in methods) SendMessage(m, SendMessageOptions.DontRequireReceiver); });
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;
		/// <summary>
		/// Plays nothing here; Unity starts the clip.
		/// </summary>
		public void Play() { }
	}

	public class ParticleSystem : Component
	{
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		/// <summary>
		/// Emits nothing here; Unity starts the system's particles.
		/// </summary>
		public void Play() { }
		public void Stop() { }
	}

	public class Collider2D : Behaviour
	{
	}
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
	}

	public class CanvasGroup : Behaviour
	{
		public bool blocksRaycasts { get; set; } = true;
	}

	// immediate-mode drawing: the stand-in draws nothing and keeps no state
	public static class GL
	{
		public const int LINES = 1;
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex3(float x, float y, float z) { }
		public static void Color(Color c) { }
	}
}
