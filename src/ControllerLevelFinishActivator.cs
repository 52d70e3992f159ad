using UnityEngine;

/// <summary>
/// User este pt creat obiectul pe Game scene pt a putea tunea la nivel
/// </summary>
[ExecuteInEditMode]
public class ControllerLevelFinishActivator : ControllerGeneric
{
    /// <summary>
    /// Private, so it is not set from the Inspector; Update applies it to the remote control every
    /// frame.
    /// </summary>
    private Vector3 fixedScale = new Vector3(2, 0.15f, 2);
    public LevelFinishActivator activator;
    public GameObject buttonBody;

    public override void OnLevelInPlace(Transform levelTransform)
    {
        base.OnLevelInPlace(levelTransform);

        if (levelTransform == this.transform.root)
        {
            this.PrepareForGame();
        }
    }

    public override void PrepareForGame()
    {
        base.PrepareForGame();

        SetNames();
        SetParenting();

        // In play mode Destroy takes effect at the end of the frame, so until then the object
        // still exists under this prefixed name.
        name = "will_destroy_" + name;

        if (Application.isPlaying)
        {
            Destroy(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    void Update()
    {
        if (!Application.isEditor ||
            Application.isPlaying)
        {
            return;
        }

        SetupRemoteControl();
        if (IsRemoteControlActive())
        {
            this.transform.position = remoteControl.transform.position;
            this.transform.rotation = remoteControl.transform.rotation;
        }

        if (remoteControl != null)
        {
            remoteControl.transform.localScale = fixedScale;
            remoteControl.scale = fixedScale;
        }

        Setup();
    }

    void Setup()
    {
        AssureParenting();
    }

    public void SetupRemoteControl()
    {
        if (remoteControl != null) return;

        InitRemoteControl();
        remoteControl.gameObject.name += this.name;

        remoteControl.gameObject.transform.position = this.transform.position;
        remoteControl.gameObject.transform.rotation = this.transform.rotation;
        remoteControl.gameObject.transform.localScale = fixedScale;
    }

    public override void CopyFromRemoteControl(RemoteControl rc)
    {
        base.CopyFromRemoteControl(rc);
        CopyParentingFromRemoteControl(rc);
    }

    private void SetParenting()
    {
        int childCount = transform.childCount;
        // Each pass moves child 0, which lowers the count, so the loop ends once every child sits
        // under this object's parent.
        for (; childCount > 0; childCount = transform.childCount)
        {
            transform.GetChild(0).parent = transform.parent;		// reset parent for children
        }
    }

    private void SetNames()
    {
        buttonBody.name = "ButtonBody";
        activator.gameObject.name = "ButtonActivator";
    }
}
