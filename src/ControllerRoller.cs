/*
 * Keeps a roller prop sized and laid out in the editor, then turns it into a runtime Roller when
 * the level is placed. In edit mode only, Update creates a RemoteControl handle once, reads
 * length, width and height back from the handle's scale while it is active, clamps them, writes
 * the clamped size back, and then calls Setup and SetupUVs. Setup scales the roller mesh and
 * places the two nuts and two centers along local z. SetupUVs rewrites the roller mesh's v
 * coordinates from the current size. PrepareForGame renames and reparents the parts, adds a
 * configured Roller, and destroys this controller's GameObject.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerRoller : ControllerGeneric
{
    float unit = 1.0f;
    public GameObject roller;
    public GameObject centerFront;
    public GameObject nutFront;
    public GameObject centerBack;
    public GameObject nutBack;
    public float length = 10f;
    public float width = 3.0f;
    public float height = 3.0f;

    float nutLength = 0.1f;
    public float maxAngle = 15f;
    public float rotationSpeed = 10f;
    public bool includeNuts = false;

    public bool isElliptical = false;
    private float nutOffset = 0.25f;

    public bool yoyoLoop = false;
    public float startDelay = 0.0f;

    public Vector2[] uvsOriginal;

    public override void OnLevelInPlace(Transform levelTransform)
    {
        base.OnLevelInPlace(levelTransform);
        // Game preparation only runs when the level being placed is this object's own root.
        if (levelTransform == transform.root)
        {
            PrepareForGame();
        }
    }

    public override void PrepareForGame()
    {
        base.PrepareForGame();

        // The parts are renamed and moved out from under this object before it is destroyed, so
        // that they survive the destruction.
        SetNames();
        SetParenting();

        // Roller is added to the roller part itself, so the runtime settings go with the object
        // that stays in the scene.
        Roller roller1 = roller.AddComponent<Roller>();
        roller1.angleLimit = maxAngle;
        roller1.yoyoLoop = yoyoLoop;
        roller1.rotationSpeed = rotationSpeed;
        roller1.startDelay = startDelay;

        name = "will_destroy_" + name;

        // Destroy is deferred in play mode, while edit mode needs DestroyImmediate because Destroy
        // is not allowed outside play mode.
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

        // Clearing uvsOriginal makes the next SetupUVs capture the mesh's current UVs again.
        if (needsRefresh == true)
        {
            uvsOriginal = null;
            needsRefresh = false;
        }

        SetupRemoteControl();

        // The handle's scale maps as z to length, x to width and y to height. A non-elliptical
        // roller forces height to equal width so its cross-section stays circular.
        if (IsRemoteControlActive())
        {
            transform.position = remoteControl.transform.position;
            transform.rotation = remoteControl.transform.rotation;
            length = remoteControl.transform.localScale.z;
            width = remoteControl.transform.localScale.x;
            height = remoteControl.transform.localScale.y;
            if (isElliptical == false)
            {
                height = width;
            }
        }

        // Each dimension has a floor of 0.5, and the clamped values are pushed back to the handle
        // below.
        if (length < 0.5f)
        {
            length = 0.5f;
        }

        if (width < 0.5f)
        {
            width = 0.5f;
        }

        if (height < 0.5f)
        {
            height = 0.5f;
        }

        if (remoteControl != null)
        {
            // In automatic scale mode the handle snaps to the clamped size, so dragging length to
            // 0.2 sets the handle's z scale to 0.5.
            if (remoteControl.manualScale == false)
            {
                remoteControl.transform.localScale = new Vector3(width, height, length);
            }
            else
            {
                remoteControl.scale = new Vector3(remoteControl.scale.x, remoteControl.transform.localScale.y, remoteControl.scale.z);
            }
        }

        Setup();
        SetupUVs();
    }

    void Setup()
    {
        AssureParenting();
        // The roller mesh's long axis is its local y, so length goes into y and height into z.
        roller.transform.localPosition = Vector3.zero;
        if (includeNuts == true)
        {
            // With nuts, the roller grows by 2 * (0.25 - 0.1) = 0.3, so length 10 gives 10.3. Nuts
            // and centers then sit at z = ±(5 - 0.1) = ±4.9.
            roller.transform.localScale = new Vector3(width / unit, (length - 2.0f * (nutLength - nutOffset)) / unit, height / unit);
            nutFront.transform.localPosition = -Vector3.forward * (length / 2.0f - nutLength);
            nutBack.transform.localPosition = Vector3.forward * (length / 2.0f - nutLength);

            centerFront.transform.localPosition = -Vector3.forward * (length / 2.0f - nutLength);
            centerBack.transform.localPosition = Vector3.forward * (length / 2.0f - nutLength);
        }
        else
        {
            roller.transform.localScale = new Vector3(width / unit, length / unit, height / unit);
            // Without nuts, the nuts sit 0.25 inside each end (±4.75 for length 10) and the
            // centers sit exactly at the ends (±5).
            nutFront.transform.localPosition = -Vector3.forward * (length / 2.0f - nutOffset);
            nutBack.transform.localPosition = Vector3.forward * (length / 2.0f - nutOffset);

            centerFront.transform.localPosition = -Vector3.forward * (length / 2.0f);
            centerBack.transform.localPosition = Vector3.forward * (length / 2.0f);
        }
    }

    /// <summary>
    /// The handle is created only once. It gets this object's name appended, this object's pose, a
    /// scale of (width, height, length), and a PresetsRoller for the settings.
    /// </summary>
    public void SetupRemoteControl()
    {
        if (remoteControl == null)
        {
            InitRemoteControl();
            remoteControl.gameObject.name = remoteControl.gameObject.name + base.name;
            remoteControl.gameObject.transform.position = base.transform.position;
            remoteControl.gameObject.transform.rotation = base.transform.rotation;
            remoteControl.gameObject.transform.localScale = new Vector3(width, height, length);
            remoteControl.gameObject.AddComponent<PresetsRoller>();
        }
    }

    /// <summary>
    /// Settings are copied from the PresetsRoller on rc to the PresetsRoller on this controller's
    /// own handle. Both handles must carry one, and Init runs on the target first.
    /// </summary>
    public override void CopyFromRemoteControl(RemoteControl rc)
    {
        base.CopyFromRemoteControl(rc);
        CopyParentingFromRemoteControl(rc);

        PresetsRoller copyFrom = rc.gameObject.GetComponent<PresetsRoller>();
        PresetsRoller presets = remoteControl.gameObject.GetComponent<PresetsRoller>();

        presets.Init();
        presets.includeNuts = copyFrom.includeNuts;
        presets.maxAngle = copyFrom.maxAngle;
        presets.yoyoLoop = copyFrom.yoyoLoop;
        presets.rotationSpeed = copyFrom.rotationSpeed;
        presets.startDelay = copyFrom.startDelay;
        presets.isElliptical = copyFrom.isElliptical;
    }

    void SetParenting()
    {
        var totalChildren = transform.childCount;
        // Each pass moves child 0 and then re-reads childCount, because reparenting shifts the
        // remaining children down. The loop stops when no children are left.
        for (var i = totalChildren; i > 0; i = transform.childCount)
        {
            transform.GetChild(0).parent = transform.parent;
        }

        // The centers are put back under the roller so that they follow it.
        centerFront.transform.SetParent(roller.transform);
        centerBack.transform.SetParent(roller.transform);
    }

    void SetNames()
    {
        roller.name = "Roller";
        centerFront.name = "Roller Center Front";
        centerBack.name = "Roller Center Back";
        nutFront.name = "Roller Nut Front";
        nutBack.name = "Roller Nut Back";
    }

    public void SetupUVs()
    {
        // The mesh property gives this renderer its own mesh instance, so the UV edits do not
        // touch the shared asset.
        Mesh mesh = roller.GetComponent<MeshFilter>().mesh;

        Vector2[] uvs = mesh.uv;
        Vector3[] vertices = mesh.vertices;

        // The original UVs are captured once, and again when the captured array is empty.
        if (uvsOriginal == null)
        {
            uvsOriginal = mesh.uv;
        }

        if (uvsOriginal.Length == 0)
        {
            uvsOriginal = mesh.uv;
        }

        float toCentimeter;
        // circle approximates the circumference as π * (width + height) / 2, so toCentimeter
        // reduces to 2 / (width + height).
        float circle = (Mathf.PI * (width + height) / 2.0f);
        toCentimeter = (Mathf.PI * 4.0f) / circle / 4.0f;

        int[] indices = mesh.GetTriangles(0);

        float meshLength = length;
        if (includeNuts == true)
        {
            // meshLength matches the roller's stretched length from Setup.
            meshLength = length - 2.0f * (nutLength - nutOffset);
        }

        // The loop walks triangle indices of submesh 0, so a shared vertex is written once per
        // triangle, each time with the same value.
        for (int i = 0; i < (indices.Length); i++)
        {
            int index = indices[i];

            // Vertices above local y = 0 get the low v and the rest get the high v. For width =
            // height = 3 and length 10, toCentimeter is 1/3 and v is 0.5 ∓ 1.667, giving -1.167
            // and 2.167. The texture therefore repeats in proportion to length over circumference.
            if (vertices[index].y > 0.0f)
            {
                uvs[index].y = 0.5f - meshLength * toCentimeter / 2.0f;
            }
            else
            {
                uvs[index].y = 0.5f + meshLength * toCentimeter / 2.0f;
            }
        }

        mesh.uv = uvs;
    }
}
