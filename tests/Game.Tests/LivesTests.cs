/*
 * Runs the zero-lives and wildcard flows through a built scene. Device saves lives and wildcards,
 * restarts the world from that folder and builds the scene; PlayAndDie then enters level 1 from
 * the menu, swipes and resets the ball so it dies. Assertions read the state line, open dialogs
 * with their labels, and UI objects through UI.
 */
using UnityEngine;
using Xunit;

// Zero lives (issue 10 job 4) and wildcards (job 6), through the scene that play/ builds.
public class LivesTests
{
	const string Swipe = "swipe 540 400 540 1400";

	// A second start on a device whose saved lives and wildcards are set under Economy's own keys;
	// giftReady dates the saved daily gift 20 minutes back, past its first 15-minute wait.
	static void Device(int lives, int wildcards, bool giftReady = false)
	{
		string folder = Player.NewDevice();
		// The first run quits before the prefs are written, so the next start reads the values set
		// here.
		Player.Do("quit");
		PlayerPrefs.SetInt("kLives", lives);
		PlayerPrefs.SetInt("kWildcards", wildcards);
		if (giftReady) NotificationsTests.Completed("DailyReward", 20);
		World.Restart(folder);
		// Restarts from the same folder and builds the scene again, then waits 3 s for the menu to
		// settle.
		Play.Scene.Build(folder);
		Player.Do("wait 3");
	}

	// Level 1 from the menu through the given play button, its first move and the reset button.
	static string PlayAndDie(string play = "click dialogPlayPoints OnButtonPlay")
	{
		// The start costs one life, and OnResetGame 2 s into play kills the ball; play names the
		// button that starts level 1.
		return Player.Do("click \"button level 1\" OnButton", "wait 1", play, "wait 3", Swipe, "wait 2", "click UI OnResetGame", "wait 3", "show");
	}

	static UserInterface UI => UserInterface.GetInstance();

	[Fact]
	public void AtZeroLivesADeathOpensDialogNoLivesThatHoldsUntilLivesComeAndPlayInTheMenuOpensItToo()
	{
		Device(1, 0);
		string died = PlayAndDie();
		// The start spent the only life, so the death finds zero lives and the spawn is cancelled.
		Assert.Contains("game CanceledSpawn, level 1, time 0.00, lives 0", died);
		Assert.Contains("dialog DialogNoLives (dialogNoLivesNew) | livesQuantity: 0 | livesTitle:  SPHERES LEFT!", died);
		// Inside a level the dialog offers a menu button; opened from the menu it does not.
		Assert.True(UI.dialogNoLivesNew.menuButton.activeSelf);

		// The darken, an unpaid purchase and the video with no ad leave it open at zero lives.
		string stays = Player.Do("click outsideCloserInGame Press", "click dialogNoLivesNew OnButtonLives1", "click dialogNoLivesNew OnWatchAd", "wait 2", "show");
		Assert.Contains("game CanceledSpawn, level 1, time 0.00, lives 0", stays);
		Assert.Contains("dialog DialogNoLives", stays);
		// Watching with no ad available reports that no video could load.
		Assert.Contains("cannot load video!", stays);

		Assert.Contains("app menu, game NoGame, level -1, time 0.00, lives 0", Player.Do("click dialogNoLivesNew OnBackToMenu", "wait 4", "show"));
		// At zero lives, Play in the menu stays in the menu and opens the same dialog.
		string menu = Player.Do("click \"button level 1\" OnButton", "wait 1", "click dialogPlayPoints OnButtonPlay", "wait 3", "show");
		Assert.Contains("app menu", menu);
		Assert.Contains("dialog DialogNoLives", menu);
		Assert.False(UI.dialogNoLivesNew.menuButton.activeSelf);
		Assert.Contains("dialog DialogShopWithTabs", Player.Do("click dialogNoLivesNew OnShop", "wait 1", "show"));
		Assert.True(UI.dialogShopWithTabs.TabLives.activeSelf);
	}

