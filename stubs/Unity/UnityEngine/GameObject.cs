// Stand-in for the engine's GameObject: name, active flags, components, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool isAsset;   // root of a prefab: not in the scene
		internal bool building;  // being cloned by Instantiate or being destroyed: inactive, no lifecycle

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool rectTransform)
		{
			this.name = name;
			m_transform = rectTransform ? new RectTransform() : new Transform();
			m_transform.m_go = this;
			components.Add(m_transform);
			Engine.objects.Add(this);
		}

		public GameObject gameObject => this;
		public Transform transform => m_transform;
		/// <summary>
		/// Any string is accepted as a tag in this stub; Unity throws a UnityException when a tag
		/// not defined in the project is assigned.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is stored here; Unity accepts only layers 0 to 31 and logs an error for any
		/// other value.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf => m_activeSelf;
		public bool activeInHierarchy
			=> !destroyed && m_activeSelf && !building
			   && (m_transform.parentT != null ? m_transform.parentT.m_go.activeInHierarchy : !isAsset);
		internal bool IsAssetTree
		{
			get { var t = m_transform; while (t.parentT != null) t = t.parentT; return t.m_go.isAsset; }
		}

		public void SetActive(bool value)
		{
			// A destroyed object is ignored silently here; Unity throws a
			// MissingReferenceException when a destroyed object is used.
			if (m_activeSelf == value || destroyed) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			if (was != activeInHierarchy) Lifecycle.Propagate(this, !was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType) => Lifecycle.AddComponent(this, componentType);

		public Component GetComponent(Type type)
		{
			foreach (var c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() => GetComponent(typeof(T)) is T t ? t : default;

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (includeInactive || activeInHierarchy)
			{
				var c = GetComponent(type);
				if (c != null) return c;
			}
			foreach (var child in m_transform.children)
			{
				var c = child.m_go.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => GetComponentInChildren(typeof(T), includeInactive) is T t ? t : default;
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (includeInactive || activeInHierarchy)
				foreach (var c in components)
					if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			foreach (var child in m_transform.children) child.m_go.CollectInChildren(type, includeInactive, list);
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).OfType<T>().ToArray();

		public void SendMessage(string methodName) => Lifecycle.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => Lifecycle.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => Lifecycle.SendMessage(this, methodName, null, false, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => Lifecycle.SendMessage(this, methodName, value, true, options);

		// active objects in the scene only; "a/b" matches a child b of a, "/a" a root a
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			bool rootOnly = name.StartsWith("/");
			var parts = name.Trim('/').Split('/');
			foreach (var go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				var t = go.m_transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.parentT;
					ok = t != null && t.m_go.name == parts[i];
				}
				if (ok && (!rootOnly || t.parentT == null)) return go;
			}
			return null;
		}
	}
}
