/*
 * Edit-time generator for a sloped pipe made of a middle block (cub) and four prisms that share
 * one scale. Each edit-mode frame, Update reads width, height and length from the remote control's
 * x, y and z scale, clamps them and writes them back. Setup lays the pieces out from the slope
 * angle when a dimension changed, and SetupUVs rescales their texture coordinates.
 * CopyFromRemoteControl copies the ramp angle and preset values from another remote control. On
 * level placement the pieces are named and moved up to this object's parent, and this GameObject
 * is destroyed.
 */
using UnityEngine;

/// <summary>
/// Genereaza un pipe slope
/// </summary>
[ExecuteInEditMode]
public class ControllerPipeSlope : ControllerGeneric
{
    public GameObject prisma1;
    public GameObject prisma2;
    public GameObject cub;
    public GameObject prisma3;
    public GameObject prisma4;
    public float length = 10;
    public float height = 6;
    public float width = 1;
    public float unghiRampa = 0;//pt a salva totdeauna acelasi unghi dupa copy
    private static float unit = 1; private float widthOld, heightOld, lengthOld;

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

            length = remoteControl.transform.localScale.z;
            height = remoteControl.transform.localScale.y;
            width = remoteControl.transform.localScale.x;
        }

        if (width < 0.01f) { width = 0.01f; }
        if (length < width) { length = width; }
        // Height of at least 2 * width keeps height - 2 * width non-negative. Length of at least
        // width keeps c no shorter than width, so opuss never takes the square root of a negative
        // number.
        if (height < 2 * width) { height = 2 * width; }

        if (remoteControl != null)
        {
            remoteControl.transform.localScale = new Vector3(width, height, length);
        }

        Setup();
        SetupUVs();
    }

    void Setup()
    {
        AssureParenting();
        SetNames();

        // The Old fields start at 0, so the first Setup always computes the layout; later calls
        // recompute it only after a change.
        if (widthOld == width && heightOld == height && lengthOld == length) return;

        widthOld = width; heightOld = height; lengthOld = length;


        Vector3 boxPos = Vector3.zero;
        Vector3 boxScale = Vector3.one;
        Vector3 eularRot = Vector3.zero;

        // With the defaults 10, 6 and 1: c = sqrt(100 + 16) ≈ 10.77, opuss = sqrt(115) ≈ 10.72,
        // angle1 ≈ 21.80 and angle2 ≈ 5.33, so the angle is about 27.13 degrees.
        float c = Mathf.Sqrt(length * length + (height - 2f * width) * (height - 2f * width));     // ipot
        float opuss = Mathf.Sqrt(c * c - width * width);					// pitagora
        float angle1 = Mathf.Acos(length / c) * 57.29578f;     	// grade (latura alaturata / ipot) 
        float angle2 = Mathf.Acos(opuss / c) * 57.29578f;		// grade (opusss / ipot)
        float angle = angle1 + angle2;

        // The block sits at the centre of the bounding box, which the half-size offset below turns
        // into the controller's origin.
        boxPos = new Vector3(0, height * 0.5f, length * 0.5f);
        boxScale.y = opuss / unit;
        boxScale.z = width / unit;
        boxScale.x = width / unit;
        eularRot.x = -angle;


        // prismScaleY is what remains of the height - width rise along the slope after the block's
        // length. For the defaults, 5 / sin 27.13 ≈ 10.96, minus 10.72, leaves about 0.24.
        float prismScaleY = (height - width) / Mathf.Sin(angle * Mathf.Deg2Rad) - opuss;
        // prismOpuss and prismLatAlat place prisma2 and prisma3 in from the ends; for the
        // defaults, about 0.11 up and 0.46 along.
        float prismOpuss = prismScaleY * Mathf.Sin(angle * Mathf.Deg2Rad);
        float prismLatAlat = width * Mathf.Cos((90f - angle) * Mathf.Deg2Rad);
        Vector3 prismScale = Vector3.one;
        prismScale.z = prismScaleY / unit;
        prismScale.y = width / unit;
        prismScale.x = width / unit;

        if (cub != null)
        {
            cub.transform.localPosition = boxPos - new Vector3(0, height / 2, length / 2);
            // The slope angle enters only the block's z Euler angle, on top of a fixed -90.
            cub.transform.localEulerAngles = new Vector3(0f, -90f, -90f + angle);
            cub.transform.localScale = boxScale;
        }

        if (prisma1 != null)
        {
            // All four prisms take the same prismScale and stay active at any size.
            prisma1.transform.localPosition = Vector3.zero - new Vector3(0, height / 2, length / 2);
            prisma1.transform.localEulerAngles = new Vector3(0, 0, -90);
            prisma1.transform.localScale = prismScale;
        }
        if (prisma2 != null)
        {
            prisma2.transform.localPosition = new Vector3(0, prismOpuss, prismLatAlat) - new Vector3(0, height / 2, length / 2);
            prisma2.transform.localEulerAngles = new Vector3(angle, -180, -90);
            prisma2.transform.localScale = prismScale;
        }
        if (prisma3 != null)
        {
            prisma3.transform.localPosition = new Vector3(0, height - prismOpuss, length - prismLatAlat) - new Vector3(0, height / 2, length / 2);
            prisma3.transform.localEulerAngles = new Vector3(-angle, 0, 90);
            prisma3.transform.localScale = prismScale;
        }
        if (prisma4 != null)
        {
            // prisma4 sits at the far top corner and prisma1 at the near bottom one, each with the
            // same half-size shift as the block.
            prisma4.transform.localPosition = new Vector3(0, height, length) - new Vector3(0, height / 2, length / 2);
            prisma4.transform.localEulerAngles = new Vector3(0, 180, 90);
            prisma4.transform.localScale = prismScale;
        }
    }

    bool staticState = false;
    private void SetStatic(bool newStaticState = true)
    {
        if (newStaticState != staticState)
        {
            staticState = newStaticState;

            this.cub.isStatic = staticState;
            this.prisma1.isStatic = staticState;
            this.prisma2.isStatic = staticState;
            this.prisma3.isStatic = staticState;
            this.prisma4.isStatic = staticState;
        }
    }

    private void SetParenting()
    {
        int childCount = transform.childCount;
        for (; childCount > 0; childCount = transform.childCount)
        {
            transform.GetChild(0).parent = transform.parent;		// reset parent for children
        }
    }

    private void SetNames()
    {
        this.cub.name = "PipeSlopeMiddle";
        this.prisma1.name = "PipeSlopePrism1";
        this.prisma2.name = "PipeSlopePrism2";
        this.prisma3.name = "PipeSlopePrism3";
        this.prisma4.name = "PipeSlopePrism4";
    }

    private void SetupRemoteControl()
    {
        if (remoteControl != null) return;

        InitRemoteControl();
        remoteControl.gameObject.name += this.name;

        remoteControl.gameObject.transform.position = this.transform.position;
        remoteControl.gameObject.transform.rotation = this.transform.rotation;
        remoteControl.gameObject.transform.localScale = new Vector3(width, height, length);

        // CopyFromRemoteControl reads and writes this PresetsPipeSlope, so it depends on this
        // setup having run first.
        remoteControl.gameObject.AddComponent<PresetsPipeSlope>();

    }

    public override void CopyFromRemoteControl(RemoteControl rc)
    {
        base.CopyFromRemoteControl(rc);
        CopyParentingFromRemoteControl(rc);

        // Values flow from rc's controller and preset component into this object's field and its
        // own remote control's presets.
        ControllerPipeSlope from = rc.controller.GetComponent<ControllerPipeSlope>();
        unghiRampa = from.unghiRampa;
        //copiere valori preset
        PresetsPipeSlope fromPresets = rc.gameObject.GetComponent<PresetsPipeSlope>();
        PresetsPipeSlope presets = remoteControl.GetComponent<PresetsPipeSlope>();
        presets.lockHeight = fromPresets.lockHeight;
        presets.lockLenght = fromPresets.lockLenght;
        presets.angle = fromPresets.angle;
    }

    /// <summary>
    /// Seteaza UV-uri pt. Main si Prism-uri
    /// </summary>
    public void SetupUVs()
    {
        // Runs every frame after Setup, even when the layout was cached.
        SetupUVs_MainPipe();
        SetupUVs_Prism(prisma1);
        SetupUVs_Prism(prisma2);
        SetupUVs_Prism(prisma3);
        SetupUVs_Prism(prisma4);
    }

    private void SetupUVs_MainPipe()
    {
        float f = 0.0625f;

        Mesh mesh = cub.GetComponent<MeshFilter>().mesh;
        Vector2[] uvs = mesh.uv;

        Vector3[] normals = mesh.normals;
        Vector3[] vertices = mesh.vertices;
        for (var i = 0; i < vertices.Length; ++i)
        {
            Vector3 normal = normals[i];
            Vector3 vertex = vertices[i];
            // Vertices whose normal has an x or z part get v = ±0.0625 * the block's y scale
            // (opuss) / width, with the sign taken from vertex.y. For the defaults that is about
            // ±0.67.
            if (!(normal.x == 0f && normal.z == 0f))
            {
                float signDirection = Mathf.Sign(vertex.y);
                uvs[i].y = signDirection * (f * cub.transform.localScale.y / width);
            }
        }
        mesh.uv = uvs;
    }

    private void SetupUVs_Prism(GameObject go)
    {
        float f = 0.125f;
        Mesh mesh = go.GetComponent<MeshFilter>().mesh;
        Vector2[] uvs = mesh.uv;
        {
            Vector3[] normals = mesh.normals;
            Vector3[] vertices = mesh.vertices;
            for (var i = 0; i < vertices.Length; ++i)
            {
                Vector3 normal = normals[i];
                Vector3 vertex = vertices[i];
                // Vertices whose normal does not lie along z get v = 0.125 * vertex.z *
                // prismScaleY / width. For the defaults that factor is about 0.03 per unit of
                // vertex.z.
                if (!(normal.x == 0f && normal.y == 0f))
                {
                    uvs[i].y = f * vertex.z * go.transform.localScale.z / width;
                }
            }
        }
        mesh.uv = uvs;
    }
}
