// Stand-in for NGUI's EventDelegate: a callback kept in a UI event list and run by Execute.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	Callback mCallback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	// Runs the callback, or the named method of the target (found by name, public or not).
	public bool Execute()
	{
		if (mCallback != null) { mCallback(); return true; }
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		MethodInfo m = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
		if (m == null) { Debug.LogError("EventDelegate: " + target.GetType() + " has no method " + methodName + "()"); return false; }
		m.Invoke(target, null);
		return true;
	}

	// Runs every delegate of the list in order; a handler may change the list while it runs.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count;)
		{
			EventDelegate del = list[i];
			if (del != null) del.Execute();
			if (i >= list.Count) break;
			if (!ReferenceEquals(list[i], del)) continue;
			i++;
		}
	}
}
