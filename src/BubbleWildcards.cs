/*
 * Shows a wildcard purchase bubble with three packs, filling each pack's button state, quantity
 * and formatted price from Economy when it opens and again whenever the wildcard count changes.
 * While enabled it listens to Economy's wildcard and purchase events. The buy buttons hand their
 * pack to UserInterface.DoPurchase, and a successful purchase closes the modal dialog, while the
 * shop button opens the shop on its wildcards tab.
 */
using UnityEngine;



using UnityEngine.UI;



public class BubbleWildcards : GenericDialog

{

	public Button buttonBuy1;

	public Button buttonBuy2;

	public Button buttonBuy3;

	public Text textQuantityBuy1;

	public Text textQuantityBuy2;

	public Text textQuantityBuy3;

	public Text textPriceBuy1;

	public Text textPriceBuy2;

	public Text textPriceBuy3;



	void OnEnable()

	{

		// Test and unknown app states skip both the setup here and the teardown in OnDisable,
		// keeping every event subscription matched by a removal.
		if (Globals.appState == AppState.indexTest || Globals.appState == AppState.unknown)

			return;



		UpdateBuy();



		Economy.WildcardsChangedEvent += OnWildcardsChanged;

		Economy.PurchaseFinishedEvent += OnPurchaseFinished;

		CustomAnalytics.LogUIEvent("Menu", "Wildcards");



		// Fire the event after everything else is done

		FireDialogEnabledEvent();

	}



	void OnDisable()

	{

		if (Globals.appState == AppState.indexTest || Globals.appState == AppState.unknown)

			return;



		Economy.WildcardsChangedEvent -= OnWildcardsChanged;

		Economy.PurchaseFinishedEvent -= OnPurchaseFinished;

	}



	/// <summary>
	/// The delta is ignored; any change redraws all three packs.
	/// </summary>
	void OnWildcardsChanged(int deltaWildcards)

	{

		UpdateBuy();

	}



	void OnPurchaseFinished(bool succes)

	{

		if (succes)

			UserInterface.GetInstance().CloseModalDialog(true);

	}



	void UpdateBuy()

	{

		// Only the first button is null-checked, so the other eight references must be assigned
		// whenever it is.
		if (buttonBuy1 == null)

			return;



		// Buttons stay clickable only for packs that Economy reports as purchasable, and this is
		// re-evaluated on every wildcard change.
		buttonBuy1.interactable = Economy.CanPurchase(IAPManager.ProductIdsInternal.WildcardsPack1);

		buttonBuy2.interactable = Economy.CanPurchase(IAPManager.ProductIdsInternal.WildcardsPack2);

		buttonBuy3.interactable = Economy.CanPurchase(IAPManager.ProductIdsInternal.WildcardsPack3);



		textQuantityBuy1.text = Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.WildcardsPack1).ToString();

		textQuantityBuy2.text = Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.WildcardsPack2).ToString();

		textQuantityBuy3.text = Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.WildcardsPack3).ToString();



		textPriceBuy1.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.WildcardsPack1);

		textPriceBuy2.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.WildcardsPack2);

		textPriceBuy3.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.WildcardsPack3);

	}



	public void OnButtonBuy1()

	{

		Audio.PlaySoundButton();

		CustomAnalytics.LogUIEvent("Menu", "Wildcards - Buy 1");



		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.WildcardsPack1);

	}



	public void OnButtonBuy2()

	{

		Audio.PlaySoundButton();

		CustomAnalytics.LogUIEvent("Menu", "Wildcards - Buy 2");



		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.WildcardsPack2);

	}



	public void OnButtonBuy3()

	{

		Audio.PlaySoundButton();

		CustomAnalytics.LogUIEvent("Menu", "Wildcards - Buy 3");



		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.WildcardsPack3);

	}



	public void OnButtonShop()

	{

		Audio.PlaySoundButton();

		CustomAnalytics.LogUIEvent("Menu", "Wildcards - Bubble to Shop");



		UserInterface.GetInstance().DoOpenShopWithSelectedTab(DialogShopWithTabs.ShopTabTypes.Wildcards, true);

	}

}
