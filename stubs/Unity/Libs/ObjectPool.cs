// Stand-in for the ObjectPool extensions (Spawn/Recycle): a pool of clones kept per prefab.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPoolExtensions
{
	// keyed by reference: a destroyed object must not match another one
	static readonly Dictionary<GameObject, Stack<GameObject>> pooled = new Dictionary<GameObject, Stack<GameObject>>(ReferenceEqualityComparer.Instance);
	static readonly Dictionary<GameObject, GameObject> spawned = new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);
	static readonly HashSet<GameObject> idle = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);

	public static GameObject Spawn(this GameObject prefab)
	{
		return Spawn(prefab, null);
	}

	public static GameObject Spawn(this GameObject prefab, Transform parent)
	{
		GameObject obj = null;
		Stack<GameObject> free;
		if (pooled.TryGetValue(prefab, out free))
		{
			while (free.Count > 0 && obj == null)
			{
				obj = free.Pop();
				idle.Remove(obj);
			}
		}
		if (obj == null)
		{
			obj = Object.Instantiate(prefab);
			obj.name = prefab.name;
		}
		spawned[obj] = prefab;
		obj.transform.SetParent(parent, false);
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.SetActive(true);
		return obj;
	}

	public static void Recycle<T>(this T component) where T : Component
	{
		Recycle(component.gameObject);
	}

	// Objects the pool did not spawn are destroyed.
	public static void Recycle(this GameObject obj)
	{
		GameObject prefab;
		if (idle.Contains(obj)) return;
		if (!spawned.TryGetValue(obj, out prefab))
		{
			Object.Destroy(obj);
			return;
		}
		spawned.Remove(obj);
		Stack<GameObject> free;
		if (!pooled.TryGetValue(prefab, out free)) pooled[prefab] = free = new Stack<GameObject>();
		obj.SetActive(false);
		obj.transform.SetParent(null, false);
		free.Push(obj);
		idle.Add(obj);
	}
}
