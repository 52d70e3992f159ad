/*
 * Turns gameplay, ad and purchase figures into named analytics events, each carrying a fresh
 * string-keyed dictionary. Counts and ratios are first bucketed into zero-padded or fixed-decimal
 * strings by GetRoundedValues and GetFloatRoundedValues, using the shared static rounding tables.
 * Init caches the two controller singletons and must run before any method that calls them
 * directly. Events then go either straight to analyticsController or through LogEvent, which skips
 * them while that controller is null. LogFinishTime also reports a level-finish progression to the
 * second controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class CustomAnalytics
{
	/// <summary>
	/// Maps a count to a bucketed, zero-padded string. Each Vector2 is (upper bound x, step y), and
	/// the entries must be in ascending x. Values at or above the last x clamp to that x; values
	/// below the first x round to multiples of the first step. Zero is padded too, as
	/// "000000" for the default length. Any exception yields an empty string.
	/// </summary>
	static public string GetRoundedValues(int value, Vector2[] roundingValues, int stringLength = 6)
	{
		try
		{
			// A zero value skips all bucketing and falls to the final return, so a zero is still
			// padded.
			if (value != 0)
			{
				if (roundingValues == null || roundingValues.Length == 0)
					return value.ToString("D" + stringLength);

				float calculatedValue;
				int roundedValue;
				int i = roundingValues.Length - 1;
				// The top bucket clamps: with the checkpoint table {(15,1),(50,5),(100,25)}, a
				// value of 250 returns "000100".
				if (value >= roundingValues[i].x)
					return ((int)roundingValues[i].x).ToString("D" + stringLength);

				// A single-entry table rounds every value below its x with its one step. Values
				// below the first x, including negatives, use the first step; the "D" format then
				// puts a minus sign before the padded digits.
				if (roundingValues.Length == 1 || value < roundingValues[0].x)
				{
					calculatedValue = value;
					calculatedValue /= roundingValues[0].y;

					roundedValue = Mathf.RoundToInt(calculatedValue) * (int)roundingValues[0].y;
					return roundedValue.ToString("D" + stringLength);
				}

				// Walks the table from the top down and rounds to the step of the upper bound i+1,
				// counting back from that bound. With the checkpoint table, 37 lies between 15 and
				// 50: (37-50)/5 = -2.6 rounds to -3, so the result is 50-15 = 35, giving "000035".
				for (i = roundingValues.Length - 2; i >= 0; i--)
				{
					// Both comparisons are strict, so a value exactly equal to an inner x, such as
					// 15 here, matches no bucket. It reaches the final return unrounded.
					if (value > roundingValues[i].x && value < roundingValues[i + 1].x)
					{
						// Mathf.RoundToInt rounds halves to the even integer, so a quotient of
						// -2.5 becomes -2, not -3.
						calculatedValue = value - roundingValues[i + 1].x;
						calculatedValue /= roundingValues[i + 1].y;

						roundedValue = (int)roundingValues[i + 1].x + Mathf.RoundToInt(calculatedValue) * (int)roundingValues[i + 1].y;
						return roundedValue.ToString("D" + stringLength);
					}
				}
			}

			return value.ToString("D" + stringLength);
		}
		catch (Exception e)
		{
			Debug.Log("GetRoundedValues failed for '" + value + "' : " + e.Message);
			return "";
		}
	}

	/// <summary>
	/// Float counterpart of GetRoundedValues with the same bucket rules, formatted with "F" and a
	/// decimal count. The step stays a float, so fractional steps such as 0.1 work here.
	/// </summary>
	static public string GetFloatRoundedValues(float value, Vector2[] roundingValues, int decimalPoints = 1)
	{
		try
		{
			if (value != 0)
			{
				if (roundingValues == null || roundingValues.Length == 0)
					return value.ToString("F" + decimalPoints);

				float calculatedValue;
				float roundedValue;
				int i = roundingValues.Length - 1;
				// With the ratio table {(2,0.1),(4,0.5)}, the 100 used for "nothing spent" clamps
				// to "4.0".
				if (value >= roundingValues[i].x)
					return roundingValues[i].x.ToString("F" + decimalPoints);

				if (roundingValues.Length == 1 || value < roundingValues[0].x)
				{
					// Below the first bound, 1.37 / 0.1 = 13.7 rounds to 14, and 14 * 0.1 gives
					// "1.4".
					calculatedValue = value / roundingValues[0].y;

					roundedValue = Mathf.RoundToInt(calculatedValue) * roundingValues[0].y;
					return roundedValue.ToString("F" + decimalPoints);
				}

				for (i = roundingValues.Length - 2; i >= 0; i--)
				{
					if (value > roundingValues[i].x && value < roundingValues[i + 1].x)
					{
						// Between bounds, 3.1 gives (3.1-4)/0.5 = -1.8, which rounds to -2, so the
						// result is 4 - 1.0 = "3.0".
						calculatedValue = value - roundingValues[i + 1].x;
						calculatedValue /= roundingValues[i + 1].y;

						roundedValue = roundingValues[i + 1].x + Mathf.RoundToInt(calculatedValue) * roundingValues[i + 1].y;
						return roundedValue.ToString("F" + decimalPoints);
					}
				}
			}

			return value.ToString("F" + decimalPoints);
		}
		catch (Exception e)
		{
			Debug.Log(e.Message);
			return "";
		}
	}

	/// <summary>
	/// Each table is (upper bound x, step y) in ascending x, as GetRoundedValues and
	/// GetFloatRoundedValues expect. The arrays are public, static and mutable, so a change made
	/// anywhere affects every later call that uses them.
	/// </summary>
	public static Vector2[] roundingValues_LivesSpentBetweenCheckpoints = new Vector2[3] {
		new Vector2(15, 1), new Vector2(50, 5), new Vector2(100, 25)
	};

	public static Vector2[] roundingValues_PointsEarnedByAttempts = new Vector2[3] {
		new Vector2(30, 1), new Vector2(100, 5), new Vector2(1000, 25)
	};

	public static Vector2[] roundingValues_LivesSpentToLevel = new Vector2[5] {
		new Vector2(50, 1), new Vector2(500, 5), new Vector2(5000, 50), new Vector2(50000, 250), new Vector2(100000, 1000)
	};

	public static Vector2[] roundingValues_LivesPurchasedToLevel = new Vector2[3] {
		new Vector2(1000, 5), new Vector2(10000, 50), new Vector2(50000, 500)
	};

	public static Vector2[] roundingValues_LivesRewardedToLevel = new Vector2[3] {
		new Vector2(500, 5), new Vector2(10000, 50), new Vector2(100000, 500)
	};

	public static Vector2[] roundingValues_WildcardsSpentToLevel = new Vector2[3] {
		new Vector2(100, 1), new Vector2(1000, 5), new Vector2(10000, 50)
	};

	public static Vector2[] roundingValues_TotalLives = new Vector2[3] {
		new Vector2(100, 10), new Vector2(500, 50), new Vector2(2500, 250)
	};

	public static Vector2[] roundingValues_LivesRewardedSpentRatio = new Vector2[2] {
		new Vector2(2, 0.1f), new Vector2(4, 0.5f)
	};

	public static Vector2[] roundingValues_LivesPurchases = new Vector2[2] {
		new Vector2(10, 1), new Vector2(80, 5)
	};

	public static Vector2[] roundingValues_PointsEarned = new Vector2[3] {
		new Vector2(30, 5), new Vector2(120, 10), new Vector2(300, 20)
	};

	public static Vector2[] roundingValues_ActualTimePassed = new Vector2[3] {
		new Vector2(10, 1),	new Vector2(40, 5), new Vector2(120, 10)
	};

	static public Vector2[] roundingValues_recordAttempts = new Vector2[2] {
		new Vector2(150, 1), new Vector2(1000, 25)
	};

	static public Vector2[] roundingValues_AdByLivesAvailable = new Vector2[2] {
		new Vector2(100, 1), new Vector2(10000, 25)
	};

	static public Vector2[] roundingValues_WildcardsByWildcardsAvailable = new Vector2[2] {
		new Vector2(100, 1), new Vector2(1000, 3)
	};

	static public Vector2[] roundingValues_WildcardUseByLivesSpent = new Vector2[2]  {
		new Vector2(200, 1), new Vector2(3000, 10)
	};

	static public Vector2[] roundingValues_FinishTime = new Vector2[2] {
		new Vector2(300, 1), new Vector2(1800, 10)
	};

	/// <summary>
	/// Both controllers are null until Init runs; only LogEvent checks for that.
	/// </summary>
	private static Gyro.AnalyticsController analyticsController;
	private static GameAnalyticsController analyticsControllerGA;

	/// <summary>
	/// Call before logging: LogABTesting, the fill-rate and ad methods, and LogFinishTime use the
	/// cached controllers without a null check.
	/// </summary>
	public static void Init()
	{
		analyticsController = Gyro.AnalyticsController.Instance;
		analyticsControllerGA = GameAnalyticsController.Instance;

		LogABTesting();
	}

	private static void LogABTesting()
	{
		Dictionary<string, object> segmentsNames = new Dictionary<string, object>();
		// Both the segment value and its name are sent as strings.
		segmentsNames.Add("Value", ABTesting.ABtestSegmentValue.ToString());
		segmentsNames.Add("Segment Name", ABTesting.CurrentABTestSegment.ToString());
		analyticsController.LogEventWithNameAndDictionary("ABTestSegmenter", segmentsNames);
	}

	public static void LogLivesSpentBetweenCheckpoints(int levelNumber, int fromCheckPointNumber, int toCheckPointNumber, int livesSpent)
	{
	}

	public static void LogLivesSpentCheckpointToExit(int levelNumber, int checkPointNumber, int livesSpent)
	{
	}

	public static void LogPointsEarnedByAttempts(int levelNumber, int points, int numberOfTries)
	{
	}

	/// <summary>
	/// Sends the availability flag as the string "True" or "False".
	/// </summary>
	public static void LogRewardedFillRate(bool adAvaliable)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();

		dict.Add("Rewarded available", adAvaliable.ToString());
		analyticsController.LogEventWithNameAndDictionary("Rewarded fill rate", dict);
	}

	public static void LogInterstitialFillRate(bool adAvaliable)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();

		dict.Add("Interstitial available", adAvaliable.ToString());
		analyticsController.LogEventWithNameAndDictionary("Interstitial fill rate", dict);
	}

	public static void LogAdClick(Teltavex.AdType adType)
	{

		Dictionary<string, object> dict = new Dictionary<string, object>();
		string adTypeString = "Unknown";

		// Video and Interstitial both report as "Interstitial"; any other enum value keeps
		// "Unknown".
		switch (adType) {
			case Teltavex.AdType.Video:
			case Teltavex.AdType.Interstitial:
				adTypeString = "Interstitial";
				break;
			case Teltavex.AdType.Rewarded:
				adTypeString = "Rewarded";
				break;
		}

		dict.Add ("AdType", adTypeString);
		analyticsController.LogEventWithNameAndDictionary ("AdClick", dict);
	}


	public static void LogAdView(Teltavex.AdType adType)
	{

		Dictionary<string, object> dict = new Dictionary<string, object>();
		string adTypeString = "Unknown";

		switch (adType) {
			case Teltavex.AdType.Video:
			case Teltavex.AdType.Interstitial:
				adTypeString = "Interstitial";
				break;
			case Teltavex.AdType.Rewarded:
				adTypeString = "Rewarded";
				break;
		}

		dict.Add ("AdType", adTypeString);
		analyticsController.LogEventWithNameAndDictionary("AdView", dict);
	}

	public static void LogFirstLevelPlay(int levelNumber)
	{
	}

	public static void LogWildcardUse(int levelNumber)
	{
	}

	public static void LogWildcardUse(int levelNumber, int availableLives, int spentLives)
	{
	}

	public static void LogRecordAttemptStarted(int levelNumber, int livesAvailable, int attemptsStarted)
	{
	}

	public static void LogRecordAttemptAchieved(int levelNumber, int atemptsCount, int attemptsAchieved)
	{
	}

	public static void LogPlayTimeTrigger(string playTimeFormatted, int livesRewardedPerPlayTime, int livesSpentPerPlayTime, int totalLivesRewarded, int totalLivesSpent, int totalLivesPurchases, int totalWildcardsPurchases, bool removeAdsPurchased, bool unlockArenasPurchased, int points, int daysSinceFirstRun)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		float floatValue = 100; //if the user hasn't spent anything then it's infinity
		// Both ratios divide as floats, so 3 rewarded and 2 spent give 1.5, which buckets to
		// "1.5".
		if (livesSpentPerPlayTime != 0)
			floatValue = (float)livesRewardedPerPlayTime / (float)livesSpentPerPlayTime;
		// Every entry is prefixed with the play-time label and a colon, so each value is paired
		// with the play-time bucket it was sampled at.
		dict.Add("Lives - Rewarded / Spent Ratio", playTimeFormatted + ":" + GetFloatRoundedValues(floatValue, roundingValues_LivesRewardedSpentRatio, 1));

		floatValue = 100;
		if (totalLivesSpent != 0)
			floatValue = (float)totalLivesRewarded / (float)totalLivesSpent;
		dict.Add("Total Lives - Rewarded / Spent Ratio", playTimeFormatted + ":" + GetFloatRoundedValues(floatValue, roundingValues_LivesRewardedSpentRatio, 1));

		// A length of 4 pads the totals: 730 falls between 500 and 2500, (730-2500)/250 = -7.08
		// rounds to -7, and 2500-1750 gives "0750".
		dict.Add("Total Lives Spent", playTimeFormatted + ":" + GetRoundedValues(totalLivesSpent, roundingValues_TotalLives, 4));
		dict.Add("Total Lives Rewarded", playTimeFormatted + ":" + GetRoundedValues(totalLivesRewarded, roundingValues_TotalLives, 4));
		// The highest finished level is padded to three digits with the "000" format.
		dict.Add("Level Reached", playTimeFormatted + ":" + Economy.GetHighestFinishedLevel(true).ToString("000"));

		{
			// Lives and wildcard purchases share one table, so both clamp at 80.
			dict.Add("Lives Purchases", playTimeFormatted + ":" + GetRoundedValues(totalLivesPurchases, roundingValues_LivesPurchases, 2));
			dict.Add("Wildcards Purchases", playTimeFormatted + ":" + GetRoundedValues(totalWildcardsPurchases, roundingValues_LivesPurchases, 2));
		}
		dict.Add("Points Earned", playTimeFormatted + ":" + GetRoundedValues(points, roundingValues_PointsEarned, 3));
		dict.Add("Actual Time Passed", playTimeFormatted + ":" + GetRoundedValues(daysSinceFirstRun, roundingValues_ActualTimePassed, 3));
		LogEvent("Play Time", dict);
	}

	/// <summary>
	/// Logs the raw seconds and a bucketed copy. For 437.6 s, the seconds round to 438, which lies
	/// between 300 and 1800; (438-1800)/10 = -136.2 rounds to -136, and 1800-1360 gives "0440".
	/// </summary>
	public static void LogFinishTime(int levelNumber, float levelTimeInSeconds)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("Level", levelNumber);
		dict.Add("LevelTimeInSeconds", levelTimeInSeconds);
		dict.Add("LevelTimeFormated", CustomAnalytics.GetRoundedValues(Mathf.RoundToInt(levelTimeInSeconds), roundingValues_FinishTime, 4));
		LogEvent("LevelFinish", dict);

		analyticsControllerGA.LogProgression(ProgressionStatus.Finish, levelNumber);
	}

	/// <summary>
	/// Maps purchase ids to readable names; any id without a case returns the empty string. The
	/// lives packs are named "spheres".
	/// </summary>
	public static string ProductIdToProductString(IAPManager.ProductIdsInternal pType)
	{
		string tmpProductName = "";
		switch (pType)
		{
			case IAPManager.ProductIdsInternal.LivesPack1:
				tmpProductName = "spheres pack 1";
				break;
			case IAPManager.ProductIdsInternal.LivesPack2:
				tmpProductName = "spheres pack 2";
				break;
			case IAPManager.ProductIdsInternal.LivesPack3:
				tmpProductName = "spheres pack 3";
				break;
			case IAPManager.ProductIdsInternal.WildcardsPack1:
				tmpProductName = "wildcards pack 1";
				break;
			case IAPManager.ProductIdsInternal.WildcardsPack2:
				tmpProductName = "wildcards pack 2";
				break;
			case IAPManager.ProductIdsInternal.WildcardsPack3:
				tmpProductName = "wildcards pack 3";
				break;
			case IAPManager.ProductIdsInternal.RemoveAds:
				tmpProductName = "remove ads";
				break;
			case IAPManager.ProductIdsInternal.Unlock:
				tmpProductName = "unlock all";
				break;
			case IAPManager.ProductIdsInternal.UnlockSpecial:
				tmpProductName = "unlock special";
				break;
			case IAPManager.ProductIdsInternal.UnlockSpecialDiscount:
				tmpProductName = "unlock special discount";
				break;
			case IAPManager.ProductIdsInternal.UnlockAndRemoveAds:
				tmpProductName = "unlock and remove ads";
				break;
			default:
				break;
		}
		return tmpProductName;
	}

	/// <summary>
	/// Sends both the readable name and the enum name, so events stay distinguishable even when the
	/// readable name is empty.
	/// </summary>
	public static void LogIAPByPlayTime(IAPManager.ProductIdsInternal pType, string playTimeFormatted)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();

		string productName = ProductIdToProductString(pType);

		dict.Add("Play Time", playTimeFormatted);
		dict.Add("Product Name", productName);
		dict.Add("Product Id", pType.ToString());
		LogEvent("In-App Purchase", dict);
	}

	public static void LogPurchaseFinished(IAPManager.ProductIdsInternal pType)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();

		string productName = ProductIdToProductString(pType);
		dict.Add("Product Name", productName);
		dict.Add("Product Id", pType.ToString());
		LogEvent("Purchase Finished", dict);
	}

	public static void LogNotificationsEvent(string parameterName, string parameterValue)
	{
		// A null name or value drops the event entirely, since a null key would make
		// Dictionary.Add throw.
		if(parameterName == null){return;}
		if(parameterValue == null){return;}

		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(parameterName, parameterValue);

		LogEvent("Notifications", dict);
	}

	public static void LogUIEvent(string parameterName, string parameterValue)
	{
		if(parameterName == null){return;}
		if(parameterValue == null){return;}

		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(parameterName, parameterValue);

		LogEvent("UI", dict);
	}

	/// <summary>
	/// Public entry point that routes through LogEvent, so events sent before Init are silently
	/// dropped.
	/// </summary>
	public static void LogEventWithNameAndDictionary(string eventName, Dictionary<string, object> dict)
	{
		LogEvent(eventName, dict);
	}

	/// <summary>
	/// Every event logged here is discarded while analyticsController is null.
	/// </summary>
	private static void LogEvent(string eventName, Dictionary<string, object> dict)
	{
		if (analyticsController != null)
			analyticsController.LogEventWithNameAndDictionary(eventName, dict);
	}




}
