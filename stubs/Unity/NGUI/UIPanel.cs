// Stand-in for NGUI's UIPanel: holds the alpha and the clip offset the game sets.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] Vector2 mClipOffset;

	public override float alpha { get => mAlpha; set => mAlpha = Mathf.Clamp01(value); }
	public Vector2 clipOffset { get => mClipOffset; set => mClipOffset = value; }
}
