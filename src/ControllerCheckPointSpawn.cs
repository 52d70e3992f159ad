/*
 * Edits a checkpoint's spawn marker, which exists only while its platform remote control does. In
 * the editor it deletes itself as soon as platformRC is missing; otherwise it follows its remote
 * control's position and rotation at unit scale. Its remote control is created non-destroyable and
 * non-duplicable.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerCheckPointSpawn : ControllerGeneric
{
	public RemoteControl platformRC;

	private void Update()
	{
		// only in editor
		if (!Application.isEditor || Application.isPlaying)
			return;

		if (platformRC == null)
		{
			DestroyImmediate(gameObject);
			// Returning at once keeps the rest of Update from touching the object just destroyed.
			return;
		}

		SetupRemoteControl();

		// update transformation from remote control, if available
		if (IsRemoteControlActive())
		{
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;
		}

		if (remoteControl != null)
		{
			// Scale is forced back to one every frame, so the marker cannot be resized.
			remoteControl.transform.localScale = Vector3.one;
			remoteControl.scale = Vector3.one;
		}

		Setup();
	}

	private void Setup()
	{
		AssureParenting();
	}

	public void SetupRemoteControl()
	{
		if (remoteControl == null)
		{
			InitRemoteControl();

			remoteControl.gameObject.name = remoteControl.gameObject.name + name;

			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = Vector3.one;

			remoteControl.destroyable = false;
			remoteControl.duplicable = false;
		}
	}
}
