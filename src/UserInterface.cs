/*
 * Runs the menu and in-game screens from one scene component. It subscribes to game, economy and
 * scroll events in Start, removes them in OnDestroy, and answers them by fading a shared black
 * screen, showing a loading image and opening or closing modal dialogs. Open dialogs sit in a list
 * used as a stack, and the top entry decides where the outside-click closer sits and whether the
 * back key closes a dialog or quits. Entering and leaving a level run as coroutines that wait on
 * the black fade, load or unload the level, swap menu and game widgets, then play queued menu
 * animations before saving and maybe opening a follow-up. The static touchActive flag gates input
 * by toggling the event system, and most flows turn it off at their start and back on at their
 * end.
 */
using UnityEngine;
using UnityEngine.UI;
using Teltavex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.Analytics;

/// <summary>
/// Expected on a scene object named "UI"; GetInstance finds it lazily by that name.
/// </summary>
public class UserInterface : MonoBehaviour
{  
  #region interface singleton
  /// <summary>
  /// Assigned only inside GetInstance, so until the first GetInstance call the touchActive setter
  /// stores the flag but cannot reach the event system.
  /// </summary>
  private static UserInterface instance;
  private static GameObject parentObject;

  /// <summary>
  /// Searches for the "UI" object only while instance is unset or destroyed, because Unity's bool
  /// conversion treats a destroyed object as false; returns null when no such object exists.
  /// </summary>
  public static UserInterface GetInstance()
  {
    if (!instance)
    {
      parentObject = GameObject.Find("UI");
      if (parentObject != null)
      {
        instance = parentObject.GetComponent<UserInterface>();
      }
    }
    return instance;
  }

  private static bool m_touchActive = true;
  /// <summary>
  /// Setting false disables the event system, so no UI element receives taps until something sets
  /// it back to true; the value is kept even when no instance is cached.
  /// </summary>
  public static bool touchActive
  {
    set
    {
      m_touchActive = value;
      if (instance)
      {
        instance.eventSystem.enabled = value;
      }
    }
    get
    {
      return m_touchActive;
    }
  }
  #endregion

  #region Components
  public Camera camera;
  public UnityEngine.EventSystems.EventSystem eventSystem;
  public ScrollLevels scrollLevels;
  #endregion

  #region modal windows
  /// <summary>
  /// Used as a stack: OpenModalDialog appends, CloseModalDialog removes the last entry. It is
  /// created in Start, so the dialog methods and Update depend on Start having run.
  /// </summary>
  private List<GenericDialog> currentModalDialogs;
  #endregion

  #region user interface elements
  public Image topLine;
  public Image background;
  public Image blackScreen;
  public Image loadingImage;
  public Image dialogsTouchCatcher;
  public Button outsideCloserDialogs;
  public Button outsideCloserInGame;
  public Button buttonSound;
  public Button buttonMusic;
  public Button buttonMenu;
  public Button buttonPause;
  public Button buttonReset;
  public Button buttonShop;
  public Button buttonRestorePurchases;
  public ButtonNotifications buttonNotifications;
  public DialogNotifications dialogNotifications;
  public Button buttonHelp;
  public DialogHelp dialogHelp;
  public DialogCrossPromo dialogCrossPromo;
  public DialogRateOurApp dialogRateOurApp;
  public DisplayAllWildcards displayAllWildcards;
  public DisplayAllLives displayAllLives;
  public DisplayAllPoints displayAllPoints;
  public DisplayGameBestTime displayGameBestTime;
  public DisplayGameTime displayGameTime;
  public DisplayGamePoints displayGamePoints;
  public DisplayWildcardGame displayWildcardGame;
  public DialogPause dialogPause;
  public DialogNoLives dialogNoLivesNew;
  public DialogNoLivesWildcard dialogNoLivesWildcard;
  public BubbleWildcards bubbleWildcards;
  public BubbleWildcards bubbleWildcardsNew;
  public BubbleLives bubbleLives;
  public BubbleLives bubbleLivesNew;
  public BubblePoints bubblePoints;
  public DialogLockedArena dialogLockedArena;
  public DialogLockedArena dialogLockedArenaNew;
  public DialogLockedLevel dialogLockedLevel;
  public DialogPlayPoints dialogPlayPoints;
  public DialogPlayRecord dialogPlayRecord;
  public GenericDialog dialogNoWildcards;
  public GenericDialog dialogNoWildcardsNew;
  public GenericDialog dialogGameAlreadyWildcard;
  public DialogPlayWildcardActivate dialogPlayWildcardActivate;
  public DialogFinish dialogFinish;
  public DialogFinish5Points dialogFinish5Points;
  public DialogShopWithTabs dialogShopWithTabs;
  public DialogDataUpdated dialogDataUpdated;
  public DialogWildcardAwarded dialogWildcardAwarded;
  public DialogConsent dialogConsent;
  public DialogConsentError dialogConsentError;
  public Text labelCheckpoint;
  #endregion



  #region Life cycle methods
  /// <summary>
  /// Each subscription here has a matching removal in OnDestroy, so the static events stop calling
  /// this component once it is destroyed.
  /// </summary>
  private void Start()
  {
    currentModalDialogs = new List<GenericDialog>();
    
    Game.WillDieEvent += OnWillDie;
    Game.WillRespawnEvent += OnWillRespawn;
    Game.GameWillFinishEvent += OnGameWillFinish;
    Game.GameFinishEvent += OnGameFinish;
    Game.GameStateChangedEvent += OnGameStateChanged;
    Economy.FinishedWatchingAdEvent += OnAdFinished;
    Economy.FinishedWatchingRewardedAdEvent += OnRewardedAdFinished;
    Economy.RestorePurchasesFinishedEvent += OnRestorePurchaseFinished;
    Economy.PurchaseFinishedEvent += OnPurchaseFinished;
    Economy.LivesChangedEvent += OnLivesChanged;
    Game.CheckpointActivatedEvent += OnCheckpointActivated;
    ScrollRectController.ScrollArrivedEvent += OnScrollingFinish;
    ScrollRectController.ScrollDragEndEvent += OnScrollingFinish;
  }

  private void OnDestroy()
  {
    Game.WillDieEvent -= OnWillDie;
    Game.WillRespawnEvent -= OnWillRespawn;
    Game.GameWillFinishEvent -= OnGameWillFinish;
    Game.GameFinishEvent -= OnGameFinish;
    Game.GameStateChangedEvent -= OnGameStateChanged;
    Economy.FinishedWatchingAdEvent -= OnAdFinished;
    Economy.FinishedWatchingRewardedAdEvent -= OnRewardedAdFinished;
    Economy.RestorePurchasesFinishedEvent -= OnRestorePurchaseFinished;
    Economy.PurchaseFinishedEvent -= OnPurchaseFinished;
    Economy.LivesChangedEvent -= OnLivesChanged;
    Game.CheckpointActivatedEvent -= OnCheckpointActivated;
    ScrollRectController.ScrollArrivedEvent -= OnScrollingFinish;
    ScrollRectController.ScrollDragEndEvent -= OnScrollingFinish;
  }

