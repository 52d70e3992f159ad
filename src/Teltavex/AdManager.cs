using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teltavex
{
	// Shows the ad network's interstitials at the game's ad locations, under each location's rules,
	// and its rewarded videos. Every request ends with its finished event, shown or not.
	public class AdManager
	{
		public enum AdLocationName
		{
			None,
			BackToMenu,
			PlayerDeath,
			LevelReset,
			Notifications,
			LowLives
		}

		public enum InterstitialAdType
		{
			InfoOnly,
			Static,
			Video
		}

		// One interstitial location: cooldown and appFocusDelay are in seconds, lastDateShown in UTC.
		// EconomyVariableSettings saves and loads these fields.
		public class AdLocation
		{
			public bool enabled;
			public int cooldown;
			public int appFocusDelay;
			public AdLocationName name;
			public InterstitialAdType type;
			public DateTime lastDateShown;

			public AdLocation(bool enabled, int cooldown, int appFocusDelay, AdLocationName name, InterstitialAdType type, DateTime lastDateShown = default(DateTime))
			{
				this.enabled = enabled;
				this.cooldown = cooldown;
				this.appFocusDelay = appFocusDelay;
				this.name = name;
				this.type = type;
				this.lastDateShown = lastDateShown;
			}
		}

		// A new set on each read, so a shown ad's date never changes the defaults.
		public static Dictionary<AdLocationName, AdLocation> defaultAdLocations
		{
			get
			{
				Dictionary<AdLocationName, AdLocation> locations = new Dictionary<AdLocationName, AdLocation>();
				locations[AdLocationName.BackToMenu] = new AdLocation(true, 120, 30, AdLocationName.BackToMenu, InterstitialAdType.Video);
				locations[AdLocationName.PlayerDeath] = new AdLocation(true, 180, 60, AdLocationName.PlayerDeath, InterstitialAdType.Video);
				locations[AdLocationName.LevelReset] = new AdLocation(true, 180, 60, AdLocationName.LevelReset, InterstitialAdType.Video);
				return locations;
			}
		}

		public delegate void AdViewEventHandler(AdViewInfo adViewInfo);

		public event AdViewEventHandler RewardedVideoFinishedEvent;
		public event AdViewEventHandler RewardedVideoComplete;
		public event AdViewEventHandler AdShowEvent;
		public event AdViewEventHandler FinishedWatchingAdEvent;
		public event AdViewEventHandler InterstitialAdClickEvent;
		public event AdViewEventHandler RewardedAdClickEvent;

		private Dictionary<AdLocationName, AdLocation> adLocations;
		private float focusTime;

		public AdManager()
		{
			focusTime = Time.realtimeSinceStartup;
		}

		// Uses the settings' own location objects, so the dates set here are saved with them.
		public void LoadSettings(EconomyVariableSettings settings)
		{
			adLocations = settings.adLocations;
		}

		public void HandleApplicationPause(bool paused)
		{
			if (!paused)
			{
				focusTime = Time.realtimeSinceStartup;
			}
		}

		// Whether the location is enabled, its cooldown since the last one shown there and the delay
		// since the app got focus have passed, and the network has an interstitial loaded.
		public bool CanShowAd(AdLocationName locationName)
		{
			AdLocation location;
			return adLocations != null && adLocations.TryGetValue(locationName, out location) && location.enabled
				&& (DateTime.UtcNow - location.lastDateShown).TotalSeconds >= location.cooldown
				&& Time.realtimeSinceStartup - focusTime >= location.appFocusDelay && AdNetwork.IsLoaded(false);
		}

		// Shows an interstitial if CanShowAd allows it.
		public void ShowAd(AdLocationName locationName)
		{
			Show(false, CanShowAd(locationName) ? adLocations[locationName] : null);
		}

		public bool IsRewardedAdLoaded()
		{
			return AdNetwork.IsLoaded(true);
		}

		// Shows a rewarded video if the network has one loaded; it pays only when watched to the end.
		public void ShowRewardedAd(AdLocationName locationName)
		{
			Show(true, null);
		}

		void Show(bool rewarded, AdLocation location)
		{
			AdViewInfo info = new AdViewInfo();
			info.adType = rewarded ? AdType.Rewarded : AdType.Interstitial;
			if ((!rewarded && location == null) || !AdNetwork.IsLoaded(rewarded))
			{
				Fire(rewarded ? RewardedVideoFinishedEvent : FinishedWatchingAdEvent, info);
				return;
			}
			AdNetwork.Show(rewarded, delegate(bool shown, bool watchedToEnd, bool clicked)
			{
				info.adDidShow = shown;
				if (shown)
				{
					if (location != null)
					{
						location.lastDateShown = DateTime.UtcNow;
					}
					Fire(AdShowEvent, info);
				}
				if (clicked)
				{
					Fire(rewarded ? RewardedAdClickEvent : InterstitialAdClickEvent, info);
				}
				if (rewarded && shown && watchedToEnd)
				{
					Fire(RewardedVideoComplete, info);
				}
				Fire(rewarded ? RewardedVideoFinishedEvent : FinishedWatchingAdEvent, info);
			});
		}

		static void Fire(AdViewEventHandler handler, AdViewInfo info)
		{
			if (handler != null)
			{
				handler(info);
			}
		}
	}
}
