// Stand-in for Unity Analytics and Remote Settings (no service here): events are kept in a list while enabled; settings come from a table the host fills.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

	public static class Analytics
	{
		public static bool enabled = true;
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> sent = new List<KeyValuePair<string, IDictionary<string, object>>>();

		/// <summary>
		/// Every event is kept whatever its size or count; Unity Analytics rejects events that
		/// exceed its limits.
		/// </summary>
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
		{
			if (!enabled) return AnalyticsResult.AnalyticsDisabled;
			sent.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData == null ? null : new Dictionary<string, object>(eventData)));
			return AnalyticsResult.Ok;
		}
	}
}

namespace UnityEngine
{
	public static class RemoteSettings
	{
		public delegate void UpdatedEventHandler();
		public static event UpdatedEventHandler Updated;
		static Dictionary<string, object> table = new Dictionary<string, object>();

		public static void SetValues(Dictionary<string, object> values)
		{
			table = values == null ? new Dictionary<string, object>() : new Dictionary<string, object>(values);
			Updated?.Invoke();
		}
		/// <summary>
		/// ForceUpdate only raises Updated again over the same table; in Unity it fetches new
		/// values from the Remote Settings service.
		/// </summary>
		public static void ForceUpdate() => Updated?.Invoke();
		public static bool HasKey(string key) => table.ContainsKey(key);

		static T Get<T>(string key, T d)
		{
			if (!table.TryGetValue(key, out object v) || v == null) return d;
			try { return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture); }
			catch (Exception) { return d; }
		}
		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public static bool GetBool(string key, bool defaultValue = false) => Get(key, defaultValue);
	}
}
