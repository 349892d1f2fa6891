// Stand-in for NGUI's UICamera, the input dispatcher: the host reports taps and drags through Click and DragDrop,
// and the touched objects get the messages NGUI sends (OnPress, OnClick, OnDragStart, OnDrag, OnDragEnd).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// The object under the touch.
	public static GameObject hoveredObject;

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	// A tap on go: pressed, released, clicked.
	public static void Click(GameObject go)
	{
		hoveredObject = go;
		Notify(go, "OnPress", true);
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
	}

	// A drag of item by delta, released over surface (null: over nothing).
	public static void DragDrop(GameObject item, Vector2 delta, GameObject surface)
	{
		hoveredObject = item;
		Notify(item, "OnPress", true);
		Notify(item, "OnDragStart", null);
		Notify(item, "OnDrag", delta);
		hoveredObject = surface;
		Notify(item, "OnDragEnd", null);
		Notify(item, "OnPress", false);
	}
}
