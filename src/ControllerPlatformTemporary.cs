/*
 * Edits a temporary platform block in the editor and hands it to the level when the game starts.
 * In the editor outside play mode, Update creates a remote control once, copies its pose and x/z
 * scale into width and length, clamps them, writes the size back to the control unless it scales
 * manually, then reparents the cube and rewrites its UVs so the texture tracks the size. When this
 * object's own level is in place, PrepareForGame passes fadeTime to the cube's PlatformTemporary,
 * renames the cube, moves the children up one level and destroys this controller object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerPlatformTemporary : ControllerGeneric
{
	public override void OnLevelInPlace (Transform levelTransform)
	{
		base.OnLevelInPlace (levelTransform);
		// Only the level this object belongs to triggers preparation; calls for other level roots
		// are ignored.
		if (levelTransform == transform.root)
		{
			PrepareForGame ();
		}
	}

	public override void PrepareForGame()
	{
		base.PrepareForGame ();

		// The cube may not carry a PlatformTemporary; in that case the fade time is simply not
		// set.
		PlatformTemporary destroyTemp = cub.GetComponent<PlatformTemporary>();
		
		if (destroyTemp)
		{
			destroyTemp.SetFadeTime(fadeTime);
		}
		
		SetNames ();
		
		// Children must leave this object before it is destroyed, because destroying a GameObject
		// also destroys its children.
		SetParenting ();
		name = "will_destroy_" + name;
		
		// Outside play mode Unity does not allow the deferred Destroy, so DestroyImmediate is used
		// there; in play mode Destroy waits until the end of the frame.
		if (Application.isPlaying)
		{
			Destroy (gameObject);
			
		}
		else
		{
			DestroyImmediate (gameObject);
		}
	}

	public GameObject cub;
	
	public float length = 1f;
	public float width = 1f;
	/// <summary>
	/// Fixed thickness that is not exposed, so the control's y scale is forced back to it on every
	/// editor frame.
	/// </summary>
	private float height = 0.5f;

	/// <summary>
	/// Given to PlatformTemporary.SetFadeTime in PrepareForGame and copied from another controller
	/// by CopyFromRemoteControl.
	/// </summary>
	public float fadeTime = 2f;
	
	void Update ()
	{
		// Does nothing in builds and in play mode; the editing logic runs only while the scene is
		// being edited.
		if  (!(Application.isEditor && !Application.isPlaying)) { return; }

		SetupRemoteControl ();
		
		if (IsRemoteControlActive ())
		{
			// While the control is active it drives this object: its z scale becomes length, its x
			// scale becomes width, and this object's own y scale stays 1.
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;
			
			length = remoteControl.transform.localScale.z;
			width = remoteControl.transform.localScale.x;
			
			transform.localScale = new Vector3( width, 1 , length);

		}
		
		
		// Keeps width and length at 0.0001 or more, so a control dragged to x scale -2 gives a
		// width of 0.0001.
		if(length < 0.0001f) {
			length = 0.0001f;
		}
		
		if(width < 0.0001f) {
			width = 0.0001f;
		}
		
		
		if (remoteControl != null)
		{
			// With manual scale, only the control's height is reset to the fixed thickness and its
			// x and z are kept; otherwise the whole control scale is rebuilt from width, height
			// and length.
			if(remoteControl.manualScale)
			{
				remoteControl.scale = new Vector3(remoteControl.scale.x, height, remoteControl.scale.z);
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
	}


	private bool staticState = false;

	void SetStatic (bool newStaticState = true)
	{
		if(newStaticState != staticState)
		{
			staticState = newStaticState;
			cub.isStatic = staticState;
		}
	}
	
	/// <summary>
	/// Always takes child 0, because reparenting removes it from this transform and shrinks
	/// childCount until the loop ends.
	/// </summary>
	void SetParenting()
	{
		while(transform.childCount>0)
		{
			transform.GetChild(0).parent = transform.parent;
		}
	}
	
	void SetNames()
	{
		cub.name = "Platform Temporary";
	}
	
	/// <summary>
	/// Runs its body only while no control exists. The new control starts at this object's pose and
	/// size, and this object's name is appended to the control's name.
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
			remoteControl.gameObject.AddComponent<PresetsPlatformTemporary>();
		}
	}
	
	/// <summary>
	/// Takes fadeTime from the source control's ControllerPlatformTemporary and writes it both here
	/// and into this control's PresetsPlatformTemporary. Both components must be present.
	/// </summary>
	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl(rc);
		CopyParentingFromRemoteControl(rc);
		
		ControllerPlatformTemporary cpt = (ControllerPlatformTemporary) rc.controller.GetComponent("ControllerPlatformTemporary");
		
		fadeTime = cpt.fadeTime;
		((PresetsPlatformTemporary)remoteControl.gameObject.GetComponent("PresetsPlatformTemporary")).fadeTime = cpt.fadeTime;
		
	}

	/// <summary>
	/// Reading mf.mesh gives this renderer its own mesh instance, so the shared asset is not
	/// edited. Each vertex's face is chosen from its normal and its side from the sign of its
	/// position.
	/// </summary>
	public void SetupUVs()
	{
		MeshFilter mf = cub.GetComponent<MeshFilter>();
		Mesh mesh = mf.mesh;

		Vector3[] vertices = mesh.vertices;
		Vector2[] uvs = mesh.uv;
		Vector3[] normals = mesh.normals;

		
		for(int i=0;i<normals.Length;i++)
		{
			// Top face, at 0.125 per unit around 0.5: with width 2, a vertex at x>0 gets u = 0.5 +
			// 2*0.125 = 0.75 and one at x<0 gets 0.25. Bottom-face vertices match no branch and
			// keep their UVs.
			if(normals[i].y > 0.1f) 
			{
				float scaleFactorX = 0.125f;
				float scaleFactorY = 0.125f;

				uvs[i].x = 0.5f + Mathf.Sign(vertices[i].x)*width*scaleFactorX;
				uvs[i].y = 0.5f + Mathf.Sign(vertices[i].z)*length*scaleFactorY;
				
			}
			else if(normals[i].z > 0.1f)
			{
				// Front and back faces: u spans width at 0.25 per unit, while v is just 1 above y
				// 0.1 and 0 below, so the texture does not follow the fixed height.
				float scaleFactorX = 0.25f;
				float scaleFactorY = 0.5f;
				
				uvs[i].x = 0.5f + Mathf.Sign(vertices[i].x)*width*scaleFactorX;
				
				if(vertices[i].y > 0.1f)
				{
					uvs[i].y = 0.5f + scaleFactorY;
				}
				else
				{
					uvs[i].y = 0.5f - scaleFactorY;
				}
				
				
			}
			else if(normals[i].z < -0.1f)
			{
				float scaleFactorX = 0.25f;
				float scaleFactorY = 0.5f;
				
				// u is mirrored against the front face; with width 2, a vertex at x>0 gets 0.5 -
				// 0.5 = 0.
				uvs[i].x = 0.5f - Mathf.Sign(vertices[i].x)*width*scaleFactorX;
				
				if(vertices[i].y > 0.1f)
				{
					uvs[i].y = 0.5f + scaleFactorY;
				}
				else
				{
					uvs[i].y = 0.5f - scaleFactorY;
				}
			}
			else if(normals[i].x < -0.1f)
			{
				float scaleFactorX = 0.25f;
				float scaleFactorY = 0.5f;
				
				// The side faces use length along u; length 4 gives u = 0.5 ± 1, which is -0.5 or
				// 1.5.
				uvs[i].x = 0.5f - Mathf.Sign(vertices[i].z)*length*scaleFactorX;
				
				if(vertices[i].y > 0.1f)
				{
					uvs[i].y = 0.5f + scaleFactorY;
				}
				else
				{
					uvs[i].y = 0.5f - scaleFactorY;
				}
			}
			else if(normals[i].x > 0.1f)
			{
				float scaleFactorX = 0.25f;
				float scaleFactorY = 0.5f;
				
				uvs[i].x = 0.5f - Mathf.Sign(vertices[i].z)*length*scaleFactorX;
				
				if(vertices[i].y > 0.1f)
				{
					uvs[i].y = 0.5f + scaleFactorY;
				}
				else
				{
					uvs[i].y = 0.5f - scaleFactorY;
				}
				
				
			}
		}

		// mesh.uv returns a copy, so the edits take effect only when the array is assigned back.
		mesh.uv = uvs;

	}



	public void SetupUVs_old()
	{

		MeshFilter mf = cub.GetComponent<MeshFilter>();
		Mesh mesh = mf.mesh;

		Vector2[] uvs = mesh.uv;

		float scaleFactorX = 0.125f;
		float scaleFactorY = 0.125f;

		uvs[4].x = 0.5f + width*scaleFactorX;
		uvs[6].x = 0.5f - width*scaleFactorX;
		uvs[5].x = 0.5f - width*scaleFactorX;
		uvs[7].x = 0.5f + width*scaleFactorX;
		uvs[4].y = 0.5f + length*scaleFactorY;
		uvs[6].y = 0.5f + length*scaleFactorY;
		uvs[5].y = 0.5f - length*scaleFactorY;
		uvs[7].y = 0.5f - length*scaleFactorY;

		
		scaleFactorX = 0.25f;
		scaleFactorY = 0.5f;
		
		uvs[12].x = 0.5f - width*scaleFactorX;
		uvs[14].x = 0.5f + width*scaleFactorX;
		uvs[13].x = 0.5f + width*scaleFactorX;
		uvs[15].x = 0.5f - width*scaleFactorX;
		
		uvs[12].y = 0.5f - scaleFactorY;
		uvs[14].y = 0.5f - scaleFactorY;
		uvs[13].y = 0.5f + scaleFactorY;
		uvs[15].y = 0.5f + scaleFactorY;
		
		
		
		uvs[8].x = 0.5f + width*scaleFactorX;
		uvs[10].x = 0.5f - width*scaleFactorX;
		uvs[9].x = 0.5f - width*scaleFactorX;
		uvs[11].x = 0.5f + width*scaleFactorX;
		
		uvs[8].y = 0.5f - scaleFactorY;
		uvs[10].y = 0.5f - scaleFactorY;
		uvs[9].y = 0.5f + scaleFactorY;
		uvs[11].y = 0.5f + scaleFactorY;
		
		
		
		
		uvs[16].x = 0.5f + length*scaleFactorX;
		uvs[18].x = 0.5f - length*scaleFactorX;
		uvs[17].x = 0.5f - length*scaleFactorX;
		uvs[19].x = 0.5f + length*scaleFactorX;
		
		uvs[16].y = 0.5f - scaleFactorY;
		uvs[18].y = 0.5f - scaleFactorY;
		uvs[17].y = 0.5f + scaleFactorY;
		uvs[19].y = 0.5f + scaleFactorY;
		
		
		
		uvs[20].x = 0.5f - length*scaleFactorX;
		uvs[22].x = 0.5f + length*scaleFactorX;
		uvs[21].x = 0.5f + length*scaleFactorX;
		uvs[23].x = 0.5f - length*scaleFactorX;
		
		uvs[20].y = 0.5f - scaleFactorY;
		uvs[22].y = 0.5f - scaleFactorY;
		uvs[21].y = 0.5f + scaleFactorY;
		uvs[23].y = 0.5f + scaleFactorY;
		
		mesh.uv = uvs;
	}

}
