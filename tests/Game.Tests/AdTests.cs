/*
 * Drives Economy's interstitial and rewarded ad paths through the AdNetwork switches and counts
 * the ad events Economy raises. The two direct tests call StartEconomy first, because it resets
 * the world, builds Economy, lets one frame pass and starts its services before subscribing.
 */
using Teltavex;
using UnityEngine;
using Xunit;

public class AdTests
{
	/// <summary>
	/// Both finish events add to finished, so it counts interstitial and rewarded finishes
	/// together.
	/// </summary>
	int finished, completed;

	void StartEconomy()
	{
		World.Fresh();
		// Both ad kinds are made unavailable before the services start; the first argument picks
		// rewarded (true) or interstitial (false).
		AdNetwork.SetAdAvailable(false, false);
		AdNetwork.SetAdAvailable(true, false);
		new GameObject("Economy").AddComponent<Economy>();
		Host.Frame();
		Economy.InitServices();
		Economy.FinishedWatchingAdEvent += () => finished++;
		Economy.FinishedWatchingRewardedAdEvent += () => finished++;
		Economy.CompleteWatchingRewardedAdEvent += () => completed++;
	}

	[Fact]
	public void AnInterstitialWaitsForTheFocusDelayAndTheCooldown()
	{
		StartEconomy();
		AdNetwork.SetAdAvailable(false, true);

		Economy.ShowAd(AdManager.AdLocationName.PlayerDeath);
		Assert.True(AdNetwork.IsLoaded(false));
		Assert.Equal(0, finished);

		// 61 s of play passes the focus delay, so this request shows the loaded interstitial and
		// uses it up.
		Host.Run(61f);
		Economy.ShowAd(AdManager.AdLocationName.PlayerDeath);
		Assert.False(AdNetwork.IsLoaded(false));
		Assert.Equal(1, finished);

		// Right after a shown ad, the cooldown holds back the next requests at any location, so
		// the reloaded ad stays loaded and no finish is counted.
		AdNetwork.SetAdAvailable(false, true);
		Economy.ShowAd(AdManager.AdLocationName.PlayerDeath);
		Economy.ShowAd(AdManager.AdLocationName.Notifications);
		Assert.True(AdNetwork.IsLoaded(false));
		Assert.Equal(1, finished);
	}

	[Fact]
	public void ARewardedAdCompletesOnlyWhenWatchedToTheEnd()
	{
		StartEconomy();
		// With no rewarded ad available this request shows nothing; the next one stops before the
		// end, which counts a finish but no completion.
		Economy.ShowRewardedAd(AdManager.AdLocationName.LowLives);
		AdNetwork.SetAdAvailable(true, true, watchToEnd: false);
		Economy.ShowRewardedAd(AdManager.AdLocationName.LowLives);
		Assert.Equal(0, completed);

		AdNetwork.SetAdAvailable(true, true, watchToEnd: true);
		Economy.ShowRewardedAd(AdManager.AdLocationName.LowLives);
		Assert.Equal(1, completed);
		Assert.Equal(2, finished);
	}

	[Fact]
	public void PastTheFocusDelayADeathAsksForNoAdWhenNoneIsLoadedOrAdsAreRemoved()
	{
		Player.NewDevice();
		Economy.FinishedWatchingAdEvent += () => finished++;
		Player.Idle(60);
		Player.Enter(1);
		Assert.Contains("game ReadyToStart", Player.Do("swipe 540 400 540 1400", "wait 1", "leave Floor", "wait 3", "show"));
		Assert.Equal(0, finished);

		UnityEngine.Purchasing.StoreStandIn.CompletePurchase("RemoveAds");
		AdNetwork.SetAdAvailable(false, true);
		Assert.Contains("game ReadyToStart", Player.Do("swipe 540 400 540 1400", "wait 1", "leave Floor", "wait 3", "show"));
		Assert.True(AdNetwork.IsLoaded(false));
	}
}
