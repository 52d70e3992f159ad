/*
 * Edits a conveyor whose length and width follow the remote control's z and x scale, with height
 * fixed to floorHeight. Outside play mode, Update clamps the size and then sizes and positions the
 * conveyor and its end bump. It also rewrites the conveyor mesh UVs so the texture keeps its scale
 * as the belt is stretched. PrepareForGame moves the children out and adds a Conveyor component
 * carrying speed. It then renames and destroys this controller's object.
 */
using System;
using UnityEngine;

[SelectionBase]
[ExecuteInEditMode]
public class ControllerConveyor : ControllerGeneric
{
	public GameObject conveyor;
	public GameObject marginEnd;

	public float length = 10;
	public float width = 3;
	public float speed = 1;
	public bool haveEndBump = true;

	public override void OnLevelInPlace(Transform levelTransform) {
		base.OnLevelInPlace(levelTransform);
		if (levelTransform == this.transform.root) {
			PrepareForGame();
		}
	}

	public override void PrepareForGame() {
		base.PrepareForGame();
		SetNames();
		SetParenting();

		// The conveyor was moved out by SetParenting just before, so it outlives this object and
		// keeps the Conveyor component and its speed.
		conveyor.AddComponent<Conveyor>().speed = speed;
		//This part is tricky, because the scene's original game object does exist inside the inspector, but not in the game itself, as the light is baked
		//So, by setting up the name to something else, the level restoration code will not look for it
		name = "will_destroy_" + name;

		if (Application.isPlaying) {
			Destroy(gameObject);
		} else {
			DestroyImmediate(gameObject);
		}
	}

	private void Update() {
		// only in editor
		if (!Application.isEditor || Application.isPlaying)
			return;

		// The refresh flag is only cleared here; nothing else in Update depends on it.
		if (needsRefresh) {
			needsRefresh = false;
		}

		SetupRemoteControl();

		// update transformation from remote control, if available
		if (IsRemoteControlActive()) {
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;

			length = remoteControl.transform.localScale.z;
			width = remoteControl.transform.localScale.x;
		}

		// Minimums are length 2 and width 0.5, applied after reading the remote control.
		if (length < 2)
			length = 2;
		if (width < 0.5f)
			width = 0.5f;

		if (remoteControl != null) {
			if (remoteControl.manualScale) {
				// The y scale is locked to floorHeight both with and without manual scaling.
				remoteControl.scale = new Vector3(remoteControl.scale.x, floorHeight, remoteControl.scale.z);
			} else {
				remoteControl.transform.localScale = new Vector3(width, floorHeight, length);
			}
		}

		Setup();
		SetupUVs();
	}

	private void Setup() {
		AssureParenting();

		marginEnd.SetActive(haveEndBump);
		// Bump depth is |speed| * 0.017, so speed 10 gives 0.17. It sits at the downstream end, at
		// z = sign(speed) * (length - depth) / 2: 4.915 for length 10, and -4.915 when speed is
		// negative.
		marginEnd.transform.localScale = new Vector3(width, floorHeight / 0.25f, Mathf.Abs(speed) * 0.017f);
		marginEnd.transform.localPosition = new Vector3(0, -floorHeight * 0.5f + 0.005f, Mathf.Sign(speed) * (length - Mathf.Abs(speed) * 0.017f) / 2f);
		conveyor.transform.localScale = new Vector3(width, floorHeight / 0.25f, length);
		// The belt is centred half a floor height below this object's origin.
		conveyor.transform.localPosition = new Vector3(0, -floorHeight * 0.5f, 0);
	}

	public void SetupRemoteControl() {
		if (remoteControl == null) {
			InitRemoteControl();

			remoteControl.gameObject.name = remoteControl.gameObject.name + name;

			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = new Vector3(width, floorHeight, length);

			remoteControl.gameObject.AddComponent<PresetsConveyor>();
		}
	}

	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl(rc);
		CopyParentingFromRemoteControl(rc);

		PresetsConveyor fromPresets = rc.gameObject.GetComponent<PresetsConveyor>();

		PresetsConveyor presets = remoteControl.gameObject.GetComponent<PresetsConveyor>();
		// Init runs on the presets before speed is copied from the source presets.
		presets.Init();

		presets.speed = fromPresets.speed;
	}

	private void SetParenting() {
		for (int i = transform.childCount; i > 0; i = transform.childCount) {
			transform.GetChild(0).parent = transform.parent;
		}
	}

	private void SetNames() {
		conveyor.name = "Conveyor";
		marginEnd.name = "Conveyor End Bump";
	}

	public void SetupUVs() {
		Mesh mesh = conveyor.GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = mesh.vertices;
		Vector2[] uv = mesh.uv;
		Vector3[] normals = mesh.normals;

		float offX, offY;
		// Each vertex is sorted by its normal into the top face, the front and back faces, or the
		// two side faces; any other vertex keeps its UV.
		for (int i = 0; i < normals.Length; i++) {
			if (normals[i].y > 0.1f) {
				//deve setar conforme speed, se prosseguir pro eixo y ou -y, mantendo um offset de 0.5 em y e 0.5 em x (pra centralizar o UVs)
				offX = 0.125f;
				offY = 0.125f * Mathf.Sign(speed);
				uv[i].x = 0.5f + Mathf.Sign(vertices[i].x) * width * offX;
				uv[i].y = 0.5f + Mathf.Sign(vertices[i].z) * length * offY;
			} else if (normals[i].z > 0.1f) {
				// On the front and back faces, u spreads with width at 0.25 per unit, and v is 1
				// for vertices above y 0.1 and 0 otherwise.
				offX = 0.25f;
				offY = 0.5f;
				uv[i].x = 0.5f + Mathf.Sign(vertices[i].x) * width * offX;
				if (vertices[i].y > 0.1f) {
					uv[i].y = 0.5f + offY;
				} else {
					uv[i].y = 0.5f - offY;
				}
			} else if (normals[i].z < -0.1f) {
				offX = 0.25f;
				offY = 0.5f;
				uv[i].x = 0.5f - Mathf.Sign(vertices[i].x) * width * offX;
				if (vertices[i].y > 0.1f) {
					uv[i].y = 0.5f + offY;
				} else {
					uv[i].y = 0.5f - offY;
				}
			} else if (normals[i].x < -0.1f) {
				// On the side faces, u spreads with length instead of width, using the vertex z
				// sign.
				offX = 0.25f;
				offY = 0.5f;
				uv[i].x = 0.5f - Mathf.Sign(vertices[i].z) * length * offX;
				if (vertices[i].y > 0.1f) {
					uv[i].y = 0.5f + offY;
				} else {
					uv[i].y = 0.5f - offY;
				}
			} else if (normals[i].x > 0.1f) {
				offX = 0.25f;
				offY = 0.5f;
				uv[i].x = 0.5f - Mathf.Sign(vertices[i].z) * length * offX;
				if (vertices[i].y > 0.1f) {
					uv[i].y = 0.5f + offY;
				} else {
					uv[i].y = 0.5f - offY;
				}
			}
		}

		// The edited UV array takes effect only once it is assigned back to the mesh.
		mesh.uv = uv;
	}
}
