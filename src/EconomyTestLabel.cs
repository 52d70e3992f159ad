/*
 * Shows a debug readout in the Text on the same GameObject: each frame it rebuilds a header with
 * Economy.lives and the formatted prices of three lives packs, while its public methods pass
 * share, purchase and ad requests straight on to Economy.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class EconomyTestLabel : MonoBehaviour
{
	private Text text;
	private string header;

	private void Awake()
	{
		text = GetComponent<Text>();
	}

	// Use this for initialization
	IEnumerator Start()
	{
		Economy.PurchaseFinishedEvent += PuchaseFinished;

		yield return new WaitForSeconds(5);
	}

	private void Update()
	{
		UpdateHeader(0);
		UpdateLabel();
	}

	private void UpdateHeader(int livesDelta)
	{
		header = "Lives  = " + Economy.lives;
	}

	private void UpdateLabel()
	{
		// Text is null when no Text component sits on this GameObject, and then the label is left
		// untouched.
		if (text != null)
		{
			string s = header + "\n";

			s += Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.LivesPack1) + "\n";


			s += Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.LivesPack2) + "\n";



			s += Economy.GetFormattedPriceForProduct(IAPManager.ProductIdsInternal.LivesPack3) + "\n";

			text.text = s;
		}

	}

	public void PostToFB()
	{
		Debug.Log("FB available = " + Economy.isFacebookAvailable);
		Economy.Share(SocialManager.SharePlatform.Facebook, true, "");
	}

	public void PostToTwitter()
	{
		Economy.Share(SocialManager.SharePlatform.Twitter, true, "");
	}

	public void PostToOther()
	{
		Economy.Share(SocialManager.SharePlatform.Other, true, "");
	}
	public void BuyLives(int lives)
	{
		// The integer is cast to the product enum as it is, so it must be the enum's underlying
		// value, not a number of lives.
		Economy.PurchaseProduct((IAPManager.ProductIdsInternal)lives);
	}

	void PuchaseFinished(bool result)
	{
		Debug.Log("purchase finished " + result);
	}

	public void ShowInterstitialAd()
	{
		Economy.ShowAd(Teltavex.AdManager.AdLocationName.BackToMenu);
	}

	public void ShowRewardedAd()
	{
		if (Economy.isRewardedAdAvailable(Teltavex.AdManager.AdLocationName.LowLives))
		{
			Economy.ShowRewardedAd(Teltavex.AdManager.AdLocationName.LowLives);
		}
	}
}
