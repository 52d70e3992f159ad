using UnityEngine;

// The tutorial overlay: a hand that shows the player a swipe (GameRecorderPlayer replays the
// recorded ones). Positions come as fractions of the screen, 0 to 1.
public class TutorialInterface : MonoBehaviour
{
	private static TutorialInterface instance = null;
	private static GameObject parentObject = null;

	public Transform hand;

	private Vector3 swipeFrom;
	private Vector3 swipeTo;
	private float swipeDuration;
	private float swipeTime;
	private bool swiping = false;
	private bool hideWhenDone = false;

	// Found by the object name "TutorialInterface", or created when the scene has none.
	public static TutorialInterface GetInstance()
	{
		if (!instance)
		{
			parentObject = GameObject.Find("TutorialInterface");
			if (parentObject == null)
				parentObject = new GameObject("TutorialInterface");
			instance = parentObject.GetComponent<TutorialInterface>();
			if (instance == null)
				instance = parentObject.AddComponent<TutorialInterface>();
		}
		return instance;
	}

	void Awake()
	{
		instance = this;
		if (hand == null)
		{
			hand = new GameObject("Hand").transform;
			hand.SetParent(transform, false);
		}
		hand.gameObject.SetActive(false);
	}

	// The hand appears at the start and moves to the end in 'duration' seconds of game time;
	// with hideWhenDone it disappears there, otherwise it stays until the next swipe.
	public static void ShowSwipe(Vector3 startScreenRel, Vector3 endScreenRel, float duration, bool hideWhenDone)
	{
		TutorialInterface tutorial = GetInstance();
		tutorial.swipeFrom = ToScreen(startScreenRel);
		tutorial.swipeTo = ToScreen(endScreenRel);
		tutorial.swipeDuration = duration;
		tutorial.swipeTime = 0f;
		tutorial.swiping = true;
		tutorial.hideWhenDone = hideWhenDone;
		tutorial.hand.gameObject.SetActive(true);
		tutorial.hand.position = tutorial.swipeFrom;
	}

	void Update()
	{
		if (!swiping)
			return;
		swipeTime += Time.deltaTime;
		float t = swipeDuration > 0f ? Mathf.Clamp01(swipeTime / swipeDuration) : 1f;
		hand.position = Vector3.Lerp(swipeFrom, swipeTo, t);
		if (t >= 1f)
		{
			swiping = false;
			if (hideWhenDone)
				hand.gameObject.SetActive(false);
		}
	}

	private static Vector3 ToScreen(Vector3 screenRel)
	{
		return new Vector3(screenRel.x * Screen.width, screenRel.y * Screen.height, 0f);
	}
}
