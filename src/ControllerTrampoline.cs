/*
 * Places a trampoline in the editor by following a RemoteControl handle whose scale is pinned to
 * (2.25, 0.125, 2.25). When the level is placed, PrepareForGame passes force to the Trampoline,
 * prefixes the part names, moves all children up to the parent, and destroys this controller's
 * GameObject. CopyFromRemoteControl carries force between handles through their PresetsTrampoline
 * components.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerTrampoline : ControllerGeneric
{
    public float force = 20.0f;
    public Trampoline trampoline;
    public GameObject[] trampolineParts;
    private bool staticState = false;
    private Vector3 fixedScale = new Vector3(2.25f, 0.125f, 2.25f);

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

        // force must reach the Trampoline before this object and its force field are destroyed.
        trampoline.SetForce(force);

        SetNames();
        // Children are moved to the parent first so the trampoline and its parts outlive this
        // object.
        SetParenting();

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

        // The handle cannot be resized, because both its transform scale and its scale field are
        // reset to the fixed size each editor frame.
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
        if (remoteControl == null)
        {
            InitRemoteControl();
            remoteControl.gameObject.name = remoteControl.gameObject.name + base.name;
            remoteControl.gameObject.transform.position = base.transform.position;
            remoteControl.gameObject.transform.rotation = base.transform.rotation;
            remoteControl.gameObject.transform.localScale = fixedScale;
            remoteControl.gameObject.AddComponent<PresetsTrampoline>();
        }
    }

    public override void CopyFromRemoteControl(RemoteControl rc)
    {
        base.CopyFromRemoteControl(rc);
        CopyParentingFromRemoteControl(rc);

        PresetsTrampoline copyFrom = rc.gameObject.GetComponent<PresetsTrampoline>();
        PresetsTrampoline presetsTrampoline = remoteControl.gameObject.GetComponent<PresetsTrampoline>();

        // The target presets are initialised before force is taken from rc's PresetsTrampoline.
        // Both handles must carry one.
        presetsTrampoline.Init();
        presetsTrampoline.force = copyFrom.force;
    }

    /// <summary>
    /// The method only acts on a change of state. Because staticState starts false, a first call
    /// with false does nothing, even if the objects are marked static.
    /// </summary>
    void SetStatic(bool newStaticState = true)
    {
        if (newStaticState != staticState)
        {
            staticState = newStaticState;
            trampoline.gameObject.isStatic = newStaticState;
            foreach (GameObject trampolinePart in trampolineParts)
            {
                trampolinePart.isStatic = newStaticState;
            }
        }
    }

    void SetParenting()
    {
        var totalChildren = transform.childCount;
        for (var i = totalChildren; i > 0; i = transform.childCount)
        {
            transform.GetChild(0).parent = transform.parent;
        }
    }

    void SetNames()
    {
        // The prefix is prepended to each existing name, so every call adds one more "Trampoline".
        trampoline.gameObject.name = "Trampoline" + trampoline.gameObject.name;
        foreach (GameObject trampolinePart in trampolineParts)
        {
            trampolinePart.name = "Trampoline" + trampolinePart.name;
        }
    }
}
