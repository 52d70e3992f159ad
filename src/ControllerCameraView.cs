/*
 * Edits a box-shaped camera view volume whose width, height and length follow the remote control's
 * x, y and z scale. Outside play mode, Update syncs the transform and size and clamps each
 * dimension to at least 0.0001. Setup then centres the cube and scales it to those dimensions.
 * PrepareForGame moves the cube to this object's parent and makes sure it has a CameraViewTrigger
 * set to viewType. It then removes the cube's mesh renderer and filter and destroys this
 * controller's object.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class ControllerCameraView : ControllerGeneric
{
	public GameObject cube;
	public CameraHorizontalFollowMode viewType;

	public float width = 1;
	public float lenght = 1;
	public float height = 1;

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
		// The cube is moved out first, because destroying this game object below would also
		// destroy its children.
		SetParenting();

		CameraViewTrigger trigger = cube.GetComponent<CameraViewTrigger>();
		// An existing trigger is reused, so preparing twice does not stack two trigger components.
		if (trigger == null)
			trigger = cube.AddComponent<CameraViewTrigger>();

		//set properties
		trigger.cameraViewType = viewType;

		if (Application.isPlaying)
		{
			Destroy(cube.GetComponent<MeshRenderer>());
			Destroy(cube.GetComponent<MeshFilter>());
			Destroy(gameObject);
		}
		else
		{
			DestroyImmediate(cube.GetComponent<MeshRenderer>());
			DestroyImmediate(cube.GetComponent<MeshFilter>());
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

			// Axis mapping is x to width, y to height and z to lenght, matching the cube's scale
			// in Setup.
			height = remoteControl.transform.localScale.y;
			width = remoteControl.transform.localScale.x;
			lenght = remoteControl.transform.localScale.z;
		}

		//prevent the object from disappearing if scale 0 or less
		if (height < 0.0001f) height = 0.0001f;
		if (width < 0.0001f) width = 0.0001f;
		if (lenght < 0.0001f) lenght = 0.0001f;

		if (remoteControl != null)
		{
			// With manualScale the scale is written back unchanged; otherwise the remote control
			// is resized to the clamped dimensions.
			if (remoteControl.manualScale)
			{
				remoteControl.scale = new Vector3(remoteControl.scale.x, remoteControl.scale.y, remoteControl.scale.z);
			}
			else
			{
				remoteControl.transform.localScale = new Vector3(width, height, lenght);
			}
		}

		Setup();
	}

	private void Setup()
	{
		// if this controller isnt placed on its final parent yet, play wait
		AssureParenting();
		// The cube sits at this object's origin with no local rotation, so its size comes only
		// from the three dimensions.
		cube.transform.localPosition = Vector3.zero;
		cube.transform.localEulerAngles = Vector3.zero;
		cube.transform.localScale = new Vector3(width, height, lenght);
	}

	private void SetStatic(bool newStaticState = true)
	{
		// Only an actual change of state touches the cube's isStatic flag.
		if (newStaticState != staticState)
		{
			staticState = newStaticState;
			cube.isStatic = staticState;
		}
	}

	private void SetParenting()
	{
		cube.transform.parent = transform.parent;
	}

	private void SetNames()
	{
		cube.name = "CameraViewSwitch";
	}

	public void SetupRemoteControl()
	{
		if (remoteControl == null)
		{
			InitRemoteControl();

			remoteControl.gameObject.name = remoteControl.gameObject.name + name;

			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = new Vector3(width, height, lenght);

			remoteControl.gameObject.AddComponent<PresetsCameraView>();
		}
	}

	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl(rc);
		CopyParentingFromRemoteControl(rc);
	}
}
