using System;
using System.Globalization;
using UnityEngine;
using Xunit;

// The notifications button and dialog (issue 10 job 8), through the scene that play/ builds.
public class NotificationsTests
{
	const string Open = "click UI OnButtonNotifications";

	// Moves a saved notification's last completion back by the given minutes, in the game's own
	// save format (field 8 of its encoded string, an invariant-culture DateTime); collected marks
	// the daily reward as collected before.
	internal static void Completed(string name, double minutesAgo, bool collected = false)
	{
		string key = "kEcSettings_notifications_" + name;
		string[] saved = PlayerPrefs.GetString(key).Split(';');
		saved[7] = DateTime.UtcNow.AddMinutes(-minutesAgo).ToString(CultureInfo.InvariantCulture);
		if (collected) saved[9] = "True";
		PlayerPrefs.SetString(key, string.Join(";", saved));
	}

	// The next start of the device, with edit run on its saved data and a video loaded.
	static void Restart(string folder, Action edit)
	{
		Player.Do("quit");
		edit();
		World.Restart(folder);
		AdNetwork.SetAdAvailable(true, true);
		Play.Scene.Build(folder);
		Player.Do("wait 3");
	}

	static string Badge => UserInterface.GetInstance().buttonNotifications.badgeLabel.gameObject.activeSelf ? UserInterface.GetInstance().buttonNotifications.badgeLabel.text : "none";

	[Fact]
	public void TheDailyRewardWaitsAQuarterHourThenADayAndGivesItsLives()
	{
		string folder = Player.NewDevice();
		Assert.Equal("none", Badge);
		string first = Player.Do(Open, "wait 1", "show");
		Assert.Matches("dialog DialogNotifications \\(dialogNotifications\\) \\| labelDescription: 00:1[0-4]:\\d\\d \\| labelQuantity: \\+25$", first);

		Restart(folder, () => Completed("DailyReward", 14));
		Assert.Equal("none", Badge);
		Restart(folder, () => Completed("DailyReward", 16));
		Assert.Contains("dialog ButtonNotifications (buttonNotifications) | badgeLabel: 1", Player.Show());
		Assert.Contains("labelDescription: 点击收集 | labelQuantity: +25", Player.Do(Open, "wait 1", "show"));

		string collected = Player.Do("click notificationLives OnNotification", "wait 3", "show");
		Assert.Contains("lives 125", collected);
		Assert.Contains("labelDescription: 23:59:", collected);
		Assert.Equal("none", Badge);
		// The lives flew in as square icons of the size the gift asked for.
		Assert.Equal(new Vector2(80, 80), UserInterface.GetInstance().displayAllLives.animationFlow.animationImages[0].rectTransform.sizeDelta);
		// Once the count ends the top counter follows the economy again: a life spent shows.
		Player.Do("key escape", "wait 1");
		Player.Enter(1);
		Assert.Contains("lives 124", Player.Do("swipe 540 400 540 1400", "wait 1", "show"));
		Assert.Contains("(displayAllLives) | label: 124", Player.Show());

		Restart(folder, () => Completed("DailyReward", 24 * 60 - 1));
		Assert.Equal("none", Badge);
		Restart(folder, () => Completed("DailyReward", 24 * 60 + 1));
		Assert.Equal("1", Badge);
	}

	[Fact]
	public void TheRewardedRowComesWithPlayTimeAndGivesItsLivesOnlyForAWatchedAd()
	{
		string folder = Player.NewDevice();
		Assert.DoesNotContain("+10", Player.Do(Open, "wait 1", "show"));

		Restart(folder, () => PlayerPrefs.SetInt("kTotalPlayTime", 600));
		Assert.Equal("1", Badge);
		Assert.EndsWith("labelQuantity: +25 | labelQuantity: +10", Player.Do(Open, "wait 1", "show"));

		AdNetwork.SetAdAvailable(true, false);
		string noAd = Player.Do("click notificationRewardedAd OnNotification", "wait 3", "show");
		Assert.Contains("lives 100", noAd);
		Assert.Contains("cannot load video!", noAd);

		AdNetwork.SetAdAvailable(true, true);
		string watched = Player.Do("key escape", "click notificationRewardedAd OnNotification", "wait 3", "show");
		Assert.Contains("lives 110", watched);
		Assert.EndsWith("labelQuantity: +25", watched);
		Assert.Equal("none", Badge);
	}

	[Fact]
	public void ADismissedRowLeavesAndWaitsItsNextLongerCooldown()
	{
		string folder = Player.NewDevice();
		Restart(folder, () => PlayerPrefs.SetInt("kTotalPlayTime", 600));
		string dismissed = Player.Do(Open, "wait 1", "click notificationRewardedAd OnNotificationClose", "wait 1", "show");
		Assert.Contains("lives 100", dismissed);
		Assert.EndsWith("labelQuantity: +25", dismissed);
		Assert.Equal("none", Badge);

		// 20 minutes would pass its first 10-minute cooldown; a dismissal moves it to 30.
		Restart(folder, () => Completed("RewardedAd", 20));
		Assert.Equal("none", Badge);
		Restart(folder, () => Completed("RewardedAd", 31));
		Assert.Equal("1", Badge);
	}
}
