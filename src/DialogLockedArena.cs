/*
 * Shows what it takes to unlock an arena and offers an unlock purchase. The layout depends on
 * whether the special-discount fields are assigned. The discount layout shows the discounted
 * price, the percentage off and a countdown refreshed each second by a coroutine. The normal
 * layout shows the regular price and the bonus lives. A successful purchase closes the dialog.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DialogLockedArena : GenericDialog
{
	public int arenaNumber;

	public Text textPointsNeeded;

	public Button buttonUnlockArenas;

	public Text textPriceUnlockArenas;

	public Text textPercentOffSpecial;

	public Text textPriceUnlockArenasSpecial;

	public Text textBonusLivesUnlockArenas;

	public Text textOfferCountdown;

	/// <summary>
	/// One enumerator is created in Start and then started on enable and stopped on disable, so it
	/// continues its loop instead of starting a new one.
	/// </summary>
	private IEnumerator countdown;

	public override void Start()
	{
		base.Start();
		countdown = UpdateCountdown();
	}

	private void OnEnable()
	{
		if (Globals.appState != AppState.boot && Globals.appState != AppState.unknown)
		{
			UpdateControls();
			Economy.PurchaseFinishedEvent += OnPurchaseFinished;
			GenericDialog.FireDialogEnabledEvent();
			// This check uses the special price label, while UpdateControls checks the countdown
			// label, so both must be assigned together or both left empty.
			if (textPriceUnlockArenasSpecial != null)
			{
				CustomAnalytics.LogUIEvent("Menu", "Locked Arena Special Discount");
				StartCoroutine(countdown);
			}
			else
			{
				CustomAnalytics.LogUIEvent("Menu", "Locked Arena");
			}
		}
	}

	private void OnDisable()
	{
		if (Globals.appState != AppState.boot && Globals.appState != AppState.unknown)
		{
			Economy.PurchaseFinishedEvent -= OnPurchaseFinished;
			if (textPriceUnlockArenasSpecial != null)
			{
				StopCoroutine(countdown);
			}
		}
	}

	private void OnPurchaseFinished(bool succes)
	{
		if (succes)
		{
			// The dialog closes first, and then the labels and the button state are refreshed.
			UserInterface.GetInstance().CloseModalDialog(true);
			UpdateControls();
		}
	}

	private void UpdateControls()
	{
		textPointsNeeded.text = EconomySettings.GetUnlockPointsForArena(arenaNumber).ToString();
		// The button is greyed out whenever Economy reports the unlock can't be bought.
		buttonUnlockArenas.interactable = Economy.CanPurchase(IAPManager.ProductIdsInternal.Unlock);
		if (textOfferCountdown != null)
		{
			textOfferCountdown.text = "Available " + Economy.SpecialOfferTimeLeft();
			textPriceUnlockArenasSpecial.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.UnlockSpecialDiscount);
			// The special price as a percentage of the normal price, rounded up, taken from 100.
			// Example: 1.99 / 4.99 gives 39.9, rounded to 40, shown as 60% OFF.
			int percentOff = 100 - Mathf.CeilToInt(Economy.GetPriceForProduct(IAPManager.ProductIdsInternal.UnlockSpecialDiscount) / Economy.GetPriceForProduct(IAPManager.ProductIdsInternal.Unlock) * 100f);
			textPercentOffSpecial.text = percentOff + "% OFF";
		}
		else
		{
			textBonusLivesUnlockArenas.text = EconomySettings.livesBonusForUnlockPurchase.ToString();
			textPriceUnlockArenas.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.Unlock);
		}
	}

	public void OnButtonUnlock()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Menu", "Locked Arena - Unlock");
		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.Unlock);
	}

	public void OnButtonUnlockSpecial()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Menu", "Locked Arena - Unlock Special Discount");
		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIdsInternal.UnlockSpecialDiscount);
	}

	/// <summary>
	/// Waits one second before each refresh, so the value set in UpdateControls shows for the first
	/// second.
	/// </summary>
	private IEnumerator UpdateCountdown()
	{
		while (true)
		{
			yield return new WaitForSeconds(1f);
			textOfferCountdown.text = "剩余时间 " + Economy.SpecialOfferTimeLeft();
		}
	}
}
