/*
 * Builds and sizes a propeller, made of a hub and a ring of blades, in the editor, and turns it
 * into a working object when the level starts. In the editor outside play mode, Update creates the
 * remote control once and copies its pose and scale into length, width and height, with height
 * following width. It then clamps the sizes, and Setup scales the hub, rebuilds the blade array
 * when needed and spaces the blades evenly around this object's z axis. SetupUVs edits one blade
 * mesh, shares it across all blades and stretches the hub texture along length. PrepareForGame
 * names the parts, puts them under the hub, adds a configured Propeller and destroys this
 * controller.
 */
using UnityEngine;

[ExecuteInEditMode]
[SelectionBase]
public class ControllerPropeller : ControllerGeneric
{
	public override void OnLevelInPlace (Transform levelTransform)
	{
		base.OnLevelInPlace (levelTransform);
		if (levelTransform == transform.root)
		{
			PrepareForGame ();
		}
	}

	public override void PrepareForGame()
	{
		base.PrepareForGame ();

		SetNames ();
		
		// The hub moves to this object's parent and takes the renderer and blades as its children,
		// so they survive when this object is destroyed.
		SetParenting ();
		
		// The Propeller component exists only from game start, and it receives the limit, loop,
		// speed and delay from the editor fields.
		Propeller p = propellerHub.AddComponent<Propeller>();
		p.angleLimit = maxAngle;
		p.yoyoLoop = yoyoLoop;
		p.rotationSpeed = rotationSpeed;
		p.startDelay = startDelay;


		name = "will_destroy_" + name;
		
		if (Application.isPlaying)
		{
			Destroy (gameObject);
			
		}
		else
		{
			DestroyImmediate (gameObject);
		}
	}

	public GameObject propellerHub;
	public GameObject propellerHubRenderer;
	public GameObject[] propellerBlades;

	public float length = 10f;
	public float width = 3f;
	public float height = 3f;
	public int bladesCount = 1;
	public float bladeWidth = 1f;
	public float hubSize = 1f;

	public float startAngle;
	public float maxAngle = 15f;
	public float rotationSpeed = 10f;
	public bool yoyoLoop;
	public float startDelay;

	/// <summary>
	/// Set on enable, so the first editor Update rebuilds the blades even when the array length
	/// already matches bladesCount.
	/// </summary>
	private bool refreshBlades;

	void OnEnable()
	{
		refreshBlades = true;
	}

	void Update ()
	{
		if  (!(Application.isEditor && !Application.isPlaying)) { return; }

		if(needsRefresh) {
			needsRefresh = false;
		}

		SetupRemoteControl ();
		
		if (IsRemoteControlActive ())
		{
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;
			
			length = remoteControl.transform.localScale.z;
			width = remoteControl.transform.localScale.x;
			// Height is tied to the control's x scale, so the propeller's cross-section stays
			// square.
			height = width;
		}

		if(length < 0.1f) {
			length = 0.1f;
		}
		
		if(width < 0.5f) {
			width = 0.5f;
		}

		if(height < 0.5f) {
			height = 0.5f;
		}

		// Order matters: hubSize is bounded by height, and bladeWidth by the freshly clamped
		// hubSize. With height 3, hubSize 5 and bladeWidth 4, the result is hubSize 3 and
		// bladeWidth 3, so bladeWidth never exceeds height and the square root below stays real.
		bladesCount = Mathf.Clamp(bladesCount, 1, 36);
		hubSize = Mathf.Clamp(hubSize, 0.05f, height);
		bladeWidth = Mathf.Clamp(bladeWidth, 0.05f, hubSize);


		if (remoteControl != null)
		{
			if(remoteControl.manualScale)
			{
				// With manual scale the control's current y scale is kept; otherwise the control
				// is resized to width, height and length.
				remoteControl.scale = new Vector3(remoteControl.scale.x, remoteControl.transform.localScale.y ,remoteControl.scale.z);
			}
			else
			{
				remoteControl.transform.localScale = new Vector3(width,height,length);
			}
		}
		
		Setup ();
		SetupUVs ();
	}

