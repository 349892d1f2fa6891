/// <summary>
/// A UI Text subclass with no added members; it behaves exactly like Text.
/// </summary>
public class CustomUIText : UnityEngine.UI.Text {



}
