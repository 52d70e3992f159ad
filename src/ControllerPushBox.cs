/*
 * Sizes a pushable box in the editor and turns it into a physics object when the level starts. In
 * the editor outside play mode, Update creates the remote control once, copies its pose and full
 * scale into this object and into width, height and length, clamps them, and rewrites the box UVs
 * so the texture repeats once per unit of size. When its own level is in place, PrepareForGame
 * sets the rigidbody mass from the box's volume, caps its spin, adds a PushObject, moves the box
 * to this object's parent and destroys this controller.
 */
using UnityEngine;

public class ControllerPushBox : ControllerGeneric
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

		// Mass is volume times density, so a 2×1×1 box at density 3 weighs 6. The box must carry a
		// Rigidbody.
		box.GetComponent<Rigidbody> ().mass = length * height * width * density;
		
		box.GetComponent<Rigidbody> ().maxAngularVelocity = 20f;

		box.AddComponent<PushObject>().fallDistance = 400f;
		
		// Moves the box out before this object is destroyed, so the box remains in the level.
		SetParenting ();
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

	public GameObject box;
	
	public float length = 1f;
	public float width = 1f;
	public float height = 1f;

	public float density = 3f;
	/// <summary>
	/// Only the box type gets its UVs rewritten; other types keep the mesh's own UVs.
	/// </summary>
	public PushObjectType objectType = PushObjectType.box;
	
	void Update ()
	{
		
		if  (!(Application.isEditor && !Application.isPlaying)) { return; }

		SetupRemoteControl ();
		
		if (IsRemoteControlActive ())
		{
				transform.position = remoteControl.transform.position;
				transform.rotation = remoteControl.transform.rotation;
				// This object takes the control's full scale, and the sizes come from its axes: x
				// gives width, y gives height and z gives length.
				transform.localScale = remoteControl.transform.localScale;
				
				length = remoteControl.transform.localScale.z;
				width = remoteControl.transform.localScale.x;
				height = remoteControl.transform.localScale.y;
		}
		
		// Each size is kept at 0.0001 or more, so a negative or zero scale never reaches the mass
		// or UV values.
		if(length < 0.0001f) 
		{
			length = 0.0001f;
		}
		
		if(width < 0.0001f) 
		{
			width = 0.0001f;
		}
		
		if(height < 0.0001f) 
		{
			height = 0.0001f;
		}		
		
		if (remoteControl != null)
		{
			if(remoteControl.manualScale)
			{
				remoteControl.scale = new Vector3(remoteControl.scale.x, remoteControl.scale.y ,remoteControl.scale.z);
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

	void SetParenting()
	{
		box.transform.parent = transform.parent;
	}

	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl(rc);
		CopyParentingFromRemoteControl(rc);

	}

	public void SetupRemoteControl()
	{
		if (remoteControl == null)
		{
			InitRemoteControl();
			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			// The new control starts at unit scale, not at the stored width, height and length.
			remoteControl.gameObject.transform.localScale = new Vector3(1f,1f,1f);
		}
	}

	/// <summary>
	/// On each face, u and v are 0 on the negative side and equal the face's size on the positive
	/// side, so one texture repeat covers one unit. For example, the top of a box 2 wide and 3 long
	/// gets u from 0 to 2 and v from 0 to 3.
	/// </summary>
	public void SetupUVs()
	{
		if (objectType == PushObjectType.box)
		{
			MeshFilter mf = box.GetComponent<MeshFilter>();
			Mesh mesh = mf.mesh;
			
			Vector3[] vertices = mesh.vertices;
			Vector2[] uvs = mesh.uv;
			Vector3[] normals = mesh.normals;
			

			float scaleFactorX = 1f;
			float scaleFactorY = 1f;


			for(int i=0;i<normals.Length; i++)
			{
				// The top and bottom faces share the width-by-length mapping.
				if(normals[i].y > 0.1f) // top
				{
					if(vertices[i].x < 0)
					{
						uvs[i].x = 0;
					}
					else
					{
						uvs[i].x = width*scaleFactorX;
					}
					
					if(vertices[i].z < 0)
					{
						uvs[i].y = 0;
					}
					else
					{
						uvs[i].y = length*scaleFactorY;
					}
					
					
				}
				else if(normals[i].y < -0.1f) // bottom
				{
					if(vertices[i].x < 0)
					{
						uvs[i].x = 0;
					}
					else
					{
						uvs[i].x = width*scaleFactorX;
					}
					
					if(vertices[i].z < 0)
					{
						uvs[i].y = 0;
					}
					else
					{
						uvs[i].y = length*scaleFactorY;
					}
				}
				else if(normals[i].z > 0.1f) // FRONT
				{
					// The front and back faces use width by height, and the left and right faces
					// below use length by height.
					if(vertices[i].x < 0)
					{
						uvs[i].x = 0;
					}
					else
					{
						uvs[i].x = width*scaleFactorX;
					}
					
					if(vertices[i].y < 0)
					{
						uvs[i].y = 0;
					}
					else
					{
						uvs[i].y  = height*scaleFactorY;
					}
				}
				else if(normals[i].z < -0.1f) // BACK
				{
					if(vertices[i].x < 0)
					{
						uvs[i].x = 0;
					}
					else
					{
						uvs[i].x = width*scaleFactorX;
					}
					
					if(vertices[i].y < 0)
					{
						uvs[i].y = 0;
					}
					else
					{
						uvs[i].y  = height*scaleFactorY;
					}
				}
				else if(normals[i].x < -0.1f) // LEFT
				{
					if(vertices[i].z < 0)
					{
						uvs[i].x = 0;
					}
					else
					{
						uvs[i].x = length*scaleFactorX;
					}
					
					if(vertices[i].y < 0)
					{
						uvs[i].y = 0;
					}
					else
					{
						uvs[i].y  = height*scaleFactorY;
					}
				}
				else if(normals[i].x > 0.1f) // RIGHT
				{
					if(vertices[i].z < 0)
					{
						uvs[i].x = 0;
					}
					else
					{
						uvs[i].x = length*scaleFactorX;
					}
					
					if(vertices[i].y < 0)
					{
						uvs[i].y = 0;
					}
					else
					{
						uvs[i].y  = height*scaleFactorY;
					}
					
				}
			}
			
			// Assigning the array back is what applies the new UVs to the mesh.
			mesh.uv = uvs;
		}
	}

	public void SetupUVs_old()
	{
		if (objectType == PushObjectType.box)
		{
			MeshFilter mf = box.GetComponent<MeshFilter>();
			Mesh mesh = mf.mesh;
			
			Vector2[] uvs = mesh.uv;
		
			float scaleFactorX = 1f;
			float scaleFactorY = 1f;

			uvs[4].x = 0;
			uvs[4].y = 0;
			uvs[5].x = width*scaleFactorX;
			uvs[5].y = height*scaleFactorY;
			uvs[6].x = width*scaleFactorX;
			uvs[6].y = 0;
			uvs[7].x = 0;
			uvs[7].y = height*scaleFactorY;
		
		
			uvs[0].x = 0;
			uvs[0].y = 0;
			uvs[1].x = width*scaleFactorX;
			uvs[1].y = height*scaleFactorY;
			uvs[2].x = 0;
			uvs[2].y = height*scaleFactorY;
			uvs[3].x = width*scaleFactorX;
			uvs[3].y = 0;

		
			
			uvs[12].x = 0;
			uvs[12].y = 0;
			uvs[13].x = height*scaleFactorX;
			uvs[13].y = length*scaleFactorY;
			uvs[14].x = height*scaleFactorX;
			uvs[14].y = 0;
			uvs[15].x = 0;
			uvs[15].y = length*scaleFactorY;
			
		
			
			uvs[20].x = 0;
			uvs[20].y = 0;
			uvs[21].x = height*scaleFactorX;
			uvs[21].y = length*scaleFactorY;
			uvs[22].x = height*scaleFactorX;
			uvs[22].y = 0;
			uvs[23].x = 0;
			uvs[23].y = length*scaleFactorY;
		
		
		
			uvs[8].x = width*scaleFactorX;
			uvs[8].y = 0;
			uvs[9].x = 0;
			uvs[9].y = length*scaleFactorY;
			uvs[10].x = 0;
			uvs[10].y = 0;
			uvs[11].x = width*scaleFactorX;
			uvs[11].y = length*scaleFactorY;
		
			
			
			uvs[16].x = width*scaleFactorX;
			uvs[16].y = 0;
			uvs[17].x = 0;
			uvs[17].y = length*scaleFactorY;
			uvs[18].x = 0;
			uvs[18].y = 0;
			uvs[19].x = width*scaleFactorX;
			uvs[19].y = length*scaleFactorY;
			
			mesh.uv = uvs;
		}
	}
	
}
