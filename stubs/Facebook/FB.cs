// Stand-in for the Facebook SDK (Facebook.Unity; no network here): initializes at once and records what it is sent in FB.sent.
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);

	public static class FB
	{
		public static readonly List<string> sent = new List<string>();
		public static bool IsInitialized { get; private set; }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			sent.Add("Init");
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() => sent.Add("ActivateApp");

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
			sent.Add("LogAppEvent " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") + (parameters == null ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}"));
	}
}