	void Setup()
	{
		AssureParenting ();

		// The hub sits at this object's origin, scaled hubSize across and length along its local
		// y, and the renderer is made 0.02 longer on y.
		propellerHub.transform.localPosition = Vector3.zero;

		float baseLength = length;

		propellerHub.transform.localScale = new Vector3(hubSize, baseLength, hubSize);
		propellerHubRenderer.transform.localScale = new Vector3(hubSize, baseLength+0.02f, hubSize);

		// The rebuild keeps blade 0 and clones it bladesCount-1 times under the same parent with
		// its mesh, then destroys every old blade after index 0. The array must hold at least one
		// blade.
		if(bladesCount != propellerBlades.Length || refreshBlades)
		{
			refreshBlades = false;

			Mesh m = propellerBlades[0].GetComponent<MeshFilter>().sharedMesh;

			GameObject[] newArray = new GameObject[bladesCount];
			newArray[0] = propellerBlades[0];

			for(int i=1; i<bladesCount; i++)
			{
				newArray[i] = GameObject.Instantiate(newArray[0]);
				newArray[i].GetComponent<MeshFilter>().sharedMesh = m;
				newArray[i].layer = newArray[0].layer;
				newArray[i].transform.SetParent(newArray[0].transform.parent);
				newArray[i].name = "blade " + i;
			}

			for(int i=1; i<propellerBlades.Length; i++)
			{
				DestroyImmediate(propellerBlades[i]);
			}

			propellerBlades = newArray;
		}

		float bladeLength = baseLength;

		// Chosen so that each blade's outer corners, at x = ±bladeWidth/2 and y = bladeHeight, lie
		// on a circle of radius height/2. With height 3 and bladeWidth 1, sqrt(1.5² - 0.5²) ≈
		// 1.414.
		float bladeHeight = Mathf.Sqrt((height/2)*(height/2) - (bladeWidth/2)*(bladeWidth/2));

		// A temporary pivot at the origin turns each blade: the blade is placed upright on the
		// pivot, the pivot is rotated about z, and the blade is reparented back while keeping its
		// world pose. With 4 blades and startAngle 10, the angles are 10, 100, 190 and 280.
		GameObject tempGO = new GameObject("TMP");
		tempGO.transform.SetParent(transform);

		for(int i=0; i<propellerBlades.Length; i++)
		{
			tempGO.transform.localPosition = Vector3.zero;
			tempGO.transform.localEulerAngles = Vector3.zero;

			propellerBlades[i].transform.localScale = new Vector3(bladeWidth, bladeHeight, bladeLength);
			propellerBlades[i].transform.localPosition = Vector3.up*bladeHeight/2;

			propellerBlades[i].transform.localEulerAngles = Vector3.zero;
			propellerBlades[i].transform.SetParent(tempGO.transform);

			tempGO.transform.localEulerAngles = Vector3.forward * (i * (360f / propellerBlades.Length) + startAngle);

			propellerBlades[i].transform.SetParent(transform);
		}

		// Removed immediately so the pivot does not stay in the edited scene.
		DestroyImmediate(tempGO);
	}

	/// <summary>
	/// Creates the control only once, at this object's pose and size, and adds the propeller
	/// presets to it.
	/// </summary>
	public void SetupRemoteControl()
	{
		if (remoteControl == null)
		{
			InitRemoteControl();
			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = new Vector3(width,height,length);
			remoteControl.gameObject.AddComponent<PresetsPropeller>();		
		}
	}	
	/// <summary>
	/// Copies the blade and motion settings between the two controls' PresetsPropeller components
	/// after running Init on the target. Both controls must carry that component.
	/// </summary>
	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl(rc);
		CopyParentingFromRemoteControl(rc);
		
		PresetsPropeller fromprops = ((PresetsPropeller)rc.gameObject.GetComponent("PresetsPropeller"));
		PresetsPropeller toprops = ((PresetsPropeller)remoteControl.gameObject.GetComponent("PresetsPropeller"));
		toprops.Init();
		
		toprops.bladesCount = fromprops.bladesCount;
		toprops.bladeWidth = fromprops.bladeWidth;
		toprops.hubSize = fromprops.hubSize;
		
