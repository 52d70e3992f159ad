using UnityEngine;

// The A/B test group of this install, reported to analytics. Both values are drawn once and kept
// in PlayerPrefs, so a player stays in the same group.
public static class ABTesting
{
	private const string valuePPKey = "abTestSegmentValue";
	private const string segmentPPKey = "abTestSegment";

	// A number from 0 to 99 that splits players into groups.
	public static int ABtestSegmentValue
	{
		get
		{
			if (!UserPrefs.HasKey(valuePPKey))
			{
				UserPrefs.setInt(valuePPKey, Random.Range(0, 100));
			}
			return UserPrefs.getInt(valuePPKey, 0);
		}
	}

	// Players who installed this version are new users, players who updated to it old users;
	// anyone else is not segmented.
	public static ABTestSegments CurrentABTestSegment
	{
		get
		{
			if (!UserPrefs.HasKey(segmentPPKey))
			{
				ABTestSegments segment = ABTestSegments.v1_5_9_NotSegmented;
				if (UserPrefs.isNewInstall)
					segment = ABTestSegments.v1_5_9_NewUsers;
				else if (UserPrefs.isNewVersion)
					segment = ABTestSegments.v1_5_9_OldUsers;
				UserPrefs.setInt(segmentPPKey, (int)segment);
			}
			return (ABTestSegments)UserPrefs.getInt(segmentPPKey, 0);
		}
	}
}
