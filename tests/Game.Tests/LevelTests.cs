/*
 * Exercises level parts on real level prefabs through the scripted Player: baking when a level
 * starts, checkpoint and camera triggers, the trampoline, the run recorder and its playback, and
 * edit-mode handles. It also covers what a world reset or restart leaves on rollers, propellers,
 * balance platforms and shared meshes. Objects are found by name through Commands.Find, and
 * private fields are read through World.Private.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Play;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The level parts: baking as Game starts a level, the checkpoint rule, the run recorder and player, the editor's handles.</summary>
public class LevelTests
{
	const string Swipe = "swipe 540 400 540 1400";

	[Fact]
	public void ALevelOfControllerPartsBakesWhenGameStartsIt()
	{
		Player.NewDevice();
		// A second level in the scene hears the same static events but is not the one started.
		GameObject other = Object.Instantiate(Resources.Load<GameObject>("LevelPrefabs/Level.02/Level.02"));
		other.SetActive(true);
		// Counted before level 1 starts, while the other level is still untouched.
		int parts = other.GetComponentsInChildren<ControllerGeneric>().Length;
		Player.Enter(1);

		string level = Player.Do("list \"LEVEL Level.01\"");
		// Baking adds a spawn point under the checkpoint and combines the walls, and no object
		// named CP  1 is left.
		Assert.Contains("LEVEL Level.01/Checkpoint  1/generated temporary spawn point", level);
		Assert.Contains("LEVEL Level.01/Walls Combined", level);
		Assert.DoesNotContain("CP  1", level);
		Assert.Equal(1, Commands.Find("Checkpoint  1").GetComponent<CheckPointOnContact>().checkPointNumber);
		Assert.Equal(11, parts);
		// Level 1's own controllers are gone after baking, so every ControllerGeneric still in the
		// scene belongs to the level that was not started.
		Assert.Equal(parts, Object.FindObjectsOfType<ControllerGeneric>().Length);
		Assert.True(Commands.Find("LEVEL Level.01").GetComponent<LevelController>().allColliders.All(c => c.enabled));
	}

	[Fact]
	public void InLevelFiveACameraViewTurnsTheCameraAnInstantCheckpointTakesTheRespawnAndTheButtonOpensTheFinishToTheWaitingBall()
	{
		// With saved progress on levels 1 to 4, level 5 can be entered.
		FinishTests.StartWithProgress(Player.NewDevice(), (1, 9f, 5), (2, 9f, 5), (3, 9f, 5), (4, 9f, 5));
		Player.Enter(5);
		// After the camera view switch, the camera's Euler angles end at 25, 270, 0.
		Assert.EndsWith("turned 25 270 0", Player.Do(Swipe, "wait 0.5", "contact CameraViewSwitch", "wait 2", "where \"Z Camera\""));
		Assert.Equal("SpawnPoint at 0 0.54 -3 turned 0 0 0", Player.Do("contact \"Checkpoint Trigger  2\"", "where SpawnPoint"));
		// Touching the gate alone does not finish level 5; the finish comes only after the button
		// activator is hit.
		Assert.Contains("game Playing", Player.Do("contact Gate", "wait 1", "show"));
		Assert.Contains("game Finished", Player.Do("contact ButtonActivator", "wait 1", "show"));
	}

	[Fact]
	public void TheTrampolineThrowsTheBallUpAndTheCameraFollowsItIntoTheAir()
	{
		Player.NewDevice();
		Player.Enter(1);
		Player.Do(Swipe, "wait 0.5", "contact \"TrampolineTrampoline Trigger\"", "wait 0.3");
		// Within 0.3 s of the trampoline the ball is above 3 units, and the camera's private
		// in-air flag is set.
		Assert.True(BallBehaviour.GetInstance().transform.position.y > 3f);
		Assert.True(World.Private<bool>(Object.FindObjectOfType<OrbitCamera>(), "inAirView"));
	}

	[Fact]
	public void EndingTheLateralViewBringsTimeBackToFullSpeed()
	{
		Player.NewDevice();
		Player.Enter(1);
		Player.Do(Swipe, "wait 0.3", "click \"Z Camera\" SwitchToLateralView", "wait 0.5", "click \"Z Camera\" EndLateralView", "wait 4");
		// 4 s after the lateral view ends, the time scale is back to exactly 1.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void ACheckpointTakesTheRespawnPointOnceUntilTheLevelRestarts()
	{
		Player.NewDevice();
		Player.Enter(1);
		var fired = new List<int>();
		Game.CheckpointActivatedEvent += fired.Add;
		Player.Do(Swipe, "wait 0.5");
		GameObject checkpoint = Commands.Find("Checkpoint  1");
		// A collider other than the ball's, here the gate's, entering the checkpoint trigger fires
		// nothing.
		checkpoint.SendMessage("OnTriggerEnter", Commands.Find("Gate").GetComponent<Collider>());
		Assert.Empty(fired);

		// Two contacts fire the event once and move the spawn point to the checkpoint.
		Player.Do("contact \"Checkpoint  1\"", "contact \"Checkpoint  1\"");
		Assert.Equal(new[] { 1 }, fired);
		Assert.Equal(checkpoint.transform.position, SpawnPoint.GetGameObject().transform.position);

		// A restart from the pause dialog arms the checkpoint again, so the next contact fires
		// once more.
		Player.Do("click UI OnButtonPause", "wait 1", "click dialogPause OnButtonRestart", "wait 3", Swipe, "wait 0.5", "contact \"Checkpoint  1\"");
		Assert.Equal(new[] { 1, 1 }, fired);
	}

	[Fact]
	public void TheRecorderWritesARunAndThePlayerPlaysItBack()
	{
		string folder = Player.NewDevice();
		Player.Enter(1);
		string file = Path.Combine(folder, "GameRecording_Level01.xml");
		var player = Commands.Find("GameRecorderPlayer").GetComponent<GameRecorderPlayer>();
		Player.Do("click GameRecorderPlayer Play");
		// No recording file exists yet, so Play has nothing to load and the player is neither
		// available nor playing.
		Assert.False(player.isAvailable || player.isPlaying);

		Player.Do("click GameRecorder StartRecording", "wait 0.2", Swipe, "wait 1", "click GameRecorder StopRecording");
		string xml = File.ReadAllText(file);
		// Positions are fractions of the screen: 540, 400 and 1400 on a 1080 by 1920 screen give
		// 0.5, 0.20833 and 0.72917. The duration is written as 0.1 s.
		Assert.Matches("<TouchData><t f=\"1[0-9]\" posS=\"0.50000,0.20833,0.00000\" posE=\"0.50000,0.72917,0.00000\" dur=\"0.10000\" /></TouchData>", xml);
		// The last recorded ball position is parsed back; z above -5 shows the ball travelled from
		// its spawn at -10.5.
		Vector3 last = Teltavex.Utils.StringToVector3(xml.Split("<b pos=\"").Last().Split('"')[0]);
		Assert.True(last.z > -5f);

		// Starting playback puts the level back at its start, with one life already spent on the
		// recorded run.
		Assert.Contains("game ReadyToStart, level 1, time 0.00, lives 99, points 0, wildcards 5, ball at 0 0.54 -10.5", Player.Do("click GameRecorderPlayer Play", "frame", "show"));
		Transform hand = TutorialInterface.GetInstance().hand;
		bool handShown = false;
		// Playback is stepped one frame at a time, up to 100 frames, noting whether the tutorial
		// hand ever shows the replayed touch.
		for (int i = 0; i < 100 && player.isPlaying; i++)
		{
			Player.Do("frame");
			handShown |= hand.gameObject.activeSelf;
		}
		Assert.True(handShown);
		Assert.False(player.isPlaying);
		// The replayed ball ends within 0.2 units of where the recorded run ended.
		Assert.True(Vector3.Distance(last, BallBehaviour.GetInstance().transform.position) < 0.2f);
	}

	[Fact]
	public void UnderCommaDecimalsTheRecorderWritesAndThePlayerReadsTheSwipeDurationWithADot()
	{
		string folder = Player.NewDevice();
		Player.Enter(1);
		World.InLanguage("de-DE", () =>
		{
			Player.Do("click GameRecorder StartRecording", "wait 0.2", Swipe, "wait 1", "click GameRecorder StopRecording");
			// German culture writes decimals with a comma, but the duration must still be written
			// with a dot.
			Assert.Contains("dur=\"0.10000\"", File.ReadAllText(Path.Combine(folder, "GameRecording_Level01.xml")));
			Player.Do("click GameRecorderPlayer Play", "wait 2");
			Assert.False(TutorialInterface.GetInstance().hand.gameObject.activeSelf);
		});
	}

	[Fact]
	public void InEditModeEachPartGetsAHandleThatItFollowsAndTheSpawnHandleAlignsInTheCheckpoint()
	{
		Scene.Build(World.Fresh(), 1);
		string handles = Player.Do("wait 0.1", "show");
		Assert.Contains("handles: 7", handles);
		Assert.Contains("handle \"RC CheckPoint Spawn(Clone)\" at 0 0 10 scale 1 1 1 -> CheckPoint Spawn(Clone) at 0 0 10", handles);

		// Moving and scaling a handle moves and scales its part to match after one frame.
		string moved = Player.Do("move \"RC Wall\" -3 0 2", "scale \"RC Wall\" 1 2 5", "scale \"RC CheckPoint\" 2 3 4", "move \"RC CheckPoint\" 1 2 12", "frame", "show");
		Assert.Contains("handle \"RC Wall\" at -3 0 2 scale 1 2 5 -> Wall at -3 0 2 scale 1 2 5", moved);
		Assert.Contains("handle \"RC CheckPoint\" at 1 2 12 scale 2 3 4 -> CP  1 at 1 2 12 scale 2 3 4", moved);
		// The spawn handle stays centred on x and z and inside the checkpoint's floor on y.
		Assert.Contains("handle \"RC CheckPoint Spawn(Clone)\" at 1 1 12 scale 1 1 1 -> CheckPoint Spawn(Clone) at 1 1 12", moved);

		string aligned = Player.Do("click \"RC CheckPoint Spawn(Clone)\" SetAlignX LeftOut", "frame", "frame", "show");
		// Aligning the spawn LeftOut puts it at x -0.5, with y and z unchanged.
		Assert.Contains("handle \"RC CheckPoint Spawn(Clone)\" at -0.5 1 12 scale 1 1 1 -> CheckPoint Spawn(Clone) at -0.5 1 12", aligned);

		Player.Do("click \"CP  1\" PrepareForGame");
		// Baking the checkpoint places the generated spawn point where the aligned handle left it.
		Assert.Equal(new Vector3(-0.5f, 1, 12), Commands.Find("generated temporary spawn point").transform.position);
	}

	[Fact]
	public void AWorldResetBeforeItsLevelIsReadyLeavesARollerAndAPropellerAsTheyWere()
	{
		Player.NewDevice();
		GameObject other = Object.Instantiate(Resources.Load<GameObject>("LevelPrefabs/Level.02/Level.02"));
		other.SetActive(true);
		// The other level's roller and propeller are prepared by hand, so that level is never made
		// ready; entering level 1 resets the world, and their rotations must stay as they were.
		other.GetComponentInChildren<ControllerRoller>().PrepareForGame();
		other.GetComponentInChildren<ControllerPropeller>().PrepareForGame();
		Transform roller = other.GetComponentInChildren<Roller>().transform, hub = other.GetComponentInChildren<Propeller>().transform;
		Quaternion rollerAt = roller.rotation, hubAt = hub.rotation;
		Player.Enter(1);
		Assert.Equal((rollerAt, hubAt), (roller.rotation, hub.rotation));
	}

	[Fact]
	public void ABalancePlatformLeftAfterARestartRecentresItself()
	{
		FinishTests.StartWithProgress(Player.NewDevice(), (1, 9f, 5), (2, 9f, 5), (3, 9f, 5), (4, 9f, 5), (5, 9f, 5));
		// Set on the loaded prefab before entering, so the level 6 instance starts with automatic
		// movement off.
		Resources.Load<GameObject>("LevelPrefabs/Level.06/Level.06").GetComponentInChildren<PlatformBalance>(true).autoMovement = false;
		Player.Enter(6);
		Player.Do(Swipe, "wait 0.5", "contact \"Platform Balance\"", "click UI OnButtonPause", "wait 1", "click dialogPause OnButtonRestart", "wait 3", "leave \"Platform Balance\"");
		HingeJoint hinge = Commands.Find("Platform Balance").GetComponent<HingeJoint>();
		// The platform is tilted 5 degrees after the ball has left it, and within 0.5 s it must
		// turn its motor on to recentre.
		hinge.angle = 5f;
		Player.Do("wait 0.5");
		Assert.True(hinge.useMotor);
	}

	[Fact]
	public void TheLevelsMergeLeavesAPieceItsSharedMeshRatherThanACopy()
	{
		FinishTests.StartWithProgress(Player.NewDevice(), (1, 9f, 5));
		MeshFilter ramp = null;
		Mesh shared = null;
		// Captures the ramp's filter and shared mesh at the moment the level is in place, before
		// the merge runs.
		LevelController.LevelEventHandler inPlace = l => shared = (ramp = Object.FindObjectOfType<ControllerRamp>().ramp.GetComponent<MeshFilter>()).sharedMesh;
		LevelController.LevelInPlaceEvent += inPlace;
		Player.Enter(2);
		// Unsubscribed because the event is static and would otherwise keep this handler for later
		// tests.
		LevelController.LevelInPlaceEvent -= inPlace;
		Assert.Same(shared, ramp.sharedMesh);
	}

	[Fact]
	public void InEditModeTheCameraViewBakesToABareTrigger()
	{
		Scene.Build(World.Fresh(), 5);
		Player.Do("wait 0.1", "click \"Camera View\" PrepareForGame");
		GameObject trigger = Commands.Find("CameraViewSwitch");
		// Baking in edit mode strips the view's renderer and mesh, leaving only the trigger.
		Assert.True(trigger.GetComponent<MeshRenderer>() == null && trigger.GetComponent<MeshFilter>() == null);
	}

	[Fact]
	public void APropellerTurnsFromLevelReadyHoldsStillWhilePausedAndIsBackAtItsStartAfterARestart()
	{
		const string Where = "where \"Propeller Hub\"";
		const string AtStart = "Propeller Hub at 0 1.5 4.5 turned 0 0 0";
		Player.NewDevice();
		var atReady = new List<string>();
		var atReset = new List<string>();
		// Records the hub's pose each time level-ready or the world reset is raised.
		LevelController.LevelReadyEvent += l => atReady.Add(Player.Do(Where));
		EventManager.AfterWorldResetEvent += () => atReset.Add(Player.Do(Where));
		Player.Enter(1);
		Assert.Equal(new[] { AtStart }, atReady);
		// By the time Enter returns, the propeller has already turned away from its start.
		Assert.NotEqual(AtStart, Player.Do(Where));

		string paused = Player.Do("click UI OnButtonPause", Where, "wait 2", Where);
		// Positions read 2 s apart while paused are identical.
		Assert.Equal(paused.Split('\n')[0], paused.Split('\n')[1]);

		// Entering spawns at the level start, which resets the world as well.
		atReset.Clear();
		Player.Do("click dialogPause OnButtonRestart", "wait 3");
		// The restart raises the reset once with the hub at its start, and the propeller turns
		// again afterwards.
		Assert.Equal(new[] { AtStart }, atReset);
		Assert.NotEqual(AtStart, Player.Do(Where));
	}
}