		toprops.maxAngle = fromprops.maxAngle;
		toprops.yoyoLoop = fromprops.yoyoLoop;
		toprops.rotationSpeed = fromprops.rotationSpeed;
		toprops.startDelay = fromprops.startDelay;

	}

	void SetParenting()
	{
		propellerHub.transform.SetParent(transform.parent);
		propellerHubRenderer.transform.SetParent(propellerHub.transform);

		for(int i=0; i<propellerBlades.Length; i++)
		{
			propellerBlades[i].transform.SetParent(propellerHub.transform);
		}
	}
	
	void SetNames()
	{
		propellerHub.name = "Propeller Hub";
		propellerHubRenderer.name = "Propeller Hub Renderer";

		for(int i=0; i<propellerBlades.Length; i++)
		{
			propellerBlades[i].name = "Propeller Blade " + i;
		}
	}



	/// <summary>
	/// Edits blade 0's own mesh instance and later assigns that same instance to every other blade,
	/// so all blades share one UV layout based on blade 0's scale.
	/// </summary>
	public void SetupUVs()
	{
		GameObject blade = propellerBlades[0];

		MeshFilter mf = blade.GetComponent<MeshFilter>();
		Mesh mesh = mf.mesh;
		
		Vector2[] uvs = mesh.uv;
		
		Vector3[] vertices = mesh.vertices;
		Vector3[] normals = mesh.normals;
		
		float scaleFactorX = 0.5f;
		float scaleFactorY = 0.5f;

		for(int i=0;i<vertices.Length; i++)
		{
			// Vertices whose normal points down, or is tilted with a y between 0 and 0.5, match no
			// branch and keep their UVs.
			if(normals[i].y > 0.5f) // top
			{
				uvs[i].x = 0.33f + vertices[i].x*0.08f;
				uvs[i].y = 0.9f + vertices[i].y*0.08f;
			}
			else if(normals[i].y == 0)
			{
				// Side faces: u runs from 0 to half the blade's scale along that face, and v runs
				// from 0 at the top to minus half the blade's y scale at the bottom. For example,
				// a blade of y scale 1.414 gets v ≈ -0.707 at its bottom.
				if(normals[i].z == 0) // facing x axis
				{
					if(normals[i].x > 0)
					{
						if(vertices[i].z > 0)
						{
							uvs[i].x = 0;
						}
						else
						{
							uvs[i].x = blade.transform.localScale.z * scaleFactorX;
						}
					}
					else
					{
						if(vertices[i].z > 0)
						{
							uvs[i].x = blade.transform.localScale.z * scaleFactorX;
						}
						else
						{
							uvs[i].x = 0;
						}
					}

					if(vertices[i].y > 0)
					{
						uvs[i].y = 0;
					}
					else
					{
						uvs[i].y = Mathf.Sign(vertices[i].y) * blade.transform.localScale.y * scaleFactorY;
					}
					
				}
				else // facing z axis
				{
					if(normals[i].z < 0)
					{
						if(vertices[i].x > 0)
						{
							uvs[i].x = 0;
						}
						else
						{
							uvs[i].x = blade.transform.localScale.x * scaleFactorX;
						}
					}
					else
					{
						if(vertices[i].x > 0)
						{
							uvs[i].x = blade.transform.localScale.x * scaleFactorX;
						}
						else
						{
							uvs[i].x = 0;
						}
					}

					if(vertices[i].y > 0)
					{
						uvs[i].y = 0;
					}
					else
					{
						uvs[i].y = Mathf.Sign(vertices[i].y) * blade.transform.localScale.y * scaleFactorY;
					}
				}
			}



		}

		mesh.uv = uvs;

		for(int i=1; i<propellerBlades.Length; i++)
		{
			propellerBlades[i].GetComponent<MeshFilter>().sharedMesh = mesh;
		}
		

		mf = propellerHubRenderer.GetComponent<MeshFilter>();
		mesh = mf.mesh;
		uvs = mesh.uv;
		vertices = mesh.vertices;

		// this only works well with uniform scale size of hub (x and z dimensions)

		if(uvsOriginal == null) uvsOriginal = mesh.uv;
		if(uvsOriginal.Length == 0) uvsOriginal = mesh.uv;

		// This reduces to 1/hubSize, so v spans length/hubSize around 0.5. With length 10 and
		// hubSize 1, the top gets v = -4.5 and the bottom gets 5.5.
		float circunference = 3.1415926f * hubSize;
		scaleFactorY = (3.1415926f * 4f) / circunference / 4f;

		int[] triangles = mesh.GetTriangles(0);

		// Walks triangle indices, so a vertex shared by several triangles is set more than once to
		// the same value. Vertices outside submesh 0 are untouched.
		foreach(int vertexIndex in triangles)
		{
			if(vertices[vertexIndex].y > 0)
			{
				uvs[vertexIndex].y = 0.5f - (length * scaleFactorY) / 2f;
			}
			else
			{
				uvs[vertexIndex].y = 0.5f + (length * scaleFactorY) / 2f;
			}
		}
		
		mesh.uv = uvs;
		
	}
	

	public Vector2[] uvsOriginal;
}
