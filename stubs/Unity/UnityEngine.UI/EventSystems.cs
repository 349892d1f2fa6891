// Stand-in for UnityEngine.EventSystems: the pointer handler interfaces, the event data and the current EventSystem.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { }
	public interface IPointerUpHandler : IEventSystemHandler { }

	public class PointerEventData
	{
	}

	// Base of the UI components: the lifecycle messages as overridable methods.
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
	}

	// The enabled EventSystem is the current one; nothing gets selected here.
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		public GameObject currentSelectedGameObject => null;

		protected override void OnEnable() { current = this; }
		protected override void OnDisable() { if (current == this) current = null; }
	}
}
