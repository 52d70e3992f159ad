/*
 * Plays level 1 in Normal mode through Player's scripted commands and checks the state line that
 * "show" prints: game state, level, timer, lives and ball position. Each test starts from a new
 * device entering level 1, so lives begin at 100.
 */
using Xunit;

/// <summary>The player's ball in level 1 (Normal mode): its first move, its death and respawn, and its finish.</summary>
public class BallTests
{
	/// <summary>
	/// A drag from y 400 to y 1400 in screen pixels, the move that starts the ball.
	/// </summary>
	const string Swipe = "swipe 540 400 540 1400";
	const string AtSpawn = "ball at 0 0.54 -10.5";
	/// <summary>
	/// The checkpoint's position, where the ball respawns once the checkpoint has been passed.
	/// </summary>
	const string AtCheckpoint = "ball at 0 0 -0.5";

	static void InLevel()
	{
		Player.NewDevice();
		Player.Enter(1);
	}

	[Fact]
	public void OnlyTheFirstRealSwipeStartsTheTimerAndChargesALife()
	{
		InLevel();
		// A tap is not a swipe, and leaving the floor before any start causes no death, so the
		// level stays ready with the timer at zero and no life spent.
		Assert.Contains("game ReadyToStart, level 1, time 0.00, lives 100", Player.Do("tap 540 900", "leave Floor", "wait 1", "show"));
		Assert.Contains(AtSpawn, Player.Show());
		string playing = Player.Do(Swipe, "wait 1", "show");
		Assert.Contains("game Playing, level 1, time 1.", playing);
		Assert.Contains("lives 99", playing);
		// A second swipe during play charges no further life.
		Assert.Contains("lives 99", Player.Do(Swipe, "wait 1", "show"));
	}

	[Fact]
	public void FallingRespawnsAtTheSpawnPointAndTheNextStartCostsALife()
	{
		InLevel();
		// Leaving the floor starts the fall, and 5 s covers both the death and the respawn.
		string respawned = Player.Do(Swipe, "wait 1", "leave Floor", "wait 5", "show");
		Assert.Contains("game ReadyToStart, level 1, time 0.00, lives 99", respawned);
		Assert.Contains(AtSpawn, respawned);
		Assert.Contains("game Playing, level 1, time 0.5", Player.Do(Swipe, "wait 0.5", "show"));
		Assert.Contains("lives 98", Player.Show());
	}

	[Fact]
	public void AFallDiesOnceAndNotWhileTheResetButtonHasTheBallDying()
	{
		InLevel();
		int deaths = 0;
		BallBehaviour.BallWillDieEvent += () => deaths++;
		// 2.4 s after leaving the floor, the fall has raised exactly one death and the game waits
		// to spawn.
		Player.Do(Swipe, "wait 1", "leave Floor", "wait 2.4");
		Assert.Equal(1, deaths);
		Assert.Contains("game WillSpawn", Player.Show());

		// Pressed 1.9 s into the next fall, the reset button's 0.25 s fade spans the 20 units' mark.
		Player.Do("wait 2", Swipe, "leave Floor", "wait 1.9", "click UI OnButtonReset", "wait 3");
		// The ball is already dying from the reset, so the fall passing its mark raises no second
		// death; lives read 98 after the two starts.
		Assert.Equal(1, deaths);
		Assert.Contains("game ReadyToStart, level 1, time 0.00, lives 98", Player.Show());
	}

	[Fact]
	public void TheCheckpointShowsItsLabelAndHoldsTheRespawnForFallsAndTheResetButton()
	{
		InLevel();
		Player.Do(Swipe, "wait 0.5", "contact \"Checkpoint  1\"");
		UnityEngine.UI.Text label = UserInterface.GetInstance().labelCheckpoint;
		// Right after the contact the label is shown and still scaled below full size.
		Assert.True(label.enabled && label.gameObject.activeInHierarchy && label.rectTransform.localScale.x < 1f);

		string continued = Player.Do("leave Floor", "wait 4", "show");
		Assert.Contains("game ReadyToContinue, level 1, time 4.", continued);
		Assert.Contains("lives 99", continued);
		Assert.Contains(AtCheckpoint, continued);
		Assert.Contains("lives 98", Player.Do(Swipe, "wait 0.5", "show"));

		string reset = Player.Do("click UI OnButtonReset", "wait 1", "show");
		Assert.Contains("game ReadyToContinue", reset);
		Assert.Contains(AtCheckpoint, reset);
	}

	[Fact]
	public void TheResetButtonRestartsAtTheSpawnPoint()
	{
		InLevel();
		string reset = Player.Do(Swipe, "wait 2", "click UI OnButtonReset", "wait 1", "show");
		Assert.Contains("game ReadyToStart, level 1, time 0.00, lives 99", reset);
		Assert.Contains(AtSpawn, reset);
	}

	[Fact]
	public void TheFinishPadOpensDialogFinishAfterTheBallBrakes()
	{
		InLevel();
		int finishes = 0;
		Game.GameFinishEvent += () => finishes++;
		string braking = Player.Do(Swipe, "wait 1", "contact Gate", "wait 0.5", "show");
		Assert.DoesNotContain("DialogFinish", braking);
		Assert.Equal(0, finishes);

		string finished = Player.Do("wait 3", "show");
		Assert.Contains("dialog DialogFinish (dialogFinish) stars 5", finished);
		Assert.Equal(1, finishes);
	}
}
