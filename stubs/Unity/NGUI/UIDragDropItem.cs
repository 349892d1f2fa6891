// Stand-in for NGUI's UIDragDropItem: follows the drag messages and, on release, reports the surface under the touch.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	protected bool mDragging;

	protected virtual void Start() { }

	void OnDragStart() { mDragging = true; }

	void OnDrag(Vector2 delta)
	{
		if (mDragging) transform.localPosition += (Vector3)delta;
	}

	void OnDragEnd()
	{
		if (!mDragging) return;
		mDragging = false;
		OnDragDropRelease(UICamera.hoveredObject);
	}

	// Called with the object the item was dropped on (null when none).
	protected virtual void OnDragDropRelease(GameObject surface) { }
}
