/*
 * Edit-time generator for a pipe corner built from a middle block (cub) and four prisms. Each
 * edit-mode frame, Update takes width, height and length from the remote control's x, y and z
 * scale, clamps them and writes them back. Setup then lays the pieces out from the rise angle, and
 * SetupUVs rescales their texture coordinates. CopyFromRemoteControl copies the ramp angle and
 * preset values from another remote control. On level placement the pieces are named and moved up
 * to this object's parent, and this GameObject is destroyed.
 */
using UnityEngine;


/// <summary>
/// Genereaza un pipe corner
/// </summary>
[ExecuteInEditMode]
public class ControllerPipeCorner : ControllerGeneric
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
    /// <summary>
    /// The Old fields hold the last laid-out size; they start at 0, so the first Setup always
    /// builds the layout.
    /// </summary>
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
        // Keeping length and height at least width keeps the differences used in Setup
        // non-negative, so the angle stays between 0 and 90 degrees.
        if (length < width) { length = width; }
        if (height < width) { height = width; }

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

        // Naming and parenting run every frame, but the trigonometry below runs only after a
        // dimension changes.
        if (widthOld == width && heightOld == height && lengthOld == length) return;

        widthOld = width; heightOld = height; lengthOld = length;

        Vector3 boxPos = Vector3.zero;
        Vector3 boxScale = Vector3.one;
        Vector3 eularRot = Vector3.zero;

        // With the defaults 10, 6 and 1, c = sqrt(81 + 25) ≈ 10.30, and the angle below is about
        // 29.05 degrees.
        float c = Mathf.Sqrt((length - width) * (length - width) + (height - width) * (height - width));
        // With length and height both at the width there is no diagonal, and the angle is zero.
        float angle = c > 0f ? Mathf.Acos((length - width) / c) * 57.29578f : 0f;
        // c1 adds the width across the diagonal, and angle1 is the tilt that adds. For the
        // defaults, c1 = sqrt(107) ≈ 10.34 and angle1 ≈ 5.55 degrees.
        float c1 = Mathf.Sqrt(c * c + width * width);
        float angle1 = (Mathf.Acos(c / c1) * 57.29578f);

        // The block sits half of c1 out along angle + angle1 from z = width; for the defaults that
        // is about z 5.26, y 2.94.
        boxPos.z = width + Mathf.Cos((angle + angle1) * Mathf.Deg2Rad) * (c1 * 0.5f);
        boxPos.y = Mathf.Sin((angle + angle1) * Mathf.Deg2Rad) * (c1 * 0.5f);

        boxScale.y = c / unit;
        boxScale.z = width / unit;
        boxScale.x = width / unit;
        eularRot.x = -angle;


        // x1 and x2 are half of 90 - angle and half of angle, and c2 and c3 are width times their
        // tangents. The defaults give x1 ≈ 30.5, c2 ≈ 0.59, x2 ≈ 14.5 and c3 ≈ 0.26.
        float x1 = (90 - angle) / 2;
        float c2 = width * Mathf.Tan(x1 * Mathf.Deg2Rad);
        float c2x = width * Mathf.Sin(x1 * 2 * Mathf.Deg2Rad);
        float c2y = c2 * Mathf.Sin((180 - (90 - x1) * 2) * Mathf.Deg2Rad);

        float x2 = (angle) / 2;
        float c3 = width * Mathf.Tan(x2 * Mathf.Deg2Rad);
        float c3y = c3 * Mathf.Sin((180 - (90 - x2) * 2) * Mathf.Deg2Rad);
        float c3z = c3 + c3 * Mathf.Cos((180 - (90 - x2) * 2) * Mathf.Deg2Rad);

        if (cub != null)
        {
            // Every piece is shifted by half height and half length, so the layout, built from a
            // corner at the origin, is centred on the controller.
            cub.transform.localPosition = boxPos - new Vector3(0, height / 2, length / 2);
            cub.transform.localEulerAngles = new Vector3(0f, -90f, -90f + angle);
            cub.transform.localScale = boxScale;
        }

        if (prisma1 != null)
        {
            // A zero c2 leaves nothing to draw on this side, so prisma1 and prisma2 are switched
            // off; any other value switches them back on.
            if (c2 == 0)
            {
                prisma1.SetActive(false);
            }
            else
            {
                prisma1.SetActive(true);
                prisma1.transform.localPosition = Vector3.zero - new Vector3(0, height / 2, length / 2);
                prisma1.transform.localEulerAngles = new Vector3(-90, 90, 0);
                prisma1.transform.localScale = new Vector3(width / unit, width / unit, c2 / unit);
            }
        }

        if (prisma2 != null)
        {
            if (c2 == 0)
            {
                prisma2.SetActive(false);
            }
            else
            {
                prisma2.SetActive(true);
                prisma2.transform.localPosition = new Vector3(0, c2x, c2y) - new Vector3(0, height / 2, length / 2);
                prisma2.transform.localEulerAngles = new Vector3(angle, 180, 90);
                prisma2.transform.localScale = new Vector3(width / unit, width / unit, c2 / unit);
            }
        }

        if (prisma3 != null)
        {
            // c3 is zero when the angle is 0, as with length and height both at width, and prisma3
            // and prisma4 are then switched off.
            if (c3 == 0)
            {
                prisma3.SetActive(false);
            }
            else
            {
                prisma3.SetActive(true);
                prisma3.transform.localPosition = new Vector3(0, height - c3y, length - c3z) - new Vector3(0, height / 2, length / 2);
                prisma3.transform.localEulerAngles = new Vector3(-angle, 0, 90);
                prisma3.transform.localScale = new Vector3(width / unit, width / unit, c3 / unit);
            }
        }

        if (prisma4 != null)
        {
            if (c3 == 0)
            {
                prisma4.SetActive(false);
            }
            else
            {
                prisma4.SetActive(true);
                prisma4.transform.localPosition = new Vector3(0, height, length) - new Vector3(0, height / 2, length / 2);
                prisma4.transform.localEulerAngles = new Vector3(0, 180, 90);
                prisma4.transform.localScale = new Vector3(width / unit, width / unit, c3 / unit);
            }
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
        this.cub.name = "PipeCornerMiddle";
        this.prisma1.name = "PipeCornerPrism1";
        this.prisma2.name = "PipeCornerPrism2";
        this.prisma3.name = "PipeCornerPrism3";
        this.prisma4.name = "PipeCornerPrism4";
    }

    private void SetupRemoteControl()
    {
        if (remoteControl != null) return;

        InitRemoteControl();
        remoteControl.gameObject.name += this.name;

        remoteControl.gameObject.transform.position = this.transform.position;
        remoteControl.gameObject.transform.rotation = this.transform.rotation;
        remoteControl.gameObject.transform.localScale = new Vector3(width, height, length);

        // CopyFromRemoteControl later reads and writes this preset component, so copying depends
        // on this setup having run.
        remoteControl.gameObject.AddComponent<PresetsPipeCorner>();

    }

    public override void CopyFromRemoteControl(RemoteControl rc)
    {
        base.CopyFromRemoteControl(rc);
        CopyParentingFromRemoteControl(rc);

        // Source values come from rc's controller and game object; the targets are this object's
        // field and its own remote control's presets.
        ControllerPipeCorner from = rc.controller.GetComponent<ControllerPipeCorner>();
        unghiRampa = from.unghiRampa;

        //copiere valori preset
        PresetsPipeCorner fromPresets = rc.gameObject.GetComponent<PresetsPipeCorner>();
        PresetsPipeCorner presets = remoteControl.GetComponent<PresetsPipeCorner>();
        presets.lockHeight = fromPresets.lockHeight;
        presets.lockLenght = fromPresets.lockLenght;
        presets.angle = fromPresets.angle;
    }

    /// <summary>
    /// Seteaza UV-uri pt. Main si Prism-uri
    /// </summary>
    public void SetupUVs()
    {
        // Runs every frame, even when Setup skipped the layout, using the scales the pieces hold
        // now. Inactive prisms are processed as well.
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
            // Vertices whose normal has an x or z part get v = ±0.0625 * the block's y scale (c) /
            // width, with the sign taken from vertex.y. For the defaults that is about ±0.64.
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
                // This test uses x and y, so vertices with normals along z keep their UVs. The
                // rest get v = 0.125 * vertex.z * the prism's z scale (c2 or c3) / width.
                if (!(normal.x == 0f && normal.y == 0f))
                {
                    uvs[i].y = f * vertex.z * go.transform.localScale.z / width;
                }
            }
        }
        mesh.uv = uvs;
    }
}
