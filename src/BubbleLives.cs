/*
 * Shows a lives purchase bubble with three packs, filling each pack's button state, quantity and
 * formatted price from Economy when it opens and again whenever the lives count changes. While
 * enabled it listens to Economy's lives and purchase events. The buy buttons hand their pack to
 * UserInterface.DoPurchase, and a successful purchase closes the modal dialog. In test or unknown
 * app states, enabling and disabling do nothing, so no handlers are attached or detached then.
 */
using UnityEngine;



using UnityEngine.UI;



public class BubbleLives : GenericDialog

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

		// OnDisable skips the same two states, so every subscription made here is matched by a
		// removal there.
		if (Globals.appState == AppState.indexTest || Globals.appState == AppState.unknown)

			return;



		UpdateBuy();



		Economy.LivesChangedEvent += OnLivesChanged;

		Economy.PurchaseFinishedEvent += OnPurchaseFinished;



		CustomAnalytics.LogUIEvent("Menu", "Lives");



		// Fire the event after everything else is done

		FireDialogEnabledEvent();

	}



	void OnDisable()

	{

		if (Globals.appState == AppState.indexTest || Globals.appState == AppState.unknown)

			return;



		Economy.LivesChangedEvent -= OnLivesChanged;

		Economy.PurchaseFinishedEvent -= OnPurchaseFinished;



		// Resyncs the shared displays once the bubble goes away, after its handlers are removed.
		UserInterface.GetInstance().SyncDisplays(true);

	}



	void OnLivesChanged(int deltaLives)

	{

		UpdateBuy();

	}



	void OnPurchaseFinished(bool succes)

	{

		// A failed purchase leaves the bubble open so another pack can be chosen.
		if (succes)

			UserInterface.GetInstance().CloseModalDialog(true);

	}



	void UpdateBuy()

	{

		// Only the first button is null-checked, so the other eight references must be assigned
		// whenever it is; if it is unassigned, the whole refresh is skipped.
		if (buttonBuy1 == null)

			return;



		// A pack's button stays clickable only while Economy reports that pack as purchasable, and
		// this is re-evaluated on every lives change.
		buttonBuy1.interactable = Economy.CanPurchase(IAPManager.ProductIdsInternal.LivesPack1);

		buttonBuy2.interactable = Economy.CanPurchase(IAPManager.ProductIdsInternal.LivesPack2);

		buttonBuy3.interactable = Economy.CanPurchase(IAPManager.ProductIdsInternal.LivesPack3);



		textQuantityBuy1.text = Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.LivesPack1).ToString();

		textQuantityBuy2.text = Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.LivesPack2).ToString();

		textQuantityBuy3.text = Economy.GetQuantityForProduct(IAPManager.ProductIdsInternal.LivesPack3).ToString();



		textPriceBuy1.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.LivesPack1);

		textPriceBuy2.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.LivesPack2);

		textPriceBuy3.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.LivesPack3);

	}



	public void OnButtonBuy1()

	{

		Audio.PlaySoundButton();

		CustomAnalytics.LogUIEvent("Menu", "Lives - Buy 1");



		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.LivesPack1);

	}



	public void OnButtonBuy2()

	{

		Audio.PlaySoundButton();

		CustomAnalytics.LogUIEvent("Menu", "Lives - Buy 2");



		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.LivesPack2);

	}



	public void OnButtonBuy3()

	{

		Audio.PlaySoundButton();

		CustomAnalytics.LogUIEvent("Menu", "Lives - Buy 3");



		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.LivesPack3);

	}



	public void OnButtonShop()

	{

		Audio.PlaySoundButton();

		CustomAnalytics.LogUIEvent("Menu", "Lives - Bubble to Shop");



		UserInterface.GetInstance().DoOpenShopWithSelectedTab(DialogShopWithTabs.ShopTabTypes.Lives, true);

	}

}
