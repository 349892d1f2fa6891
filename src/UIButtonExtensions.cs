/// <summary>
/// Project extension on NGUI's UIButton.
/// </summary>
public static class UIButtonExtensions
{
	/// <summary>
	/// Enables or disables the button: a disabled button ignores clicks and shows its disabled look.
	/// </summary>
	public static void SetInteractabale(this UIButton button, bool interactable)
	{
		button.isEnabled = interactable;
	}
}
