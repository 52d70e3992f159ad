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
	public void ANotificationAtItsDailyLimitIsReadyAgainOnANewDay()
	{
		World.Fresh();
		var cooldowns = new List<TimeSpan> { TimeSpan.FromMinutes(1) };
		var today = new NotificationsManager.Notification(NotificationsManager.NotificationName.RewardedAd, cooldowns, 10, 1, 0, 10);
		today.lastCompleted = DateTime.UtcNow.AddMinutes(-5);
		var yesterday = new NotificationsManager.Notification(NotificationsManager.NotificationName.RewardedAd, cooldowns, 10, 1, 0, 10);
		yesterday.lastCompleted = DateTime.UtcNow.AddDays(-1);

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

		string appId = AppsFlyer.sent[0].Split(' ')[1];
		Assert.StartsWith("trackAndOpenStore " + appId + " ", AppsFlyer.sent[1]);

	}
}
