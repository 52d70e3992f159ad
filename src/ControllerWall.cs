/*
 * Edits a box-shaped wall in the editor. While its RemoteControl handle is active, this object
 * copies the handle's position, rotation and full scale, and height, width and depth are taken
 * from the scale's y, x and z. The dimensions are clamped to a tiny positive minimum and written
 * back to the handle. SetupUVs then maps the cube's texture per face so that it tiles with the
 * wall's size. When the level is placed, the cube is renamed and moved to the parent, and this
 * object is destroyed.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerWall : ControllerGeneric
{
    public GameObject cube;
    public float height = 1.0f;
    public float width = 1.0f;
    public float depth = 1.0f;
    private bool staticState = false;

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
        if (!Application.isEditor || Application.isPlaying)
        {
            return;
        }

        SetupRemoteControl();

        if (IsRemoteControlActive())
        {
            transform.position = remoteControl.transform.position;
            transform.rotation = remoteControl.transform.rotation;
            // The wall is sized by scaling this whole transform rather than a child part.
            transform.localScale = remoteControl.transform.localScale;
            height = remoteControl.transform.localScale.y;
            width = remoteControl.transform.localScale.x;
            depth = remoteControl.transform.localScale.z;
        }

        // The floor of 0.0001 keeps each dimension positive. In automatic scale mode the clamped
        // values become the handle's scale.
        if (height < 0.0001f)
        {
            height = 0.0001f;
        }

        if (width < 0.0001f)
        {
            width = 0.0001f;
        }

        if (depth < 0.0001f)
        {
            depth = 0.0001f;
        }

        if (remoteControl != null)
        {
            if (remoteControl.manualScale == false)
            {
                remoteControl.transform.localScale = new Vector3(width, height, depth);
            }
            else
            {
                remoteControl.scale = new Vector3(remoteControl.scale.x, remoteControl.scale.y, remoteControl.scale.z);
            }
        }

        Setup();
        SetupUVs();
    }

    void Setup()
    {
        AssureParenting();
    }

    /// <summary>
    /// Like the other controllers, this only acts on a change of state from the last value stored.
    /// </summary>
    void SetStatic(bool newStaticState = true)
    {
        if (newStaticState != staticState)
        {
            staticState = newStaticState;
            cube.isStatic = staticState;
        }
    }

    void SetParenting()
    {
        var totalChildren = transform.childCount;
        // Each pass moves child 0 and then re-reads childCount, so every child ends up under this
        // object's parent.
        for (var i = totalChildren; i > 0; i = transform.childCount)
        {
            transform.GetChild(0).parent = transform.parent;
        }
    }

    void SetNames()
    {
        cube.name = "Wall";
    }

    public void SetupRemoteControl()
    {
        if (remoteControl == null)
        {
            InitRemoteControl();
            remoteControl.gameObject.name = remoteControl.gameObject.name + base.name;
            remoteControl.gameObject.transform.position = base.transform.position;
            remoteControl.gameObject.transform.rotation = base.transform.rotation;
            // Unlike the roller and trampoline handles, no presets component is added here.
            remoteControl.gameObject.transform.localScale = new Vector3(width, height, depth);
        }
    }

    public override void CopyFromRemoteControl(RemoteControl rc)
    {
        base.CopyFromRemoteControl(rc);
        CopyParentingFromRemoteControl(rc);
    }

    /// <summary>
    /// Each vertex's face is picked from its normal, and Unity's approximate Vector3 equality is
    /// used for the comparison. The signs of the vertex's two in-plane coordinates choose which
    /// edge of the texture it gets. Vertices whose normals are not axis-aligned keep their UVs.
    /// </summary>
    public void SetupUVs()
    {
        Mesh mesh = cube.GetComponent<MeshFilter>().mesh;

        Vector2[] uvs = mesh.uv;
        Vector3[] normals = mesh.normals;
        Vector3[] vertices = mesh.vertices;

        float toCentimeterWidth = 2.5f;
        float toCentimeterHeight = toCentimeterWidth;
        float signX, signY;

        signY = 1;

        for (int i = 0; i < vertices.Length; i++)
        {
            Vector3 normal = normals[i].normalized;
            Vector3 vertice = vertices[i];
            if (normal == Vector3.left || normal == Vector3.right)
            {
                // Swap X with Z 
                signX = Mathf.Sign(vertice.z);
                signY = Mathf.Sign(vertice.y);
                // u = 0.5 ± 2.5 * dimension / 2. For depth 2, u runs from -2 to 3, a span of 5, so
                // the texture repeats 2.5 times per unit of size.
                uvs[i].x = 0.5f + signX * toCentimeterWidth * depth / 2;
                uvs[i].y = 0.5f + signY * toCentimeterWidth * height / 2;
            }
            else if (normal == Vector3.forward || normal == Vector3.back)
            {
                signX = Mathf.Sign(vertice.x);
                signY = Mathf.Sign(vertice.y);
                uvs[i].x = 0.5f + signX * toCentimeterHeight * width / 2;
                uvs[i].y = 0.5f + signY * toCentimeterWidth * height / 2;
            }
            else if (normal == Vector3.up || normal == Vector3.down)
            {
                // The top and bottom faces take u from x with width and v from z with depth.
                signX = Mathf.Sign(vertice.x);
                signY = Mathf.Sign(vertice.z);
                uvs[i].x = 0.5f + signX * toCentimeterHeight * width / 2;
                uvs[i].y = 0.5f + signY * toCentimeterWidth * depth / 2;
            }
        }

        mesh.uv = uvs;
    }
}
