// Stand-in for UnityEngine.Events.UnityEvent: listeners added in code, run in order by Invoke.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		readonly List<UnityAction> mCalls = new List<UnityAction>();
		public void AddListener(UnityAction call) => mCalls.Add(call);
		public void RemoveListener(UnityAction call) => mCalls.Remove(call);
		public void RemoveAllListeners() => mCalls.Clear();
		public void Invoke() { foreach (UnityAction a in mCalls.ToArray()) a(); }
	}

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> mCalls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => mCalls.Add(call);
		public void RemoveListener(UnityAction<T0> call) => mCalls.Remove(call);
		public void RemoveAllListeners() => mCalls.Clear();
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in mCalls.ToArray()) a(arg0); }
	}
}
