/*
 * Drives the menu's arena map through Player's typed commands and checks what the map, its dialogs
 * and the saved progress show. Every test begins on a fresh device, either directly or through
 * Saved, which also writes level records with Economy and restarts so the map is rebuilt from that
 * save. Finish plays a level to the Gate and returns to the menu. Tap opens a level's dialog,
 * captures it and closes it again. PointsSteps runs frames to record the sprites a points marker
 * passes through. UI, Map and Sprites call GetInstance on each access, so they follow the
 * instances that exist after a restart.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu's map of arenas and levels, and a second start on the same device.</summary>
public class MapTests
{
	/// <summary>
	/// Looked up anew on every use rather than stored, so that after Player.Restart the tests read
	/// the rebuilt interface.
	/// </summary>
	static UserInterface UI => UserInterface.GetInstance();
	static ScrollLevels Map => UI.scrollLevels;
	static SpriteManager Sprites => SpriteManager.GetInstance();
	// In arenas: 1 when the map is centred on arena 1.
	static float ScrollPosition => Map.scrollController.scrollRect.horizontalNormalizedPosition * (Map.arenas.Length - 1);

	// From the menu through level n, on the Gate after the given seconds, back to the menu's first frame.
	static void Finish(int level, float seconds, params string[] play)
	{
		// Without extra commands, the level starts from the points dialog's play button; commands
		// passed in replace that step, as in the wildcard path. The seconds waited between the
		// swipe and touching the Gate become the level time: Finish(1, 2) leaves level 1 with a
		// record shown as 00:02. The outside closer and the finish dialog's menu button then
		// return to the menu.
		Player.Do(new[] { "click \"button level " + level + "\" OnButton", "wait 0.3" }.Concat(play.Length > 0 ? play : new[] { "click dialogPlayPoints OnButtonPlay" })
			.Concat(new[] { "wait 1.5", "swipe 540 400 540 1400", "wait " + seconds, "contact Gate", "wait 2", "click UI OnButtonDialogsOutsideCloser", "click dialogFinish OnButtonMenu" }).ToArray());
	}

	// A device whose saved progress holds levels 1, 2, ... finished with these records (and their points), started again.
	static void Saved(params float[] records)
	{
		// The records must go into a fresh save. The folder is kept so that Restart starts the
		// same device again.
		string folder = Player.NewDevice();
		for (int i = 0; i < records.Length; i++)
		{
			// Record i belongs to level i + 1, so Saved(2, 30) gives level 1 a 2-second record and
			// level 2 a 30-second one. The points come from Economy's own time rule, so the saved
			// points match what the game would award.
			Economy.LevelData data = Economy.GetLevelData(i + 1);
			data.record = records[i];
			data.currentPoints = Economy.GetNumberOfPointsForTime(i + 1, records[i]);
		}
		// Writes the edited data so the restarted scene, built from the same folder, loads it.
		Economy.Save();
		Player.Restart(folder);
	}

	// What the menu shows after tapping level n; the dialog is closed again.
	static string Tap(int level)
	{
		// The 0.3-second wait lets the dialog open before show. Closing it afterwards returns the
		// menu to its previous state, so several Tap calls can follow one another in a test.
		string shown = Player.Do("click \"button level " + level + "\" OnButton", "wait 0.3", "show");
		Player.Do("click UI OnButtonDialogsOutsideCloser", "wait 0.3");
		return shown;
	}

	/// <summary>
	/// Saved-date key that the tests move backward or forward so the unlock-all offer is either
	/// running or over on the next check.
	/// </summary>
	const string OfferStart = "kSpecialOfferUnlockAllShowCanStartTime";

	/// <summary>
	/// Assumes the button's icon Image is its first child.
	/// </summary>
	static Sprite Icon(Button button) => button.transform.GetChild(0).GetComponent<Image>().sprite;

	// Frames until the map's animations end: each sprite that the level's points marker steps through.
	static List<Sprite> PointsSteps(int level)
	{
		// Six levels per arena, with the arenas holding levels starting at index 1: level 1 maps
		// to arenas[1] slot 0, and level 7 maps to (6 / 6) + 1 = arenas[2] slot 0.
		Image marker = Map.arenas[(level - 1) / 6 + 1].levelsPoints[(level - 1) % 6];
		var steps = new List<Sprite>();
		// Keeps stepping while nothing is recorded yet or while the map animates, up to 600
		// frames; if no animation ever starts, it returns an empty list after 600 frames. A sprite
		// is added only when it differs from the last one recorded, so a sprite held over many
		// frames counts once, giving a list such as [points 3, points 4].
		for (int i = 0; i < 600 && (steps.Count == 0 || Map.isAnimating); i++)
		{
			Player.Do("frame");
			if (Map.isAnimating && (steps.Count == 0 || steps.Last() != marker.sprite))
				steps.Add(marker.sprite);
		}
		return steps;
	}

	/// <summary>
	/// After a restart, the header, the absence of any dialog, level 1's roughly 2-second record
	/// and the off icons of both toggles must all come back from the save.
	/// </summary>
	[Fact]
	public void ASecondStartContinuesWhereTheFirstLeft()
	{
		string folder = Player.NewDevice();
		Finish(1, 2);
		Finish(2, 2, "click dialogPlayPoints OnButtonPlayWildcard", "wait 0.3", "click dialogPlayWildcardActivate OnButtonYes");
		Player.Do("wait 2", "click buttonSound OnButtonSound", "click buttonMusic OnButtonMusic");

		// Uses the same folder, so the second start reads what the first one saved.
		Player.Restart(folder);
		string menu = Player.Do("show");
		Assert.StartsWith("app menu, game NoGame, level -1, time 0.00, lives 99, points 10, wildcards 4\n", menu);
		Assert.DoesNotContain("dialog Dialog", menu);
		// Level 1 now holds a record, so tapping it opens the record dialog rather than the points
		// dialog.
		Assert.Contains("dialog DialogPlayRecord (dialogPlayRecord) | titleLabel: 关卡 1 | currentTimeMinSec: 00:02.", Tap(1));
		Assert.Equal(Sprites.spriteSoundOff, Icon(UI.buttonSound));
		Assert.Equal(Sprites.spriteMusicOff, Icon(UI.buttonMusic));
	}

	/// <summary>
	/// With only level 1 finished, level 2 is the next to play and has no stars, level 3 is still
	/// locked, and level 1 opens its record.
	/// </summary>
	[Fact]
	public void TappingALevelOpensWhatItsProgressAllows()
	{
		Saved(2);
		Assert.Contains("dialog DialogLockedLevel", Tap(3));
		Assert.Contains("dialog DialogPlayPoints (dialogPlayPoints) stars 0 | titleLabel: 关卡 2", Tap(2));
		Assert.Contains("dialog DialogPlayRecord (dialogPlayRecord) | titleLabel: 关卡 1", Tap(1));
	}

	/// <summary>
	/// On a fresh device, level 7 is the first level of arenas[2], so tapping it shows that arena's
	/// locked dialog and the points it needs.
	/// </summary>
	[Fact]
	public void ALockedArenaShowsThePointsItNeedsAndItsUnlockAsksTheStoreUnpaid()
	{
		Player.NewDevice();
		Assert.Contains("dialog DialogLockedArena (dialogLockedArena) | textPointsNeeded: 15 | textBonusLivesUnlockArenas: 300", Tap(7));
		Assert.Contains("dialog DialogLockedArena (dialogLockedArena) | textPointsNeeded: 30", Player.Do("click \"Arena 3\" OnButtonArena", "wait 0.3", "show"));
		// A finished unlock purchase closes the dialog, paid or not; the arenas stay locked.
		Assert.DoesNotContain("DialogLockedArena", Player.Do("click dialogLockedArena OnButtonUnlock", "wait 1", "show"));
		// The store never completed a payment, so no purchase is recorded and arenas[2] still
		// looks locked.
		Assert.False(Economy.arenasPurchased);
		Assert.True(Map.arenas[2].lockedAspect);
	}

	/// <summary>
	/// An offer that started an hour ago shows a countdown just under a day on the first locked
	/// arena (arenas[2]) only. Tapping that arena opens the discount variant of the locked dialog,
	/// and the bubble hides while that dialog is open.
	/// </summary>
	[Fact]
	public void WhileTheUnlockAllOfferRunsTheFirstLockedArenaCarriesItsBubbleAndOpensTheDiscount()
	{
		string folder = Player.NewDevice();
		// The date is set before the restart so the new start reads it.
		UserPrefs.setDate(OfferStart, System.DateTime.Now.AddHours(-1));
		Player.Restart(folder);
		ArenaLevel second = (ArenaLevel)Map.arenas[2];
		Assert.StartsWith("剩余时间 23:59:", second.specialOfferCountdown.text);
		Assert.False(((ArenaLevel)Map.arenas[3]).specialOfferBubble.activeSelf);
		Assert.Contains("dialog DialogLockedArena (dialogLockedArenaNew) | textPointsNeeded: 15", Player.Do("click \"Arena 2\" OnButtonArena", "wait 0.3", "show"));
		Assert.False(second.specialOfferBubble.activeSelf);

		// Back from a level the bubble is there again, until its countdown finds the offer over.
		Player.Do("click UI OnButtonDialogsOutsideCloser");
		// Level 1 finished in 2 seconds leaves arena 2 still locked, so the bubble comes back on
		// the return to the menu.
		Finish(1, 2);
		Player.Do("wait 3");
		Assert.True(second.specialOfferBubble.activeSelf);
		// Moving the start an hour into the future puts the offer outside its running time. The
		// 1.1-second wait gives the countdown more than a second to notice.
		UserPrefs.setDate(OfferStart, System.DateTime.Now.AddHours(1));
		Player.Do("wait 1.1");
		Assert.False(second.specialOfferBubble.activeSelf);
	}

	/// <summary>
	/// Each display is opened, captured and closed with the same sequence before the next one, so
	/// each capture holds only its own bubble. ToArray runs them in order: lives, wildcards,
	/// points.
	/// </summary>
	[Fact]
	public void EachTopBarDisplayOpensItsBubbleWithItsOffers()
	{
		Player.NewDevice();
		string[] shown = new[] { "displayAllLives OnDisplayLives", "displayAllWildcards OnDisplayWildcards", "displayAllPoints OnDisplayPoints" }
			.Select(d => Player.Do("click " + d, "wait 0.3", "show", "click UI OnButtonDialogsOutsideCloser", "wait 0.3")).ToArray();
		Assert.Contains("dialog BubbleLives (bubbleLives) | textQuantityBuy1: 100 | textQuantityBuy2: 335", shown[0]);
		Assert.Contains("dialog BubbleWildcards (bubbleWildcards) | textQuantityBuy1: 5 | textQuantityBuy2: 17", shown[1]);
		// The unlock's bonus lives and wildcards (the store stand-in gives no prices).
		Assert.Contains("dialog BubblePoints (bubblePoints) | textBonusLivesUnlockArenas: 300 | textBonusWildcardsUnlockArenas: 0", shown[2]);
	}

	/// <summary>
	/// Level 1 finished in 2 seconds and level 2 in 30 leave level 1 as free play with its wildcard
	/// icon, level 2 on the third points sprite, level 3 on the played background and level 4
	/// unplayable. Arena 2 stays locked, showing 15 and its lock.
	/// </summary>
	[Fact]
	public void TheMapShowsEachArenaWithItsLevelsPointsAndLockFromTheSavedProgress()
	{
		Saved(2, 30);
		ArenaLevel first = (ArenaLevel)Map.arenas[1], second = (ArenaLevel)Map.arenas[2];
		Assert.Equal("8", first.centerUnlockedLabel.text);
		Assert.False(first.centerLockedLock.gameObject.activeSelf);
		Assert.Equal(Sprites.spriteLevelFreePlay, first.levelsBg[0].sprite);
		Assert.True(first.levelsWildcards[0].gameObject.activeSelf);
		Assert.Equal(Sprites.spritePoints[3], first.levelsPoints[1].sprite);
		Assert.True(first.levelsPoints[1].gameObject.activeSelf);
		Assert.Equal(Sprites.spriteLevelPlayed, first.levelsBg[2].sprite);
		Assert.Equal(Sprites.spriteLevelUnplayable, first.levelsBg[3].sprite);

		Assert.Equal("15", second.centerLockedLabel.text);
		Assert.True(second.centerLockedLock.gameObject.activeSelf);
		Assert.Equal(Sprites.spriteLevelLocked, second.levelsBg[0].sprite);
		Assert.False(second.levelsPoints[0].gameObject.activeSelf);

		// Centered on arena 1 (of 11 screens), where level 3, the next to play, pulses.
		Assert.Equal(1f, ScrollPosition, 3);
		// Only arenas near the centred one are marked visible. The pulse is found by reading the
		// interface's private highlightRect field through World.Private.
		Assert.False(Map.arenas[3].isVisible);
		Assert.True(first.isVisible);
		Assert.Same(first.levelsBg[2].rectTransform, World.Private<RectTransform>(UI, "highlightRect"));
	}

	/// <summary>
	/// Three 2-second levels bring in enough points to open arenas[2] but not arenas[3]. In the
	/// open arena, level 7 is still a locked level, while level 13 lies in a locked arena.
	/// </summary>
	[Fact]
	public void AnArenaOpensAtItsPointsOrWithTheUnlockPurchase()
	{
		Saved(2, 2, 2);
		Assert.False(Map.arenas[2].lockedAspect);
		Assert.True(Map.arenas[3].lockedAspect);
		Assert.Contains("dialog DialogLockedLevel", Tap(7));
		Assert.Contains("dialog DialogLockedArena", Tap(13));

		UnityEngine.Purchasing.StoreStandIn.CompletePurchase("Unlock");
		Player.Do("wait 5");
		// Skip(1) passes over arenas[0], which holds no levels. Take(Globals.arenaCount) limits
		// the check to the level arenas, so anything after them in the array is not checked.
		Assert.All(Map.arenas.Skip(1).Take(Globals.arenaCount), a => Assert.False(a.lockedAspect));
		Assert.Contains("dialog DialogPlayPoints (dialogPlayPoints) stars 0 | titleLabel: 关卡 19", Tap(19));
	}

	/// <summary>
	/// With level 1 at a 15-second record and five more levels at 2 seconds, the map opens centred
	/// on arena 2.
	/// </summary>
	[Fact]
	public void BackFromALevelTheMapScrollsToItAndStepsUpItsPoints()
	{
		Saved(15, 2, 2, 2, 2, 2);
		Assert.Equal(2f, ScrollPosition, 3);

		// Improving level 1 to 10 seconds steps its marker once, from the third to the fourth
		// points sprite, and the map scrolls back to arena 1, where the level is.
		Finish(1, 10);
		Assert.Equal(new[] { Sprites.spritePoints[3], Sprites.spritePoints[4] }, PointsSteps(1));
		Assert.Equal(1f, ScrollPosition, 3);
		string menu = Player.Do("wait 1", "show");
		Assert.StartsWith("app menu, game NoGame, level -1, time 0.00, lives 99, points 29, wildcards 5\n", menu);
		Assert.DoesNotContain("dialog Dialog", menu);
	}

	/// <summary>
	/// Same save as above, but a 2-second finish steps level 1's marker twice. The added points
	/// cross arenas[3]'s threshold, which unlocks it, scrolls the map there and awards one wildcard
	/// with its dialog.
	/// </summary>
	[Fact]
	public void PointsThatCrossAnArenasThresholdUnlockItAndAwardItsWildcard()
	{
		Saved(15, 2, 2, 2, 2, 2);
		Assert.True(Map.arenas[3].lockedAspect);

		Finish(1, 2);
		Assert.Equal(new[] { Sprites.spritePoints[3], Sprites.spritePoints[4], Sprites.spritePoints[5] }, PointsSteps(1));
		string shown = Player.Do("wait 2", "show");
		Assert.False(Map.arenas[3].lockedAspect);
		Assert.Equal(3f, ScrollPosition, 3);
		Assert.Contains("wildcards 6\n", shown);
		Assert.Contains("dialog DialogWildcardAwarded (dialogWildcardAwarded) | textQuantity: 1 | infoLine2: free play card.", shown);
	}

	/// <summary>
	/// A swipe from x 1000 to x -80 moves 1080 pixels left. While the help dialog is open, it
	/// leaves the map on arena 1. Once the top menu has faded out, each such swipe moves one arena,
	/// so two swipes go from 1 to 3, where level 13 sits at the screen's centre x of 540. A very
	/// long rightward swipe stops at arena 0.
	/// </summary>
	[Fact]
	public void ASwipeDragsTheMapWithItsLevelsWhileNoDialogIsOpen()
	{
		Player.NewDevice();
		Player.Do("click UI OnButtonHelp", "wait 0.5", "swipe 1000 1000 -80 1000", "key escape", "wait 0.5");
		Assert.Equal(1f, ScrollPosition, 3);
		Player.Do("click UI FadeOutTopMenu", "wait 0.5", "swipe 1000 1000 -80 1000", "swipe 1000 1000 -80 1000");
		Assert.Equal(3f, ScrollPosition, 3);
		Assert.True(Map.arenas[3].isVisible);
		Assert.False(Map.arenas[1].isVisible);
		Assert.Equal("button level 13 at 540 0 0 turned 0 0 0", Player.Do("where \"button level 13\""));
		Assert.Contains("dialog ButtonNotifications", Player.Do("wait 0.5", "show"));
		Player.Do("swipe 0 1000 9000 1000");
		Assert.Equal(0f, ScrollPosition, 3);
	}
}
