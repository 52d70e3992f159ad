/*
 * Runs only in the editor outside play mode: each frame it creates a remote control at this spawn
 * point if none exists, follows that control's position and rotation while it is active, pins the
 * control's scale to one and reapplies parenting.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class ControllerBallSpawnPoint : ControllerGeneric 
{

	void Update()
	{
		if (!Application.isEditor || Application.isPlaying)
		{
			return;
		}
		SetupRemoteControl();
		if (IsRemoteControlActive())
		{
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;
		}

        if (remoteControl != null)
        {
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
			remoteControl.gameObject.name += this.name;
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
            remoteControl.gameObject.transform.localScale = Vector3.one;
        }
    }
}
