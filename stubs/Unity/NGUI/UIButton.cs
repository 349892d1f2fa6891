// Stand-in for NGUI's UIButtonColor and UIButton: a button runs its onClick list when it gets the "OnClick" message.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	[SerializeField] Color mDefaultColor = Color.white;
	public Color defaultColor { get => mDefaultColor; set => mDefaultColor = value; }
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] bool mIsEnabled = true;
	[SerializeField] string mNormalSprite;

	public bool isEnabled { get => enabled && mIsEnabled; set => mIsEnabled = value; }

	// The sprite shown in the normal state; the UISprite of the button's object takes it.
	public string normalSprite
	{
		get => mNormalSprite;
		set
		{
			mNormalSprite = value;
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null && isEnabled) sprite.spriteName = value;
		}
	}

	// Sent by the input dispatcher (UICamera) when the object is tapped.
	void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}
