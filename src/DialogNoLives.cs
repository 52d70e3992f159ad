/*
 * Zero-lives dialog that offers three ways to get lives: buying a lives pack, watching a rewarded
 * ad, or collecting the daily reward; it also has exits to the shop and to the menu. OnEnable sets
 * the dialog up for game or menu state, subscribes to Economy events and starts a countdown that
 * ticks once per second; OnDisable undoes the same steps. Each action sets isBusy, which blocks
 * other taps and also blocks the in-game close in closePanelModal. The matching completion handler
 * clears isBusy before closing, and in game it respawns the player when lives are above zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using static Teltavex.AdManager;

public class DialogNoLives : GenericDialog
{
    public Text livesQuantity;
    public Text livesTitle;
	public GameObject menuButton;

	public DialogNotificationsError dialogNotificationsError;   
	[Header("Collect Button")]
    public Button buttonCollect;
    public Text quantityCollect;
    public Text captionCollect;
    
    [Header("Watch Button")]
    public Button buttonWatch;
    public Text quantityWatch;
    
    [Header("Buy Lives Button")]
    public Button buttonBuyLives;
    public Text quantityBuyLives;    
    public Text priceBuyLives;

	/// <summary>
	/// True only in game state, where OnEnable showed the in-game darken; OnDisable hides the
	/// darken only while this is set.
	/// </summary>
	private bool hideDarkScreen = true;
	/// <summary>
	/// Set while a lives-pack purchase is pending; success is detected through LivesChangedEvent
	/// and failure through PurchaseFinishedEvent.
	/// </summary>
	private bool isWaitingForPurchase = false;
	private string panelLocationForAnalyticsEvent = "Menu";
	/// <summary>
	/// These two flags let the ad-closed and ad-rewarded events arrive in either order while the
	/// reward is still granted once: whichever event comes second starts the grant.
	/// </summary>
	private bool rewardAlreadyReceived;
	private bool adAlreadyClosed;

	void OnEnable() 
	{	
		//don't execute when the application is starting or quitting
		if(Globals.appState == AppState.unknown || Globals.appState == AppState.startup) return;

		//prepare dialog for game appState
		if(Globals.appState == AppState.game)
		{
			menuButton.SetActive(true);
			UserInterface.GetInstance().ShowInGameDarken(OnInGameDarkenPressed, 0.5f);
			hideDarkScreen = true;
			panelLocationForAnalyticsEvent = "Game";
		}

		//prepare dialog for other appState
		else
		{
			menuButton.SetActive(false);
			hideDarkScreen = false;
			panelLocationForAnalyticsEvent = "Menu";
		}    	

		Economy.LivesChangedEvent += OnLivesChanged;
        UpdateUI();

        CustomAnalytics.LogUIEvent("Game", "Zero Lives");  
        FireDialogEnabledEvent();

		Economy.FinishedWatchingRewardedAdEvent += OnRewardedAdClosed;
		Economy.CompleteWatchingRewardedAdEvent += OnRewardedAdDidComplete;
		Economy.PurchaseFinishedEvent += OnPurchaseFinished;
		
		// The enumerator is created once and reused, so StopCoroutine in OnDisable pauses this
		// same endless loop and the next enable resumes it.
		if(countdown == null) countdown = UpdateCountdown();
		StartCoroutine(countdown);		
	}

    void UpdateUI()
    {
        // Exactly one life gives the singular title; 0, or 2 and up, give the plural.
        if (Economy.lives == 1) livesTitle.text = " SPHERE LEFT!";
        else livesTitle.text = " SPHERES LEFT!";
        livesQuantity.text = Economy.lives.ToString();
        
        //Options
        buttonBuyLives.interactable = Economy.CanPurchase(IAPManager.ProductIdsInternal.LivesPack1);
        quantityBuyLives.text = Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.LivesPack1).ToString();                                       
        priceBuyLives.text = DialogShopWithTabs.PriceToRichText(Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.LivesPack1));
        
        //Watch Ad
        buttonWatch.interactable = Economy.isRewardedAdAvailable(AdLocationName.LowLives);
		quantityWatch.text = Economy.GetNotificationReward(NotificationsManager.NotificationName.RewardedAd).ToString();

        //Collect
        quantityCollect.text = Economy.GetNotificationReward(NotificationsManager.NotificationName.DailyReward).ToString();
        SetCollectLabelText();
    }
        
    void OnDisable() 
	{
		//don't execute when the application is starting or quitting
		if(Globals.appState == AppState.unknown || Globals.appState == AppState.startup) return;

		StopCoroutine(countdown);

		Economy.LivesChangedEvent -= OnLivesChanged;

		if(hideDarkScreen) UserInterface.GetInstance().HideInGameDarken();

		Economy.FinishedWatchingRewardedAdEvent -= OnRewardedAdClosed;
		Economy.CompleteWatchingRewardedAdEvent -= OnRewardedAdDidComplete;
		Economy.PurchaseFinishedEvent -= OnPurchaseFinished;
	}

	public void OnInGameDarkenPressed()
	{
		// Tapping the darken closes the dialog without respawn, and only in game with at least one
		// life left and no action in progress.
		if(Globals.appState == AppState.game && Economy.lives > 0 && isBusy == false) closePanelModal(false);
	}

	void OnLivesChanged(int deltaLives)
	{		
		// Lives can change for many reasons; only a pending purchase is treated as succeeding
		// here.
		if(isWaitingForPurchase)
		{
			// Cleared before closing, because closePanelModal does nothing in game while isBusy is
			// set.
			isBusy = false;
			isWaitingForPurchase = false;
			if(Globals.appState == AppState.game && Economy.lives > 0)
			{
				closePanelModal(true);
			}
			else if(Globals.appState == AppState.menu)
            {
				closePanelModal(false);
            }
		}
	}

	void OnPurchaseFinished(bool succes)
    {		
		// A successful purchase is left to OnLivesChanged; only a failed one is unlocked here.
		if(isWaitingForPurchase && succes == false)
		{
			isBusy = false;
			isWaitingForPurchase = false;
		}		
    }

	void closePanelModal(bool respawn = false)
    {
        // In menu the modal closes regardless of isBusy; in game the busy guard applies, and the
        // respawn also needs at least one life.
        if (Globals.appState == AppState.menu) UserInterface.GetInstance().CloseModalDialog();
        else
        {
            if (!isBusy)
            {
                if (Economy.lives > 0 & respawn) UserInterface.GetInstance().FinishRespawn();
                FadeOut();
            }
        }        
    }

    //passa a vida e fecha o painel
    public void OnButtonLives1()
    {
        if (isBusy == true) return;
        Audio.PlaySoundButton();
        isWaitingForPurchase = true;
		isBusy = true;
        CustomAnalytics.LogUIEvent(panelLocationForAnalyticsEvent, "Zero Lives - Buy 1");        
		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.LivesPack1);                
        UpdateUI();
    }

    public void OnShop()
    {
        if (isBusy == true) return;
        Audio.PlaySoundButton();
        CustomAnalytics.LogUIEvent(panelLocationForAnalyticsEvent, "Zero Lives - Open Shop");        
        closePanelModal(false);
        // Set after the close so that the following OnDisable leaves the in-game darken in place
        // while the shop tab is opened.
        hideDarkScreen = false;        
        UserInterface.GetInstance().DoOpenShopWithSelectedTab(DialogShopWithTabs.ShopTabTypes.Lives, false);
    }

	public void OnReward()
	{
        if (isBusy == true) return;
        Audio.PlaySoundButton();      
		CustomAnalytics.LogUIEvent(panelLocationForAnalyticsEvent, "Zero Lives - Daily Rewards");        
		UserInterface.GetInstance().SyncDisplays(false);	
		Economy.CompleteNotification(NotificationsManager.NotificationName.DailyReward);
		UserInterface.GetInstance().displayAllLives.AddAnimated(Economy.GetNotificationReward(NotificationsManager.NotificationName.DailyReward), quantityCollect.rectTransform, 80, true);
		isBusy = true;

		// After 2 seconds the UI and badge are refreshed and busy is cleared so the close is not
		// blocked; the player then respawns if lives are above zero.
		DOVirtual.DelayedCall(2f, ()=>{
			UpdateUI();
			UserInterface.GetInstance().buttonNotifications.RefreshBadge();
			isBusy = false;
			closePanelModal(true);
		});
	}

	public void OnWatchAd()
	{
        if (isBusy == true) return;
        Audio.PlaySoundButton();        
        CustomAnalytics.LogUIEvent(panelLocationForAnalyticsEvent, "Zero Lives - Rewarded Ad");

		// The error text is written into the shared error dialog before it is opened as a modal.
		if(Economy.isRewardedAdAvailable(AdLocationName.LowLives) == false)
		{
			dialogNotificationsError.labelTitle.text = "cannot load video!";
			dialogNotificationsError.labelDescription.text = "Please make sure you are connected\nto the internet.";
			UserInterface.GetInstance().OpenModalDialog(dialogNotificationsError);
			return;
		}

		UserInterface.GetInstance().ShowLoading(fadeDuration:0.8f);
		// Both flags are reset before the ad so values left from an earlier ad cannot start the
		// grant early.
		adAlreadyClosed = false;
		rewardAlreadyReceived = false;
		isBusy = true;
		Audio.StopMusic(2);
		Economy.ShowRewardedAd(AdLocationName.LowLives);
	}

    public void OnBackToMenu()
    {
        if (isBusy == true) return;
        Audio.PlaySoundButton();
        UserInterface.GetInstance().ExitLevel();
        closePanelModal(false);
    }

	/// <summary>
	/// If the ad closes before the reward has arrived, the player is unlocked with nothing granted;
	/// a reward event that arrives later still starts the grant, because adAlreadyClosed stays
	/// true.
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
		// Example, reward then close: this call only records the reward, then OnRewardedAdClosed
		// calls here again with adAlreadyClosed set, which starts the grant.
		rewardAlreadyReceived = true;
		if(adAlreadyClosed)
		{
			isBusy = true;
			UserInterface.GetInstance().SyncDisplays(false);	
			StartCoroutine(WaitToBeActiveBeforeAnimatingReward());
		}
	}

	IEnumerator WaitToBeActiveBeforeAnimatingReward()
	{
		bool stillWayting = true;
		float time = Time.unscaledTime;
		while (stillWayting)
		{
			yield return new WaitForSecondsRealtime(0.1f);
			// Polls every 0.1 s of real time until the dialog is active and enabled, then grants
			// the reward once and ends the loop.
			if(isActiveAndEnabled || Time.unscaledTime - time > 4 /*do not wait forever if the panel disabled*/)
			{
				// Subscribed before granting, so OnRewardedAdAnimationsFinished runs on the next
				// DialogFinishedUpdatingEvent and then unsubscribes itself.
				DialogFinishedUpdatingEvent += OnRewardedAdAnimationsFinished;
				Economy.CompleteNotification(NotificationsManager.NotificationName.RewardedAd);
				UserInterface.GetInstance().displayAllLives.AddAnimated(Economy.GetNotificationReward(NotificationsManager.NotificationName.RewardedAd), quantityWatch.rectTransform, 80, true);
				stillWayting = false;
			}
		}
	}

	void OnRewardedAdAnimationsFinished()
	{		
		DialogFinishedUpdatingEvent -= OnRewardedAdAnimationsFinished;
		UpdateUI();
		UserInterface.GetInstance().buttonNotifications.RefreshBadge();
		// Busy is cleared before closing for the same reason as in OnLivesChanged.
		isBusy = false;
		closePanelModal(true);
	}
	
	IEnumerator countdown;
	IEnumerator UpdateCountdown()
	{
		while(true)
		{
			yield return new WaitForSecondsRealtime(1);
			SetCollectLabelText();
		}
	}

    /// <summary>
    /// Also called every second by the countdown, so the disabled button shows the remaining time
    /// until the daily reward becomes ready, then switches to COLLECT.
    /// </summary>
    void SetCollectLabelText()
    {
        if (Economy.IsNotificationReadyAndAvailable(NotificationsManager.NotificationName.DailyReward))
        {
            buttonCollect.interactable = true;
            captionCollect.text = "COLLECT";
        }
        else
        {
            buttonCollect.interactable = false;
            captionCollect.text = Economy.TimeUntilActive(NotificationsManager.NotificationName.DailyReward);
        }
    }
}
