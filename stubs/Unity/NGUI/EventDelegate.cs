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
	public bool oneShot;
	Callback mCallback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	public bool isValid => mCallback != null || (target != null && !string.IsNullOrEmpty(methodName));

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

	bool Is(Callback call) => mCallback != null && mCallback.Equals(call);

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
			if (del != null && del.oneShot) { list.RemoveAt(i); continue; }
			i++;
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list != null) foreach (EventDelegate d in list) if (d != null && d.isValid) return true;
		return false;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		list.Clear();
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) => Add(list, callback, false);

	// Adds the callback unless the list already holds it.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list) if (d != null && d.Is(callback)) return d;
		EventDelegate del = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(del);
		return del;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; i++)
			if (list[i] != null && list[i].Is(callback)) { list.RemoveAt(i); return true; }
		return false;
	}
}
