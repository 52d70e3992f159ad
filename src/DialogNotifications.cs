/*
 * Notification list where the player claims lives rewards. The daily reward item is always present
 * and shows a live countdown; the share and rewarded-ad items appear in fixed slots following
 * Economy's active list. A daily claim is granted at once, while shares and ads wait for Economy
 * events before granting. After the reward animation, a one-shot DialogFinishedUpdatingEvent
 * handler refreshes the items and the badge. isBusy blocks taps during a claim and is cleared by
 * those handlers, by failed shares or skipped ads, or at the end of each list rebuild.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Teltavex;

public class DialogNotifications : GenericDialog
{
    public DialogNotificationsError dialogNotificationsError;	
    public NotificationItem notificationLives;       
	public NotificationItem notificationFacebook;
	public NotificationItem notificationTwitter;
	public NotificationItem notificationRewardedAd;

	public Text textNoNotifications;
	
	/// <summary>
	/// Records which share was started, so the shared SharingFinishedEvent grants the right reward;
	/// it is reset to Other after each event so a stray event grants nothing.
	/// </summary>
	private SocialManager.SharePlatform sharePlatform = SocialManager.SharePlatform.Other;
	/// <summary>
	/// While set, Update re-draws the daily countdown every frame.
	/// </summary>
	private bool updateLivesTime = false;

	private bool rewardAlreadyReceived;
	private bool adAlreadyClosed;
	/// <summary>
	/// Slot positions are captured in scene layout order before anything moves; the i-th entry of
	/// the active list goes to slot i.
	/// </summary>
	private List<Vector2> notificationsPositions;

	void Awake()
	{
		notificationsPositions = new List<Vector2>();
		notificationsPositions.Add(notificationFacebook.rectTransform.anchoredPosition);
		notificationsPositions.Add(notificationTwitter.rectTransform.anchoredPosition);
		notificationsPositions.Add(notificationRewardedAd.rectTransform.anchoredPosition);
	}

	void OnEnable() 
	{
		//don't execute when the application is starting or quitting
		if(Globals.appState == AppState.unknown || Globals.appState == AppState.startup) return;

		if(UserInterface.GetInstance().buttonNotifications.hasBadge)
		CustomAnalytics.LogUIEvent("Menu", "Notifications - Badge");
		else CustomAnalytics.LogUIEvent("Menu", "Notifications - No Badge");

		Economy.RefreshActiveNotifications();
		UpdateControls();			
		UpdateList();
		UserInterface.GetInstance().buttonNotifications.RefreshBadge();

        Economy.SharingFinishedEvent += OnSharingFinishedEvent;
		Economy.FinishedWatchingRewardedAdEvent += OnRewardedAdClosed;
		Economy.CompleteWatchingRewardedAdEvent += OnRewardedAdDidComplete;
		Economy.ActiveNotificationsChangedEvent += OnActiveNotificationsChanged;

		FireDialogEnabledEvent();
	}

	void OnDisable() 
    {	
		//don't execute when the application is starting or quitting
		if(Globals.appState == AppState.unknown || Globals.appState == AppState.startup) return;

	    Economy.SharingFinishedEvent -= OnSharingFinishedEvent;
		Economy.FinishedWatchingRewardedAdEvent -= OnRewardedAdClosed;
		Economy.CompleteWatchingRewardedAdEvent -= OnRewardedAdDidComplete;
		Economy.ActiveNotificationsChangedEvent -= OnActiveNotificationsChanged;
	}

	void Update() 
	{		
		if(updateLivesTime)
		{
			// Polling stops once the reward is ready, but UpdateNotificationLives below still runs
			// this frame, so the ready look is applied.
			if(Economy.IsNotificationReadyAndAvailable(NotificationsManager.NotificationName.DailyReward))
			{				
				UserInterface.GetInstance().buttonNotifications.RefreshBadge();
				updateLivesTime = false;
			}

			UpdateNotificationLives();
		}		
	}

	void UpdateControls()
	{
		notificationLives.UpdateQuantity();
		notificationFacebook.UpdateQuantity();
		notificationTwitter.UpdateQuantity();
		notificationRewardedAd.UpdateQuantity();
		
		UpdateNotificationLives();

		// While the daily reward is not ready, per-frame polling starts and the OS badge icon is
		// reset.
		if(Economy.IsNotificationReadyAndAvailable(NotificationsManager.NotificationName.DailyReward) == false)
		{
			updateLivesTime = true;
            Economy.ResetOSNotificationBadgeIcon();
        }
	}

	void UpdateNotificationLives()
	{
		if(Economy.IsNotificationReadyAndAvailable(NotificationsManager.NotificationName.DailyReward))
		{
			notificationLives.buttonSelf.interactable = true;
			notificationLives.iconMain.sprite = SpriteManager.GetInstance().spriteGiftEnabled;
			notificationLives.iconQuantity.color = Color.white;
			notificationLives.labelQuantity.color = Color.white;

			notificationLives.labelDescription.text = "点击收集";
			// DOKill first so repeated calls do not stack pulse tweens; the label then pulses
			// forever between alpha 1 and 0.2 every 0.5 s.
			notificationLives.labelDescription.DOKill();
			notificationLives.labelDescription.color = notificationLives.labelDescription.color.SetAlpha(1);
			notificationLives.labelDescription.DOColor(notificationLives.labelDescription.color.SetAlpha(0.2f), 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InSine);
		}
		else
		{
			notificationLives.buttonSelf.interactable = false;
			notificationLives.iconMain.sprite = SpriteManager.GetInstance().spriteGiftDisabled;
			notificationLives.iconQuantity.color = new Color(0.5f, 0.5f, 0.5f);
			notificationLives.labelQuantity.color = new Color(0.5f, 0.5f, 0.5f);

			int timeRemainingInSeconds = Economy.GetNotificationRemainingSeconds(NotificationsManager.NotificationName.DailyReward);
            // Example: 3725 s gives 1 hour, (3725 - 3600) / 60 = 2 minutes and 125 - 120 = 5
            // seconds, shown as 01:02:05.
            int timeHour = (timeRemainingInSeconds / 3600);
            int timeMinute = (timeRemainingInSeconds - timeHour * 3600) / 60;
            int timeSecond = (timeRemainingInSeconds - timeHour * 3600 - timeMinute * 60) % 60;
            notificationLives.labelDescription.text = timeHour.ToString("00") + ":" + timeMinute.ToString("00") + ":" + timeSecond.ToString("00");
			// Stops any pulse and restores full alpha so the countdown stays steady.
			notificationLives.labelDescription.DOKill();
			notificationLives.labelDescription.color = notificationLives.labelDescription.color.SetAlpha(1);
		}
	}

	void OnActiveNotificationsChanged()
	{
		UpdateControls();			
		UpdateList();
	}

	//when the player returns from facebook
	void OnSharingFinishedEvent(bool succes)
    {
		// On success, busy stays set until the after-reward handler rebuilds the list; a failed
		// share unlocks right away and re-syncs the displays.
		if(succes)
		{
			if(sharePlatform == SocialManager.SharePlatform.Facebook)
			{
				// The one-shot handler is subscribed before the grant so it catches the
				// animation's finish event.
				DialogFinishedUpdatingEvent += AfterRewardNotificationFacebook;
				UserInterface.GetInstance().SyncDisplays(false);	
				Economy.CompleteNotification(NotificationsManager.NotificationName.Facebook);
				UserInterface.GetInstance().displayAllLives.AddAnimated(Economy.GetNotificationReward(NotificationsManager.NotificationName.Facebook), notificationFacebook.iconQuantity.rectTransform, 80);
			}
			else if(sharePlatform == SocialManager.SharePlatform.Twitter)
			{
				DialogFinishedUpdatingEvent += AfterRewardNotificationTwitter;
				UserInterface.GetInstance().SyncDisplays(false);	
				Economy.CompleteNotification(NotificationsManager.NotificationName.Twitter);
				UserInterface.GetInstance().displayAllLives.AddAnimated(Economy.GetNotificationReward(NotificationsManager.NotificationName.Twitter), notificationTwitter.iconQuantity.rectTransform, 80);
			}
		}
		else
		{
			isBusy = false;
			UserInterface.GetInstance().SyncDisplays(true);
		}
		UserInterface.GetInstance().HideLoading();
		sharePlatform = SocialManager.SharePlatform.Other;
	}

	/// <summary>
	/// Same two-flag handshake as in the zero-lives dialog: an ad closed without a reward unlocks,
	/// and the grant starts only after both events have arrived, in either order.
	/// </summary>
	void OnRewardedAdClosed()
	{
		adAlreadyClosed = true;
		UserInterface.GetInstance().HideLoading();
		Economy.RefreshActiveNotifications();

		if(rewardAlreadyReceived)
		{
			OnRewardedAdDidComplete();
		}
		else
		{
			isBusy = false;
		}
	}

	void OnRewardedAdDidComplete()
	{
		rewardAlreadyReceived = true;
		if(adAlreadyClosed)
		{			
			UserInterface.GetInstance().SyncDisplays(false);	
			StartCoroutine(WaitToBeActiveBeforeAnimatingReward());
		}
	}

	/// <summary>
	/// Waits in 0.1 s real-time steps until the panel is active and enabled before granting and
	/// animating the ad reward.
	/// </summary>
	IEnumerator WaitToBeActiveBeforeAnimatingReward()
	{
		bool stillWayting = true;
		float time = Time.unscaledTime;
		while (stillWayting)
		{
			yield return new WaitForSecondsRealtime(0.1f);
			if(isActiveAndEnabled || Time.unscaledTime - time > 4 /*do not wait forever if the panel disabled*/)
			{
				DialogFinishedUpdatingEvent += AfterRewardNotificationVideo;
				Economy.CompleteNotification(NotificationsManager.NotificationName.RewardedAd);
				UserInterface.GetInstance().displayAllLives.AddAnimated(Economy.GetNotificationReward(NotificationsManager.NotificationName.RewardedAd), notificationRewardedAd.iconQuantity.rectTransform, 80, true);
				stillWayting = false;
			}
		}
	}
	
    public void OnNotification(NotificationItem notificationItem)
    {
        if (isBusy == true) return;
        Audio.PlaySoundButton();

		// The daily reward is granted immediately; its button is disabled and its label hidden
		// until AfterRewardNotificationLives redraws it.
		if(notificationItem.notificationName == NotificationsManager.NotificationName.DailyReward)
		{
			DialogFinishedUpdatingEvent += AfterRewardNotificationLives;
			notificationLives.buttonSelf.interactable = false;
			notificationLives.labelDescription.DOKill();
			notificationLives.labelDescription.color = notificationLives.labelDescription.color.SetAlpha(0);
			UserInterface.GetInstance().SyncDisplays(false);	
			Economy.CompleteNotification(NotificationsManager.NotificationName.DailyReward);
			UserInterface.GetInstance().displayAllLives.AddAnimated(Economy.GetNotificationReward(NotificationsManager.NotificationName.DailyReward), notificationLives.iconQuantity.rectTransform, 80, true);
		}

		else if(notificationItem.notificationName == NotificationsManager.NotificationName.Facebook)
		{
            // Each external claim first checks availability and shows the shared error dialog
            // instead of starting.
            if (Economy.isFacebookAvailable == false)
            {
				dialogNotificationsError.labelTitle.text = "cannot post on facebook!";
				dialogNotificationsError.labelDescription.text = "Please make sure you are connected\nto the internet and Facebook is\nconfigured on your device.";                
				UserInterface.GetInstance().OpenModalDialog(dialogNotificationsError);
                return;
            }
			UserInterface.GetInstance().ShowLoading(fadeDuration:0.8f);
			isBusy = true;
			sharePlatform = SocialManager.SharePlatform.Facebook;        
			Economy.Share(SocialManager.SharePlatform.Facebook, true);
		}

		else if(notificationItem.notificationName == NotificationsManager.NotificationName.Twitter)
		{
            if (Economy.isTwitterAvailable == false)
            {
				dialogNotificationsError.labelTitle.text = "cannot post on twitter!";
				dialogNotificationsError.labelDescription.text = "Please make sure you are connected\nto the internet and Twitter is\nconfigured on your device.";                
				UserInterface.GetInstance().OpenModalDialog(dialogNotificationsError);
                return;
            }
			UserInterface.GetInstance().ShowLoading(fadeDuration:0.8f);
			isBusy = true;
			sharePlatform = SocialManager.SharePlatform.Twitter;        
			Economy.Share(SocialManager.SharePlatform.Twitter, true);
		}

		else if(notificationItem.notificationName == NotificationsManager.NotificationName.RewardedAd)
		{
            if (Economy.isRewardedAdAvailable(AdManager.AdLocationName.Notifications) == false)
            {
				dialogNotificationsError.labelTitle.text = "cannot load video!";
				dialogNotificationsError.labelDescription.text = "Please make sure you are connected\nto the internet.";                
				UserInterface.GetInstance().OpenModalDialog(dialogNotificationsError);
                return;
            }
			UserInterface.GetInstance().ShowLoading(fadeDuration:0.8f);
			isBusy = true;
			// Both flags are reset before the ad so an earlier ad's values cannot start the grant.
			adAlreadyClosed = false;
			rewardAlreadyReceived = false;
			Audio.StopMusic(2);
			Economy.ShowRewardedAd(AdManager.AdLocationName.Notifications);
		}
    }

	void AfterRewardNotificationLives()
	{
		DialogFinishedUpdatingEvent -= AfterRewardNotificationLives;
		UpdateNotificationLives();

		if(Economy.IsNotificationReadyAndAvailable(NotificationsManager.NotificationName.DailyReward) == false)
		{
			updateLivesTime = true;				
		}

		UserInterface.GetInstance().buttonNotifications.RefreshBadge();
		// After a claim the countdown restarts, and an OS notification is scheduled for the next
		// daily reward.
		Economy.ScheduleOSNotificationForDailyReward();
		isBusy = false;
	}

	void AfterRewardNotificationFacebook()
	{
		DialogFinishedUpdatingEvent -= AfterRewardNotificationFacebook;
		// The claimed item fades out, and the remaining items slide into their slots 0.2 s later;
		// busy is cleared when that rebuild ends.
		notificationFacebook.FadeOut(false, 0.1f);
		UpdateList(0.2f);
		UserInterface.GetInstance().buttonNotifications.RefreshBadge();
	}
	
	void AfterRewardNotificationTwitter()
	{
		DialogFinishedUpdatingEvent -= AfterRewardNotificationTwitter;
		notificationTwitter.FadeOut(false, 0.1f);
		UpdateList(0.2f);
		UserInterface.GetInstance().buttonNotifications.RefreshBadge();
	}

	void AfterRewardNotificationVideo()
	{
		DialogFinishedUpdatingEvent -= AfterRewardNotificationVideo;
		notificationRewardedAd.FadeOut(false, 0.1f);
		UpdateList(0.2f);
		UserInterface.GetInstance().buttonNotifications.RefreshBadge();
	}

	public void OnNotificationClose(NotificationItem notificationItem)
    {
        Audio.PlaySoundButton();
        // Dismissing has no busy check and removes the item from Economy's active list before the
        // rebuild.
        Economy.DismissNotification(notificationItem.notificationName);
		notificationItem.FadeOut(false, 0.1f);
		UpdateList(0.2f);
		UserInterface.GetInstance().buttonNotifications.RefreshBadge();
    }
	
	void UpdateList(float delay = 0)
	{
		StartCoroutine(UpdateListCo(delay));
	}

	IEnumerator UpdateListCo(float delay)
	{
		// Uses scaled time, unlike the real-time waits used for ad rewards.
		yield return new WaitForSeconds(delay);

		notificationFacebook.Hide();
		notificationTwitter.Hide();
		notificationRewardedAd.Hide();
		
		List<NotificationsManager.NotificationName> notificationsList = Economy.GetActiveNotifications();

		// An empty active list shows the placeholder text with all three items hidden.
		if(notificationsList.Count == 0)
		{
			textNoNotifications.gameObject.SetActive(true);
		}
		else
		{
			textNoNotifications.gameObject.SetActive(false);

			for (int i = 0; i < notificationsList.Count; i++)
			{
				NotificationsManager.NotificationName notName = notificationsList[i];
				NotificationItem notObj = null;

				// Entries without an item here, such as the daily reward, map to nothing but still
				// use up their slot index.
				switch (notName)
				{
                    case NotificationsManager.NotificationName.Facebook:
						notObj = notificationFacebook;
						break;
                    case NotificationsManager.NotificationName.Twitter:
						notObj = notificationTwitter;
						break;
                    case NotificationsManager.NotificationName.RewardedAd:
						notObj = notificationRewardedAd;
						break;
				}
				
				if(notObj != null)
				{
					notObj.Show();
					// With no delay, as on enable, items snap into place; otherwise they move
					// there.
					if(delay == 0)
					{
						notObj.rectTransform.anchoredPosition = notificationsPositions[i];
					}
					else
					{
						notObj.MoveToPosition(notificationsPositions[i], 0);
					}
				}
			}
		}
		
		isBusy = false;
	}
}
