/*
 * Keeps a bullet-ball spawner's editor layout in step with its remote control, then turns it into
 * a runtime spawner. Outside play mode, Update copies the remote control's position and rotation,
 * and its z scale becomes bulletRange. Setup then places the spawner and receiver children at the
 * two ends of that range. When the level is in place, PrepareForGame passes the settings and the
 * two child positions to a new BulletBallSpawner2 component. It then unlinks the remote control
 * and removes the spawner, the receiver and this controller.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class ControllerBulletBallSpawner2 : ControllerGeneric
{
	public float bulletSpeed = 1;
	public float bulletRange = 10;
	public GameObject bulletBall;
	public float delay;
	public float interval = 1;
	public float intervalVariation;
	private Vector3 bulletStart = new Vector3(0, 0, 0);
	private Vector3 bulletEnd = new Vector3(0, 0, 0);

	public GameObject spawner;
	public GameObject receiver;

	public GameObject startPortal;
	public GameObject endPortal;

	public override void OnLevelInPlace(Transform levelTransform)
	{
		base.OnLevelInPlace(levelTransform);
		// Only the controller whose root is the level being placed prepares itself; controllers
		// under other roots ignore the call.
		if (levelTransform == this.transform.root)
		{
			PrepareForGame();
		}
	}

	public override void PrepareForGame()
	{
		base.PrepareForGame();
		startPortal.transform.parent = transform;
		endPortal.transform.parent = transform;

		// The spawner and receiver local positions are read here, before those objects are
		// destroyed below, so this copy must come first.
		BulletBallSpawner2 script = gameObject.AddComponent<BulletBallSpawner2>();
		script.bulletBall = bulletBall;
		script.bulletSpeed = bulletSpeed;
		script.bulletRange = bulletRange;
		script.delay = delay;
		script.interval = interval;
		script.intervalVariation = intervalVariation;
		script.bulletStartLocal = spawner.transform.localPosition;
		script.bulletEndLocal = receiver.transform.localPosition;

		// The remote control stops pointing at this controller, because this component is about to
		// be destroyed.
		remoteControl.controller = null;

		// Destroy is deferred and meant for play mode, while in the editor the objects are removed
		// at once with DestroyImmediate.
		if (Application.isPlaying)
		{
			Destroy(spawner);
			Destroy(receiver);
			Destroy(this);
		}
		else
		{
			DestroyImmediate(spawner);
			DestroyImmediate(receiver);
			DestroyImmediate(this);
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

			// Length along z on the remote control is the handle for editing the range; the other
			// axes are not read.
			bulletRange = remoteControl.transform.localScale.z;
		}

		if (remoteControl != null)
		{
			// Width and height stay at 1 whatever was dragged, so only the z axis can be edited.
			remoteControl.transform.localScale = new Vector3(1, 1, bulletRange);
			remoteControl.scale = new Vector3(1, 1, bulletRange);
		}

		Setup();
	}

	private void Setup()
	{
		AssureParenting();

		// Example: bulletRange 10 puts the spawner at local z -4.5 and the receiver at 4.5, each
		// half a unit in from an end.
		spawner.transform.localPosition = new Vector3(0, 0, (-bulletRange / 2f) + 0.5f);
		receiver.transform.localPosition = new Vector3(0, 0, (bulletRange / 2f) - 0.5f);
	}

	public void SetupRemoteControl()
	{
		if (remoteControl == null)
		{
			InitRemoteControl();

			remoteControl.gameObject.name = remoteControl.gameObject.name + name;

			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = new Vector3(1, 1, bulletRange);

			remoteControl.gameObject.AddComponent<PresetsBulletBallSpawner2>();
		}
	}

	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl(rc);
		CopyParentingFromRemoteControl(rc);

		// Speed and timing come from the source controller, but bulletRange does not, since it
		// comes from the remote control's scale.
		ControllerBulletBallSpawner2 controller = rc.controller.GetComponent<ControllerBulletBallSpawner2>();
		bulletSpeed = controller.bulletSpeed;
		delay = controller.delay;
		interval = controller.interval;
		intervalVariation = controller.intervalVariation;

		// The presets component on this remote control gets the same values, so the two stay in
		// agreement.
		PresetsBulletBallSpawner2 presets = remoteControl.gameObject.GetComponent<PresetsBulletBallSpawner2>();
		presets.bulletSpeed = controller.bulletSpeed;
		presets.delay = controller.delay;
		presets.interval = controller.interval;
		presets.intervalVariation = controller.intervalVariation;
	}
}
