using UnityEngine;
using System;

/// <summary>
/// Editor helper for a fixed-size checkpoint. When the level loads, it passes the number to its
/// trigger, frees its children and removes itself.
/// </summary>
[ExecuteInEditMode]
public class ControllerCheckpointInstant : ControllerGeneric
{
	public CheckpointInstant checkpointTrigger;
	public GameObject checkpointParticles;
	public GameObject checkpointBoby;
	public GameObject checkpointDummyBall;

	/// <summary>
	/// The handle is forced to this scale every editor frame, so the checkpoint cannot be resized.
	/// </summary>
	private Vector3 fixedScale = new Vector3(2, 0.15f, 2);

	public int checkPointNumber = -1;

	public override void OnLevelInPlace(Transform levelTransform)
	{
		base.OnLevelInPlace(levelTransform);

		if (levelTransform == this.transform.root)
		{
			PrepareForGame();
		}
	}

	public override void PrepareForGame()
	{
		base.PrepareForGame();
		SetNames();
		SetParenting();

		//set properties
		checkpointTrigger.checkPointNumber = checkPointNumber;

		//This part is tricky, because the scene's original game object does exist inside the inspector, but not in the game itself, as the light is baked
		//So, by setting up the name to something else, the level restoration code will not look for it
		name = "will_destroy_" + name;

		// Children were moved to this object's parent in SetParenting, so the trigger, particles,
		// body and dummy ball survive this destroy.
		if (Application.isPlaying)
		{
			Destroy(gameObject);
		}
		else
		{
			DestroyImmediate(gameObject);
		}
	}

	private void Update()
	{
		// only in editor
		if (!Application.isEditor || Application.isPlaying)
			return;

		SetupRemoteControl();

		// update transformation from remote control, if available
		if (IsRemoteControlActive())
		{
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;
		}

		if (remoteControl != null)
		{
			// Both transform scale and the handle's scale field are overwritten, so resizing has
			// no effect.
			remoteControl.transform.localScale = fixedScale;
			remoteControl.scale = fixedScale;
		}

		Setup();
	}

	private void Setup()
	{
		// if this controller isnt placed on its final parent yet, play wait
		AssureParenting();
		SetNames();
	}

	public void SetupRemoteControl()
	{
		if (remoteControl == null)
		{
			InitRemoteControl();

			remoteControl.gameObject.name = remoteControl.gameObject.name + name;

			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = fixedScale;
		}
	}

	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl(rc);
		CopyParentingFromRemoteControl(rc);
	}

	private void SetParenting()
	{
		// childCount is re-read after every move. Each pass moves child 0 until none remain.
		for (int i = transform.childCount; i > 0; i = transform.childCount)
		{
			transform.GetChild(0).parent = transform.parent;
		}
	}

	private void SetNames()
	{
		// Names are rebuilt every time, so the suffix is added only once. -1 means no suffix.
		name = "CP";
		checkpointTrigger.name = "Checkpoint Trigger";
		checkpointParticles.name = "Checkpoint Particles";
		checkpointBoby.name = "Checkpoint Body";
		checkpointDummyBall.name = "Checkpoint Dummy Ball";

		if (checkPointNumber != -1)
		{
			name += "  " + checkPointNumber;
			checkpointTrigger.name += "  " + checkPointNumber;
			checkpointParticles.name += "  " + checkPointNumber;
			checkpointBoby.name += "  " + checkPointNumber;
			checkpointDummyBall.name += "  " + checkPointNumber;
		}
	}
}