	[Fact]
	public void TheDailyGiftRowCountsDownItsFirstQuarterHourThenGivesItsLivesAndTheLevelGoesOn()
	{
		Device(1, 0);
		// Without a backdated gift the row counts down from under 15 minutes, and its collect
		// button is disabled.
		Assert.Matches("captionCollect: 00:1[0-4]:", PlayAndDie());
		Assert.False(UI.dialogNoLivesNew.buttonCollect.interactable);

		Device(1, 0, giftReady: true);
		Assert.Contains("quantityCollect: 25 | captionCollect: COLLECT", PlayAndDie());
		Assert.True(UI.dialogNoLivesNew.buttonCollect.interactable);
		string collected = Player.Do("click dialogNoLivesNew OnReward", "wait 3", "show");
		// Collecting gives 25 lives, closes the dialog, clears the notification badge and respawns
		// the level; the next start spends one, leaving 24.
		Assert.Contains("game ReadyToStart, level 1, time 0.00, lives 25", collected);
		Assert.DoesNotContain("DialogNoLives", collected);
		Assert.False(Economy.IsNotificationReadyAndAvailable(NotificationsManager.NotificationName.DailyReward));
		Assert.False(UI.buttonNotifications.badgeLabel.gameObject.activeSelf);
		Assert.Contains("lives 24", Player.Do(Swipe, "wait 1", "show"));
	}

	[Fact]
	public void AWatchedVideoGivesItsLivesAndTheLevelGoesOn()
	{
		Device(1, 0);
		PlayAndDie();
		AdNetwork.SetAdAvailable(true, true);
		string watched = Player.Do("click dialogNoLivesNew OnWatchAd", "wait 3", "show");
		// A watched rewarded ad gives 10 lives and respawns the level.
		Assert.Contains("game ReadyToStart, level 1, time 0.00, lives 10", watched);
		Assert.DoesNotContain("DialogNoLives", watched);
	}

	[Fact]
	public void WithWildcardsZeroLivesOffersOneNoLeadsToDialogNoLivesAndYesPlaysWithoutLives()
	{
		Device(1, 2);
		string died = PlayAndDie();
		Assert.Contains("dialog DialogNoLivesWildcard", died);
		// The trailing space stops DialogNoLivesWildcard from matching.
		Assert.DoesNotContain("DialogNoLives ", died);
		// A tap on the darken answers No.
		string no = Player.Do("click outsideCloserInGame Press", "wait 1", "show");
		Assert.Contains("dialog DialogNoLives (dialogNoLivesNew)", no);
		Assert.DoesNotContain("DialogNoLivesWildcard", no);
		// Answering No spends no wildcard.
		Assert.Contains("wildcards 2", no);

		Player.Do("click dialogNoLivesNew OnBackToMenu", "wait 4");
		Assert.Contains("dialog DialogNoLivesWildcard", Player.Do("click \"button level 1\" OnButton", "wait 1", "click dialogPlayPoints OnButtonPlay", "wait 1", "show"));
		string yes = Player.Do("click dialogNoLivesWildcard OnButtonAccept", "wait 4", Swipe, "wait 1", "show");
		// Yes spends one card and starts the level in NormalWildcard mode without charging a life.
		Assert.Contains("app game, game Playing, level 1, time 1.02, lives 0, points 0, wildcards 1", yes);
		Assert.Equal(GameMode.NormalWildcard, Game.currentGameMode);

		// In a level, Yes continues it, and the next death respawns without asking again.
		Device(1, 2);
		PlayAndDie();
		// After Yes inside a level, a further death respawns without the dialog, and the wildcard
		// display stays on.
		string accept = Player.Do("click dialogNoLivesWildcard OnButtonAccept", "wait 3", Swipe, "wait 1", "click UI OnResetGame", "wait 3", "show");
		Assert.Contains("game ReadyToStart, level 1, time 0.00, lives 0, points 0, wildcards 1", accept);
		Assert.DoesNotContain("DialogNoLives", accept);
		Assert.True(UI.displayWildcardGame.gameObject.activeSelf);
	}

	[Fact]
	public void AWildcardPlayIsConfirmedOnceAndChargesNoLifeToStartOrContinue()
	{
		Device(100, 5);
		// Choosing the wildcard play asks for confirmation first and spends nothing yet.
		Assert.Contains("dialog DialogPlayWildcardActivate", Player.Do("click \"button level 1\" OnButton", "wait 1", "click dialogPlayPoints OnButtonPlayWildcard", "wait 1", "show"));
		Assert.Contains("lives 100, points 0, wildcards 5", Player.Show());
		Assert.Contains("game ReadyToStart, level 1, time 0.00, lives 100, points 0, wildcards 4", Player.Do("click dialogPlayWildcardActivate OnButtonYes", "wait 4", "show"));
		// A reset and a second start charge no life.
		Assert.Contains("game Playing, level 1, time 1.02, lives 100, points 0, wildcards 4", Player.Do(Swipe, "wait 1", "click UI OnResetGame", "wait 3", Swipe, "wait 1", "show"));
	}

