// Stand-in for UnityEngine.EventSystems (Unity is not here): event data, handler interfaces and the current event system, which hands a one-finger drag to what the host names under the finger; no pointer is ever over the UI otherwise.
namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		// Stands in for the raycasters (nothing is laid out): the object that a finger at a screen point drags, or null; the host sets it.
		public static System.Func<Vector2, GameObject> raycast;
		public GameObject currentSelectedGameObject { get; private set; }
		public bool sendNavigationEvents = true;
		PointerEventData drag;

		void OnEnable() => current = this;
		void OnDisable() { if (current == this) current = null; }
		public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
		public bool IsPointerOverGameObject(int pointerId = -1) => false;

		// One finger drags what it went down on: begin at its first move, drag on each move, end when lifted.
		void Update()
		{
			if (current != this || Input.touchCount != 1) return;
			Touch t = Input.GetTouch(0);
			if (t.phase == TouchPhase.Began) drag = new PointerEventData(this) { position = t.position, pressPosition = t.position, pointerDrag = raycast?.Invoke(t.position) };
			if (drag == null || drag.pointerDrag == null) return;
			drag.position = t.position;
			drag.delta = t.deltaPosition;
			if (t.phase == TouchPhase.Moved)
			{
				if (!drag.dragging) Execute<IBeginDragHandler>(h => h.OnBeginDrag(drag));
				drag.dragging = true;
				Execute<IDragHandler>(h => h.OnDrag(drag));
			}
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
			{
				if (drag.dragging) Execute<IEndDragHandler>(h => h.OnEndDrag(drag));
				drag = null;
			}
		}

		// Every handler on the dragged object hears the event, as ExecuteEvents sends it.
		void Execute<T>(System.Action<T> f)
		{
			foreach (T h in drag.pointerDrag.GetComponents<T>()) if ((h as Behaviour).isActiveAndEnabled) f(h);
		}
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
