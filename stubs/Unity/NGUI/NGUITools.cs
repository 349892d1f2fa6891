// Stand-in for NGUI's NGUITools: the static helpers the game calls (child creation, activation, pixel-perfect sizing).
using UnityEngine;

public static class NGUITools
{
	// A live copy of the prefab under parent, at the parent's origin with unit scale.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		Attach(parent, go);
		return go;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.SetParent(parent.transform, false);
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static void MakePixelPerfect(Transform t)
	{
		foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>(true)) w.MakePixelPerfect();
	}
}