	[Fact]
	public void WithNoWildcardsTheWildcardButtonsOpenDialogNoWildcardsAndItsShopTab()
	{
		Device(100, 0);
		string none = Player.Do("click \"button level 1\" OnButton", "wait 1", "click dialogPlayPoints OnButtonPlayWildcard", "wait 1", "show");
		Assert.Contains("dialog DialogNoWildcards (dialogNoWildcardsNew)", none);
		Assert.Contains("dialog DialogShopWithTabs", Player.Do("click dialogNoWildcardsNew OnButtonShop", "wait 1", "show"));
		Assert.True(UI.dialogShopWithTabs.TabWildcards.activeSelf);

		Player.Do("click UI OnButtonDialogsOutsideCloser", "wait 1");
		Player.Enter(1);
		string pause = Player.Do(Swipe, "wait 1", "click UI OnButtonPause", "wait 1", "click dialogPause OnButtonPlayWildcard", "wait 1", "show");
		Assert.Contains("game Paused", pause);
		// From the pause dialog the dialogNoWildcards instance opens over a paused game, while the
		// menu opens dialogNoWildcardsNew.
		Assert.Contains("dialog DialogNoWildcards (dialogNoWildcards)", pause);
	}

	[Fact]
	public void ThePauseWildcardButtonSpendsOneCardAndTheRestOfTheLevelIsFree()
	{
		Device(100, 5);
		Player.Enter(1);
		string used = Player.Do(Swipe, "wait 1", "click UI OnButtonPause", "wait 1", "click dialogPause OnButtonPlayWildcard", "wait 1", "show");
		// The first start cost one life; the pause wildcard spends one card, closes the pause and
		// resumes play.
		Assert.Contains("game Playing, level 1, time 2.02, lives 99, points 0, wildcards 4", used);
		Assert.DoesNotContain("DialogPause", used);
		Assert.True(UI.displayWildcardGame.gameObject.activeSelf);
		Assert.Contains("lives 99, points 0, wildcards 4", Player.Do("click UI OnResetGame", "wait 3", Swipe, "wait 1", "show"));

		string again = Player.Do("click UI OnButtonPause", "wait 1", "click dialogPause OnButtonPlayWildcard", "wait 1", "show");
		// A second use in the same level shows the generic already-wildcard dialog and spends
		// nothing.
		Assert.Contains("dialog GenericDialog (dialogGameAlreadyWildcard)", again);
		Assert.Contains("wildcards 4", again);
	}

	[Fact]
	public void ARecordRunAtFivePointsCostsNeitherLifeNorWildcard()
	{
		Device(100, 5);
		Player.Enter(1);
		Player.Do(Swipe, "wait 2", "contact Gate", "wait 3", "click UI OnButtonDialogsOutsideCloser", "click dialogFinish OnButtonMenu", "wait 4");
		string before = Player.Show();
		Assert.Contains("points 5, wildcards 5", before);
		// Cuts "lives N" out of the state line, whatever the finish left, so the later checks can
		// compare against it.
		string lives = before.Substring(before.IndexOf("lives "), before.IndexOf(", points") - before.IndexOf("lives "));

		// At five points the level button opens the record dialog instead of the play-points one.
		Assert.Contains("dialog DialogPlayRecord (dialogPlayRecord) | titleLabel: 关卡 1 | currentTimeMinSec: 00:02.", Player.Do("click \"button level 1\" OnButton", "wait 1", "show"));
		Assert.Contains(lives + ", points 5, wildcards 5", PlayAndDie("click dialogPlayRecord OnButtonPlay"));
		Assert.Contains(lives + ", points 5, wildcards 5", Player.Do(Swipe, "wait 1", "show"));
		// The record play runs in NormalWildcard mode.
		Assert.Equal(GameMode.NormalWildcard, Game.currentGameMode);
	}
}
