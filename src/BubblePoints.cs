/*
 * Shows a single offer to unlock arenas, filling its price from Economy and the bonus lives and
 * wildcards from EconomySettings each time it is enabled, then starting the purchase through
 * UserInterface when tapped. It subscribes to no events, so the values refresh only on enable.
 */
using UnityEngine;



using UnityEngine.UI;



public class BubblePoints : GenericDialog

{

	public Button buttonUnlockArenas;

	public Text textPriceUnlockArenas;

	public Text textBonusLivesUnlockArenas;

	public Text textBonusWildcardsUnlockArenas;



	void OnEnable()

	{

		if (Globals.appState == AppState.indexTest || Globals.appState == AppState.unknown)

			return;



		UpdateControls();



		CustomAnalytics.LogUIEvent("Menu", "Points");



		// Fire the event after everything else is done

		FireDialogEnabledEvent();

	}



	void UpdateControls()

	{

		buttonUnlockArenas.interactable = Economy.CanPurchase(IAPManager.ProductIdsInternal.Unlock);



		textPriceUnlockArenas.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.Unlock);

		textBonusLivesUnlockArenas.text = EconomySettings.livesBonusForUnlockPurchase.ToString();

		textBonusWildcardsUnlockArenas.text = EconomySettings.wildcardsBonusForUnlockPurchase.ToString();

	}



	public void OnButtonUnlock()

	{

		Audio.PlaySoundButton();

		CustomAnalytics.LogUIEvent("Menu", "Points - Unlock");



		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.Unlock);

	}

}
