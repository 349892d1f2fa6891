// Stand-in for the engine's Object base class: names, null-after-Destroy, Instantiate, Destroy, Find.
using System;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		HideAndDontSave = 61
	}

	public class Object
	{
		static int nextId;
		int instanceId = System.Threading.Interlocked.Increment(ref nextId);
		internal bool destroyed;
		string m_name = "";

		public virtual string name { get => m_name; set => m_name = value ?? ""; }
		public HideFlags hideFlags { get; set; }
		public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";
		// by reference, so collections tell destroyed objects apart; a destroyed object equals null
		public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && destroyed);
		public override int GetHashCode() => instanceId;

		static bool IsNull(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);

		// copy of an object that is not part of a GameObject tree (materials, meshes, assets)
		internal virtual Object CloneAsset() => (Object)MemberwiseClone();

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
		/// <summary>
		/// The flag is ignored here, so assets are destroyed too; Unity refuses to destroy an asset
		/// unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}
		/// <summary>
		/// Does nothing here; Unity moves the object's root to a scene that is kept across scene
		/// loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

		public static Object Instantiate(Object original) => Clone(original, null, false, null, null);

		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				Object copy = original.CloneAsset();
				copy.destroyed = false;
				copy.instanceId = System.Threading.Interlocked.Increment(ref nextId);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = Lifecycle.CloneTree(go, parent, worldStays, pos, rot);
			return map[original];
		}

		public static Object FindObjectOfType(Type type)
		{
			var objs = Engine.objects;
			for (int i = 0; i < objs.Count; i++)
			{
				var go = objs[i];
				if (go.destroyed) continue;
				if (type.IsInstanceOfType(go)) { if (go.activeInHierarchy) return go; continue; }
				foreach (var c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c) && go.activeInHierarchy) return c;
			}
			return null;
		}
	}

	public sealed class SerializeField : Attribute { }
	public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class PropertyAttribute : Attribute { }
	public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
	public sealed class RangeAttribute : PropertyAttribute
	{
		/// <summary>
		/// min and max are dropped here; Unity keeps them in the attribute's min and max fields.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}
}
