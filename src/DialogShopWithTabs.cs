/*
 * In-app shop with Lives, Wildcards, Unlock and Special tabs. It fills prices, quantities, bonus
 * percentages and button states from Economy and sends every purchase through
 * UserInterface.DoPurchase. On enable it records whether it opened in a level or in the menu, and
 * that location prefixes each analytics event. It also dims the game when opened in a level,
 * subscribes to the lives, wildcards and purchase events, each of which refreshes the controls,
 * and starts on the Lives tab. Closing in a Normal-mode level with no lives left hands over to the
 * no-lives dialog and keeps the overlay, by clearing hideInGameDarknenOnNextDisable for one
 * OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogShopWithTabs : GenericDialog
{
    #region Init and deinit =================================================================

	/// <summary>
	/// Analytics location prefix, overwritten on each enable with "Game" or "Menu" from the app
	/// state.
	/// </summary>
	public string panelLocationForAnalyticsEvent = "Menu";
	/// <summary>
	/// Read once by OnDisable, which hides the overlay when it is true and then sets it back to
	/// true, so a false set in CloseDialog affects only the next disable.
	/// </summary>
	public bool hideInGameDarknenOnNextDisable = true;

	/// <summary>
	/// The numeric values are the indices OnTabButton receives, so button indices 0 to 3 select
	/// these tabs in this order.
	/// </summary>
	public enum ShopTabTypes
	{
		Lives = 0,
		Wildcards = 1,
		Unlock = 2,
		Special = 3,
	}

	/// <summary>
	/// Panels that SwitchTab turns off together before it activates the chosen one.
	/// </summary>
	public GameObject TabLives;
	public GameObject TabWildcards;
	public GameObject TabUnlock;
	public GameObject TabSpecial;

	/// <summary>
	/// Only three toggles exist, so for the Special tab SwitchTab clears all of them.
	/// </summary>
	public Toggle TabLivesToggle;
	public Toggle TabWildcardsToggle;
	public Toggle TabUnlockToggle;

	[Space()]
	public Button buttonUnlockArenas;
	public Text textPriceUnlockArenas;
	public Text textBonusLivesUnlockArenas;
	public Button buttonRemoveAds;
	public Text textPriceRemoveAds;
	public Text textBonusLivesRemoveAds;
	public Button buttonUnlockAndRemove;
	public Text textPriceUnlockAndRemove;
	public Text textBonusLivesUnlockPlusRemove;
	public Text textBonusLivesUnlockAndRemove;

	[Space()]
	public Button buttonBuyLives1;
	public Button buttonBuyLives2;
	public Button buttonBuyLives3;
	public Text textQuantityBuyLives1;
	public Text textQuantityBuyLives2;
	public Text bonusBuyLives2;
	public Text textQuantityBuyLives3;
	public Text bonusBuyLives3;
	public Text textPriceBuyLives1;
	public Text textPriceBuyLives2;
	public Text textPriceBuyLives3;

	[Space()]
	public Button buttonBuyWildcards1;
	public Button buttonBuyWildcards2;
	public Button buttonBuyWildcards3;
	public Text textQuantityBuyWildcards1;
	public Text textQuantityBuyWildcards2;
	public Text bonusBuyWildcards2;
	public Text textQuantityBuyWildcards3;
	public Text bonusBuyWildcards3;
	public Text textPriceBuyWildcards1;
	public Text textPriceBuyWildcards2;
	public Text textPriceBuyWildcards3;

	private IAPManager.ProductIdsInternal purchaseProductType;


    void OnEnable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown)
            return;

		// Only the game state dims the screen; every other state is treated as the menu for
		// analytics.
		if (Globals.appState == AppState.game)
		{
			// Unlike the pause dialog, no callback is given to the overlay here.
			UserInterface.GetInstance().ShowInGameDarken(null, 0.5f);
			panelLocationForAnalyticsEvent = "Game";
		}
		else
		{
			panelLocationForAnalyticsEvent = "Menu";
		}

        // Controls are filled before the events are subscribed, so the first view shows Economy as
        // it stands when the shop opens.
        UpdateControls();
        Economy.LivesChangedEvent += OnLivesChanged;
        Economy.WildcardsChangedEvent += OnWildcardsChanged;
        Economy.PurchaseFinishedEvent += OnPurchaseFinished;

		GenericDialog.FireDialogEnabledEvent();

		CustomAnalytics.LogUIEvent(panelLocationForAnalyticsEvent, "Cart");

		// The shop always reopens on the Lives tab, whatever tab was shown last time.
		SwitchTab (ShopTabTypes.Lives);
    }

	/// <summary>
	/// Only two cases act: a level in Normal mode, and the menu. In any other combination, such as
	/// a level in NormalWildcard mode, the call does nothing.
	/// </summary>
	public void CloseDialog()
	{
		if (Globals.appState == AppState.game && Game.currentGameMode == GameMode.Normal)
		{
            // Lives above zero here usually follow a purchase, which is why this path logs a
            // close-after-purchase event.
            if  (Economy.lives > 0)
            {
				CustomAnalytics.LogUIEvent(panelLocationForAnalyticsEvent, "Close Shop After Purchase");

				hideInGameDarknenOnNextDisable = true;

				FadeOut(true);
			}
			else
			{
				// Keeps the overlay up through this dialog's disable so the no-lives dialog, faded
				// in right after, opens over the same dimmed game.
				hideInGameDarknenOnNextDisable = false;

				FadeOut(true);

				UserInterface.GetInstance().dialogNoLivesNew.FadeIn(true, 0.08f);
			}
		}
		else
		if (Globals.appState == AppState.menu)
		{
			// In the menu the shop closes through the modal dialog handling rather than fading
			// itself out.
			hideInGameDarknenOnNextDisable = true;
			UserInterface.GetInstance().CloseModalDialog();
		}
	}

    void OnDisable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown)
            return;

		// Skipped once after a hand-off to the no-lives dialog.
		if (hideInGameDarknenOnNextDisable)
			UserInterface.GetInstance().HideInGameDarken();
		hideInGameDarknenOnNextDisable = true;

        // Removes the three handlers added in OnEnable, so the static events keep no reference to
        // a closed shop.
        Economy.LivesChangedEvent -= OnLivesChanged;
        Economy.WildcardsChangedEvent -= OnWildcardsChanged;
        Economy.PurchaseFinishedEvent -= OnPurchaseFinished;
    }
    #endregion

    #region Events listeners ================================================================

    void OnLivesChanged(int deltaLives)
    {
        // In a level, any lives change that leaves the total above zero calls FinishRespawn and
        // closes the shop. In the menu, or with zero lives, only the controls are refreshed.
        if (Globals.appState == AppState.game && Economy.lives > 0)
        {
        	UserInterface.GetInstance().FinishRespawn();
			FadeOut(true);
        }
        // Runs even after FadeOut starts, so labels stay current if the shop is still visible
        // during the fade.
        UpdateControls();
    }

    void OnWildcardsChanged(int deltaWildcards)
    {
        UpdateControls();
    }

    /// <summary>
    /// The success flag is ignored; a failed purchase refreshes the controls the same way.
    /// </summary>
    void OnPurchaseFinished(bool succes)
    {
        UpdateControls();
    }
    #endregion

    #region Data update  ====================================================================

    void UpdateControls()
    {
        // Each button is interactable only while Economy.CanPurchase allows its product. Every
        // price string goes through PriceToRichText before display.
        buttonUnlockArenas.interactable = Economy.CanPurchase(IAPManager.ProductIdsInternal.Unlock);
        textPriceUnlockArenas.text = PriceToRichText(Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.Unlock));
        textBonusLivesUnlockArenas.text = EconomySettings.livesBonusForUnlockPurchase.ToString();

        buttonRemoveAds.interactable = Economy.CanPurchase(IAPManager.ProductIdsInternal.RemoveAds);
        textPriceRemoveAds.text = PriceToRichText(Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.RemoveAds));
        textBonusLivesRemoveAds.text = EconomySettings.livesBonusForRemoveAdPurchase.ToString();

        // The bundle needs the bundle itself and both single products to be purchasable, so if
        // either single product cannot be bought, the bundle button is disabled too.
        buttonUnlockAndRemove.interactable = Economy.CanPurchase(IAPManager.ProductIdsInternal.UnlockAndRemoveAds)
                                                && Economy.CanPurchase(IAPManager.ProductIdsInternal.Unlock)
                                                && Economy.CanPurchase(IAPManager.ProductIdsInternal.RemoveAds);
        textPriceUnlockAndRemove.text = PriceToRichText(Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.UnlockAndRemoveAds));
        // Shows the sum of the two single bonuses beside the bundle's own bonus: single bonuses of
        // 5 and 10 show 15.
        textBonusLivesUnlockPlusRemove.text = (EconomySettings.livesBonusForRemoveAdPurchase + EconomySettings.livesBonusForUnlockPurchase).ToString();
        textBonusLivesUnlockAndRemove.text = EconomySettings.livesBonusForUnlockAndRemovePurchase.ToString();

        // Percentages are computed only when pack 1 has a positive price, which keeps
        // pricePerLive1 from being zero in the divisions below. Otherwise the bonus labels keep
        // their previous text.
        if (Economy.GetPriceForProduct(IAPManager.ProductIdsInternal.LivesPack1) > 0)
        {
            float pricePerLive1 = Economy.GetPriceForProduct(IAPManager.ProductIdsInternal.LivesPack1) / Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.LivesPack1);
            float pricePerLive2 = Economy.GetPriceForProduct(IAPManager.ProductIdsInternal.LivesPack2) / Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.LivesPack2);
            float pricePerLive3 = Economy.GetPriceForProduct(IAPManager.ProductIdsInternal.LivesPack3) / Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.LivesPack3);
            // Each bonus is the per-life saving against pack 1, rounded. For example, pack 1 at 10
            // for 5 lives costs 2 each and pack 2 at 15 for 15 lives costs 1 each, so 1 - 1/2 =
            // 0.5 shows "Bonus 50%".
            bonusBuyLives2.text = "Bonus " + Mathf.RoundToInt((1 - pricePerLive2 / pricePerLive1) * 100).ToString() + "%";
            bonusBuyLives3.text = "Bonus " + Mathf.RoundToInt((1 - pricePerLive3 / pricePerLive1) * 100).ToString() + "%";
        }
        buttonBuyLives1.interactable = Economy.CanPurchase(IAPManager.ProductIdsInternal.LivesPack1);
        buttonBuyLives2.interactable = Economy.CanPurchase(IAPManager.ProductIdsInternal.LivesPack2);
        buttonBuyLives3.interactable = Economy.CanPurchase(IAPManager.ProductIdsInternal.LivesPack3);

        textQuantityBuyLives1.text = Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.LivesPack1).ToString();
        textQuantityBuyLives2.text = Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.LivesPack2).ToString();
        textQuantityBuyLives3.text = Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.LivesPack3).ToString();
        textPriceBuyLives1.text = PriceToRichText(Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.LivesPack1));
        textPriceBuyLives2.text = PriceToRichText(Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.LivesPack2));
        textPriceBuyLives3.text = PriceToRichText(Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.LivesPack3));

        // The same per-unit comparison against pack 1, with the same price guard, applied to the
        // wildcard packs.
        if (Economy.GetPriceForProduct(IAPManager.ProductIdsInternal.WildcardsPack1) > 0)
        {
            float pricePerWildcard1 = Economy.GetPriceForProduct(IAPManager.ProductIdsInternal.WildcardsPack1) / Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.WildcardsPack1);
            float pricePerWildcard2 = Economy.GetPriceForProduct(IAPManager.ProductIdsInternal.WildcardsPack2) / Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.WildcardsPack2);
            float pricePerWildcard3 = Economy.GetPriceForProduct(IAPManager.ProductIdsInternal.WildcardsPack3) / Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.WildcardsPack3);
            bonusBuyWildcards2.text = "Bonus " + Mathf.RoundToInt((1 - pricePerWildcard2 / pricePerWildcard1) * 100).ToString() + "%";
            bonusBuyWildcards3.text = "Bonus " + Mathf.RoundToInt((1 - pricePerWildcard3 / pricePerWildcard1) * 100).ToString() + "%";
        }
        buttonBuyWildcards1.interactable = Economy.CanPurchase(IAPManager.ProductIdsInternal.WildcardsPack1);
        buttonBuyWildcards2.interactable = Economy.CanPurchase(IAPManager.ProductIdsInternal.WildcardsPack2);
        buttonBuyWildcards3.interactable = Economy.CanPurchase(IAPManager.ProductIdsInternal.WildcardsPack3);
        textQuantityBuyWildcards1.text = Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.WildcardsPack1).ToString();
        textQuantityBuyWildcards2.text = Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.WildcardsPack2).ToString();
        textQuantityBuyWildcards3.text = Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.WildcardsPack3).ToString();
        textPriceBuyWildcards1.text = PriceToRichText(Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.WildcardsPack1));
        textPriceBuyWildcards2.text = PriceToRichText(Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.WildcardsPack2));
        textPriceBuyWildcards3.text = PriceToRichText(Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.WildcardsPack3));
    }

	#endregion

	#region Actions =========================================================================

	/// <summary>
	/// Each purchase handler plays the click, logs a "Cart - ..." event under the current location
	/// and passes a single product id to UserInterface.DoPurchase. The shop refreshes when Economy
	/// raises its lives, wildcards or purchase events.
	/// </summary>
	public void OnButtonUnlock()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent(panelLocationForAnalyticsEvent, "Cart - Unlock All");

		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.Unlock);
	}

	public void OnButtonAds()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent(panelLocationForAnalyticsEvent, "Cart - Remove Ads");

		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.RemoveAds);
	}

	public void OnButtonUnlockAndRemoveAds()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent(panelLocationForAnalyticsEvent, "Cart - Unlock and Remove Ads");

		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.UnlockAndRemoveAds);
	}

	public void OnButtonLives1()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent(panelLocationForAnalyticsEvent, "Cart - Lives 1");

		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.LivesPack1);
	}

	public void OnButtonLives2()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent(panelLocationForAnalyticsEvent, "Cart - Lives 2");

		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.LivesPack2);
	}

	public void OnButtonLives3()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent(panelLocationForAnalyticsEvent, "Cart - Lives 3");

		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.LivesPack3);
	}

	public void OnButtonWildcard1()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent(panelLocationForAnalyticsEvent, "Cart - Wildcards 1");

		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.WildcardsPack1);
	}

	public void OnButtonWildcard2()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent(panelLocationForAnalyticsEvent, "Cart - Wildcards 2");

		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.WildcardsPack2);
	}

	public void OnButtonWildcard3()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent(panelLocationForAnalyticsEvent, "Cart - Wildcards 3");

		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.WildcardsPack3);
	}

	#endregion

	#region Tabs events ====================================================================

	/// <summary>
	/// All four panels are hidden first, then the chosen tab's panel is shown and its toggle set on
	/// while the other toggles are cleared.
	/// </summary>
	public void SwitchTab(ShopTabTypes tabType = ShopTabTypes.Lives)
	{
		TabLives.SetActive (false);
		TabWildcards.SetActive (false);
		TabUnlock.SetActive (false);
		TabSpecial.SetActive (false);

		switch (tabType)
        {
            case ShopTabTypes.Lives:
				TabLivesToggle.isOn = true;
				TabWildcardsToggle.isOn = false;
				TabUnlockToggle.isOn = false;
				TabLives.SetActive (true);
                break;
            case ShopTabTypes.Wildcards:  
				TabLivesToggle.isOn = false;
				TabWildcardsToggle.isOn = true;
				TabUnlockToggle.isOn = false;
				TabWildcards.SetActive (true);
                break;
            case ShopTabTypes.Unlock:  
				TabLivesToggle.isOn = false;
				TabWildcardsToggle.isOn = false;
				TabUnlockToggle.isOn = true;
				TabUnlock.SetActive (true);
				break;
			case ShopTabTypes.Special:  
				TabLivesToggle.isOn = false;
				TabWildcardsToggle.isOn = false;
				TabUnlockToggle.isOn = false;

				break;
        }
    }

	public void OnTabButton(int buttonIndex)
    {
		// An index outside 0 to 3 matches no switch case, so all panels stay hidden, and the
		// enum's ToString gives the bare number in the logged event.
		ShopTabTypes buttonType = (ShopTabTypes)buttonIndex;
		SwitchTab ((ShopTabTypes)buttonIndex);

		CustomAnalytics.LogUIEvent(panelLocationForAnalyticsEvent, "Cart:Tab " + buttonType.ToString());
    }
    #endregion

	#region Localization ====================================================================

	/// <summary>
	/// Splits a formatted price on spaces. With exactly two parts, the second part is wrapped in a
	/// Unity rich-text size tag, so "0,99 €" becomes "0,99 &lt;size=45&gt;€&lt;/size&gt;". A price
	/// with no space, or with more than one, is returned unchanged.
	/// </summary>
	public static string PriceToRichText(string priceWithCurrency)
	{
		string richString;

		string[] splitedString = priceWithCurrency.Split(new char[] {' '});
		if (splitedString.Length == 2)
		{
			richString = splitedString[0] + " <size=45>" + splitedString[1] + "</size>";
		}
		else
		{
			richString = priceWithCurrency;
		}

		return richString;
	}
	#endregion
}
