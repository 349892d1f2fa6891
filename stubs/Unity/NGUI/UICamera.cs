// Stand-in for NGUI's UICamera, the input dispatcher: the host reports taps through Click,
// and the touched objects get the messages NGUI sends (OnPress, OnClick).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	// A tap on go: pressed, released, clicked.
	public static void Click(GameObject go)
	{
		Notify(go, "OnPress", true);
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
	}
}
