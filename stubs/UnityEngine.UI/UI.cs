// Stand-in for UnityEngine.UI and the canvas components (Unity is not here): UI components keep what is set on them; nothing is laid out or drawn.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public int sortingOrder;
		public bool overrideSorting;
		public Camera worldCamera;
		public float scaleFactor = 1f, planeDistance = 100f;
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
	}

	public class Font : Object
	{
		public Font(string name = "") { this.name = name; }
	}
}

namespace UnityEngine.UI
{
	public struct UIVertex
	{
		public Vector3 position, normal;
		public Color32 color;
		public Vector2 uv0;
	}

	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public Color fadeColor = Color.white;

		public RectTransform rectTransform => GetComponent<RectTransform>();
		public Canvas canvas => GetComponentInParent<Canvas>();
		public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled;
		protected virtual void OnFillVBO(List<UIVertex> vbo) { }
		public virtual void SetAllDirty() { }
		/// <summary>
		/// Only sets fadeColor, at once, ignoring duration and time scale; Unity fades the canvas
		/// renderer's color over the duration and leaves color as it is.
		/// </summary>
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB = true)
		{
			Color c = fadeColor;
			fadeColor = new Color(useRGB ? targetColor.r : c.r, useRGB ? targetColor.g : c.g, useRGB ? targetColor.b : c.b, useAlpha ? targetColor.a : c.a);
		}
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => fadeColor.a = alpha;
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable = true;
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public Sprite sprite;
		Sprite over;
		float fill = 1f;
		public Type type;
		public FillMethod fillMethod = FillMethod.Radial360;
		public int fillOrigin;
		public bool fillClockwise = true, preserveAspect;

		public Sprite overrideSprite { get => over != null ? over : sprite; set => over = value; }
		public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
		public void SetNativeSize() { Sprite s = overrideSprite; if (s != null) rectTransform.sizeDelta = s.rect.size; }
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14, resizeTextMinSize = 10, resizeTextMaxSize = 40;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool supportRichText = true, resizeTextForBestFit;
		public float lineSpacing = 1f;

		/// <summary>
		/// Sizes are estimated from character and line counts, so "ab\ncde" at fontSize 14 gives a
		/// width of 3 × 14 × 0.5 = 21 and a height of 14 × 2 × 1.2 = 33.6. Unity measures the text
		/// with its font.
		/// </summary>
		string[] Lines() => (supportRichText ? Regex.Replace(text ?? "", "<[^>]*>", "") : text ?? "").Split('\n');
		public float preferredWidth { get { int n = 0; foreach (string l in Lines()) n = Math.Max(n, l.Length); return n * fontSize * 0.5f; } }
		public float preferredHeight => fontSize * Lines().Length * 1.2f;
	}

	public class Selectable : UIBehaviour
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		public bool interactable = true;
		public Graphic targetGraphic;
		public Transition transition = Transition.ColorTint;

		/// <summary>
		/// Falls back to any Graphic on the object when targetGraphic is unset; Unity's
		/// Selectable.image is only targetGraphic as an Image.
		/// </summary>
		public Image image { get => (targetGraphic != null ? targetGraphic : GetComponent<Graphic>()) as Image; set => targetGraphic = value; }
		public virtual bool IsInteractable()
		{
			if (!interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g != null && !g.interactable) return false;
				if (g != null && g.ignoreParentGroups) break;
			}
			return true;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public void Press() { if (IsActive() && IsInteractable()) onClick.Invoke(); }
		public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) Press(); }
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public Graphic graphic;
		bool on;

		public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
		public void SetIsOnWithoutNotify(bool value) => on = value;
	}

	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		public RectTransform content, viewport;
		public bool horizontal = true, vertical = true, inertia = true;
		public float decelerationRate = 0.135f, scrollSensitivity = 1f;
		public Vector2 velocity;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		protected bool dragging;

		RectTransform view => viewport != null ? viewport : (RectTransform)transform;
		Vector2 Range() => content == null ? Vector2.zero : content.rect.size - view.rect.size;

		public float horizontalNormalizedPosition
		{
			get { float r = Range().x; return r > 0f ? -content.anchoredPosition.x / r : 0f; }
			set
			{
				if (content == null) return;
				Vector2 p = content.anchoredPosition;
				p.x = -value * Mathf.Max(Range().x, 0f);
				SetContent(p);
			}
		}
		public float verticalNormalizedPosition
		{
			get { float r = Range().y; return r > 0f ? 1f - content.anchoredPosition.y / r : 0f; }
			set
			{
				if (content == null) return;
				Vector2 p = content.anchoredPosition;
				p.y = (1f - value) * Mathf.Max(Range().y, 0f);
				SetContent(p);
			}
		}
		public Vector2 normalizedPosition
		{
			get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
			set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
		}

		protected void SetContent(Vector2 p)
		{
			if (content.anchoredPosition == p) return;
			content.anchoredPosition = p;
			onValueChanged.Invoke(normalizedPosition);
		}
		public void StopMovement() => velocity = Vector2.zero;
		public virtual void OnBeginDrag(PointerEventData eventData) { dragging = true; velocity = Vector2.zero; }
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (content == null) return;
			Vector2 d = eventData.delta;
			if (!horizontal) d.x = 0f;
			if (!vertical) d.y = 0f;
			Vector2 p = content.anchoredPosition + d, r = Range();
			// Content is clamped to its range at once, as with Unity's Clamped movement type;
			// Unity's default Elastic type lets it overshoot and spring back.
			SetContent(new Vector2(Mathf.Clamp(p.x, -Mathf.Max(r.x, 0f), 0f), Mathf.Clamp(p.y, 0f, Mathf.Max(r.y, 0f))));
			// Velocity is only recorded here, and nothing moves the content after the drag ends;
			// Unity keeps it gliding when inertia is on.
			if (Time.unscaledDeltaTime > 0f) velocity = d / Time.unscaledDeltaTime;
		}
		public virtual void OnEndDrag(PointerEventData eventData) => dragging = false;
	}

	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic = true;
	}

	public class GraphicRaycaster : UIBehaviour
	{
		public bool ignoreReversedGraphics = true;
	}

	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800f, 600f);
		public float matchWidthOrHeight;
	}
}
