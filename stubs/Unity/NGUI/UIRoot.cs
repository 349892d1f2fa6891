// Stand-in for NGUI's UIRoot: a root of fixed virtual height (manualHeight) scaled to the screen.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	// Virtual units per screen pixel for a screen of the given height.
	public float GetPixelSizeAdjustment(int height) => height > 0 ? (float)manualHeight / height : 1f;
}
