/*
 * Exercises shared classes on a fresh World without building the scene: a notification's cooldown
 * list surviving its encoding, the rating prompt's throttle and opt-out, and the sound and music
 * choice surviving a restart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SharedClassTests
{
	[Fact]
	public void ANotificationsCooldownLadderComesBackFromItsSave()
	{
		World.Fresh();
		var cooldowns = new List<TimeSpan> { TimeSpan.FromDays(2), TimeSpan.FromMinutes(30), TimeSpan.FromSeconds(1.5) };
		var saved = new NotificationsManager.Notification(NotificationsManager.NotificationName.Facebook, cooldowns, 3, 25, 1, 2);

		var loaded = new NotificationsManager.Notification();
		Assert.True(loaded.Decode(saved.Encode()));

		// The lists are compared element by element, so their order and the 1.5-second fraction
		// must both survive the encoding.
		Assert.Equal(cooldowns, loaded.cooldowns);
		Assert.Equal(1, loaded.currentCooldown);
		Assert.Equal(2, loaded.dailyCount);
	}

	[Fact]
	public void TheRatePromptIsThrottledAndEndsWhenThePlayerSaysNo()
	{
		World.Fresh();
		Assert.True(AskForRating.CanAskForRating());
		AskForRating.DidShowDialogNow();
		Assert.False(AskForRating.CanAskForRating());

		// A last showing four days back is outside the throttle, so the prompt may appear again
		// until the player opts out.
		UserPrefs.setDate("rateLastShown", DateTime.Now.AddDays(-4));
		Assert.True(AskForRating.CanAskForRating());
		AskForRating.SetDontAksMeAgain();
		Assert.False(AskForRating.CanAskForRating());
	}

	[Fact]
	public void TheSoundAndMusicChoiceHoldsOnTheNextStart()
	{
		string folder = World.Fresh();
		new GameObject("Audio").AddComponent<Audio>();
		Audio.ToggleSound();
		Audio.ToggleMusic();
		// The second toggle returns music to on, so only sound should be off after the restart.
		Audio.ToggleMusic();

		World.Restart(folder);
		new GameObject("Audio").AddComponent<Audio>();
		Assert.False(Audio.isEnabledSound);
		Assert.True(Audio.isEnabledMusic);
	}
}
