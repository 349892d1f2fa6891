// Stand-in for the engine's script lifecycle: Awake/OnEnable/OnDisable/OnDestroy, AddComponent,
// activation, reparenting, SendMessage, the references a scene would fill, and Instantiate's cloning.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		internal sealed class Messages
		{
			public MethodInfo Awake, Start, Update, FixedUpdate, LateUpdate, OnEnable, OnDisable, OnDestroy,
				OnApplicationPause, OnPostRender;
		}

		static readonly ConcurrentDictionary<Type, Messages> cache = new ConcurrentDictionary<Type, Messages>();
		internal static readonly Assembly StandIn = typeof(Object).Assembly;
		const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static Messages Msgs(MonoBehaviour mb) => mb.msgs ??= cache.GetOrAdd(mb.GetType(), t => new Messages
		{
			Awake = Message(t, "Awake"), Start = Message(t, "Start"), Update = Message(t, "Update"),
			FixedUpdate = Message(t, "FixedUpdate"), LateUpdate = Message(t, "LateUpdate"),
			OnEnable = Message(t, "OnEnable"), OnDisable = Message(t, "OnDisable"), OnDestroy = Message(t, "OnDestroy"),
			OnApplicationPause = FindMethod(t, "OnApplicationPause", false, true), OnPostRender = Message(t, "OnPostRender"),
		});
		static MethodInfo Message(Type t, string name) => FindMethod(t, name, null, false);

		// a method by name on the type or its bases (any visibility) taking no argument or the one given
		internal static MethodInfo FindMethod(Type type, string name, object arg, bool hasArg)
		{
			MethodInfo none = null;
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(Declared))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					var ps = m.GetParameters();
					if (ps.Length == 0) { if (!hasArg) return m; none ??= m; }
					else if (ps.Length == 1 && hasArg && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
						return m;
				}
			return none;
		}

		internal static object Call(MonoBehaviour mb, MethodInfo m, params object[] args)
		{
			if (m == null) return null;
			try { return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null); }
			catch (Exception e) { Debug.LogException(e, mb); return null; }
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null) throw new ArgumentNullException(nameof(type));
			if (go.destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed.");
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + type.Name);
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(type))
				return type == typeof(RectTransform) ? ToRectTransform(go) : go.m_transform;
			var c = Construct(type);
			c.m_go = go;
			go.components.Add(c);
			if (c is MonoBehaviour mb)
			{
				Engine.behaviours.Add(mb);
				if (type.Assembly != StandIn) FillSerialized(mb);
				if (go.activeInHierarchy) Activate(mb);
			}
			return c;
		}

		[ThreadStatic] internal static bool constructing;

		// A script is made as the engine makes it: its engine part apart from its constructor, which runs with the calls
		// the engine refuses there (Random) throwing; that is logged and the script stays as far as its constructor got.
		static Component Construct(Type type)
		{
			var c = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			constructing = c is MonoBehaviour;
			try { Ctor(type).Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null); }
			catch (UnityException e)
			{
				Debug.LogException(e);
				var engine = type;
				while (engine.Assembly != StandIn) engine = engine.BaseType;
				Ctor(engine).Invoke(c, null);
			}
			finally { constructing = false; }
			return c;
		}

		static ConstructorInfo Ctor(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);

		static RectTransform ToRectTransform(GameObject go)
		{
			if (go.m_transform is RectTransform r) return r;
			var old = go.m_transform;
			var nt = new RectTransform { m_go = go, lp = old.lp, lr = old.lr, ls = old.ls, parentT = old.parentT };
			nt.children.AddRange(old.children);
			foreach (var c in nt.children) c.parentT = nt;
			if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = nt;
			go.components[go.components.IndexOf(old)] = nt;
			go.m_transform = nt;
			old.destroyed = true;
			return nt;
		}

		static void Activate(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, Msgs(mb).Awake);
			}
			if (mb.m_enabled && !mb.onEnabled && !mb.destroyed && mb.m_go.activeInHierarchy)
			{
				mb.onEnabled = true;
				Call(mb, Msgs(mb).OnEnable);
			}
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (mb.onEnabled)
			{
				mb.onEnabled = false;
				Call(mb, Msgs(mb).OnDisable);
			}
			Scheduler.StopWhere(c => c.owner == mb);
		}

		// go's activeInHierarchy has just changed: tell its scripts and those below that are active themselves
		internal static void Propagate(GameObject go, bool activating)
		{
			foreach (var c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				if (go.activeInHierarchy != activating) return;
				if (activating) Activate(mb); else Deactivate(mb);
			}
			foreach (var child in go.m_transform.children.ToArray())
				if (child.m_go.m_activeSelf && !child.m_go.destroyed) Propagate(child.m_go, activating);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || !mb.awoken || mb.destroyed || !mb.m_go.activeInHierarchy) return;
			if (mb.m_enabled && !mb.onEnabled)
			{
				mb.onEnabled = true;
				Call(mb, Msgs(mb).OnEnable);
			}
			else if (!mb.m_enabled && mb.onEnabled)
			{
				mb.onEnabled = false;
				Call(mb, Msgs(mb).OnDisable);
			}
		}

		internal static void Reparent(Transform t, Transform p, bool worldStays)
		{
			if (p == t.parentT) return;
			if (p != null && p.IsChildOf(t))
			{
				Debug.LogError("Cannot set the parent of '" + t.name + "' to one of its own children.");
				return;
			}
			var go = t.m_go;
			bool was = go.activeInHierarchy;
			Vector3 wp = t.position, ws = t.lossyScale;
			Quaternion wr = t.rotation;
			t.parentT?.children.Remove(t);
			t.parentT = p;
			p?.children.Add(t);
			if (worldStays && p != null)
			{
				t.position = wp;
				t.rotation = wr;
				var ps = p.lossyScale;
				t.localScale = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
			}
			else if (worldStays)
			{
				t.lp = wp; t.lr = wr; t.ls = ws;
			}
			if (was != go.activeInHierarchy) Propagate(go, !was);
		}

		// messages reach every script of an active object, enabled or not
		internal static bool SendMessage(GameObject go, string method, object arg, bool hasArg, SendMessageOptions options)
		{
			bool found = false;
			if (go.activeInHierarchy)
				foreach (var c in go.components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
					var m = FindMethod(mb.GetType(), method, arg, hasArg);
					if (m == null) continue;
					found = true;
					Call(mb, m, arg);
				}
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
			return found;
		}

		internal static void DestroyGameObject(GameObject go)
		{
			if (go.destroyed) return;
			bool was = go.activeInHierarchy;
			go.building = true; // out of the scene from now on
			if (was) Propagate(go, false);
			DestroyTree(go);
			go.m_transform.parentT?.children.Remove(go.m_transform);
		}
		static void DestroyTree(GameObject go)
		{
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) DestroyScript(mb);
			foreach (var child in go.m_transform.children.ToArray()) DestroyTree(child.m_go);
			foreach (var c in go.components) c.destroyed = true;
			go.destroyed = true;
		}
		static void DestroyScript(MonoBehaviour mb)
		{
			if (mb.awoken) Call(mb, Msgs(mb).OnDestroy);
			Scheduler.StopWhere(c => c.owner == mb);
			Scheduler.CancelInvoke(mb, null);
		}
		internal static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			if (c is MonoBehaviour mb)
			{
				Deactivate(mb);
				DestroyScript(mb);
			}
			c.destroyed = true;
			c.m_go?.components.Remove(c);
		}

		// what the engine would save with a game script
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
			var ft = f.FieldType;
			if (typeof(Delegate).IsAssignableFrom(ft) || ft.IsInterface || ft.IsPointer || (ft.IsArray && ft.GetArrayRank() != 1)) return false;
			// Field types are refused only for delegates, interfaces, pointers, multidimensional
			// arrays and generics other than List<>. A plain class without [Serializable], a
			// jagged array or a list of lists still passes here, though Unity serializes none of
			// them.
			return !ft.IsGenericType || ft.GetGenericTypeDefinition() == typeof(List<>);
		}

		// the references a scene would have filled in: engine objects get a child of their own
		static void FillSerialized(MonoBehaviour mb)
		{
			for (var t = mb.GetType(); t != null && t.Assembly != StandIn; t = t.BaseType)
				foreach (var f in t.GetFields(Declared))
				{
					if (!IsSerialized(f) || f.GetValue(mb) != null) continue;
					var ft = f.FieldType;
					object v = null;
					if (ft == typeof(GameObject)) v = NewChild(mb, f.Name);
					else if (ft == typeof(Transform)) v = NewChild(mb, f.Name).m_transform;
					else if (ft == typeof(RectTransform)) v = ToRectTransform(NewChild(mb, f.Name));
					else if (typeof(Component).IsAssignableFrom(ft) && ft.Assembly == StandIn && !ft.IsAbstract
					         && ft != typeof(Component) && ft != typeof(Behaviour) && ft != typeof(MonoBehaviour))
						v = AddComponent(NewChild(mb, f.Name), ft);
					else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
					else if (ft.IsGenericType) v = Activator.CreateInstance(ft);
					else if (ft == typeof(string)) v = "";
					else if (ft == typeof(AnimationCurve)) v = new AnimationCurve();
					if (v != null) f.SetValue(mb, v);
				}
		}
		static GameObject NewChild(MonoBehaviour mb, string name)
		{
			var child = new GameObject(name);
			Reparent(child.m_transform, mb.m_go.m_transform, false);
			return child;
		}

		// Instantiate: a copy of the tree with new components; references into the tree point at the copies
		internal static Dictionary<Object, Object> CloneTree(GameObject src, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			var root = CloneObject(src, null, map, pairs);
			root.name = src.name + "(Clone)";
			var rt = root.m_transform;
			var st = src.m_transform;
			if (parent == null || worldStays) { rt.lp = st.position; rt.lr = st.rotation; rt.ls = st.lossyScale; }
			if (parent != null)
			{
				rt.parentT = parent;
				parent.children.Add(rt);
				if (worldStays)
				{
					rt.position = st.position;
					rt.rotation = st.rotation;
				}
			}
			if (pos.HasValue) rt.position = pos.Value;
			if (rot.HasValue) rt.rotation = rot.Value;
			foreach (var (s, d) in pairs) CopyFields(s, d, map);
			root.building = false;
			if (root.activeInHierarchy) Propagate(root, true);
			return map;
		}

		static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(src.name, src.m_transform is RectTransform) { building = parent == null };
			go.m_activeSelf = src.m_activeSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			go.hideFlags = src.hideFlags;
			map[src] = go;
			Transform st = src.m_transform, t = go.m_transform;
			map[st] = t;
			t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
			if (st is RectTransform) pairs.Add((st, t));
			if (parent != null) { t.parentT = parent; parent.children.Add(t); }
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var nc = Construct(c.GetType());
				nc.m_go = go;
				go.components.Add(nc);
				map[c] = nc;
				pairs.Add((c, nc));
				if (nc is MonoBehaviour mb) Engine.behaviours.Add(mb);
			}
			foreach (var child in st.children) CloneObject(child.m_go, t, map, pairs);
			return go;
		}

		// game scripts: the fields the engine saves; stand-ins: all their fields but [NonSerialized] ones
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour b) ((Behaviour)dst).m_enabled = b.m_enabled;
			for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
			{
				bool standIn = t.Assembly == StandIn;
				foreach (var f in t.GetFields(Declared))
				{
					if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!standIn && !IsSerialized(f)) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var c) ? c : o;
				case Array a:
					var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
					return na;
				case IList l when l.GetType().IsGenericType && l.GetType().GetGenericTypeDefinition() == typeof(List<>):
					var nl = (IList)Activator.CreateInstance(l.GetType());
					foreach (var x in l) nl.Add(Remap(x, map));
					return nl;
				case IDictionary d when d.GetType().IsGenericType && d.GetType().GetGenericTypeDefinition() == typeof(Dictionary<,>):
					var nd = (IDictionary)Activator.CreateInstance(d.GetType());
					foreach (DictionaryEntry e in d) nd[e.Key] = Remap(e.Value, map);
					return nd;
				case object p when p.GetType().IsClass && p.GetType().IsSerializable && !(p is string) && p.GetType().Assembly != typeof(object).Assembly:
					// a [Serializable] plain class is saved by value, as the engine does: copy it, references remapped
					var np = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(p.GetType());
					// This copies every field of the plain class, including private ones without
					// [SerializeField] and dictionaries. Unity's Instantiate carries over only the
					// fields its serializer saves, so in Unity the other fields keep their
					// defaults.
					for (var t = p.GetType(); t != null && t != typeof(object); t = t.BaseType)
						foreach (var f in t.GetFields(Declared))
							if (!f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
								f.SetValue(np, Remap(f.GetValue(p), map));
					return np;
				default: return v;
			}
		}
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message) { }
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
