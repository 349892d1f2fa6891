// Stand-in for NGUI's UIPanel: holds alpha, depth and the clip offset the game sets.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;
	[SerializeField] Vector2 mClipOffset;

	public override float alpha { get => mAlpha; set => mAlpha = Mathf.Clamp01(value); }
	public int depth { get => mDepth; set => mDepth = value; }
	public Vector2 clipOffset { get => mClipOffset; set => mClipOffset = value; }
}
