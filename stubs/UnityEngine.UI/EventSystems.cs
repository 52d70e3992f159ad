// Stand-in for UnityEngine.EventSystems (Unity is not here): event data, handler interfaces and the current event system; no pointer is ever over the UI.
namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }
		public bool sendNavigationEvents = true;

		void OnEnable() => current = this;
		void OnDisable() { if (current == this) current = null; }
		public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
		public bool IsPointerOverGameObject(int pointerId = -1) => false;
	}

	public class BaseEventData
	{
		public EventSystem eventSystem;
		public bool used;
		public GameObject selectedObject;
		public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
		public void Use() => used = true;
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public Vector2 position, delta, pressPosition;
		public int pointerId, clickCount;
		public InputButton button;
		public bool dragging;
		public GameObject pointerPress, pointerDrag;
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
