/*
 * Edit-time generator for a straight pipe sized by length and width. Each edit-mode frame, Update
 * reads length from the remote control's z scale and width from its x scale, then clamps both.
 * Setup then resizes the pipe child, and SetupUVs rewrites the pipe mesh UVs from length/width. On
 * level placement it names the pipe, moves its children up to its own parent and destroys its own
 * GameObject, leaving the pipe in the level.
 */
using UnityEngine;

/// <summary>
/// User este pt creat obiectul pe Game scene pt a putea tunea la nivel
/// </summary>
[ExecuteInEditMode]
public class ControllerPipe : ControllerGeneric
{
    public GameObject pipe;
    public float length = 1;
    public float width = 1;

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
            width = remoteControl.transform.localScale.x;
            // The controller stays at unit scale; the size lives in length and width and is
            // applied to the pipe child.
            this.transform.localScale = Vector3.one;
        }

        // The 0.0001 floor keeps width non-zero, because SetupUVs divides by it.
        if (length < 0.0001f) { length = 0.0001f; }
        if (width < 0.0001f) { width = 0.0001f; }

        if (remoteControl != null)
        {
            if (remoteControl.manualScale)
            {
                remoteControl.scale = new Vector3(remoteControl.scale.x, remoteControl.scale.y, remoteControl.scale.z);
            }
            else
            {
                // Without manualScale the remote is held at (width, width, length), the same axes
                // Update reads back on the next frame.
                remoteControl.transform.localScale = new Vector3(width, width, length);
            }
        }

        Setup();
        SetupUVs();
    }

    void Setup()
    {
        AssureParenting();
        SetNames();

        if (pipe)
        {
            // The pipe child's long axis is y, so length goes into y here, while the remote
            // carries it in z.
            pipe.transform.localScale = new Vector3(width, length, width);
        }
    }

    bool staticState = false;
    private void SetStatic(bool newStaticState = true)
    {
        if (newStaticState != staticState)
        {
            staticState = newStaticState;

            this.pipe.isStatic = staticState;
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
        pipe.name = "PipeMiddle";
    }

    public void SetupRemoteControl()
    {
        if (remoteControl != null) return;

        InitRemoteControl();
        remoteControl.gameObject.name += this.name;

        remoteControl.gameObject.transform.position = this.transform.position;
        remoteControl.gameObject.transform.rotation = this.transform.rotation;
        // The y scale starts at floorHeight, but unless manualScale is set, Update replaces it
        // with width on the same frame.
        remoteControl.gameObject.transform.localScale = new Vector3(width, ControllerGeneric.floorHeight, length);
    }

    public override void CopyFromRemoteControl(RemoteControl rc)
    {
        base.CopyFromRemoteControl(rc);
        CopyParentingFromRemoteControl(rc);
    }

    /// <summary>
    /// Seteaza UV-uri pt. TOP si Bottom
    /// </summary>
    public void SetupUVs()
    {
        Mesh mesh = pipe.GetComponent<MeshFilter>().mesh;
        Vector2[] uvs = mesh.uv;
        float f = 0.0625f;

        Vector3[] normals = mesh.normals;
        Vector3[] vertices = mesh.vertices;
        for (var i = 0; i < vertices.Length; ++i)
        {
            Vector3 normal = normals[i];
            Vector3 vertex = vertices[i];
            // Only vertices whose normal has an x or z part are changed; vertices with normals
            // along y keep their UVs.
            if (!(normal.x == 0f && normal.z == 0f))
            {
                float signDirection = Mathf.Sign(vertex.y);
                // The sign of vertex.y picks the pipe end. With length 4 and width 1, the ends get
                // v = -0.25 and +0.25.
                uvs[i].y = signDirection * (f * (length / width));
            }
        }
        mesh.uv = uvs;
    }
}
