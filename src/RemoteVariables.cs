/*
 * Holds tunable settings for cross-promotion and ad placements, read from Unity Remote Settings
 * with built-in fallbacks. The static constructor loads every value once and subscribes
 * UpdateValues to RemoteSettings.Updated, so the properties follow later updates. The empty Init
 * only serves to make that constructor run at a chosen moment. Callers read the properties, which
 * only this class can set.
 */
using UnityEngine;

public static class RemoteVariables {
  const string default_crossPromoButtonLabel = "Find Out More";
  const string default_crossPromoURL = "https://control.kochava.com/v1/cpi/click?campaign_id=YOUR_IOS_CAMPAIGN_ID&network_id=YOUR_IOS_NETWORK_ID&site_id=1&device_id=device_id";
  const string default_crossPromoURL_android = "https://control.kochava.com/v1/cpi/click?campaign_id=YOUR_ANDROID_CAMPAIGN_ID&network_id=YOUR_ANDROID_NETWORK_ID&site_id=1&device_id=device_id";
  const int default_crossPromoThresholdLevel = 11;
  const string default_xiaomiAdsGameId = "YOUR_XIAOMI_ADS_GAME_ID";
  const string default_xiaomiAdsRewardedVideoPlacementId = "rewardedVideo";
  const string default_xiaomiAdsVideoPlacementId = "video";

  public static string crossPromoButtonLabel { get; private set; }
  public static string crossPromoURL { get; private set; }
  public static string crossPromoURL_android { get; private set; }
  /// <summary>
  /// Level number used as a cross-promotion threshold; it stays 11 unless the remote key supplies
  /// another value.
  /// </summary>
  public static int crossPromoThresholdLevel { get; private set; }
  public static string xiaomiAdsGameId { get; private set; }
  public static string xiaomiAdsRewardedVideoPlacementId { get; private set; }
  public static string xiaomiAdsVideoPlacementId { get; private set; }

  public static void Init() {
    //do nothing, this method is just to call the static constructor
  }

  static RemoteVariables() {
    UpdateValues();
    UnityEngine.RemoteSettings.Updated += UpdateValues;
  }

  public static void UpdateValues() {
    // Each lookup falls back to its compiled default when Remote Settings has no value for that
    // key.
    crossPromoButtonLabel = UnityEngine.RemoteSettings.GetString("crossPromoButtonLabel", default_crossPromoButtonLabel);
    crossPromoURL = UnityEngine.RemoteSettings.GetString("crossPromoURL", default_crossPromoURL);
    crossPromoURL_android = UnityEngine.RemoteSettings.GetString("crossPromoURL_android", default_crossPromoURL_android);
    crossPromoThresholdLevel = UnityEngine.RemoteSettings.GetInt("crossPromoThresholdLevel", default_crossPromoThresholdLevel);
    xiaomiAdsGameId = UnityEngine.RemoteSettings.GetString("xiaomiAdsGameId", default_xiaomiAdsGameId);
    xiaomiAdsRewardedVideoPlacementId = UnityEngine.RemoteSettings.GetString("xiaomiAdsRewardedVideoPlacementId", default_xiaomiAdsRewardedVideoPlacementId);
    xiaomiAdsVideoPlacementId = UnityEngine.RemoteSettings.GetString("xiaomiAdsVideoPlacementId", default_xiaomiAdsVideoPlacementId);
  }
}
