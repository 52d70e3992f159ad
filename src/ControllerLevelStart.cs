using UnityEngine;

/// <summary>
/// User este pt creat obiectul pe Game scene pt a putea tunea la nivel
/// </summary>
[ExecuteInEditMode]
public class ControllerLevelStart : ControllerGeneric
{
    /// <summary>
    /// Update reapplies this scale to the remote control on every edit-mode frame.
    /// </summary>
    public Vector3 fixedScale = new Vector3(3, 0.125f, 3);

    public override void OnLevelInPlace(Transform levelTransform)
    {
        base.OnLevelInPlace(levelTransform);

        // Only the level that contains this object as its root triggers preparation.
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
            // Destroy is for play mode; in edit mode Unity requires DestroyImmediate.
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
