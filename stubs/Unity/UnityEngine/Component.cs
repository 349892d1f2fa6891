// Stand-in for the engine's Component, Behaviour and MonoBehaviour: lifecycle state, coroutines, InvokeRepeating.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_go;

		public GameObject gameObject => m_go;
		public Transform transform => m_go?.m_transform;
		public override string name
		{
			get => m_go != null ? m_go.name : base.name;
			set { if (m_go != null) m_go.name = value; else base.name = value; }
		}
		public bool CompareTag(string t) => m_go.tag == t;

		public T GetComponent<T>() => m_go.GetComponent<T>();
		public T GetComponentInChildren<T>() => m_go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => m_go.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_go.GetComponentsInChildren<T>(includeInactive);

		public void SendMessage(string methodName) => m_go.SendMessage(methodName);
		public void SendMessage(string methodName, SendMessageOptions options) => m_go.SendMessage(methodName, options);
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get => m_enabled;
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				Lifecycle.EnabledChanged(this);
			}
		}
		public bool isActiveAndEnabled => m_enabled && m_go != null && m_go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, onEnabled, started;
		[NonSerialized] internal Lifecycle.Messages msgs;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_go == null || !m_go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Scheduler.Start(this, routine);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) Scheduler.Stop(routine); }
		public void StopAllCoroutines() => Scheduler.StopWhere(c => c.owner == this);

		/// <summary>
		/// A repeat rate of zero or less is accepted here, and the scheduler then calls the method
		/// just once; Unity throws a UnityException for a repeat rate that small.
		/// </summary>
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Scheduler.AddInvoke(this, methodName, time, repeatRate);
	}
}
