// Stand-in for the GameAnalytics SDK (no network here): records events in GameAnalytics.sent; remote configs never arrive.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		public static readonly List<string> sent = new List<string>();
		public static event Action OnRemoteConfigsUpdatedEvent;

		// Stand-in only: the host registers the settings prefab that GameAnalyticsController instantiates.
		public static void RegisterSettingsPrefab()
		{
			GameObject go = new GameObject("GameAnalytics");
			go.SetActive(false);
			Resources.Register("GameAnalytics/GameAnalytics", go);
		}

		public static void Initialize() => sent.Add("Initialize");
		public static bool IsRemoteConfigsReady() => false;
		public static void NewProgressionEvent(GAProgressionStatus status, string progression01) => sent.Add("NewProgressionEvent " + status + " " + progression01);
	}
}
