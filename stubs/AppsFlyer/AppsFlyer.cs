// Stand-in for the AppsFlyer SDK (no network here): records each call (method name and arguments) in AppsFlyer.sent.
using System.Collections.Generic;
using System.Linq;

public static class AppsFlyer
{
	public static readonly List<string> sent = new List<string>();

	static string Str(Dictionary<string, string> d) => d == null ? "" : " {" + string.Join(", ", d.Select(p => p.Key + "=" + p.Value)) + "}";

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) => sent.Add("trackRichEvent " + eventName + Str(eventValues));
	public static void trackAndOpenStore(string promotedAppId, string campaign, Dictionary<string, string> customParams) => sent.Add("trackAndOpenStore " + promotedAppId + " " + campaign + Str(customParams));
	public static void trackCrossPromoteImpression(string appId, string campaign) => sent.Add("trackCrossPromoteImpression " + appId + " " + campaign);
}
