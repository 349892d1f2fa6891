// Stand-in for NGUI's UIScrollView: the content's resting place; resetting puts it back there.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	Vector3 mStart;

	void Awake() { mStart = transform.localPosition; }

	// Back to the start of the content: the position it had at Awake, with the panel's clip offset cleared.
	public void ResetPosition()
	{
		transform.localPosition = mStart;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipOffset = Vector2.zero;
	}

	// Content bounds are not measured here, so nothing is ever out of bounds and nothing moves.
	public bool RestrictWithinBounds(bool instant) => false;
}
