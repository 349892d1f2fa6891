// Stand-in for NGUI's UIDragDropItem: the two methods the game's item overrides (nothing drags it here).
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	protected virtual void Start() { }

	// Called with the object the item was dropped on (null when none).
	protected virtual void OnDragDropRelease(GameObject surface) { }
}
