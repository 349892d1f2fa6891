// Stand-in for UnityEngine.EventSystems: the pointer handler interfaces, the event data and the current EventSystem.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public GameObject pointerPress;
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	// Base of the UI components: the lifecycle messages as overridable methods.
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
	}

	// The enabled EventSystem is the current one; the host reports pointer events through Click.
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		GameObject mSelected;
		public GameObject currentSelectedGameObject => mSelected;

		public void SetSelectedGameObject(GameObject selected) { mSelected = selected; }

		protected override void OnEnable() { current = this; }
		protected override void OnDisable() { if (current == this) current = null; }

		// A tap on go: its pointer handlers get down, up and click; a Selectable becomes the selected object.
		public void Click(GameObject go)
		{
			if (go == null || !go.activeInHierarchy) return;
			PointerEventData data = new PointerEventData(this) { pointerPress = go };
			SetSelectedGameObject(go.GetComponent<UnityEngine.UI.Selectable>() != null ? go : null);
			foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
			foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
			foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
		}
	}
}
