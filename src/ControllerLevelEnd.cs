using UnityEngine;

/// <summary>
/// User este pt creat obiectul pe Game scene pt a putea tunea la nivel
/// </summary>
[ExecuteInEditMode]
public class ControllerLevelEnd : ControllerGeneric
{
    /// <summary>
    /// Update forces this scale onto the remote control every edit-mode frame, so resizing the
    /// remote by hand does not stick.
    /// </summary>
    public Vector3 fixedScale = new Vector3(3, 0.125f, 3);

    public override void OnLevelInPlace(Transform levelTransform)
    {
        base.OnLevelInPlace(levelTransform);

        // Calls for a level under a different root are ignored.
        if (levelTransform == this.transform.root)
        {
            this.PrepareForGame();
        }
    }

    public override void PrepareForGame()
    {
        base.PrepareForGame();

        if (Application.isPlaying)
        {
            // Destroy is the play-mode call; outside play mode Unity only accepts
            // DestroyImmediate.
            Destroy(this);
        }
        else
        {
            DestroyImmediate(this);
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

    public void SetupUVs() { }
}
