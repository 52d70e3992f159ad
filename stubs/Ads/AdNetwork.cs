// Stand-in for the ad network's SDK (not here): it holds no ad until a test's own call loads one, and each ad shows once.
using System;

public static class AdNetwork
{
	private class Ad
	{
		public bool watchToEnd;
		public bool click;
	}

	private static Ad interstitial;
	private static Ad rewarded;

	public static void SetAdAvailable(bool rewardedAd, bool available, bool watchToEnd = true, bool click = false)
	{
		Ad ad = null;
		if (available)
		{
			ad = new Ad();
			ad.watchToEnd = watchToEnd;
			ad.click = click;
		}
		if (rewardedAd)
		{
			rewarded = ad;
		}
		else
		{
			interstitial = ad;
		}
	}

	public static bool IsLoaded(bool rewardedAd)
	{
		return (rewardedAd ? rewarded : interstitial) != null;
	}

	// Calls back at once with shown, watched to the end (rewarded ads only) and clicked.
	public static void Show(bool rewardedAd, Action<bool, bool, bool> onClosed)
	{
		Ad ad = rewardedAd ? rewarded : interstitial;
		SetAdAvailable(rewardedAd, false);
		onClosed(ad != null, ad != null && rewardedAd && ad.watchToEnd, ad != null && ad.click);
	}
}
