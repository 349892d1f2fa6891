// Stand-in for the engine's rendering, audio, animation and 2D physics components: they hold their values.
// Camera maps screen and world with a plain orthographic view.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; } = true;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.SolidColor;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public float aspect => Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;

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
				return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
			}
		}
		public static Camera current => main;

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
		public Vector3 ScreenToViewportPoint(Vector3 p)
			=> new Vector3(Screen.width == 0 ? 0 : p.x / Screen.width, Screen.height == 0 ? 0 : p.y / Screen.height, p.z);
		public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(ViewportToScreenPoint(v));
		public Vector3 WorldToViewportPoint(Vector3 w) => ScreenToViewportPoint(WorldToScreenPoint(w));
		public void Render() { }
	}

	public class Renderer : Component
	{
		[System.NonSerialized] bool ownsMaterial;
		Material m_shared;
		public bool enabled { get; set; } = true;
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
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
		public Material[] sharedMaterials { get => m_shared == null ? new Material[0] : new[] { m_shared }; set => sharedMaterial = value?.FirstOrDefault(); }
		public Material[] materials { get => m_shared == null ? new Material[0] : new[] { material }; set => material = value?.FirstOrDefault(); }
		protected virtual Bounds LocalBounds => new Bounds();
		// local bounds placed and scaled by the transform
		public Bounds bounds
		{
			get
			{
				var lb = LocalBounds;
				var s = transform.lossyScale;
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
		public bool flipX { get; set; }
		public bool flipY { get; set; }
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
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();

		// FNV-1a of the name; remembered so the played state can be read back by name
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
			lock (names) names[(int)h] = name;
			return (int)h;
		}
		static string NameOf(int hash) { lock (names) return names.TryGetValue(hash, out var n) ? n : null; }

		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		// stand-in additions: the last state asked for by Play
		public int playedStateHash { get; private set; }
		public string playedState => NameOf(playedStateHash);
		public int playedLayer { get; private set; }
		public float playedNormalizedTime { get; private set; }
		// stand-in addition: the clips' animation events a scene holds: state name -> methods its object gets when the state plays
		public Dictionary<string, List<string>> events = new Dictionary<string, List<string>>();

		public void Play(string stateName) => Play(StringToHash(stateName), -1, float.NegativeInfinity);
		public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, float.NegativeInfinity);
		public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
		public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
		public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			playedStateHash = stateNameHash;
			playedLayer = layer;
			playedNormalizedTime = normalizedTime;
			if (NameOf(stateNameHash) is string state && events.TryGetValue(state, out var methods))
				Engine.Post(() => { if (this != null) foreach (var m in methods) SendMessage(m, SendMessageOptions.DontRequireReceiver); });
		}
		public void CrossFade(string stateName, float duration) => Play(stateName);
		public void SetTrigger(string name) => parameters[StringToHash(name)] = true;
		public void ResetTrigger(string name) => parameters.Remove(StringToHash(name));
		public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
		public bool GetBool(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is bool b && b;
		public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
		public float GetFloat(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is float f ? f : 0f;
		public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
		public int GetInteger(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is int i ? i : 0;
	}

	public class RuntimeAnimatorController : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get; private set; }
		public float time { get; set; }
		public void Play() { isPlaying = true; }
		public void Play(ulong delay) => Play();
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void UnPause() { isPlaying = true; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public class ParticleSystem : Component
	{
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public Color startColor { get; set; } = Color.white;
		public bool loop { get; set; } = true;
		public bool isPlaying { get; private set; }
		public bool isStopped => !isPlaying;
		public void Play() => isPlaying = true;
		public void Play(bool withChildren) => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void Stop(bool withChildren) => isPlaying = false;
		public void Pause() => isPlaying = false;
		public void Clear() { }
		public void Emit(int count) { }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public Bounds bounds => new Bounds(transform.position + (Vector3)offset, Vector3.zero);
	}
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
	}
	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
	}
	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
	public class Rigidbody2D : Component
	{
		public bool isKinematic { get; set; }
		public RigidbodyType2D bodyType { get; set; }
		public float gravityScale { get; set; } = 1f;
		public Vector2 velocity { get; set; }
		public Vector2 position { get => transform.position; set => transform.position = value; }
		public void MovePosition(Vector2 p) => position = p;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	// immediate-mode drawing: the stand-in draws nothing and keeps no state
	public static class GL
	{
		public const int LINES = 1, LINE_STRIP = 2, TRIANGLES = 4, TRIANGLE_STRIP = 5, QUADS = 7;
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex3(float x, float y, float z) { }
		public static void Vertex(Vector3 v) { }
		public static void Color(Color c) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void LoadIdentity() { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}
}
