/*
 * Shows an info bubble that fades out on the next touch, listening for touches only after a 0.2
 * second real-time delay.
 */
using UnityEngine;

using UnityEngine.UI;

using System.Collections;



public class BubbleWildcardInfo : GenericDialog

{

	bool respondsToTouch = false;



	void OnEnable()

	{

		if (Globals.appState == AppState.indexTest || Globals.appState == AppState.unknown)

			return;



		respondsToTouch = false;

		StartCoroutine(RespondToTouchLater());

	}



	void OnDisable()

	{

		if (Globals.appState == AppState.indexTest || Globals.appState == AppState.unknown)

			return;



		StopAllCoroutines();



		// The handler is attached only when the coroutine finishes, so it is removed only if the
		// flag says it was. Because coroutines are stopped first, a bubble closed within 0.2
		// seconds never subscribes.
		if (respondsToTouch)

		{

			EventManager.OneTouchBeginEvent -= OnTouchBegin;

		}

	}



	void OnTouchBegin(Vector3 touchPosition)

	{

		FadeOut(true, 0.05f);

	}



	IEnumerator RespondToTouchLater()

	{

		// Wait a bit to avoid catching the touch that opened this bubble

		float starTime = Time.realtimeSinceStartup;

		while (Time.realtimeSinceStartup - starTime < 0.2f)

		{

			yield return null;

		}

		EventManager.OneTouchBeginEvent += OnTouchBegin;



		respondsToTouch = true;

	}

}
