// Stand-in for NGUI's UIInput: an edit field whose typed value is shown by its label.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;
	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText = "";
	bool mSelected;

	public Color activeTextColor = Color.white;
	public Color caretColor = Color.white;
	public Color defaultColor = Color.gray;

	public string defaultText { get => mDefaultText; set => mDefaultText = value; }
	public bool isSelected { get => mSelected; set => mSelected = value; }

	// Typing sets the value; the label shows it.
	public string value
	{
		get => mValue;
		set
		{
			mValue = value;
			if (label != null) label.text = value;
		}
	}
}
