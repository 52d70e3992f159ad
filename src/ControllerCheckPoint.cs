/*
 * Edits a checkpoint trigger box and turns it into a runtime checkpoint. Outside play mode, Update
 * copies position, rotation and scale from the remote control, clamps the size and resets the
 * trigger box to unit local scale. The box therefore takes its size from this object. The remote
 * control carries a PresetsCheckPoint holding a nested spawn controller. CopyFromRemoteControl
 * copies that spawn's pose from a source checkpoint. PrepareForGame moves all children out, copies
 * the spawn point's pose onto a new object under the trigger box, sets the checkpoint number and
 * destroys the spawn point and this object.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class ControllerCheckPoint : ControllerGeneric
{
	public GameObject triggerBox;

	public float length = 1;
	public float width = 1;
	public float height = 1;
	public int checkPointNumber = -1;

	public UnityEngine.Object controllerSpawnPrefab;
	public GameObject spawnPoint;

	private bool staticState;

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
		// staticState starts false, so this first call actually marks the trigger box static.
		SetStatic(true);

		CheckPointOnContact cpoc = triggerBox.GetComponent<CheckPointOnContact>();
		// The spawn point's world position and rotation are copied onto a new child of the trigger
		// box, since the spawn point itself is destroyed below.
		cpoc.spawnPointObject = new GameObject("generated temporary spawn point");
		cpoc.spawnPointObject.transform.parent = triggerBox.transform;
		cpoc.spawnPointObject.transform.position = spawnPoint.transform.position;
		cpoc.spawnPointObject.transform.rotation = spawnPoint.transform.rotation;
		//set properties
		cpoc.checkPointNumber = checkPointNumber;

		if (Application.isPlaying)
		{
			Destroy(spawnPoint);
			Destroy(gameObject);
		}
		else
		{
			DestroyImmediate(spawnPoint);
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
			// This object's own scale follows the remote control, and length, width and height are
			// also kept for sizing the remote control.
			transform.localScale = remoteControl.transform.localScale;

			length = remoteControl.transform.localScale.z;
			width = remoteControl.transform.localScale.x;
			height = remoteControl.transform.localScale.y;
		}

		//prevent the object from disappearing if scale 0 or less
		if (length < 0.0001f) length = 0.0001f;
		if (width < 0.0001f) width = 0.0001f;
		if (height < 0.0001f) height = 0.0001f;

		if (remoteControl != null)
		{
			if (remoteControl.manualScale)
			{
				remoteControl.scale = new Vector3(remoteControl.scale.x, remoteControl.scale.y, remoteControl.scale.z);
			}
			else
			{
				remoteControl.transform.localScale = new Vector3(width, height, length);
			}
		}

		Setup();
	}

	private void Setup()
	{
		// if this controller isnt placed on its final parent yet, play wait
		AssureParenting();
		SetNames();

		triggerBox.transform.localPosition = Vector3.zero;
		triggerBox.transform.localEulerAngles = Vector3.zero;
		// Unit local scale makes the trigger box exactly the size of this object, which carries
		// the remote control's scale.
		triggerBox.transform.localScale = Vector3.one;
	}

	private void SetStatic(bool newStaticState = true)
	{
		if (newStaticState != staticState)
		{
			staticState = newStaticState;
			triggerBox.isStatic = staticState;
		}
	}

	private void SetParenting()
	{
		// childCount is read again after every move, and moving child 0 out shrinks the count. For
		// example, 3 children take three passes, ending at 0.
		for (int i = transform.childCount; i > 0; i = transform.childCount)
		{
			transform.GetChild(0).parent = transform.parent;
		}
	}

	private void SetNames()
	{
		name = "CP";
		triggerBox.name = "Checkpoint";

		if (checkPointNumber != -1)
		{
			// Example: checkPointNumber 3 gives "CP  3" and "Checkpoint  3"; -1 leaves both names
			// unnumbered.
			name += "  " + checkPointNumber;
			triggerBox.name += "  " + checkPointNumber;
		}
	}

	public void SetupRemoteControl()
	{
		if (remoteControl == null)
		{
			InitRemoteControl();

			remoteControl.gameObject.name = remoteControl.gameObject.name + name;

			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = new Vector3(width, height, length);

			PresetsCheckPoint presets = remoteControl.gameObject.AddComponent<PresetsCheckPoint>();

			// The presets create the nested spawn controller, which is placed on platformRC and
			// aligned Center on x and z and LeftIn on y.
			presets.SetupControllerSpawn(controllerSpawnPrefab);
			presets.controllerSpawn.remoteControl.SetPlacementParent(presets.controllerSpawn.platformRC);
			presets.controllerSpawn.remoteControl.alignX = BoxAlignment.Center;
			presets.controllerSpawn.remoteControl.alignY = BoxAlignment.LeftIn;
			presets.controllerSpawn.remoteControl.alignZ = BoxAlignment.Center;
		}
	}

	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		//should copy everything except the SpawnPointControl. position it inside the checkpoint
		base.CopyFromRemoteControl(rc);
		CopyParentingFromRemoteControl(rc);

		PresetsCheckPoint rcPresets = rc.gameObject.GetComponent<PresetsCheckPoint>();
		PresetsCheckPoint presets = remoteControl.gameObject.GetComponent<PresetsCheckPoint>();

		// Alignment is turned off before the spawn remote control is given the source checkpoint
		// spawn's exact world position and rotation.
		presets.controllerSpawn.remoteControl.alignX = BoxAlignment.None;
		presets.controllerSpawn.remoteControl.alignY = BoxAlignment.None;
		presets.controllerSpawn.remoteControl.alignZ = BoxAlignment.None;

		presets.controllerSpawn.remoteControl.SetPosition(rcPresets.controllerSpawn.transform.position);
		presets.controllerSpawn.remoteControl.transform.rotation = rcPresets.controllerSpawn.transform.rotation;
	}
}
