/*
 * Drives the game from a fresh start with scripted player input and checks the text that "show"
 * reports. The first test goes through consent, help, level choice, a swipe and reaching the gate,
 * then back to the menu. The second test pages through help and checks the analytics events sent.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void TheFirstStartRunsToTheEndOfTheFirstLevel()
	{
		// World.Fresh resets every static field and gives a new data folder, so no earlier test's
		// progress carries over.
		Play.Scene.Build(World.Fresh());
		Assert.Contains("dialog DialogConsent", Player.Do("wait 3", "show"));
		Assert.Contains("dialog DialogHelp", Player.Do("click dialogConsent OnAgeToggle", "click UI OnButtonConsent", "wait 1", "show"));
		Assert.Contains("dialog DialogPlayPoints", Player.Do("key escape", "wait 1", "click \"button level 1\" OnButton", "wait 1", "show"));
		Assert.Contains("game ReadyToStart, level 1", Player.Do("click dialogPlayPoints OnButtonPlay", "wait 3", "show"));
		Assert.Contains("game Playing", Player.Do("swipe 540 400 540 1400", "wait 2", "show"));

		// The finish output is kept so state, stars and time left are all checked on one snapshot.
		string finish = Player.Do("contact Gate", "wait 3", "show");
		Assert.Contains("game Finished", finish);
		Assert.Contains("dialog DialogFinish (dialogFinish) stars 5", finish);
		Assert.Contains("leftTimeMinSec: 00:02.", finish);

		Assert.Contains("app menu, game NoGame, level -1, time 0.00, lives 99, points 5", Player.Do("click UI OnButtonDialogsOutsideCloser", "click dialogFinish OnButtonMenu", "wait 3", "show"));
	}

	[Fact]
	public void ReadingTheHelpToItsEndFinishesIt()
	{
		Play.Scene.Build(World.Fresh());
		Player.Do("wait 3", "click dialogConsent OnAgeToggle", "click UI OnButtonConsent", "wait 1");
		// Four Next clicks page to the end of help, which closes the dialog.
		Assert.DoesNotContain("DialogHelp", Player.Do("click dialogHelp OnButtonNext", "click dialogHelp OnButtonNext", "click dialogHelp OnButtonNext", "click dialogHelp OnButtonNext", "wait 1", "show"));
		// Closing help with Next must have sent an event whose values include "Close - Next".
		Assert.Contains(UnityEngine.Analytics.Analytics.sent, e => e.Value != null && e.Value.Values.Contains("Close - Next"));
	}
}
