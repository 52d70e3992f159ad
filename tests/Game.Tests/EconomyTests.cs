/*
 * Covers Economy's play-time clock, a second Economy instance, a notification's daily limit, the
 * cross-promotion tracking calls, and saved data read on a later start. Some tests build only
 * Economy in a fresh world; others run a whole device start through Player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EconomyTests
{
	[Fact]
	public void PlayTimeKeepsCountingAfterTheAppComesBackFromTheBackground()
	{
		World.Fresh();
		new GameObject("Economy").AddComponent<Economy>();
		Host.Run(3f);
		Host.SetPaused(true);
		Host.Run(5f);
		Host.SetPaused(false);
		Host.Run(4f);

		// 3 s before and 4 s after the background; the time away is not counted.
		Assert.InRange(Economy.GetTotalPlayTime(), 6, 7);
	}

	[Fact]
	public void ASecondEconomyLoadedLaterLeavesTheRunningOneAndItsSave()
	{
		Player.NewDevice();
		// A second Economy loaded from Resources after the first is running leaves lives and
		// points at their starting values.
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Economy"));
		Assert.Contains("lives 100, points 0", Player.Do("wait 1", "show"));
	}

	[Fact]
	public void ANotificationAtItsDailyLimitIsReadyAgainOnANewDay()
	{
		World.Fresh();
		var cooldowns = new List<TimeSpan> { TimeSpan.FromMinutes(1) };
		// Both are built with the same arguments and differ only in when they were last completed.
		var today = new NotificationsManager.Notification(NotificationsManager.NotificationName.RewardedAd, cooldowns, 10, 1, 0, 10);
		today.lastCompleted = DateTime.UtcNow.AddMinutes(-5);
		var yesterday = new NotificationsManager.Notification(NotificationsManager.NotificationName.RewardedAd, cooldowns, 10, 1, 0, 10);
		yesterday.lastCompleted = DateTime.UtcNow.AddDays(-1);

		// Completed five minutes ago, today's is past its one-minute cooldown yet not ready.
		// Yesterday's is ready, and its daily count is back to zero.
		Assert.False(today.IsReady());
		Assert.True(yesterday.IsReady());
		Assert.Equal(0, yesterday.dailyCount);
	}

	[Fact]
	public void TheCrossPromotionClickReportsThePromotedAppAsTheImpressionDoes()
	{
		World.Fresh();
		DialogCrossPromo.TrackCrossPromoWasShown();
		DialogCrossPromo.TakeAction();

		// The impression's first recorded call carries the app id as its second space-separated
		// token.
		string appId = AppsFlyer.sent[0].Split(' ')[1];
		Assert.StartsWith("trackAndOpenStore " + appId + " ", AppsFlyer.sent[1]);

	}

	[Fact]
	public void AServedStarTimeThatIsNotWholeLoadsOnTheNextStart()
	{
		string folder = Player.NewDevice();
		Player.Do("quit");
		// Level 1's served record of 9.5 is not a whole number; on the next start it shows as
		// 00:09 with 50 hundredths.
		ShopTests.Start(folder, "{\"date_\":\"2030-01-01 00:00:00\",\"levelTimes_\":{\"1\":[9.5,8,7,6,5]},\"adLocations_\":[],\"notifications_\":[],\"livesForRecord\":5}");

		Player.Restart(folder);
		Assert.Contains("nextTimeMinSec: 00:09. | nextTimeHundreds: 50", Player.Do("click \"button level 1\" OnButton", "wait 1", "show"));
	}

	[Fact]
	public void ALevelFinishedUnderOneLanguageKeepsItsPointsAndRecordWhenTheNextStartRunsUnderAnother()
	{
		string folder = null;
		World.InLanguage("en-US", () =>
		{
			folder = Player.NewDevice();
			FinishTests.Run(1, 2);
			Player.Do("quit");
		});

		World.InLanguage("de-DE", () =>
		{
			ShopTests.Start(folder);
			Assert.Contains("app menu, game NoGame, level -1, time 0.00, lives 99, points 5", Player.Show());
			Assert.Contains("currentTimeMinSec: 00:02.", Player.Do("click \"button level 1\" OnButton", "wait 1", "show"));
		});
	}
}
