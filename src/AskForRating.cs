using UnityEngine;
using System;

// The rate-our-app prompt's throttle, kept in PlayerPrefs: it is offered at most maxTimesShown
// times, daysBetween days apart, and never again once the player rated or said no.
public static class AskForRating
{
	private const string dontAskPPKey = "rateDontAskAgain";
	private const string timesShownPPKey = "rateTimesShown";
	private const string lastShownPPKey = "rateLastShown";

	public static int maxTimesShown = 3;
	public static double daysBetween = 3.0;

	public static bool CanAskForRating()
	{
		if (UserPrefs.getBool(dontAskPPKey))
			return false;
		int timesShown = UserPrefs.getInt(timesShownPPKey, 0);
		if (timesShown >= maxTimesShown)
			return false;
		if (timesShown == 0)
			return true;
		return DateTime.Now - UserPrefs.getDate(lastShownPPKey) >= TimeSpan.FromDays(daysBetween);
	}

	public static void DidShowDialogNow()
	{
		UserPrefs.setInt(timesShownPPKey, UserPrefs.getInt(timesShownPPKey, 0) + 1);
		UserPrefs.setDate(lastShownPPKey, DateTime.Now);
		UserPrefs.Save();
	}

	// Opens the store page; a player who went to rate is not asked again.
	public static void RateApp()
	{
		Application.OpenURL("market://details?id=" + Application.identifier);
		SetDontAksMeAgain();
	}

	public static void SetDontAksMeAgain()
	{
		UserPrefs.setBool(dontAskPPKey, true);
		UserPrefs.Save();
	}
}