  private void Update()
  {
    // handle hardware back key  
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      // In the menu the dialog stack is checked first, so the app quits only when no dialog is
      // open.
      if (Globals.appState == AppState.menu)
      {
        if (currentModalDialogs.Count > 0)
        {
          CloseModalDialog();
        }
        else
        {
          Application.Quit();
        }
      } else if (Globals.appState == AppState.game)
      {
        // While playing or waiting to start or continue, back pauses; while paused it closes the
        // pause dialog, so repeated presses toggle pause. Other game states and the loading app
        // state ignore the key.
        if (Game.gameState == GameState.Playing  || Game.gameState == GameState.ReadyToStart || Game.gameState == GameState.ReadyToContinue) 
        {
          OnButtonPause();
        } 
        else if (Game.gameState == GameState.Paused)
        {
          dialogPause.CloseDialog();
        }
      }
    }
  }

  /// <summary>
  /// Puts the menu widgets into their resting state: game displays hidden, top buttons shown, sound
  /// and music icons matched to the audio settings, and live economy sync on. It then scrolls to
  /// the arena holding the highlighted level.
  /// </summary>
  public void Init()
  {
    displayAllPoints.gameObject.SetActive(true);
    displayAllLives.gameObject.SetActive(true);
    displayAllWildcards.gameObject.SetActive(true);
    buttonShop.gameObject.SetActive(false);
    buttonRestorePurchases.gameObject.SetActive(true);
    displayGameTime.Hide();
    displayGameBestTime.Hide();
    displayGamePoints.Hide();
    buttonHelp.gameObject.SetActive(true);
    buttonSound.gameObject.SetActive(true);
    buttonMusic.gameObject.SetActive(true);
    UpdateImageButtonMusic(buttonMusic);
    UpdateImageButtonSound(buttonSound);

    SyncDisplays();

    // set arena centered
    int exitLevelNumber, exitArena;
    scrollLevels.GetHighlightLevel( out exitArena, out exitLevelNumber);
    // The scroll runs only when GetHighlightLevel returned a value other than -1 for both the
    // arena and the level.
    if (exitLevelNumber != -1 && exitArena != -1)
    {
      scrollLevels.scrollController.ScrollHorizontalToChild(scrollLevels.arenas[exitArena].rectTransform);
    }
  }

  /// <summary>
  /// With stored consent, input and services start at once and consent is refreshed; without it the
  /// consent dialog opens after a 0.5 s DOTween delay.
  /// </summary>
  public void DoAfterLoadingFinished()
  {
    if(GyroGDPR.haveConsent)
    {
      touchActive = true;
      LoadWithConsent();
      // update consent state just in case the input consent strings have changed
      GyroGDPR.UpdateConsent(null);
    }
    else
    {
      DOVirtual.DelayedCall(0.5f, ShowConsentWindow);
    }
  }

  private void ShowConsentWindow()
  {
    touchActive = true;
    OpenModalDialog(dialogConsent);
  }

  #endregion


  #region GDPR
  /// <summary>
  /// Callback that OnButtonConsent hands to GetConsent. Either way the loading overlay is faded out
  /// and input returns. On acceptance the consent dialog on top of the stack closes without
  /// restarting the highlight, and LoadWithConsent then decides whether to start it. On refusal the
  /// error dialog is pushed over the consent dialog.
  /// </summary>
  void OnConsentResponse(GDPR.ConsentStatus status)
  {
    HideLoading(0.2f);
    touchActive = true;
    if(status == GDPR.ConsentStatus.Accepted)
    {
      CloseModalDialog(false);
      LoadWithConsent();
    }
    else
    {  
      OpenModalDialog(dialogConsentError, true);
    }
  }

  /// <summary>
  /// If the economy data changed and the player holds bonus points, the data-updated dialog opens
  /// and the highlight and help steps are skipped. With zero bonus points the new settings are
  /// applied and saved without a dialog. Help opens only while WasViewed reports false.
  /// </summary>
  void LoadWithConsent()
  {
    // start analytics
    Analytics.enabled = true;
    Economy.InitServices();

    bool newDataSetOnPopup = false;
    if (Economy.gameDataUpdated)
    {
      if (Economy.totalBonusPoints > 0)
      {
        newDataSetOnPopup = true;
        OpenModalDialog(dialogDataUpdated);
      }
      else
      {
        Economy.ApplyNewSettings();
        Economy.Save();
      }
    }

    if (!newDataSetOnPopup)
    {
      scrollLevels.StartHighlightNextLevel();
      if (!DialogHelp.WasViewed())
      {
        OpenModalDialog(dialogHelp);
      }
    }
    Economy.RefreshActiveNotifications();
    buttonNotifications.RefreshBadge();   
  }
  #endregion

  #region game events  
  /// <summary>
  /// Counts how often the game reached ReadyToStart since StartLevelCO set the counter to zero.
  /// </summary>
  public void OnGameStateChanged()
  {
    if (Game.gameState == GameState.ReadyToStart)
    {
      gameStartsCount++;
    }
  }

  /// <summary>
  /// Blocks input and fades to black over 0.5 s, passing the same 0.5 to Respawn. OnWillRespawn,
  /// subscribed to WillRespawnEvent, then decides how the respawn ends.
  /// </summary>
  public void OnWillDie()
  {
    UserInterface.touchActive = false;
    FadeBlackScreen(1.0f, 0.5f);
    Game.Respawn(false,0.5f);
  }

  /// <summary>
  /// After a regular ad, OnWillRespawn runs again while a game exists, so the respawn cancelled for
  /// the ad is decided once more; input and music come back in every case.
  /// </summary>
  private void OnAdFinished()
  {
    if (Game.gameState != GameState.NoGame)
    {
      OnWillRespawn();
    }
    touchActive = true;
    Audio.StartMusic(MusicMode.unknown,2f);
  }

  /// <summary>
  /// Rewarded ads resume no respawn here; only input and music come back.
  /// </summary>
  private void OnRewardedAdFinished()
  {
    touchActive = true;
    Audio.StartMusic(MusicMode.unknown,2f);
  }

  /// <summary>
  /// Re-arms the low-lives dialog once lives rise above the threshold. With a threshold of 2, lives
  /// going from 2 to 3 clear the flag, so ExitCo may show the dialog again on a later drop.
  /// </summary>
  private void OnLivesChanged(int deltaLives)
  {
    if (shownLowLivesDialog && Economy.lives > EconomySettings.lowLivesAmount)
    {
      shownLowLivesDialog = false;
    }
  }
  #endregion

  #region purchase  
  /// <summary>
  /// Product of the purchase in progress; DoAfterPurchase resets it to None, and OnPurchaseFinished
  /// reads it to decide whether the top dialog must close.
  /// </summary>
  private IAPManager.ProductIdsInternal purchaseProductType;

  /// <summary>
  /// DoBeforePurchase freezes the counters, blocks input and shows the loading overlay;
  /// DoAfterPurchase undoes all three when PurchaseFinishedEvent arrives.
  /// </summary>
  public void DoPurchase(IAPManager.ProductIdsInternal productType)
  {
    DoBeforePurchase();
    purchaseProductType = productType;
    Economy.PurchaseProduct(purchaseProductType);
  }

  /// <summary>
  /// Same preparation as DoBeforePurchase, but purchaseProductType is left as it is;
  /// OnRestorePurchaseFinished undoes the preparation.
  /// </summary>
  public void DoPurchaseRestore()
  { 
    SyncDisplays(false);
    touchActive = false;
    ShowLoading();
		Economy.RestorePurchases();
  }

  /// <summary>
  /// In the menu, when arenas now count as purchased but some arena still shows its locked look,
  /// the unlock animations run and DoAfterPurchase is deferred to the end of that coroutine. While
  /// isAnimating is set no second run starts and the purchase is finished at once.
  /// </summary>
  private void OnPurchaseFinished(bool succes)
  {
    if (purchaseProductType == IAPManager.ProductIdsInternal.Unlock)
    {
      CloseModalDialog();
    }
    if (Globals.appState == AppState.menu)
    {
      if (HavePurchaseFinishAnimations() && !isAnimating)
      {
        StartCoroutine(PurchaseFinishAnimations());
        return;
      }
    }     
    DoAfterPurchase();
  }

  private void OnRestorePurchaseFinished(bool succes)
  {
    DoAfterPurchase();
  }

  /// <summary>
  /// Starts at index 1. Returns true only when arenas are purchased and at least one arena from
  /// there on still has lockedAspect set.
  /// </summary>
  private bool HavePurchaseFinishAnimations()
  {
    if(Economy.arenasPurchased)
    {
      for(int i = 1;i < scrollLevels.arenas.Length;i++)
      {
        if(scrollLevels.arenas[i].lockedAspect)
        {
          return true;
        }
      }
    }
    return false;
  }

  /// <summary>
  /// Queues every arena from index 1 whose locked look is still on, starts the menu animations and
  /// polls isAnimating each frame until it clears. It then refreshes the arena looks and runs
  /// DoAfterPurchase, which removes the overlay, resumes sync and restores input.
  /// </summary>
  private IEnumerator PurchaseFinishAnimations()
  {
    HideLoading(0.2f);
    ResetMenuAnimationsData();
    if (Economy.arenasPurchased)
    {
      for(int i = 1;i < scrollLevels.arenas.Length;i++)
      {      
        if(scrollLevels.arenas[i].lockedAspect)
        {
          animateUnlockArenas.Add(i);   
        }
      }
    }
    DoMenuAnimations();
    yield return null;
    while(isAnimating)
    {
      yield return null;
    }
    yield return null;
    scrollLevels.UpdateAspect();
    DoAfterPurchase();
  }

  private void DoBeforePurchase()
  {
    SyncDisplays(false);
    touchActive = false;
    ShowLoading();
  }

  /// <summary>
  /// Reverses DoBeforePurchase and DoPurchaseRestore: the overlay fades out over 0.2 s, live sync
  /// resumes, the product resets to None and input returns.
  /// </summary>
  private void DoAfterPurchase()
  {
    HideLoading(0.2f);
    SyncDisplays();  
    purchaseProductType = IAPManager.ProductIdsInternal.None;
    touchActive = true;
  }
  #endregion

  #region game actions
  /// <summary>
  /// Decides how a pending respawn ends. In Normal or NormalWildcard mode with lives left, a death
  /// reset (SpawningForReset) or a level restart (SpawningForRestart) may be cancelled to show an
  /// ad. In that case input is blocked, the loading image shown and music stopped, and the ad's
  /// finish event re-enters this method through OnAdFinished.
  /// </summary>
  public void OnWillRespawn()
  {
    if(Game.currentGameMode == GameMode.Normal || Game.currentGameMode == GameMode.NormalWildcard)
    {
      if(Economy.lives > 0)
      {
        if (Game.gameState == GameState.SpawningForReset  && Economy.CanShowAd(AdManager.AdLocationName.PlayerDeath))
        {
          Debug.Log("Respawn Canceled - showing PlayerDeath ad");
          UserInterface.touchActive = false;
          loadingImage.gameObject.SetActive(true);
          if(Game.gameState != GameState.CanceledSpawn)
          {
            Game.CancelRespawn();
          }
          Audio.StopMusic(2.0f);
          Economy.ShowAd(AdManager.AdLocationName.PlayerDeath);
          return;
        } else if (Game.gameState == GameState.SpawningForRestart && Economy.CanShowAd(AdManager.AdLocationName.LevelReset))
        {
          Debug.Log("Respawn Canceled - showing LevelReset ad");
          UserInterface.touchActive = false;
          loadingImage.gameObject.SetActive(true);
          if(Game.gameState != GameState.CanceledSpawn)
          {
            Game.CancelRespawn();
          }
          Audio.StopMusic(2.0f);
          Economy.ShowAd(AdManager.AdLocationName.LevelReset);
          return;
        }
      }
    }
    // Only plain Normal mode reaches this branch, never NormalWildcard. The respawn is cancelled,
    // the black screen clears on the next frame end, and the wildcard variant of the no-lives
    // dialog opens when the player holds any wildcards.
    if (Economy.lives == 0 && Game.currentGameMode == GameMode.Normal)
    {
      Debug.Log("Respawn Canceled - showing no lives dialog");
      UserInterface.touchActive = true;
      loadingImage.gameObject.SetActive(false);
      FadeBlackScreenDelayed(0f,0.3f,0.0f);
      // Skipped when the state is already CanceledSpawn, so CancelRespawn is not called twice for
      // one respawn.
      if(Game.gameState != GameState.CanceledSpawn)
      {
        Game.CancelRespawn();
      }
      if(Economy.wildcards > 0)
      {
        dialogNoLivesWildcard.FadeIn(true,0.08f);
      }
      else
      {
        dialogNoLivesNew.FadeIn(true,0.08f);
      }
      return;
    }
    // Every other case completes the respawn, including all modes besides the two normal ones.
    FinishRespawn();
  }

  /// <summary>
  /// The loading image is hidden only when the respawn had been cancelled, since that is the path
  /// that showed it. The respawn then continues, input returns, any caught outside touch is
  /// cleared, and the fade from black starts at the end of the next frame.
  /// </summary>
  public void FinishRespawn()
  {
    if(Game.gameState == GameState.CanceledSpawn)
    {
      loadingImage.gameObject.SetActive(false);
    }
    Game.ContinueRespawn();
    UserInterface.touchActive = true;
    if (UserInterface.touchCatched)
    {
      UserInterface.touchCatched = false;
    }
    FadeBlackScreenDelayed(0f,0.3f,0.0f);
  }

  /// <summary>
  /// Freezes the counters so the finish flow can show values before they update.
  /// </summary>
  private void OnGameWillFinish()
  {
    touchActive = false;
    SyncDisplays(false);
  }

  /// <summary>
  /// Only the two normal modes show the finish dialog; other modes finish without it.
  /// </summary>
  private void OnGameFinish()
  {
    if(Game.currentGameMode == GameMode.Normal || Game.currentGameMode == GameMode.NormalWildcard)
    {
      dialogFinish.FadeIn(true,0.08f);  
    }
  }

  /// <summary>
  /// Unity calls this when the app goes to or returns from the background. On leaving, a running
  /// normal-mode level that is not dying is paused and shows its pause dialog at once, an analytics
  /// event records where the player left, and the menu highlight stops when no dialog is open. On
  /// return to the menu with no dialog open, the badge refreshes and the highlight restarts if no
  /// sequence exists.
  /// </summary>
  private void OnApplicationPause(bool paused)
  {
    if(paused)
    {
      if(Game.currentGameMode == GameMode.Normal || Game.currentGameMode == GameMode.NormalWildcard)
      {
        if(Game.gameState == GameState.Playing || Game.gameState == GameState.ReadyToContinue)
        {
          if(!Game.dying)
          {
            Game.Pause();
            dialogPause.Show();
          }
        }
      }

      // Only the Other and Ad background reasons are logged; any other reason skips the analytics
      // event.
      bool acceptedPause = false;
      if( Globals.appBackgroundReason == AppBackgroundReason.Other)
      {
        acceptedPause = true;
      } else if ( Globals.appBackgroundReason == AppBackgroundReason.Ad)
      {
        acceptedPause = true;
      }
      if(acceptedPause)
      {
        // Builds a reason such as "level 007:on air" in game, with the level zero-padded to three
        // digits, or "menu:lives" in the menu. The first matching check wins, so an ad reason
        // hides all the others.
        string reason = "";
        if (Globals.appState == AppState.game)
        {
          reason = "level " + Game.currentLevelNumber.ToString("000") + ":";
          if (Globals.appBackgroundReason == AppBackgroundReason.Ad)
          {
            reason += "ad";
          } else if ( Game.gameState == GameState.ReadyToStart)
          {
            reason += "start";
          } else if ( Game.gameState == GameState.Finished)
          {
            reason += "finish";
          } else if ( Game.ballAirborne)
          {
            reason += "on air";
          } else
          {
            reason += "on floor";
          }
        } else
        {
          reason = "menu:";
          if (Globals.appBackgroundReason == AppBackgroundReason.Ad)
          {
            reason += "ad";
          } else if ( bubbleLives.alpha > 0.1f)
          {
            reason += "lives";
          } else if (dialogLockedArena.alpha > 0.1f || dialogLockedArenaNew.alpha > 0.1f)
          {
            reason += "locked arena";
          } else
          {
            reason += "normal";
          }
        }
        CustomAnalytics.LogUIEvent("Quit from","" + reason);
      }
      
      if(Globals.appState == AppState.menu)
      {
        if(currentModalDialogs.Count == 0 && highlightSequence != null)
        {
          scrollLevels.StopHighlightNextLevel();
        }
      }
    }
    if(!paused)
    {
      if(Globals.appState == AppState.menu)
      {
        if(currentModalDialogs.Count == 0)
        {
          buttonNotifications.RefreshBadge(0.3f);
          if(highlightSequence == null)
          {
            scrollLevels.StartHighlightNextLevel();
          }
        }
      }
    }
  }
  #endregion
 
  #region buttons
	/// <summary>
	/// Returns the special-offer variant of the locked-arena dialog while that offer can be shown.
	/// </summary>
	DialogLockedArena CurrentDialogLockedArena()
	{
		if(Economy.CanShowSpecialOfferUnlockAll())
		{
			return dialogLockedArenaNew;
		}
		else
		{
			return dialogLockedArena;
		}
	}

  /// <summary>
  /// Shows the loading image over a 0.3 alpha darken with no fade time; OnConsentResponse removes
  /// both and restores input.
  /// </summary>
  public void OnButtonConsent()
  {
    touchActive = false;
    ShowLoading(0f,0.3f);
    GyroGDPR.GetConsent(OnConsentResponse);
  }

  public void OnButtonSound(Button button)
	{
    Audio.ToggleSound();
    // The icon reads Audio's state after the toggle, so it always shows the new setting.
    UpdateImageButtonSound(button);
		Audio.PlaySoundButton();
	}

	public void OnButtonMusic(Button button)
	{
    Audio.PlaySoundButton();
        Audio.ToggleMusic();
		UpdateImageButtonMusic(button);
	}

	public void OnButtonPause()
	{
		if (Game.dying) { return; } // ignore the touch if the player is already dying
		Audio.PlaySoundButton();
        Game.Pause();
        // Game.Pause runs before the dialog fades in, so the game is stopped while the dialog
        // animates.
        dialogPause.FadeIn(true, 0.08f);
	}

  public void OnButtonMenu()
  {
    Audio.PlaySoundButton();
    ExitLevel();
  }

	public void OnButtonReset()
	{
		if (Game.dying) { return; } // ignore the touch if the player is already dying
    Audio.PlaySoundButton();
    CustomAnalytics.LogUIEvent("Game","Respawn");
    // Same path as the back key's reset: blocks input, fades to black and respawns through
    // OnResetGame.
    OnResetGame();
	}

  /// <summary>
  /// Wired to the full-screen closer behind the top dialog; CloseModalDialog ignores the click
  /// while that dialog is busy.
  /// </summary>
  public void OnButtonDialogsOutsideCloser()
  {
    CloseModalDialog();
  }

  public void OnButtonRestorePurchases()
  {
    Audio.PlaySoundButton();
    CustomAnalytics.LogUIEvent("Menu","Restore Purchases");
		DoPurchaseRestore();
  }

  public void OnButtonShop()
  {
  }

  /// <summary>
  /// Replaces the top dialog with the shop. Closing may restart the highlight when the stack
  /// empties, but OpenModalDialog stops it again right away. The tab switch comes after the fade-in
  /// starts.
  /// </summary>
  public void DoOpenShopWithSelectedTab(DialogShopWithTabs.ShopTabTypes selectedTab,bool closeDialogOnClickOutside = true )
  {
    CloseModalDialog();
    OpenModalDialog(dialogShopWithTabs,true,closeDialogOnClickOutside);
    dialogShopWithTabs.SwitchTab(selectedTab);
  }
  
  public void OnDisplayWildcards()
  {
    Audio.PlaySoundButton();
    OpenModalDialog(bubbleWildcards);
  }

  public void OnDisplayLives()
  {
    Audio.PlaySoundButton();
    OpenModalDialog(bubbleLives);
  }

  public void OnDisplayPoints()
  {
    Audio.PlaySoundButton();
    OpenModalDialog(bubblePoints);
  }

  /// <summary>
  /// Only Normal mode and level numbers of 1 or more open a dialog, though the click sound plays
  /// first in every case. Levels map six to an arena: levels 1 to 6 give arena 1, and level 7 gives
  /// (7-1)/6+1 = 2. An arena whose unlock points exceed the player's total opens the locked-arena
  /// dialog unless arenas are purchased.
  /// </summary>
  public void OnLevelTap(int levelNumber,GameMode gameMode)
  {
    Audio.PlaySoundButton();
    if(levelNumber <= 0){ return; }
    if(gameMode == GameMode.Normal)
    {
      int arenaNehind = (levelNumber - 1) / 6 + 1;
      bool lockedArena = Economy.totalPoints < EconomySettings.GetUnlockPointsForArena(arenaNehind);
      if(Economy.arenasPurchased){ lockedArena = false; }
      if(lockedArena)
      {
        DialogLockedArena dialogArena = CurrentDialogLockedArena();
        dialogArena.arenaNumber = arenaNehind;
        OpenModalDialog(dialogArena);
        return;
      }
      // Without purchased arenas, a level more than one past the highest finished one is locked.
      // With 4 as the highest finished level, level 5 opens and level 6 is locked; level 1 is
      // never locked this way.
      bool lockedLevel = false;
      if(levelNumber > 1)
      {
        if(!Economy.arenasPurchased)
        {
          int highestFinishedLevel = Economy.GetHighestFinishedLevel(false);
          bool skipLevel = (levelNumber > (highestFinishedLevel + 1));
          if (skipLevel)
          {
            lockedLevel = true;
          }
        }
      }
      if(lockedLevel)
      {
        dialogLockedLevel.levelNumber = levelNumber;
        OpenModalDialog(dialogLockedLevel);
      } 
      else
      {
        // A level already at maximum points opens the record dialog; otherwise the points dialog
        // opens.
        if(Economy.GetLevelData(levelNumber).currentPoints == EconomySettings.maxPointsForLevel)
        {
          dialogPlayRecord.levelNumber = levelNumber;
          OpenModalDialog(dialogPlayRecord);
        } 
        else 
        {
          dialogPlayPoints.levelNumber = levelNumber;
          OpenModalDialog(dialogPlayPoints);
        }
      }
    }   
  }
  
  public void OnButtonNotifications()
  {
    OpenModalDialog(dialogNotifications);
  }

  public void OnButtonHelp()
  {
    CustomAnalytics.LogUIEvent("Help","Help Button");
    OpenModalDialog(dialogHelp);
  }

  /// <summary>
  /// Scroll arrival and drag end share this handler, so the top menu fades back in whenever
  /// scrolling stops.
  /// </summary>
  private void OnScrollingFinish()
  {
    FadeInTopMenu();
  }
  #endregion

  #region darken
  /// <summary>
  /// Shows the in-game closer tinted to the given alpha. With a callback the button becomes
  /// clickable and the callback is added; without one the button only darkens and all listeners are
  /// cleared. Listeners from calls with a callback build up until HideInGameDarken or a call
  /// without one clears them.
  /// </summary>
  public void ShowInGameDarken(UnityAction call = null,float alpha = 0.5f)
  {
    outsideCloserInGame.gameObject.SetActive(true);
    outsideCloserInGame.image.color = outsideCloserInGame.image.color.SetAlpha(alpha);
    if(call != null)
    {
      outsideCloserInGame.enabled = true;
      outsideCloserInGame.onClick.AddListener(call);
    } else
    {
      outsideCloserInGame.enabled = false;
      outsideCloserInGame.onClick.RemoveAllListeners();
    }
  }

  public void HideInGameDarken()
  {
    outsideCloserInGame.enabled = false;
    outsideCloserInGame.onClick.RemoveAllListeners();
    outsideCloserInGame.gameObject.SetActive(false);
  }
  #endregion

  #region synchronize ui with economy
  /// <summary>
  /// true lets the three top counters follow the economy live; false freezes them during purchases,
  /// restore, level finish and exit until the flow turns sync back on.
  /// </summary>
  public void SyncDisplays(bool state = true)
  {
    displayAllPoints.SetSyncWithEconomy(state);
    displayAllLives.SetSyncWithEconomy(state);
    displayAllWildcards.SetSyncWithEconomy(state);
  }

  public void SyncDisplaysOnce()
  {
    displayAllPoints.SyncWithEconomyOnce();
    displayAllLives.SyncWithEconomyOnce();
    displayAllWildcards.SyncWithEconomyOnce();
  }

  /// <summary>
  /// Expects the icon Image on the button's first child. If that child has no Image, nothing
  /// changes; the button needs at least one child.
  /// </summary>
  public void UpdateImageButtonSound(Button button)
  {
    Image icon = button.transform.GetChild(0).GetComponent<Image>();
    if(icon != null)
    {
      if(Audio.isEnabledSound)
      {
        icon.sprite = SpriteManager.GetInstance().spriteSoundOn;      // button should be to turn off sound
      }
      else
      {
        icon.sprite = SpriteManager.GetInstance().spriteSoundOff;      // button should be to turn on sound
      }
    }
  }

  public void UpdateImageButtonMusic(Button button)
  {
    Image icon = button.transform.GetChild(0).GetComponent<Image>();
    if(icon != null)
    {
      if(Audio.isEnabledMusic)
      {
        icon.sprite = SpriteManager.GetInstance().spriteMusicOn;      // button should be to turn off music
      }
      else
      {
        icon.sprite = SpriteManager.GetInstance().spriteMusicOff;      // button should be to turn on music
      }
    }
  }


  #endregion

  #region top menu fading
  /// <summary>
  /// Running top-menu fade; it is killed before a new one starts, so two tweens never write the
  /// alpha at once.
  /// </summary>
  private Tweener tweenFadeTopMenu = null;
  /// <summary>
  /// Updated by SetTopMenuAlpha on every tween step, so a new fade starts from wherever the last
  /// one stopped.
  /// </summary>
  private float alphaTopMenu = 1f;

  /// <summary>
  /// Speed 1/0.2 = 5 alpha per second: a full fade from 0 to 1 takes 0.2 s, and from 0.6 to 1 takes
  /// 0.08 s.
  /// </summary>
  private void FadeInTopMenu()
  {
    SetTopMenuInteractable(true);
    FadeTopMenu(alpha:1,1/0.2f);
  }

  private void FadeOutTopMenu()
  {
    SetTopMenuInteractable(false);
    FadeTopMenu(alpha:0,1/0.2f);
  }

  /// <summary>
  /// Duration scales with the distance left. At the target already, the alpha is set directly;
  /// otherwise a linear tween runs and OnComplete sets the exact target at the end.
  /// </summary>
  private void FadeTopMenu(float alpha,float speed = 1f)
  {
    float duration = Mathf.Abs(alpha - alphaTopMenu)/speed;
    if(duration == 0)
    {
      SetTopMenuAlpha(alpha);
    } else {
      StopFadeTopMenu();
      tweenFadeTopMenu = DOTween.To(SetTopMenuAlpha,alphaTopMenu,alpha,duration).SetEase(Ease.Linear).OnComplete(() => { SetTopMenuAlpha(alpha); });
    }
  }

  private void StopFadeTopMenu()
  {
    if (tweenFadeTopMenu != null)
    {
      tweenFadeTopMenu.Kill();
      tweenFadeTopMenu = null;
    }   
  }
       
  /// <summary>
  /// Switches off scaleWithAlpha on the custom widgets before setting alpha. The plain buttons are
  /// faded through a CanvasGroup, which each must carry or GetComponent returns null.
  /// </summary>
  private void SetTopMenuAlpha(float alpha)
  {
    alphaTopMenu = alpha;
    displayAllPoints.scaleWithAlpha = false;
    displayAllLives.scaleWithAlpha = false;
    displayAllWildcards.scaleWithAlpha = false;
    buttonNotifications.scaleWithAlpha = false;
    displayAllPoints.SetAlpha(alpha);
    displayAllLives.SetAlpha(alpha);
    displayAllWildcards.SetAlpha(alpha);
    buttonMusic.GetComponent<CanvasGroup>().alpha = alpha;
    buttonSound.GetComponent<CanvasGroup>().alpha = alpha;
    buttonShop.GetComponent<CanvasGroup>().alpha = alpha;
    buttonRestorePurchases.GetComponent<CanvasGroup>().alpha = alpha;
    buttonHelp.GetComponent<CanvasGroup>().alpha = alpha;
    buttonNotifications.SetAlpha(alpha);
  }

  /// <summary>
  /// Interactability follows the fade direction, so a faded-out menu takes no taps.
  /// </summary>
  private void SetTopMenuInteractable(bool interactable)
  {
    displayAllPoints.button.interactable = interactable;
    displayAllLives.button.interactable = interactable;
    displayAllWildcards.button.interactable = interactable;
    buttonMusic.interactable = interactable;
    buttonSound.interactable = interactable;
    buttonShop.interactable = interactable;
    buttonRestorePurchases.interactable = interactable;
    buttonHelp.interactable = interactable;;
    buttonNotifications.button.interactable = interactable;
  }
  #endregion

  #region black screen
  private Tweener tweenFadeBlackScreen = null;

  /// <summary>
  /// Changes only the black image's alpha and keeps its RGB; any running fade is killed first. Zero
  /// duration sets the alpha at once, otherwise a linear color tween runs from the current value.
  /// Either way the image ends disabled at alpha 0, so it neither draws nor catches taps, and
  /// enabled at any other alpha.
  /// </summary>
  public void FadeBlackScreen(float alpha, float duration)
  {
    if(duration == 0)
    {
      StopFadeBlackScreen();
      Color finalColor = blackScreen.color;
      finalColor.a = alpha;
      blackScreen.color = finalColor;
      blackScreen.enabled = !(alpha == 0.0f);
    } else {
      StopFadeBlackScreen();
      blackScreen.enabled = true;
      Color finalColor = blackScreen.color;
      finalColor.a = alpha;
      tweenFadeBlackScreen = blackScreen.DOColor(finalColor,duration).SetRelative(false).SetEase(Ease.Linear).OnComplete(() => { blackScreen.enabled = !(alpha == 0.0f); });
    }
  }

  private void FadeBlackScreenDelayed(float alpha, float duration,float delay = 0f)
  {
    StartCoroutine(FadeBlackScreenDelayedCo(alpha,duration,delay));
  }

  /// <summary>
  /// Waits the delay if any, then one frame, then the end of that frame before fading; with delay 0
  /// the fade still starts a frame later.
  /// </summary>
  private IEnumerator FadeBlackScreenDelayedCo(float alpha, float duration,float delay)
  {
    if(delay > 0f){ yield return new WaitForSeconds(delay); }
    yield return null;
   
    yield return new WaitForEndOfFrame();
    FadeBlackScreen(alpha,duration);
  }

  public void StopFadeBlackScreen()
  {
    if (tweenFadeBlackScreen != null)
    {
      tweenFadeBlackScreen.Kill();
      tweenFadeBlackScreen = null;
    }
  }
  #endregion

  #region loading image
  /// <summary>
  /// By default darkens to 0.8 alpha at once and shows the spinner. HideLoading fades to clear over
  /// 0.2 s but hides the spinner immediately.
  /// </summary>
  public void ShowLoading( float fadeDuration = 0f,float alpha = 0.8f)
  {
    FadeBlackScreen(alpha,fadeDuration);
		loadingImage.gameObject.SetActive (true);
  }

  public void HideLoading( float fadeDuration = 0.2f)
  {
     FadeBlackScreen(0,fadeDuration);
		loadingImage.gameObject.SetActive (false);
  }
  #endregion

  #region modal windows logic handling
  /// <summary>
  /// Does nothing on an empty stack, and ignores the call while the top dialog reports isBusy.
  /// After the pop, the closer moves beside the new top dialog and follows its
  /// closeWithClickOutside. With the stack empty, the closer is hidden and, unless startHighlight
  /// is false, the next-level highlight restarts; the special offer is refreshed in both cases.
  /// </summary>
  public void CloseModalDialog(bool startHighlight = true)
  {
    if(currentModalDialogs.Count > 0)
    {
      GenericDialog currentDialog = currentModalDialogs[currentModalDialogs.Count - 1];
      if(currentDialog.isBusy)
      {
        return;
      }
      currentDialog.FadeOut();
      currentModalDialogs.RemoveAt(currentModalDialogs.Count - 1);

      if(currentModalDialogs.Count > 0)
      {
        currentDialog = currentModalDialogs[currentModalDialogs.Count - 1];
        outsideCloserDialogs.transform.SetParent(currentDialog.transform.parent);
        outsideCloserDialogs.transform.SetSiblingIndex(currentDialog.transform.GetSiblingIndex());      
        outsideCloserDialogs.enabled = currentDialog.closeWithClickOutside;
      } else
      {      
        outsideCloserDialogs.gameObject.SetActive(false);
        if(startHighlight)
        {
          scrollLevels.StartHighlightNextLevel();
        }
      }
      scrollLevels.UpdateSpecialOffer();
    }
  }

  /// <summary>
  /// Stops the highlight, pushes the dialog and fades it in. The closer joins the dialog's parent;
  /// moving it to index 0 first puts it before the dialog and makes the dialog's index at least 1,
  /// so index minus one leaves the closer directly behind the dialog. outsideDialogActive false
  /// hides the closer, and closeWithClickOutside decides whether it reacts to taps.
  /// </summary>
  public void OpenModalDialog(GenericDialog dialog,bool overCurrentDialog = false, bool outsideDialogActive = true)
  {
    scrollLevels.StopHighlightNextLevel();
    currentModalDialogs.Add(dialog);
    outsideCloserDialogs.gameObject.SetActive(outsideDialogActive);

    outsideCloserDialogs.transform.SetParent(dialog.transform.parent);
    outsideCloserDialogs.transform.SetSiblingIndex(0);
    outsideCloserDialogs.transform.SetSiblingIndex(dialog.transform.GetSiblingIndex() - 1); 

    outsideCloserDialogs.enabled = dialog.closeWithClickOutside;
    dialog.FadeIn(true,0.08f);
  }
  #endregion


  #region game global actions
  /// <summary>
  /// Blocks UI and game touch and marks the player as dying, so pause and reset taps are ignored
  /// until the respawn. Fades to black over 0.25 s and passes the same 0.25 to Respawn.
  /// </summary>
  public void OnResetGame()
  {
    touchActive = false;
    Game.touchActive = false;
    Game.dying = true;
    FadeBlackScreen(1f,0.25f);
    Game.Respawn(false,0.25f);
  }

  /// <summary>
  /// Set when ExitCo shows the low-lives dialog and cleared by OnLivesChanged once lives rise above
  /// the threshold, so the dialog appears at most once per low-lives stretch.
  /// </summary>
  private bool shownLowLivesDialog = false;
  private int gameStartsCount = 0;
  private int levelRestartCount = 0;

  /// <summary>
  /// True while MenuAnimations runs. ExitCo and PurchaseFinishAnimations poll it, and
  /// OnPurchaseFinished starts no second run while it is set.
  /// </summary>
  public bool isAnimating = false;

  /// <summary>
  /// Total points on level entry. ExitCo compares it with the current total to decide on the points
  /// animation, the arenas crossed during play and the review prompt.
  /// </summary>
  [HideInInspector]
  public int onLevelStartTotalPoints = 0;
  /// <summary>
  /// Copy taken on level entry and left alone by restarts; null outside the two normal modes.
  /// </summary>
  [HideInInspector]
  public Economy.LevelData levelDataOnGameStart = null;
  /// <summary>
  /// Copied again on every restart by OnRestartGame.
  /// </summary>
  [HideInInspector]
  public Economy.LevelData levelDataOnLevelStart = null;
  [HideInInspector]
  public Economy.TutorialLevelData tutorialDataOnGameStart = null;
  [HideInInspector]
  public Economy.TutorialLevelData tutorialDataOnLevelStart = null;
  /// <summary>
  /// Arena numbers to animate, in order. ResetMenuAnimationsData recreates the list, and ExitCo or
  /// PurchaseFinishAnimations fill it. It stays null until the first reset, and DoMenuAnimations
  /// reads it.
  /// </summary>
  [HideInInspector]
  public List<int> animateUnlockArenas = null;
  /// <summary>
  /// Level whose points animate from animatePointsFrom to animatePointsTo; 0 means no points
  /// animation.
  /// </summary>
  [HideInInspector]
  public int animatePointsLevelNumber = 0;
  [HideInInspector]
  public int animatePointsFrom = 0;
  [HideInInspector]
  public int animatePointsTo = 0;


  /// <summary>
  /// In the normal modes it copies the level data again and resets the in-game displays. It shows
  /// best time when the level is already at max points, or points otherwise. Then it blocks input,
  /// fades to black over 0.25 s, unpauses, stops the ball and respawns with true.
  /// </summary>
  public void OnRestartGame()
  {
    if(Game.currentGameMode == GameMode.Normal || Game.currentGameMode == GameMode.NormalWildcard)
    { 
      Economy.LevelData currentData = Economy.GetLevelData(Game.currentLevelNumber);
      levelDataOnLevelStart = currentData.Copy();
      displayGameTime.Reset();      
      displayGamePoints.Reset();
      displayGameBestTime.Reset();
      if(currentData.currentPoints == EconomySettings.maxPointsForLevel)
      {
        displayGamePoints.Hide();      
        displayGameBestTime.Show();
        displayGameBestTime.SetTime(currentData.record);
      } else {
        displayGameBestTime.Hide();           
        displayGamePoints.Show();
      }
      displayWildcardGame.gameObject.SetActive(Game.currentGameMode == GameMode.NormalWildcard);      
    }

    touchActive = false;
    SyncDisplays();
    FadeBlackScreen(1f,0.25f);
    Game.Unpause(false);
    Game.StopBall();
    Game.Respawn(true,0.25f);

    levelRestartCount++;

    AndroidModel.AdShowFailed();
  }

  // use this function if there is ouside touch catcher over button
  public static bool touchCatched = false;
  /// <summary>
  /// The flag is static, and FinishRespawn clears it on every respawn.
  /// </summary>
  public void TouchCatch(bool catched)
  {
    touchCatched = catched;
  }

  /// <summary>
  /// Must run before DoMenuAnimations, which reads the list; StartLevelCO and
  /// PurchaseFinishAnimations call it.
  /// </summary>
  private void ResetMenuAnimationsData()
  {
    animateUnlockArenas = new List<int>();
    animatePointsLevelNumber = 0;
  }

  /// <summary>
  /// With neither points nor unlocks queued, no coroutine starts and isAnimating stays false, so
  /// the waiting loops end at once.
  /// </summary>
  public void DoMenuAnimations()
  {
    if(animateUnlockArenas.Count == 0 && animatePointsLevelNumber == 0)
    {
      return;
    }
    StartCoroutine(MenuAnimations());
  }

  /// <summary>
  /// Plays the points animation first and waits for ScrollLevels to finish it. After 0.3 s it plays
  /// each queued unlock, waiting for scrolling to stop between them; only the first unlock gets
  /// true for both flags. After the unlocks, the wildcard-awarded dialog opens if unlocking grants
  /// wildcards, and isAnimating clears last.
  /// </summary>
  IEnumerator MenuAnimations()
  { 
    isAnimating = true; 
    if(animatePointsLevelNumber != 0)
    {
      scrollLevels.ShowLevelPoints(animatePointsLevelNumber,animatePointsFrom,animatePointsTo);
    }
    yield return null;
    while(scrollLevels.isAnimating)
    {
      yield return null;
    }
    if(animateUnlockArenas.Count > 0)
    {
      yield return new WaitForSeconds(0.3f);
      for(int i = 0;i < animateUnlockArenas.Count;i++)
      {
        scrollLevels.ShowUnlockArena(animateUnlockArenas[i],i == 0,i == 0);
        yield return null;
        while(scrollLevels.scrollController.isScrolling)
        {
          yield return null;
        }
      }
      yield return null;
      while(scrollLevels.isAnimating)
      {
        yield return null;
      }
      yield return null;

      if(Economy.GetWildcardsForArenaUnlock() > 0)
      {
        OpenModalDialog(dialogWildcardAwarded);
      }
    }
    isAnimating = false;
  }
  #endregion

  #region highlight control
  /// <summary>
  /// A non-null sequence means a highlight loop is running; IsHighlighting and OnApplicationPause
  /// test this.
  /// </summary>
  private Sequence highlightSequence;
  private RectTransform highlightRect;

  /// <summary>
  /// Restores any previous target first, then loops forever: hold at scaleInit for 1 s, jump to
  /// scaleInit*scaleTo, ease back over 0.5 s with OutCubic. With scaleInit 1 and scaleTo 1.2, the
  /// rect pops to 1.2 and settles to 1 every 1.5 s.
  /// </summary>
  public void StartHighlighting(RectTransform targetRect,float scaleTo,float scaleInit = 1f)
  {
    StopHighlighting(scaleInit);
    highlightRect = targetRect;
    float duration = 0.5f;
    float delay = 1.0f;
    highlightRect.localScale = Vector3.one*scaleInit;
    highlightSequence = DOTween.Sequence();
    highlightSequence.AppendCallback(() => { highlightRect.localScale = Vector3.one*scaleInit; });
    highlightSequence.AppendInterval(delay);
    highlightSequence.AppendCallback(() => { highlightRect.localScale = Vector3.one*scaleInit*scaleTo; });
    highlightSequence.Append(DOTween.To(SetHightlightScale,scaleInit*scaleTo,scaleInit,duration).SetEase(Ease.OutCubic));
    highlightSequence.AppendCallback(() => { highlightRect.localScale = Vector3.one*scaleInit; });
    highlightSequence.SetLoops(-1);
    highlightSequence.Play();
  }

  private void SetHightlightScale(float scale)
  {
    highlightRect.localScale = Vector3.one*scale;
  }

  /// <summary>
  /// Kills the loop and puts the last target back at scaleInit; with neither set, nothing happens.
  /// </summary>
  public void StopHighlighting( float scaleInit = 1f )
  {
    if (highlightSequence != null)
    {
      highlightSequence.Kill();
      highlightSequence = null;
    }
    if( highlightRect != null)
    {
      highlightRect.localScale = Vector3.one*scaleInit;
      highlightRect = null;
    }
  }

  public bool IsHighlighting()
  {
    if (highlightSequence != null)
    {
      return true;
    }
    return false;
  }
  #endregion

  #region checkpoints
  private void OnCheckpointActivated(int checkpointNumber)
  {
    ShowCheckpointLabel();
  }

  /// <summary>
  /// Restarts the label at 300 units up, quarter scale and full alpha, then runs three parallel
  /// tweens. Scale reaches 1 over 0.6 s and disables the label at the end; alpha drops to 0 over
  /// 0.25 s after a 0.3 s wait; position rises linearly to 400 over 0.6 s.
  /// </summary>
  public void ShowCheckpointLabel()
  {
    labelCheckpoint.gameObject.SetActive(true);
    labelCheckpoint.enabled = true;
    labelCheckpoint.rectTransform.anchoredPosition = Vector2.up * 300f;
    labelCheckpoint.rectTransform.localScale = Vector3.one * 0.25f;
    labelCheckpoint.color = labelCheckpoint.color.SetAlpha(1f);
    Sequence scaleSequence = DOTween.Sequence();
    Sequence alphaSequence = DOTween.Sequence();
    Sequence posSequence = DOTween.Sequence();
    scaleSequence.Append(labelCheckpoint.rectTransform.DOScale(Vector3.one * 1f,0.6f).SetEase(Ease.OutSine).OnComplete(() => { labelCheckpoint.enabled = false; }));
    alphaSequence.AppendInterval(0.3f);
    alphaSequence.Append(labelCheckpoint.DOColor(labelCheckpoint.color.SetAlpha(0f),0.25f).SetEase(Ease.OutSine));
    posSequence.Append(labelCheckpoint.rectTransform.DOAnchorPos( Vector2.up * 400f,0.6f).SetEase(Ease.Linear));
    scaleSequence.SetAutoKill();
    alphaSequence.SetAutoKill();
    posSequence.SetAutoKill();
    scaleSequence.Play();
    alphaSequence.Play();
    posSequence.Play();
  }

  public void HideCheckpointLabel()
  {

  }
  #endregion

  #region level start/exit
  /// <summary>
  /// The level load runs over many frames, and touchActive stays false until it ends.
  /// </summary>
  public void StartLevel(int levelNumber,GameMode gameMode)
  {
    StartCoroutine(StartLevelCO(levelNumber,gameMode));
  }
  
  /// <summary>
  /// delay postpones the whole exit; openAfter is opened once the menu is back, in place of the
  /// low-lives dialog, ad and review prompt.
  /// </summary>
  public void ExitLevel(float delay = 0f, GenericDialog openAfter = null)
  {
    StartCoroutine(ExitCo(delay,openAfter));
  }

  /// <summary>
  /// Blocks input and slides the notifications out. Waits a few frames, fades to black over 0.3 s
  /// while the level list fades out, and polls until alpha reaches 0.99 before hiding menu widgets.
  /// It records total points and, in the normal modes, two data copies, sets the loading state and
  /// polls until the level loads. After three more frames it spawns with no fade time and switches
  /// to the game state.
  /// </summary>
  IEnumerator StartLevelCO(int levelNumber,GameMode gameMode)
  {
    touchActive = false;
    levelRestartCount = 0;
    buttonNotifications.SlideOut();
    yield return null;
    yield return null;
    yield return new WaitForSeconds(0.06f);
    yield return null;

    displayAllPoints.button.enabled = false;
    displayAllLives.button.enabled = false;
    displayAllWildcards.button.enabled = false;
    Audio.StopMusic(2.0f);
    FadeBlackScreen(1.0f,0.3f);
    scrollLevels.FadeOut(0.25f);
    while(blackScreen.color.a < 0.99f)
    {
      yield return null;
    }
    yield return null;
    topLine.gameObject.SetActive(false);
    background.gameObject.SetActive(false);
    buttonShop.gameObject.SetActive(false);
    buttonSound.gameObject.SetActive(false);
    buttonMusic.gameObject.SetActive(false);
    buttonHelp.gameObject.SetActive(false);
    buttonRestorePurchases.gameObject.SetActive(false);

    gameStartsCount = 0;
    onLevelStartTotalPoints = Economy.totalPoints;
    levelDataOnGameStart = null;
    levelDataOnLevelStart = null;
    tutorialDataOnGameStart = null;
    tutorialDataOnLevelStart = null;
    if(gameMode == GameMode.Normal || gameMode == GameMode.NormalWildcard)
    {
      levelDataOnGameStart = Economy.GetLevelData(levelNumber).Copy();
      levelDataOnLevelStart = Economy.GetLevelData(levelNumber).Copy();
    }
    ResetMenuAnimationsData();
    Globals.appState = AppState.loading;
    yield return null;
    // The name repeats as folder and file: level 3 in Normal mode gives
    // "LevelPrefabs/Level.03/Level.03", and other modes use the Tutorial prefix.
    string baseFolder = "LevelPrefabs";
    string levelName = "";
    if(gameMode == GameMode.Normal || gameMode == GameMode.NormalWildcard)
    {
      levelName = "Level." + levelNumber.ToString("00");
    } else {
      levelName = "Tutorial." + levelNumber.ToString("00");
    }
    string prefab = baseFolder + "/" + levelName + "/" + levelName;
      
    Game.currentGameMode = gameMode;
    Game.LoadLevel(prefab,levelNumber);
    while(Game.IsLevelLoading())
    {
      yield return null;
    }
    yield return null;
    yield return null;

    // The in-game spot for the points display; ExitCo moves it back to x 175.
    displayAllPoints.rectTransform.anchoredPosition = new Vector2(360,-80);
    buttonPause.gameObject.SetActive(true);
    buttonReset.gameObject.SetActive(true);

    if(gameMode == GameMode.Normal || gameMode == GameMode.NormalWildcard)
    {
      Economy.LevelData levelData = Economy.GetLevelData(levelNumber);
      displayGameTime.Show();
      if(levelData.currentPoints == EconomySettings.maxPointsForLevel)
      {
        displayGameBestTime.Show();
        displayGameBestTime.SetTime(levelData.record);
      } else {
        displayGamePoints.Show();
      }
      displayWildcardGame.gameObject.SetActive(Game.currentGameMode == GameMode.NormalWildcard);
    }

    Audio.StartMusic(MusicMode.game,2f);
    yield return null;
    yield return null;
    yield return null;

    Game.Respawn(false,0.0f);
    Globals.appState = AppState.game;

    touchActive = true;
  }
  
  /// <summary>
  /// Queues a points animation when total points grew since entry. Unless arenas are purchased, it
  /// also queues each arena from 1 to arenaCount whose threshold was crossed and rules out the ad.
  /// After fading to black and unloading, it rebuilds the menu, scrolls to the exited level's
  /// arena, fades in, plays the queued animations, saves and restarts the highlight. At most one of
  /// openAfter or the low-lives dialog follows, then possibly an ad, the rating dialog or the
  /// cross-promotion.
  /// </summary>
  IEnumerator ExitCo(float delay = 0f, GenericDialog openAfter = null)
  {
    if(delay > 0f)
    {
      yield return new WaitForSeconds(delay);
    }
    bool canAskForReview = false;
    bool canShowAd = true;

    touchActive = false;
    Globals.appState = AppState.loading;   
    Economy.RefreshHighestFinishedLevel();
    
    int exitLevelNumber = Game.currentLevelNumber;
    GameMode exitGameMode = Game.currentGameMode;
    int exitArena = 0;
    if(exitGameMode == GameMode.Normal || exitGameMode == GameMode.NormalWildcard)
    {
      // Other modes scroll to arena 0; a normal level 13 gives (13-1)/6+1 = 3.
      exitArena = (exitLevelNumber - 1) / 6 + 1;
    }

    if(onLevelStartTotalPoints < Economy.totalPoints)
    {
      canAskForReview = true;
      animatePointsLevelNumber = exitLevelNumber;
      Economy.LevelData levelDataNow = Economy.GetLevelData(exitLevelNumber);
      animatePointsTo = levelDataNow.currentPoints;
      animatePointsFrom = levelDataOnGameStart.currentPoints;

      if(!Economy.arenasPurchased)
      {
        for(int i = 1;i <= Globals.arenaCount;i++)
        {
          int unlockPoints = EconomySettings.GetUnlockPointsForArena(i);
          // An arena counts when its threshold is above the entry total and at or below the
          // current one. With entry 40 and now 55, a threshold of 50 counts and 40 does not.
          if (unlockPoints > onLevelStartTotalPoints && unlockPoints <= Economy.totalPoints)
          {
            canShowAd = false;
            animateUnlockArenas.Add(i);   
          }
        }
      }
    }

    HideInGameDarken();
    blackScreen.enabled = true;
    // Starts from the in-game darken's alpha, so the fade to black continues from what was on
    // screen.
    blackScreen.color = blackScreen.color.SetAlpha(outsideCloserInGame.image.color.a);

    FadeBlackScreen(1.0f,0.2f);
    Audio.StopMusic(2.0f);
    SyncDisplays(false);

    while(blackScreen.color.a < 0.99f)
    {
      yield return null;
    }
    yield return null;
    Game.Unpause(false);
    Game.UnloadLevel();
    yield return null;

    Globals.appState = AppState.menu;
    buttonPause.gameObject.SetActive(false);
    buttonReset.gameObject.SetActive(false);
    buttonMenu.gameObject.SetActive(false);
    displayGameTime.Hide();
    displayGamePoints.Hide();
    displayGameBestTime.Hide();
    displayWildcardGame.gameObject.SetActive(false);
    buttonSound.gameObject.SetActive(true);
    buttonMusic.gameObject.SetActive(true);
    UpdateImageButtonSound(buttonSound);
    UpdateImageButtonMusic(buttonMusic);
    buttonHelp.gameObject.SetActive(true);
    topLine.gameObject.SetActive(true);
    background.gameObject.SetActive(true);
    buttonShop.gameObject.SetActive(false);
    buttonRestorePurchases.gameObject.SetActive(true);
    displayAllLives.gameObject.SetActive(true);
    displayAllWildcards.gameObject.SetActive(true);
    displayAllPoints.gameObject.SetActive(true);

    displayAllPoints.button.enabled = true;
    displayAllLives.button.enabled = true;
    displayAllWildcards.button.enabled = true;

    displayAllPoints.rectTransform.anchoredPosition = new Vector2(175,-80);

    scrollLevels.scrollController.ScrollHorizontalToChild(scrollLevels.arenas[exitArena].rectTransform);

    if(exitGameMode == GameMode.Normal || exitGameMode == GameMode.NormalWildcard)
    {
      // Only levels with a record get their title put back at its initial spot. The points marker
      // turns on only when the entry copy had no record, which means a first finish during this
      // visit. The slot in the arena is the level minus six per earlier arena: level 8 gives
      // 8-1-(2-1)*6 = 1.
      if(Economy.GetLevelData(exitLevelNumber).record > 0f)
      {
        int arenaBehind = (exitLevelNumber - 1) / 6 + 1;
        Arena targetArena = scrollLevels.arenas[arenaBehind];
        targetArena.levelsTitle[exitLevelNumber - 1 - (arenaBehind - 1) * 6].rectTransform.anchoredPosition = targetArena.levelsTitleInitialPositions[exitLevelNumber - 1 - (arenaBehind - 1) * 6];
        if(levelDataOnGameStart.record == 0)
        {
          targetArena.levelsPoints[exitLevelNumber - 1 - (arenaBehind - 1) * 6].gameObject.SetActive(true);
        }
      }
    }

    displayAllLives.StopMinusOne();

    FadeBlackScreen(0.0f,0.25f);
    scrollLevels.FadeIn(0.4f);
    Audio.StartMusic(MusicMode.menu,2f);
    while(scrollLevels.alpha < 0.99f)
    {
      yield return null;
    }
    yield return new WaitForSeconds(0.1f);
    DoMenuAnimations();
    yield return null;
    while(isAnimating)
    {
      yield return null;
    }
    scrollLevels.UpdateAspect();
    SyncDisplays(true);
    float saveStartTime = Time.realtimeSinceStartup;
    Economy.Save();
    Debug.Log("Economy.Save took:" + (Time.realtimeSinceStartup - saveStartTime).ToString("f5"));
    scrollLevels.StartHighlightNextLevel();
    Economy.RefreshActiveNotifications();
    buttonNotifications.HideBadge();
    buttonNotifications.SlideIn();
    // openAfter takes priority over the low-lives dialog, and either one rules out the ad and the
    // review prompt.
    if (openAfter != null)
    {
      canShowAd = false;
      canAskForReview = false;
      OpenModalDialog(openAfter);
    }
    else if (!shownLowLivesDialog && currentModalDialogs.Count == 0 && Economy.lives <= EconomySettings.lowLivesAmount && Economy.lives > 0)
    {
      // The low-lives dialog needs lives between 1 and the threshold, an empty stack, and no
      // showing since lives last rose above the threshold.
      canShowAd = false;
      canAskForReview = false;
		  shownLowLivesDialog = true;
      yield return new WaitForSeconds(0.2f);
		  UserInterface.GetInstance().OpenModalDialog(UserInterface.GetInstance().dialogNoLivesNew);  
    }
    // The ad also needs more than 5 total points and a normal mode. Showing it cancels the review
    // prompt, waits 0.5 s and stops the music first.
    if (canShowAd && Economy.totalPoints > 5)
    {
      if(exitGameMode == GameMode.Normal || exitGameMode == GameMode.NormalWildcard)
      {
        if(Economy.CanShowAd(AdManager.AdLocationName.BackToMenu))
        {
          canAskForReview = false;
          yield return new WaitForSeconds(0.5f);
          Audio.StopMusic(2.0f);
          Economy.ShowAd(AdManager.AdLocationName.BackToMenu);
        }
      }
    }

    Game.UnloadResources();

    // update consent state just in case the input consent strings have changed
    GyroGDPR.UpdateConsent(null);

    yield return null;

    touchActive = true;
    // Asks for a rating only when this exit raised points, no follow-up cancelled it, there are at
    // least 60 points, and AskForRating allows it.
    if(canAskForReview && Economy.totalPoints >= 60)
    {
      if(AskForRating.CanAskForRating())
      {
        OpenModalDialog(dialogRateOurApp,false);
      }
    }
    // The cross-promotion opens on its schedule only when no dialog opened here, from the
    // threshold level on.
    if(currentModalDialogs.Count == 0 && Economy.GetHighestFinishedLevel(false) >= RemoteVariables.crossPromoThresholdLevel && DialogCrossPromo.WillShow())
    {
      OpenModalDialog(dialogCrossPromo);
    }
  }
  #endregion
}
