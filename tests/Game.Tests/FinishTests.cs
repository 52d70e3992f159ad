using System.Linq;
using UnityEngine;
using Xunit;

public class FinishTests
{
	// From the menu: level n in Normal mode, the ball runs for the given seconds to the gate; then the
	// finish is shown and the player goes back to the menu. Returns the finish and the menu after it.
	internal static (string finish, string menu) Run(int level, int seconds, int menuWait = 6)
	{
		Player.Enter(level);
		string finish = Player.Do("swipe 540 400 540 1400", "wait " + seconds, "contact Gate", "wait 3", "show");
		string menu = Player.Do("click UI OnButtonDialogsOutsideCloser", "click dialogFinish OnButtonMenu", "wait " + menuWait, "show");
		return (finish, menu);
	}

	// The saved progress of the device in folder set to the given (level, record, points), under the
	// key and in the encoding that Economy saves, before the next start.
	internal static void StartWithProgress(string folder, params (int level, float record, int points)[] done)
	{
		Player.Do("quit");
		Economy.LevelData[] data = Enumerable.Range(0, Globals.levelsCount).Select(i => new Economy.LevelData(i, 0f, 0, new[] { -1, -1, -1, -1, -1, -1 })).ToArray();
		foreach (var (level, record, points) in done)
			data[level - 1] = new Economy.LevelData(level - 1, record, points, new[] { 0, 0, 0, 0, 0, 1 }, true);
		PlayerPrefs.SetString("kLevelData_", Economy.LevelData.Encode(data));
		Player.Restart(folder);
	}

	[Fact]
	public void ABetterTimeRaisesThePointsWithoutARecordReward()
	{
		StartWithProgress(Player.NewDevice(), (1, 13f, 3));
		string finish = Run(1, 10, 0).finish;
		Assert.Contains("lives 99, points 4", finish);
		Assert.Contains("stars 4 | titleLabel: 关卡 1 | leftTimeMinSec: 00:10. | leftTimeHundreds: 02 | rightTimeLabel: 时间为 | rightTimeLabelPoint: 5 | rightTimeMinSec: 00:09.", finish);
		Assert.Equal(10.02f, Economy.GetLevelData(1).record, 2);
	}

	[Fact]
	public void ANewRecordAtFivePointsGivesLivesAndASlowerRunNone()
	{
		Player.NewDevice();
		Player.Enter(1);
		string five = Player.Do("swipe 540 400 540 1400", "wait 2", "contact Gate", "wait 3", "show");
		Assert.Contains("lives 99, points 5", five);
		Assert.Contains("dialog DialogFinish5Points (dialogFinish5Points) | textQuantityRecordReward: +5", five);

		string record = Player.Do("leave Gate", "click UI OnButtonDialogsOutsideCloser", "click dialogFinish OnButtonReplay", "wait 1",
			"swipe 540 400 540 1400", "wait 1", "contact Gate", "wait 2", "show");
		Assert.Contains("game Finished, level 1, time 1.02, lives 104, points 5", record);
		Assert.Contains("rightTimeLabel: 最佳 | rightTimeMinSec: 00:01.", record);

		string slower = Player.Do("leave Gate", "click dialogFinish OnButtonReplay", "wait 1",
			"swipe 540 400 540 1400", "wait 2", "contact Gate", "wait 2", "show");
		Assert.Contains("game Finished, level 1, time 2.02, lives 104, points 5", slower);
		Assert.Contains("rightTimeMinSecDif: -00:01.", slower);
	}

	[Fact]
	public void CrossingAnArenasThresholdUnlocksItAndAwardsItsWildcard()
	{
		// 13 points in arena 1; arena 2 opens at 15.
		StartWithProgress(Player.NewDevice(), (1, 20f, 2), (2, 10f, 5), (3, 10f, 5), (4, 100f, 1), (5, 200f, 0), (6, 250f, 0));
		Assert.Contains("dialog DialogLockedArena", Player.Do("click \"button level 7\" OnButton", "wait 1", "show", "click UI OnButtonDialogsOutsideCloser", "wait 1"));

		var (_, menu) = Run(1, 2);
		Assert.Contains("app menu, game NoGame, level -1, time 0.00, lives 99, points 16, wildcards 6", menu);
		Assert.Contains("dialog DialogWildcardAwarded (dialogWildcardAwarded) | textQuantity: 1 | infoLine2: free play card.", menu);
		Assert.DoesNotContain("DialogRateOurApp", menu);

		Assert.Contains("dialog DialogPlayPoints (dialogPlayPoints) stars 0 | titleLabel: 关卡 7", Player.Do("click dialogWildcardAwarded OnButtonOk", "wait 1", "click \"button level 7\" OnButton", "wait 1", "show"));
	}

	[Fact]
	public void TheRatePromptOpensAfterAnArenaUnlockAtSixtyPointsAndNotWhenTheMenuAdTakesItsPlace()
	{
		var arenas1to2 = Enumerable.Range(2, 11).Select(n => (n, 10f, 5)).ToArray();

		// 61 points, no arena to cross: the back-to-menu ad, loaded and past its half minute of focus
		// delay (idled in one-second frames), is shown instead.
		string folder = Player.NewDevice();
		StartWithProgress(folder, arenas1to2.Append((1, 20f, 2)).Append((13, 60f, 4)).ToArray());
		Player.Idle(30);
		AdNetwork.SetAdAvailable(false, true);
		Assert.DoesNotContain("DialogRateOurApp", Run(1, 2).menu);

		// 58 points: the finish crosses arena 4's 60.
		StartWithProgress(folder, arenas1to2.Append((1, 20f, 2)).Append((13, 200f, 1)).ToArray());
		string menu = Run(1, 2).menu;
		Assert.Contains("points 61", menu);
		Assert.Contains("dialog DialogRateOurApp", menu);

		Player.Do("click dialogRateOurApp OnRateButtonClick", "wait 1");
		Assert.StartsWith("market://details?id=", Application.lastOpenedURL);
		Assert.DoesNotContain("DialogRateOurApp", Player.Show());
	}
}
