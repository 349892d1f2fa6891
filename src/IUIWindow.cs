/// <summary>
/// Marks a UI window controller.
/// </summary>
public interface IUIWindow
{
}
