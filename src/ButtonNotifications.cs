/*
 * A notification button that shows a badge with the count of active Economy notifications and
 * slides on and off screen with DOTween. Its on-screen position is captured in Start. SlideOut
 * moves it 250 units left and marks it inactive at once, while SlideIn marks it active only when
 * its tween completes and then refreshes the badge after 0.1 seconds. Change events refresh the
 * badge only while the button is active and no delayed refresh is pending.
 */
using UnityEngine;

using UnityEngine.UI;

using System.Collections;

using System.Collections.Generic;

using DG.Tweening;



public class ButtonNotifications : GenericDialog

{

	[HideInInspector]

	public bool hasBadge = false;

	bool badgeRefreshing = false;



	public Image imageSelf;

	public Button button;

	public Text badgeLabel;



	public Sprite spriteBadgeOff;

	public Sprite spriteBadgeOn;



	Vector2 buttonInAnchorPos;

	bool isActive = false;



	Tweener tweenMove = null;



	#region MonoBehaviour methods

	public override void Start()

	{

		base.Start();



		// The event is reached through the Economy type, so it outlives this object, and OnDestroy
		// removes the handler.
		Economy.ActiveNotificationsChangedEvent += OnActiveNotificationsChanged;



		buttonInAnchorPos = this.rectTransform.anchoredPosition;

	}



	public override void Awake()

	{

		base.Awake();		

	}



	void OnDestroy()

	{

		Economy.ActiveNotificationsChangedEvent -= OnActiveNotificationsChanged;

	}



	#endregion



	#region Notifications

	void OnActiveNotificationsChanged()

	{

		// badgeRefreshing collapses a burst of change events into one refresh, 0.3 seconds after
		// the first event.
		if (isActive && !badgeRefreshing)

			RefreshBadge(0.3f);

	}



	public void RefreshBadge()

	{

		int notificationCount = Economy.GetActiveNotificationsCount();



		if (notificationCount == 0)

		{

			hasBadge = false;

			this.imageSelf.sprite = spriteBadgeOff;

			badgeLabel.gameObject.SetActive(false);

		}

		else

		{

			hasBadge = true;

			this.imageSelf.sprite = spriteBadgeOn;

			badgeLabel.gameObject.SetActive(true);

			badgeLabel.text = notificationCount.ToString();

		}



		// Cleared here so that the next change event can schedule another delayed refresh.
		this.badgeRefreshing = false;

	}



	// Seems there is a delay until Economy has processed the emails

	// so wait a bit before updating the badge

	public void RefreshBadge(float delay)

	{

		this.badgeRefreshing = true;

		StartCoroutine(RefreshBadgeCo(delay));

	}



	IEnumerator RefreshBadgeCo(float delay)

	{

		yield return new WaitForSeconds(delay);



		RefreshBadge();

	}



	public void HideBadge()

	{

		this.imageSelf.sprite = spriteBadgeOff;

		badgeLabel.gameObject.SetActive(false);

	}

	#endregion



	#region Slide

	public void SlideIn()

	{



		if (this.tweenMove != null)

		{

			// Killing without completing skips the old tween's OnComplete, so an interrupted
			// SlideIn never sets isActive.
			this.tweenMove.Kill(false);

			this.tweenMove = null;

		}



		this.tweenMove = rectTransform.DOAnchorPos(buttonInAnchorPos, 0.3f, true).

		SetEase(Ease.OutQuad).

		SetAutoKill().

		OnComplete(() =>

		{

			isActive = true;

			RefreshBadge(0.1f);

		});

	}



	public void SlideOut()

	{



		if (this.tweenMove != null)

		{

			this.tweenMove.Kill(false);

			this.tweenMove = null;

		}



		isActive = false;



		this.tweenMove = rectTransform.DOAnchorPos(new Vector2(buttonInAnchorPos.x - 250, buttonInAnchorPos.y), 0.1f, true).

		SetEase(Ease.InQuad).

		SetAutoKill();

	}

	#endregion



}
