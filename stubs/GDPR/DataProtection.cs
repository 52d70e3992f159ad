// Stand-in for the GDPR consent service (no server here): a consent request is answered Accepted and kept in PlayerPrefs.
using System.Collections.Generic;
using UnityEngine;

namespace GDPR
{
	public static class DataProtection
	{
		public delegate void ConsentResponse(ConsentStatus status);
		const string Key = "GDPR.DataProtection.consent";

		public static void Init(App app, IdType[] idTypes) { }

		public static bool haveConsent => PlayerPrefs.GetInt(Key, 0) == 1;

		public static void GetConsent(Dictionary<IdType, string> userData, ConsentResponse callback)
		{
			PlayerPrefs.SetInt(Key, 1);
			PlayerPrefs.Save();
			if (callback != null) callback(ConsentStatus.Accepted);
		}
	}
}
