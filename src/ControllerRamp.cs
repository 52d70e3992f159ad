/*
 * Sizes a jump ramp in the editor and hands the ramp mesh to the level when the game starts. In
 * the editor outside play mode, Update creates the remote control once, takes its pose and full
 * scale, and clamps width, height and length. It then names the ramp after rampType and stretches
 * u on the sloped surface with width. PrepareForGame names the ramp, moves it to this object's
 * parent and destroys this controller.
 */
using UnityEngine;

public class ControllerRamp : ControllerGeneric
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

	public GameObject ramp;
	
	public float length = 1f;
	public float width = 1f;
	public float height = 1f;

	public JumpRampType rampType = JumpRampType.Flat;
	
	void Update ()
	{
		if  (!(Application.isEditor && !Application.isPlaying)) { return; }

		SetupRemoteControl ();
		
		if (IsRemoteControlActive ())
		{				
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;
			
			width = remoteControl.transform.localScale.x;
			height = remoteControl.transform.localScale.y;
			length = remoteControl.transform.localScale.z;
			
			// This object takes the control's full scale, so the ramp child is sized through its
			// parent.
			transform.localScale = remoteControl.transform.localScale;
		}

		// Each size is kept at 0.0001 or more before it is written back to the control.
		if(length < 0.0001f) {
			length = 0.0001f;
		}
		
		if(width < 0.0001f) {
			width = 0.0001f;
		}
		
		if(height < 0.0001f) {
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

		// Naming runs on every editor frame, so a changed rampType is reflected straight away.
		SetNames ();


	}


	private bool staticState = false;

	void SetStatic (bool newStaticState = true)
	{
		if(newStaticState != staticState)
		{
			staticState = newStaticState;
			ramp.isStatic = staticState;
		}
	}

	void SetParenting()
	{
		ramp.transform.parent = transform.parent;
	}
	
	/// <summary>
	/// Gives names such as "RampCurved"; a type other than the three listed leaves the name as just
	/// "Ramp".
	/// </summary>
	void SetNames()
	{
		ramp.name = "Ramp";
		if(rampType == JumpRampType.Curved)
		{
			ramp.name += "Curved";
		}
		else if (rampType == JumpRampType.Flat)
		{
			ramp.name += "Flat";
		}
		else if (rampType == JumpRampType.Circular)
		{
			ramp.name += "Circular";
		}
	}
	
	public void SetupRemoteControl()
	{
		if (remoteControl == null)
		{
			InitRemoteControl();
			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			// Unlike the push box, the control starts at the current width, height and length.
			remoteControl.gameObject.transform.localScale = new Vector3(width,height,length);
			remoteControl.gameObject.AddComponent<PresetsRamp>();
		}
	}

	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl(rc);
		CopyParentingFromRemoteControl(rc);

	}

	/// <summary>
	/// Only vertices whose normal is not along a single axis, which are the sloped or curved
	/// surface, have their u changed. With width 3, x&gt;0 gives 0.5 + (1/3)(1.5) = 1 and x&lt;0
	/// gives 0, while v and axis-aligned faces keep their UVs.
	/// </summary>
	public void SetupUVs()
	{
		float scaleFactorX = 0.3333333333333333f;

		MeshFilter mf = ramp.GetComponent<MeshFilter>();
		Mesh mesh = mf.mesh;
		
		Vector2[] uvs = mesh.uv;
		Vector3[] normals = mesh.normals;
		Vector3[] vertices = mesh.vertices;

		for(int i=0;i<vertices.Length; i++)
		{
			if(!isAxisAligned(normals[i]))
			{
				float signalX = Mathf.Sign(vertices[i].x);
	
				uvs[i].x = 0.5f + scaleFactorX*signalX*(width/2);
			}

		}

		mesh.uv = uvs;
	}


	/// <summary>
	/// True when at least two components are exactly zero. The comparison is exact, so a normal
	/// such as (0, 0.00001, 1) counts as not aligned.
	/// </summary>
	private bool isAxisAligned(Vector3 v)
	{
		if((v.x == 0 && v.y == 0) || (v.x == 0 && v.z == 0) || (v.y == 0 && v.z == 0))
		{
			return true;
		}

		return false;
	}
}
