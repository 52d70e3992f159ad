/*
 * Acts as an edit-time placeholder for a rolling ball spawner. In the editor it follows its
 * RemoteControl handle and keeps that handle at unit scale. When the level is placed, it adds a
 * RollingBallSpawner with its settings to the same GameObject, detaches itself from the handle,
 * and destroys the dummy ball and this component. The GameObject is kept because it carries the
 * runtime spawner.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerRollingBallSpawner : ControllerGeneric
{
    public float interval = 1.0f;
    public GameObject rollingBall;
    public float delay = 0.0f;
    public float intervalVariation = 0;
    public float fallDistance = 100;
    private Vector3 fixedScale = new Vector3(1.0f, 1.0f, 1.0f);
    public GameObject ballDummy;

    public override void OnLevelInPlace(Transform levelTransform)
    {
        base.OnLevelInPlace(levelTransform);
        if (levelTransform == transform.root)
        {
            PrepareForGame();
        }
    }

    public override void PrepareForGame()
    {
        base.PrepareForGame();

        // The runtime spawner lives on this GameObject, which is why only the component and
        // ballDummy are destroyed below, not the whole object.
        RollingBallSpawner holeSpawner = gameObject.AddComponent<RollingBallSpawner>();
        holeSpawner.rollingBall = rollingBall;
        holeSpawner.delay = delay;
        holeSpawner.interval = interval;
        holeSpawner.intervalVariation = intervalVariation;
        holeSpawner.fallDistance = fallDistance;

        // Clearing the handle's controller stops it from referring to this component, which is
        // about to be destroyed. This line needs remoteControl to already exist.
        remoteControl.controller = null;

        if (Application.isPlaying)
        {
            Destroy(ballDummy);
            Destroy(this);
        }
        else
        {
            DestroyImmediate(ballDummy);
            DestroyImmediate(this);
        }
    }

    // Update is called once per frame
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
            // Both the transform scale and the scale field are forced to (1, 1, 1) every editor
            // frame, so any resize of the handle is undone.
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
        if (remoteControl == null)
        {
            InitRemoteControl();
            remoteControl.gameObject.name = remoteControl.gameObject.name + base.name;
            remoteControl.gameObject.transform.position = base.transform.position;
            remoteControl.gameObject.transform.rotation = base.transform.rotation;
            remoteControl.gameObject.transform.localScale = fixedScale;
            remoteControl.gameObject.AddComponent<PresetsRollingBallSpawner>();
        }
    }

    public override void CopyFromRemoteControl(RemoteControl rc)
    {
        base.CopyFromRemoteControl(rc);
        CopyParentingFromRemoteControl(rc);

        // Values are read from the controller that rc points at, not from rc's presets. They are
        // written both to this component and to its own handle's PresetsRollingBallSpawner.
        // fallDistance and rollingBall are not copied.
        ControllerRollingBallSpawner controller = rc.controller.GetComponent<ControllerRollingBallSpawner>();
        delay = controller.delay;
        interval = controller.interval;
        intervalVariation = controller.intervalVariation;

        PresetsRollingBallSpawner presets = remoteControl.gameObject.GetComponent<PresetsRollingBallSpawner>();
        presets.delay = controller.delay;
        presets.interval = controller.interval;
        presets.intervalVariation = controller.intervalVariation;
    }
}
