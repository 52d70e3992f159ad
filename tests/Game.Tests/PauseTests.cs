/*
 * Plays levels through Player and checks the pause dialog, the ads requested after a death, after
 * a restart and on return to the menu, and the cross-promotion banner and dialog. Every test
 * starts from Player.NewDevice. Play is the first swipe that sets the ball going, and Finish
 * enters a level, plays it to the Gate and returns the menu's show output.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Pause (issue 10 job 5), ads after a death, a restart and back in the menu (job 9) and the
// cross-promotion (job 14), through the scene that play/ builds.
public class PauseTests
{
	/// <summary>
	/// Prefix of the pause dialog's line in show output, matching it whatever its title.
	/// </summary>
	const string Paused = "dialog DialogPause";

	static void Play()
	{
		// A downward swipe from y 400 to y 1400 starts the level, and the one-second wait lets
		// play begin before the next command.
		Player.Do("swipe 540 400 540 1400", "wait 1");
	}

	static Sprite Icon(Button button)
	{
		// Assumes the button's icon Image is its first child.
		return button.transform.GetChild(0).GetComponent<Image>().sprite;
	}

	/// <summary>
	/// The pause button and the back key both open the pause dialog. The dialog's play button or a
	/// second back key resumes, and going to the background and back opens it again.
	/// </summary>
	[Fact]
	public void ThePauseButtonTheBackKeyAndTheBackgroundOpenThePauseDialogAndPlayResumes()
	{
		Player.NewDevice();
		Player.Enter(1);
		Play();
		string pause = Player.Do("click UI OnButtonPause", "wait 1", "show");
		Assert.Contains("game Paused, level 1", pause);
		Assert.Contains(Paused + " (dialogPause) | title: 关卡 1", pause);
		Assert.DoesNotContain(Paused, Player.Do("click dialogPause OnButtonPlay", "wait 1", "show"));
		Assert.Contains(Paused, Player.Do("key escape", "wait 1", "show"));
		Assert.Contains("game Playing", Player.Do("key escape", "wait 1", "show"));
		Assert.Contains(Paused, Player.Do("background", "foreground", "wait 1", "show"));
	}

	[Fact]
	public void GoingToTheBackgroundWhileTheResumeFadeRunsLeavesThePauseDialogOpenAndItsResumeLetsTheLevelFinish()
	{
		Player.NewDevice();
		Player.Enter(1);
		Play();
		// Two frames after pressing play, the resume fade is still running when the app goes to
		// the background.
		Player.Do("click UI OnButtonPause", "wait 1", "click dialogPause OnButtonPlay", "frame", "frame");
		Assert.Contains(Paused, Player.Do("background", "foreground", "wait 1", "show"));
		Assert.Contains("game Finished", Player.Do("click dialogPause OnButtonPlay", "wait 1", "contact Gate", "wait 3", "show"));
	}

	/// <summary>
	/// In the menu, going to the background opens no pause. In a level, pausing stops working once
	/// the ball has left the floor: 2.2 seconds later the game is waiting to respawn and ignores
	/// the pause button.
	/// </summary>
	[Fact]
	public void ThePauseOpensOnlyInALevelAndNotWhileTheBallDies()
	{
		Player.NewDevice();
		Player.Do("background", "foreground", "wait 1");
		Assert.Contains("app menu", Player.Show());
		Player.Enter(1);
		// Going to the background waits for the first swipe; the back key does not.
		Assert.DoesNotContain(Paused, Player.Do("background", "foreground", "wait 1", "show"));
		Assert.Contains(Paused, Player.Do("key escape", "wait 1", "show"));
		Player.Do("key escape");
		Play();
		string dying = Player.Do("leave Floor", "wait 2.2", "click UI OnButtonPause", "wait 0.2", "show");
		Assert.Contains("game WillSpawn", dying);
		Assert.DoesNotContain(Paused, dying);
	}

	/// <summary>
	/// Restart puts the level back to ReadyToStart with its time at 0.00. Quit leads to the menu,
	/// where the level reads -1.
	/// </summary>
	[Fact]
	public void RestartAndQuitFromThePause()
	{
		Player.NewDevice();
		Player.Enter(1);
		Play();
		string restart = Player.Do("click UI OnButtonPause", "wait 1", "click dialogPause OnButtonRestart", "wait 2", "show");
		Assert.Contains("game ReadyToStart, level 1, time 0.00", restart);
		Assert.DoesNotContain(Paused, restart);
		Play();
		string quit = Player.Do("key escape", "wait 1", "click dialogPause OnButtonQuit", "wait 4", "show");
		Assert.Contains("app menu, game NoGame, level -1", quit);
		Assert.DoesNotContain(Paused, quit);
	}

	/// <summary>
	/// The toggles are pressed in the pause dialog. After a restart, the menu's own buttons show
	/// both off, and toggling sound in the next pause turns only sound back on.
	/// </summary>
	[Fact]
	public void TheSoundAndMusicTogglesSwapTheirIconsAndHoldOnTheNextStart()
	{
		string folder = Player.NewDevice();
		Player.Enter(1);
		Player.Do("click UI OnButtonPause", "wait 1", "click dialogPause/buttonSound OnButtonSound", "click dialogPause/buttonMusic OnButtonMusic");
		UserInterface ui = UserInterface.GetInstance();
		SpriteManager sprites = SpriteManager.GetInstance();
		Assert.Same(sprites.spriteSoundOff, Icon(ui.dialogPause.buttonSound));
		Assert.Same(sprites.spriteMusicOff, Icon(ui.dialogPause.buttonMusic));

		Player.Restart(folder);
		// The restart rebuilds the scene, so the interface and sprites are fetched again rather
		// than reused.
		ui = UserInterface.GetInstance();
		sprites = SpriteManager.GetInstance();
		Assert.Same(sprites.spriteSoundOff, Icon(ui.buttonSound));
		Assert.Same(sprites.spriteMusicOff, Icon(ui.buttonMusic));
		Player.Enter(1);
		Player.Do("key escape", "wait 1", "click dialogPause/buttonSound OnButtonSound");
		Assert.Same(sprites.spriteSoundOn, Icon(ui.dialogPause.buttonSound));
		Assert.Same(sprites.spriteMusicOff, Icon(ui.dialogPause.buttonMusic));
	}

	static string Finish(int level)
	{
		Player.Enter(level);
		Play();
		// The 4-second wait in the menu gives any dialog or ad request on the return time to
		// happen before show.
		return Player.Do("contact Gate", "wait 3", "click UI OnButtonDialogsOutsideCloser", "click dialogFinish OnButtonMenu", "wait 4", "show");
	}

	[Fact]
	public void AfterADeathARestartAndBackInTheMenuAnAdIsAskedForAndTheGameGoesOn()
	{
		Player.NewDevice();
		// Counts the times the ad event fires; the handler stays subscribed for the rest of the
		// test.
		int asked = 0;
		Economy.FinishedWatchingAdEvent += () => asked++;
		// The default locations wait a minute after the app got focus (idled here in one-second
		// frames); then the network has one ad.
		Player.Idle(60);
		// Loads the ad that IsLoaded(false) reports; it is shown, and so gone, after the death.
		AdNetwork.SetAdAvailable(false, true);
		Player.Enter(1);
		Play();
		Assert.Contains("game ReadyToContinue", Player.Do("contact \"Checkpoint  1\"", "leave Floor", "wait 3", "show"));
		Assert.False(AdNetwork.IsLoaded(false));
		Assert.Equal(1, asked);

		Play();
		// Each shown ad uses up the loaded one, so a new one is made available before every point
		// where an ad is expected.
		AdNetwork.SetAdAvailable(false, true);
		Assert.Contains("game ReadyToStart", Player.Do("key escape", "wait 1", "click dialogPause OnButtonRestart", "wait 2", "show"));
		Assert.Equal(2, asked);

		// Back in the menu an ad is asked for only above 5 points.
		AdNetwork.SetAdAvailable(false, true);
		Play();
		Assert.Contains("app menu, game NoGame", Player.Do("contact Gate", "wait 3", "click UI OnButtonDialogsOutsideCloser", "click dialogFinish OnButtonMenu", "wait 4", "show"));
		// Level 1 brings exactly 5 points, which is not above 5, so the count stays at 2. Level 2
		// pushes the total over and raises it to 3.
		Assert.Equal(5, Economy.totalPoints);
		Assert.Equal(2, asked);
		Assert.Contains("app menu, game NoGame", Finish(2));
		Assert.Equal(3, asked);
	}

	/// <summary>
	/// Releasing the map away from the banner sends no tracking event. After the map is scrolled to
	/// the banner's marker, a release reports the impression; Distinct lets the same event appear
	/// more than once. Clicking the banner opens the configured store address and marks the action
	/// as taken.
	/// </summary>
	[Fact]
	public void TheCrossPromotionBannerReportsItsImpressionWhereTheMapRestsAndItsClickOpensTheStore()
	{
		Player.NewDevice();
		RemoteSettings.SetValues(new Dictionary<string, object> { { "crossPromoButtonLabel", "Play Evo" }, { "crossPromoURL_android", "https://store.example/evo" } });
		ScrollRectController map = UserInterface.GetInstance().scrollLevels.scrollController;
		AppsFlyer.sent.Clear();
		// A null event data stands for the player letting go, with no pointer details needed.
		map.OnEndDrag(null);
		Assert.Empty(AppsFlyer.sent);

		// The player drags the map to the banner and lets go.
		map.ScrollHorizontalToChild(Object.FindObjectOfType<ArenaCrossPromo>().fullyVisibleMarker.rectTransform);
		Player.Do("wait 1");
		map.OnEndDrag(null);
		Assert.Equal(new[] { "trackCrossPromoteImpression YOUR_PROMOTED_APP_ID Trials To Evo" }, AppsFlyer.sent.Distinct());

		Player.Do("click \"Arena Cross Promo\" OnButtonGo");
		Assert.Equal("https://store.example/evo", Application.lastOpenedURL);
		Assert.StartsWith("trackAndOpenStore YOUR_PROMOTED_APP_ID Trials To Evo", AppsFlyer.sent.Last());
		Assert.True(DialogCrossPromo.WasActionTaken());
	}

	/// <summary>
	/// With the threshold at level 2, finishing level 1 shows nothing, while finishing level 2
	/// opens the dialog and reports its impression. Leaving level 3 later on the same day does not
	/// show it again.
	/// </summary>
	[Fact]
	public void BackInTheMenuFromTheThresholdLevelOnTheCrossPromotionDialogOpensOnItsSchedule()
	{
		Player.NewDevice();
		RemoteSettings.SetValues(new Dictionary<string, object> { { "crossPromoThresholdLevel", 2 } });
		Assert.DoesNotContain("DialogCrossPromo", Finish(1));
		AppsFlyer.sent.Clear();
		Assert.Contains("dialog DialogCrossPromo (dialogCrossPromo)", Finish(2));
		Assert.Equal("trackCrossPromoteImpression YOUR_PROMOTED_APP_ID Trials To Evo", AppsFlyer.sent.Last());
		// Shown today, it waits a day.
		Player.Do("click UI OnButtonDialogsOutsideCloser", "wait 1");
		Player.Enter(3);
		Assert.DoesNotContain("DialogCrossPromo", Player.Do("key escape", "wait 1", "click dialogPause OnButtonQuit", "wait 4", "show"));
	}
}
