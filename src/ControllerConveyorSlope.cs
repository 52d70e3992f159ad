using UnityEngine;

// Sloped conveyor: a belt laid as ControllerPipeSlope lays its pipe, one floorHeight thick and
// width wide, from the low front end to the high back end of the handle (width, height, length),
// with the bend prisms at both ends and the end bump of ControllerConveyor. PresetsConveyorSlope
// on the handle edits speed, haveEndBump and the ramp angle. When the level is in place the belt
// becomes "ConveyorSlope" with a Conveyor, the parts move up and this object goes.
[SelectionBase]
[ExecuteInEditMode]
public class ControllerConveyorSlope : ControllerGeneric
{
	public GameObject conveyor;
	public GameObject marginEnd;
	public GameObject prisma1;
	public GameObject prisma2;
	public GameObject prisma3;
	public GameObject prisma4;

	public float length = 10;
	public float height = 3;
	public float width = 3;
	public float speed = 1;
	public bool haveEndBump = true;
	public float unghiRampa = 0;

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
		for (int i = transform.childCount; i > 0; i = transform.childCount)
		{
			transform.GetChild(0).parent = transform.parent;
		}

		conveyor.AddComponent<Conveyor>().speed = speed;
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

	private void Update()
	{
		// only in editor
		if (!Application.isEditor || Application.isPlaying)
			return;

		SetupRemoteControl();

		if (IsRemoteControlActive())
		{
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;

			length = remoteControl.transform.localScale.z;
			height = remoteControl.transform.localScale.y;
			width = remoteControl.transform.localScale.x;
		}

		// The slope needs a floorHeight at each end, as ControllerPipeSlope needs two widths.
		if (width < 0.5f) width = 0.5f;
		if (length < floorHeight) length = floorHeight;
		if (height < 2 * floorHeight) height = 2 * floorHeight;

		if (remoteControl != null)
		{
			if (remoteControl.manualScale)
			{
				remoteControl.scale = new Vector3(width, height, length);
			}
			else
			{
				remoteControl.transform.localScale = new Vector3(width, height, length);
			}
		}

		Setup();
	}

	private void Setup()
	{
		AssureParenting();

		float t = floorHeight;
		// The geometry of ControllerPipeSlope with the belt thickness t in place of the pipe width.
		float c = Mathf.Sqrt(length * length + (height - 2f * t) * (height - 2f * t));
		float opuss = Mathf.Sqrt(c * c - t * t);
		float angle = (Mathf.Acos(length / c) + Mathf.Acos(opuss / c)) * Mathf.Rad2Deg;
		float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
		float prismLength = (height - t) / sin - opuss;
		float prismOpuss = prismLength * sin;
		float prismLatAlat = t * Mathf.Cos((90f - angle) * Mathf.Deg2Rad);
		// The prisms lie on their side, so their local x is the thickness and y the width.
		Vector3 prismScale = new Vector3(t, width, prismLength);
		Vector3 corner = new Vector3(0, height / 2, length / 2);

		Quaternion beltRotation = Quaternion.Euler(-angle, 0, 0);
		Place(conveyor, Vector3.zero, beltRotation, new Vector3(width, t / 0.25f, opuss));

		// The bump sits on the belt end that speed runs to, as on ControllerConveyor.
		float bump = Mathf.Abs(speed) * 0.017f;
		marginEnd.SetActive(haveEndBump);
		Place(marginEnd, beltRotation * new Vector3(0, 0.005f, Mathf.Sign(speed) * (opuss - bump) / 2f), beltRotation, new Vector3(width, t / 0.25f, bump));

		Place(prisma1, -corner, Quaternion.Euler(0, 0, -90), prismScale);
		Place(prisma2, new Vector3(0, prismOpuss, prismLatAlat) - corner, Quaternion.Euler(angle, -180, -90), prismScale);
		Place(prisma3, corner - new Vector3(0, prismOpuss, prismLatAlat), Quaternion.Euler(-angle, 0, 90), prismScale);
		Place(prisma4, corner, Quaternion.Euler(0, 180, 90), prismScale);
	}

	private void Place(GameObject part, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
	{
		if (part == null)
			return;

		part.transform.localPosition = localPosition;
		part.transform.localRotation = localRotation;
		part.transform.localScale = localScale;
	}

	private void SetNames()
	{
		conveyor.name = "ConveyorSlope";
		marginEnd.name = "ConveyorSlope End Bump";
		GameObject[] prisms = { prisma1, prisma2, prisma3, prisma4 };
		for (int i = 0; i < prisms.Length; i++)
		{
			if (prisms[i] != null)
				prisms[i].name = "ConveyorSlopePrism" + (i + 1);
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
			remoteControl.gameObject.transform.localScale = new Vector3(width, height, length);

			remoteControl.gameObject.AddComponent<PresetsConveyorSlope>();
		}
	}

	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl(rc);
		CopyParentingFromRemoteControl(rc);

		ControllerConveyorSlope from = rc.controller.GetComponent<ControllerConveyorSlope>();
		speed = from.speed;
		haveEndBump = from.haveEndBump;
		unghiRampa = from.unghiRampa;

		// Init runs first, so it reads this controller and cannot overwrite the copied values.
		PresetsConveyorSlope fromPresets = rc.gameObject.GetComponent<PresetsConveyorSlope>();
		PresetsConveyorSlope presets = remoteControl.gameObject.GetComponent<PresetsConveyorSlope>();
		presets.Init();
		presets.lockHeight = fromPresets.lockHeight;
		presets.lockLenght = fromPresets.lockLenght;
		presets.angle = fromPresets.angle;
	}
}
