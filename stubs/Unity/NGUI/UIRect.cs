// Stand-in for NGUI's UIRect: alpha and a simple anchor (SetAnchor puts the rect on its target).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	Transform mAnchor;

	public abstract float alpha { get; set; }

	public void SetAnchor(GameObject go)
	{
		mAnchor = go != null ? go.transform : null;
		UpdateAnchors();
	}

	// Anchored to all four sides of the target with no offsets: same position, and a widget target's size.
	public void UpdateAnchors()
	{
		if (mAnchor == null) return;
		transform.position = mAnchor.position;
		UIWidget w = mAnchor.GetComponent<UIWidget>();
		if (w != null && this is UIWidget self) self.SetDimensions(w.width, w.height);
	}
}
