using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Horizontal scrolling of the level map, on the ScrollRect's object: visibility checks, animated
// scrolling to a child, and static events when the map moves, arrives or is let go after a drag.
public class ScrollRectController : MonoBehaviour, IEndDragHandler
{
	public static event Action ScrollMovedEvent;
	public static event Action ScrollArrivedEvent;
	public static event Action ScrollDragEndEvent;

	public ScrollRect scrollRect;
	public float scrollDuration = 0.5f;
	public bool isScrolling = false;

	private Coroutine scrolling;

	void Start()
	{
		scrollRect.onValueChanged.AddListener(OnValueChanged);
	}

	void OnDestroy()
	{
		scrollRect.onValueChanged.RemoveListener(OnValueChanged);
	}

	void OnValueChanged(Vector2 position)
	{
		if (ScrollMovedEvent != null)
		{
			ScrollMovedEvent();
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (ScrollDragEndEvent != null)
		{
			ScrollDragEndEvent();
		}
	}

	// True when the item overlaps the viewport horizontally.
	public bool IsItemVisible(RectTransform item)
	{
		float itemMin, itemMax, viewMin, viewMax;
		Span(item, out itemMin, out itemMax);
		Span(scrollRect.viewport, out viewMin, out viewMax);
		return itemMax >= viewMin && itemMin <= viewMax;
	}

	static void Span(RectTransform t, out float min, out float max)
	{
		Rect r = t.rect;
		min = t.TransformPoint(new Vector3(r.xMin, 0, 0)).x;
		max = t.TransformPoint(new Vector3(r.xMax, 0, 0)).x;
	}

	// Scrolls until the child is centered in the viewport, or as near as the content's ends allow,
	// then fires ScrollArrivedEvent.
	public void ScrollHorizontalToChild(RectTransform child)
	{
		float childMin, childMax, contentMin, contentMax, viewMin, viewMax;
		Span(child, out childMin, out childMax);
		Span(scrollRect.content, out contentMin, out contentMax);
		Span(scrollRect.viewport, out viewMin, out viewMax);
		float range = (contentMax - contentMin) - (viewMax - viewMin);
		float target = 0;
		if (range > 0)
		{
			target = Mathf.Clamp01(scrollRect.horizontalNormalizedPosition + ((childMin + childMax) - (viewMin + viewMax)) * 0.5f / range);
		}
		if (scrolling != null)
		{
			StopCoroutine(scrolling);
		}
		scrollRect.StopMovement();
		isScrolling = true;
		scrolling = StartCoroutine(ScrollTo(target));
	}

	IEnumerator ScrollTo(float target)
	{
		float from = scrollRect.horizontalNormalizedPosition;
		for (float t = 0; t < scrollDuration; t += Time.unscaledDeltaTime)
		{
			float k = 1 - t / scrollDuration;
			scrollRect.horizontalNormalizedPosition = Mathf.Lerp(from, target, 1 - k * k);
			yield return null;
		}
		scrollRect.horizontalNormalizedPosition = target;
		isScrolling = false;
		scrolling = null;
		if (ScrollArrivedEvent != null)
		{
			ScrollArrivedEvent();
		}
	}
}
