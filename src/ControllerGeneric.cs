using UnityEngine;

// Base of every Controller* level part. At run time it hands LevelController's in-place and ready
// events on to the virtuals, where each part bakes itself into its runtime pieces. In edit mode it
// gives the part its handle (a RemoteControl) and keeps the part inside its placement parent.
[ExecuteInEditMode]
public class ControllerGeneric : MonoBehaviour
{
	// Thickness of a floor tile; the conveyor belt mesh is 0.25 high at scale 1.
	public static float floorHeight = 0.25f;

	public RemoteControl remoteControl;

	// Set on a copy so a part drops what it cached from the original (UVs, blades).
	[HideInInspector]
	public bool needsRefresh;

	// Protected, not private, so the handlers are found on every derived part.
	protected void Awake()
	{
		LevelController.LevelInPlaceEvent += OnLevelInPlace;
		LevelController.LevelReadyEvent += OnLevelReady;
	}

	protected void OnDestroy()
	{
		LevelController.LevelInPlaceEvent -= OnLevelInPlace;
		LevelController.LevelReadyEvent -= OnLevelReady;
	}

	public virtual void OnLevelInPlace(Transform levelTransform)
	{
	}

	public virtual void OnLevelReady(Transform levelTransform)
	{
	}

	public virtual void PrepareForGame()
	{
	}

	// The handle: a unit cube, whose renderer's bounds (the handle's scale) are its placement
	// bounds, and a RemoteControl that points back at this part. The renderer comes first, since
	// RemoteControl reads it in OnEnable.
	public void InitRemoteControl()
	{
		GameObject handle = GameObject.CreatePrimitive(PrimitiveType.Cube);
		handle.name = "RC ";
		remoteControl = handle.AddComponent<RemoteControl>();
		remoteControl.controller = gameObject;
	}

	public bool IsRemoteControlActive()
	{
		return remoteControl != null && remoteControl.isActive;
	}

	// A part whose handle sits on a placement parent goes under that parent's part, so the level
	// hierarchy follows the placement tree and the part is saved with the level.
	public void AssureParenting()
	{
		if (remoteControl == null || remoteControl.placementParent == null || remoteControl.placementParent.controller == null)
			return;

		Transform parent = remoteControl.placementParent.controller.transform;
		if (transform.parent != parent)
			transform.parent = parent;
	}

	// Duplication: the copy takes the original's place in the hierarchy and its placement parent
	// and alignment.
	public void CopyParentingFromRemoteControl(RemoteControl rc)
	{
		if (rc.controller != null)
			transform.parent = rc.controller.transform.parent;

		remoteControl.SetPlacementParent(rc.placementParent);
		remoteControl.alignX = rc.alignX;
		remoteControl.alignY = rc.alignY;
		remoteControl.alignZ = rc.alignZ;
		remoteControl.alignXOffset = rc.alignXOffset;
		remoteControl.alignYOffset = rc.alignYOffset;
		remoteControl.alignZOffset = rc.alignZOffset;
		AssureParenting();
	}

	// Duplication: the copy's handle takes the original handle's rotation and size.
	public virtual void CopyFromRemoteControl(RemoteControl rc)
	{
		remoteControl.transform.rotation = rc.transform.rotation;
		remoteControl.transform.localScale = rc.transform.localScale;
		remoteControl.manualScale = rc.manualScale;
		remoteControl.scale = rc.scale;
		needsRefresh = true;
	}
}
