/*
 * Editor-only helper that keeps a mesh object placed relative to another RemoteControl, its
 * placement parent, and destroys its own GameObject outside edit mode or when it has no
 * controller. On each frame and render, Refresh compares cached bounds and alignment settings with
 * the current ones, and it only re-places the object when something changed. In that case the
 * object follows a moved or resized parent by its stored displacement, or otherwise records its
 * own new offset, and then any aligned axis is snapped against the parent's bounds. Parent and
 * child links are kept in both directions. The recursive helpers visit children before the node
 * itself, and rotation relies on that order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Teltavex;

[ExecuteInEditMode]
public class RemoteControl : MonoBehaviour
{

	/// <summary>
	/// This field is private and is not reassigned in this class, so the object's own outline is
	/// drawn whenever it is selected.
	/// </summary>
	static bool showPlacementBounds= true;
	/// <summary>
	/// While pickParent is set, the red outline of the current parent is hidden and the candidate
	/// in pickParentNew is drawn in yellow instead.
	/// </summary>
	public static bool pickParent = false;
	public static RemoteControl pickParentTarget = null;
	public static RemoteControl pickParentNew = null;
	
	public GameObject controller = null;
	public RemoteControl placementParent = null;
	public bool isActive = true;
	/// <summary>
	/// Holds the world-space offset from the placement parent's position, or the absolute world
	/// position when there is no parent. Example: object at (5,0,2) and parent at (3,0,0) gives
	/// (2,0,2).
	/// </summary>
	public Vector3 displacement = Vector3.zero;
	public bool manualDisplacement = false;
	
	/// <summary>
	/// SetPlacementParent keeps this list in step with each child's placementParent. It may hold
	/// null entries, which the walks below skip.
	/// </summary>
	public List<RemoteControl> placementChildren = null;
	
	public bool manualScale = false;
	public Vector3 scale = Vector3.one;

	public bool showChildrenBounds = false;
	
	public Transform remotesParent = null;
	public BoxAlignment alignX = BoxAlignment.None;
	public BoxAlignment alignY = BoxAlignment.None;
	public BoxAlignment alignZ = BoxAlignment.None;
	
	public float alignXOffset = 0f;
	public float alignYOffset = 0f;
	public float alignZOffset = 0f;

	[HideInInspector]
	public bool destroyable = true;
	[HideInInspector]
	public bool duplicable = true;
	[HideInInspector]
	public bool rotatable = true;
	
	/// <summary>
	/// Refresh compares these snapshots with the live bounds to detect that this object or its
	/// parent moved or was resized.
	/// </summary>
	Bounds oldPlacementBounds;
	Bounds oldPlacementParentBounds;
	
	MeshRenderer renderer = null;
	/// <summary>
	/// These hold the previous alignment settings, so an inspector edit to a mode or an offset
	/// forces a refresh even when no bounds changed.
	/// </summary>
	BoxAlignment alignXOld = BoxAlignment.None;
	BoxAlignment alignYOld = BoxAlignment.None;
	BoxAlignment alignZOld = BoxAlignment.None;
	float alignXOffsetOld = 0;
	float alignYOffsetOld = 0;
	float alignZOffsetOld = 0;
	
	int recentUpdated = 0;
	

	void OnDrawGizmosSelected ()
	{

		if (placementParent!= null && pickParent == false)
		{
			var boundsParent = GetPlacementParentBounds();
			Gizmos.color = new Color(1f, 0f, 0f);
			DrawFatWireCube(boundsParent.center, boundsParent.size);
		}
		
		if (pickParent && pickParentNew!= null)
		{
			var boundsNew = pickParentNew.GetPlacementBounds();
			Gizmos.color = new Color(1f, 1f, 0f);
			DrawFatWireCube(boundsNew.center, boundsNew.size);
		}
		
		
		if (showPlacementBounds) 
		{
			var bounds = GetPlacementBounds();
			Gizmos.color = Color.white;
			DrawFatWireCube(bounds.center, bounds.size);
			
			
		}
		
		if (showChildrenBounds && placementChildren!= null)
		{
			foreach (RemoteControl child in placementChildren)
			{
				if (child!= null)
				{
					var bounds = child.GetPlacementBounds();
					Gizmos.color = new Color(0f, 1f, 0f);
					DrawFatWireCube(bounds.center, bounds.size);
				}
			}
		}
	}
	
	/// <summary>
	/// Draws thirteen copies of the cube, nudged by 0.005 and by 0.0005 in both directions along
	/// each axis, so the outline reads as a thicker line.
	/// </summary>
	void DrawFatWireCube(Vector3 center, Vector3 size)
	{
		
		Gizmos.DrawWireCube(center, size);
		
		Gizmos.DrawWireCube(center+Vector3.right*0.005f, size);
		Gizmos.DrawWireCube(center+Vector3.left*0.005f, size);
		Gizmos.DrawWireCube(center+Vector3.up*0.005f, size);
		Gizmos.DrawWireCube(center+Vector3.down*0.005f, size);
		Gizmos.DrawWireCube(center+Vector3.forward*0.005f, size);
		Gizmos.DrawWireCube(center+Vector3.back*0.005f, size);
		
		Gizmos.DrawWireCube(center+Vector3.right*0.0005f, size);
		Gizmos.DrawWireCube(center+Vector3.left*0.0005f, size);
		Gizmos.DrawWireCube(center+Vector3.up*0.0005f, size);
		Gizmos.DrawWireCube(center+Vector3.down*0.0005f, size);
		Gizmos.DrawWireCube(center+Vector3.forward*0.0005f, size);
		Gizmos.DrawWireCube(center+Vector3.back*0.0005f, size);
	}
	
	void OnEnable()
	{
		// Records the current offset, so enabling the component does not move the object. The
		// renderer cached next is what GetPlacementBounds reads.
		CalculateDisplacement();
		renderer = GetComponent<MeshRenderer>();
	}
	
	void Update()
	{
		//there's some overhead about doing this in update (although not a lot)
		//but there's also logic to do this after changins to manual alignment refresh / doesn't really work
		// in the editor if it's only Refresh's after a mouse click

	  if (UnityEngine.Application.isEditor && !UnityEngine.Application.isPlaying)
	  {
    		// In edit mode a remote without a controller is removed at once. Outside edit mode any
    		// remote is removed on its first Update.
    		if (controller == null)
    		{
    			DestroyImmediate(this.gameObject);
    			return;
    		}
    		
    		Refresh();
	  }
	  else
	  {
	    DestroyImmediate(this.gameObject);
	  }
	}
	
	void OnRenderObject()
	{
		// Refresh also runs after each camera render, not only from Update.
		Refresh();
	}
	
	public void SetPosition(Vector3 newPosition)
	{
		transform.position = newPosition;
		// The displacement is recorded before UpdatePosition, so that call reproduces the new
		// position instead of pulling the object back.
		CalculateDisplacement();
		UpdatePosition();
	}

	public void Refresh (bool forced = false)
	{
		if (controller == null)
		{
			// Returns without touching the transform. Update then destroys a remote with no
			// controller while in edit mode.
			Debug.LogWarning("RemoteControl: target object missing: "+this.name);
			return;
		}

  	if (UnityEngine.Application.isEditor && !UnityEngine.Application.isPlaying)
	  {
			// The four checks below run in turn and stop at the first change they find: parent
			// bounds, own bounds, alignment modes, then alignment offsets.
			bool forcedRefresh = forced;
				
			if (!forcedRefresh)
			{
				if (!Utils.AreEqualBounds(oldPlacementParentBounds, GetPlacementParentBounds()))
				{
					forcedRefresh = true;
				}
			}
			
			if (!forcedRefresh)
			{
				if (!Utils.AreEqualBounds(oldPlacementBounds, GetPlacementBounds()))
				{
					forcedRefresh = true;
				}
			}
			
			if (!forcedRefresh)
			{
				if (alignX != alignXOld || alignY != alignYOld || alignZ != alignZOld)
				{
					forcedRefresh = true;
				}
			}
			
			if (!forcedRefresh)
			{
				if (alignXOffset != this.alignXOffsetOld || alignYOffset != this.alignYOffsetOld || alignZOffset != this.alignZOffsetOld)
				{
					forcedRefresh = true;
				}
			}
			
			// The settings are recorded before the early return, so one change forces one refresh
			// and not one per frame.
			alignXOld = alignX;
			alignYOld = alignY;
			alignZOld = alignZ;
			
			alignXOffsetOld = alignXOffset;
			alignYOffsetOld = alignYOffset;
			alignZOffsetOld = alignZOffset;
			
			if (!forcedRefresh)
			{
				if (recentUpdated < 2)
				{
					recentUpdated++;
				}
			    return;
			}
			
			recentUpdated = 0;
			
			bool isParentBoundChanged = false;
			if (!Utils.AreEqualBounds(oldPlacementParentBounds, GetPlacementParentBounds()))
			{
				isParentBoundChanged = true;
			}
			
			// If the parent neither moved nor resized, the object's current position becomes its
			// new offset, which keeps manual moves. If it did, the stored offset is kept so
			// UpdatePosition carries the object with the parent. Example: displacement (2,0,2) and
			// a parent moved to (4,0,0) put the object at (6,0,2).
			if (!isParentBoundChanged)
			{
				CalculateDisplacement();
			}
	
			UpdatePosition ();
			
			if (isParentBoundChanged)
			{
				// This snapshot is stored only after UpdatePosition has used the old offset, so a
				// parent change is acted on once.
				oldPlacementParentBounds= Utils.CopyOfBounds(GetPlacementParentBounds());
			}
			
			if (manualScale)
			{
				transform.localScale = scale;
			}
			
			// Passing false leaves displacement untouched. It is next taken from the aligned
			// position only when a later refresh finds the parent unchanged.
			EnforceAlignment(false);
			
	
	    // Copying localScale back keeps the scale field in step with edits made directly on the
	    // transform. Own bounds are cached last, so the move just made by alignment is not seen as
	    // a change on the next call.
	    scale = transform.localScale;
			oldPlacementBounds = Utils.CopyOfBounds(GetPlacementBounds());
  	}
	}
	
	public Bounds GetPlacementBounds ()
	{
		// Returns the world-space bounds of the MeshRenderer cached in OnEnable, so OnEnable must
		// have run and the object must carry a MeshRenderer.
		return renderer.bounds;
	}
	
	public Bounds GetPlacementParentBounds ()
	{
		if (placementParent!= null)
		{
			return placementParent.GetPlacementBounds();
		}
		// Without a parent, this zero-size box at the origin is returned each time, so the parent
		// check in Refresh gets the same value on every call.
		return new Bounds(Vector3.zero, Vector3.zero);
	}
	
	public Vector3 GetPlacementParentPosition ()
	{
		if (placementParent!= null)
		{
			return placementParent.transform.position;
		}
		return Vector3.zero;
	}
	
	public void DoRecursiveCalculateDisplacement()
	{
		if (placementChildren != null)
		{
			foreach (RemoteControl child in placementChildren)
			{
				if (child!= null)
				{
					child.DoRecursiveCalculateDisplacement();
				}
			}
		}
		
		// Children are handled before this node. Each offset depends only on its own position and
		// its parent's current position.
		CalculateDisplacement();
	}
	
	public void CalculateDisplacement ()
	{
		if (placementParent == null)
		{
			displacement = this.transform.position;
		}
		else
		{
			displacement = this.transform.position - placementParent.transform.position;
		}
	}
	
	/// <summary>
	/// Only axes with no alignment take their offset from the current position, while aligned axes
	/// keep the stored value. Does nothing when there is no parent.
	/// </summary>
	public void CalculateDisplacementExceptAlignment ()
	{
		if (placementParent!= null)
		{
			if (alignX == BoxAlignment.None)
			{
				displacement.x = this.transform.position.x - placementParent.transform.position.x;
			}
			if (alignY == BoxAlignment.None)
			{
				displacement.y = this.transform.position.y - placementParent.transform.position.y;
			}
			if (alignZ == BoxAlignment.None)
			{
				displacement.z = this.transform.position.z - placementParent.transform.position.z;
			}
		}
	}
	
	public void UpdatePosition ()
	{
		if (placementParent == null)
		{
			transform.position = displacement;
		}
		else
		{
			transform.position = placementParent.transform.position+displacement;
		}
	}
	
	public void SetPlacementParent (RemoteControl par)
	{
		// Both the old parent's child list and the new parent's child list are updated, so the
		// two-way link stays consistent. Assigning the same parent again skips the list changes.
		if (placementParent!= par)
		{
			if (placementParent!= null)
			{
				placementParent.RemovePlacementChild(this);
			}
			
			if (par!= null)
			{
				par.AddPlacementChild(this);
			}
		}
		
		placementParent = par;
		
		//revert alignment if there's no parent
		if (placementParent == null)
		{
			alignX = BoxAlignment.None;
			alignY = BoxAlignment.None;
			alignZ = BoxAlignment.None;
		}
		
		// Recomputing the offset against the new parent keeps the object where it is in the world.
		CalculateDisplacement();
	}
	
	public void AddPlacementChild(RemoteControl child)
	{
		// The list is created on first use and never receives the same child twice.
		if (placementChildren == null)
		{
			placementChildren = new List<RemoteControl>();
		}
		if (!placementChildren.Contains(child))
		{
			placementChildren.Add(child);
		}
	}
	
	public void RemovePlacementChild (RemoteControl child)
	{
		// Removing from a missing list leaves an empty list behind instead of failing.
		if (placementChildren == null)
		{
			placementChildren = new List<RemoteControl>();
		}
		
		if (placementChildren.Contains(child))
		{
			placementChildren.Remove(child);
		}
	}
	
	public bool ContainsPlacementChildInSubtree (RemoteControl search)
	{
		// Depth-first walk with an explicit stack that starts at this node, so it also returns
		// true when search is this node itself. Children are compared as they are pushed, which
		// finds a direct match one step early.
		Stack<RemoteControl> children = new Stack<RemoteControl>();
		children.Push(this);
		
		int pending = 1;
		while (pending > 0)
		{
			RemoteControl child = children.Pop();
			if (child!= null)
			{
				if (child == search)
				{
					return true;
				}
				
				if (child.placementChildren!= null)
				{
					foreach (RemoteControl subChild in child.placementChildren)
					{
						if (subChild == search)
						{
							return true;
						}
						children.Push(subChild);
					}
				}
				
			}
			// The loop ends once the stack is empty, meaning every reachable node has been popped.
			pending = children.Count;
		}
		
		return false;
	}
	
	public bool ContainsPlacementChild (RemoteControl child)
	{
		if (placementChildren == null)
		{
			placementChildren = new List<RemoteControl>();
		}
		return placementChildren.Contains(child);
	}
	
	public void DetachPlacementChildren ()
	{
		if (placementChildren != null)
		{
			
			int childCount = placementChildren.Count;
			
			// Always takes index 0 because SetPlacementParent(null) removes the child from this
			// list through RemovePlacementChild, and null entries are removed directly. The list
			// shrinks on each pass until it is empty.
			while (childCount > 0)
			{
				RemoteControl child = placementChildren[0];
				if (child!= null)
				{
					child.SetPlacementParent(null);
				}
				else
				{
					placementChildren.Remove(child);
				}
				childCount = placementChildren.Count;
			}
		}
	}
	
	public void DoRecursiveHierarchyParenting (RemoteControl topRemote = null)
	{
		if (placementChildren != null)
		{
			foreach (RemoteControl child in placementChildren)
			{
				if (child!= null)
				{
					child.DoRecursiveHierarchyParenting(topRemote);
				}
			}
		}
		
		// Works post-order, handling descendants first and then this node. The node passed as
		// topRemote is skipped, so the root of the operation keeps its own Transform parent.
		if (topRemote == null || topRemote != this)
		{
			HierarchyParenting();
		}
	}
	
	public void DoRecursiveHierarchyUnparenting (RemoteControl topRemote = null)
	{
		if (placementChildren != null)
		{
			foreach (RemoteControl child in placementChildren)
			{
				if (child!= null)
				{
					child.DoRecursiveHierarchyUnparenting(topRemote);
				}
			}
		}
		
		if (topRemote == null || topRemote != this)
		{
			// Same walk as above, putting each descendant back under remotesParent.
			HierarchyUnparenting();
		}
	}
	
	public void DoRecursiveRotateAlignment (Vector3 toRotate, RemoteControl topRemote = null)
	{
		if (placementChildren != null)
		{
			foreach (RemoteControl child in placementChildren)
			{
				if (child!= null)
				{
					child.DoRecursiveRotateAlignment(toRotate, topRemote);
				}
			}
		}
		
		if (topRemote == null || topRemote != this)
		{
			RotateAlignment(toRotate);
		}
	}
	
	void HierarchyParenting ()
	{
		if (placementParent != null)
		{
			transform.parent = placementParent.transform;
		}
	}
	
	void HierarchyUnparenting ()
	{
		transform.parent = remotesParent;
	}
	
	/// <summary>
	/// Only exact y rotations of 90 and -90 are handled. Any other value leaves alignments and
	/// offsets as they were, and the Y axis never changes here.
	/// </summary>
	void RotateAlignment (Vector3 toRotate)
	{
		BoxAlignment newXAlign = alignX;
		BoxAlignment newYAlign = alignY;
		BoxAlignment newZAlign = alignZ;
		
		if (toRotate.y == 90f)
		{
			float oldXOffset = alignXOffset;
			float oldZOffset = alignZOffset;
			
			alignXOffset = oldZOffset;
			alignZOffset = -oldXOffset;
			
			// Example for 90: alignX LeftOut and alignZ None, with offsets X 1 and Z 2, become
			// alignX None and alignZ RightOut, with offsets X 2 and Z -1. The mode taken from X is
			// mirrored and its offset negated.
			newXAlign = alignZ;
			
			switch(alignX)
			{
				case BoxAlignment.LeftOut:
					newZAlign = BoxAlignment.RightOut;
					break;
				case BoxAlignment.LeftIn:
					newZAlign = BoxAlignment.RightIn;
					break;
				case BoxAlignment.Center:
					newZAlign = BoxAlignment.Center;
					break;
				case BoxAlignment.RightIn:
					newZAlign =  BoxAlignment.LeftIn;
					break;
				case BoxAlignment.RightOut:
					newZAlign =  BoxAlignment.LeftOut;
					break;
				case BoxAlignment.None:
					newZAlign =  BoxAlignment.None;
					break;
			}
		}
		if (toRotate.y == -90f)
		{
			float oldXOffset = alignXOffset;
			float oldZOffset = alignZOffset;
			
			alignXOffset = -oldZOffset;
			alignZOffset = oldXOffset;
			
			// Mirror of the 90 case: Z takes X's mode unchanged, and X takes Z's mode mirrored
			// with the offset negated. For example, alignZ LeftIn becomes alignX RightIn.
			newZAlign = alignX;
			
			switch(alignZ)
			{
				case BoxAlignment.LeftOut:
					newXAlign =  BoxAlignment.RightOut;
					break;
				case BoxAlignment.LeftIn:
					newXAlign =  BoxAlignment.RightIn;
					break;
				case BoxAlignment.Center:
					newXAlign =  BoxAlignment.Center;
					break;
				case BoxAlignment.RightIn:
					newXAlign =  BoxAlignment.LeftIn;
					break;
				case BoxAlignment.RightOut:
					newXAlign =  BoxAlignment.LeftOut;
					break;
				case BoxAlignment.None:
					newXAlign =  BoxAlignment.None;
					break;
			}
		}
		
		alignX = newXAlign;
		alignY = newYAlign;
		alignZ = newZAlign;
	}
	
	public void RotateWithChildren (Vector3 toRotate)
	{
		// The order matters. Descendants are first parented under their placement parents so
		// rotating this Transform carries them along, then returned to remotesParent. Their
		// alignments are then rotated to match, and every offset in the subtree is recalculated
		// from the new positions.
		DoRecursiveHierarchyParenting(this);
		
		transform.rotation = transform.rotation*Quaternion.Euler(toRotate);
		
		DoRecursiveHierarchyUnparenting(this);
		
		DoRecursiveRotateAlignment(toRotate, this);
		
		DoRecursiveCalculateDisplacement();
	}
	
	public void Duplicate ()
	{
	}
	
	public void ResetToPrefab ()
	{
	}
	
	void EnforceAlignment (bool affectDisplacement = true)
	{
		// Axes set to None are left untouched. X, then Y, then Z are applied in turn, and each one
		// reads the bounds again after the previous move.
		switch(alignX)
		{
			case BoxAlignment.LeftOut:
				AlignXLeftOut(affectDisplacement);
				break;
			case BoxAlignment.LeftIn:
				AlignXLeftIn(affectDisplacement);
				break;
			case BoxAlignment.Center:
				AlignXCenter(affectDisplacement);
				break;
			case BoxAlignment.RightIn:
				AlignXRightIn(affectDisplacement);
				break;
			case BoxAlignment.RightOut:
				AlignXRightOut(affectDisplacement);
				break;
		}
		
		switch(alignY)
		{
			case BoxAlignment.LeftOut:
				AlignYLeftOut(affectDisplacement);
				break;
			case BoxAlignment.LeftIn:
				AlignYLeftIn(affectDisplacement);
				break;
			case BoxAlignment.Center:
				AlignYCenter(affectDisplacement);
				break;
			case BoxAlignment.RightIn:
				AlignYRightIn(affectDisplacement);
				break;
			case BoxAlignment.RightOut:
				AlignYRightOut(affectDisplacement);
				break;
		}
		
		switch(alignZ)
		{
			case BoxAlignment.LeftOut:
				AlignZLeftOut(affectDisplacement);
				break;
			case BoxAlignment.LeftIn:
				AlignZLeftIn(affectDisplacement);
				break;
			case BoxAlignment.Center:
				AlignZCenter(affectDisplacement);
				break;
			case BoxAlignment.RightIn:
				AlignZRightIn(affectDisplacement);
				break;
			case BoxAlignment.RightOut:
				AlignZRightOut(affectDisplacement);
				break;
		}
	}
	
	/// <summary>
	/// Choosing the alignment that is already set clears it to None, so the same call switches an
	/// alignment on and off. SetAlignY and SetAlignZ behave the same way.
	/// </summary>
	public void SetAlignX (BoxAlignment newAlign)
	{
		if (newAlign == alignX)
		{
			alignX = BoxAlignment.None;
		}
		else
		{
			alignX = newAlign;
		}
	}
	
	public void AlignXLeftOut (bool affectDisplacement = true)
	{
		var bounds = GetPlacementBounds();
		var parentBounds = GetPlacementParentBounds();
		
		// The whole position comes from the Utils helper for this case, and alignXOffset is then
		// added along world X only. With affectDisplacement true, the result becomes the stored
		// offset.
		transform.position = Utils.GetPositionAlignXLeftOut(bounds, parentBounds)+Vector3.right*alignXOffset;
		
		if (affectDisplacement )
		{
			CalculateDisplacement();
		}
	}
	
	public void AlignXLeftIn (bool affectDisplacement = true)
	{
		var bounds = GetPlacementBounds();
		var parentBounds = GetPlacementParentBounds();
		
		transform.position = Utils.GetPositionAlignXLeftIn(bounds, parentBounds)+Vector3.right*alignXOffset;
		
		if (affectDisplacement )
		{
			CalculateDisplacement();
		}
	}

	public void AlignXCenter (bool affectDisplacement = true)
	{
		var bounds = GetPlacementBounds();
		var parentBounds = GetPlacementParentBounds();
		
		transform.position = Utils.GetPositionAlignXCenter(bounds, parentBounds)+Vector3.right*alignXOffset;
		
		if (affectDisplacement )
		{
			CalculateDisplacement();
		}
	}
	
	public void AlignXRightIn (bool affectDisplacement = true)
	{
		var bounds = GetPlacementBounds();
		var parentBounds = GetPlacementParentBounds();
		
		transform.position = Utils.GetPositionAlignXRightIn(bounds, parentBounds)+Vector3.right*alignXOffset;
		
		if (affectDisplacement )
		{
			CalculateDisplacement();
		}
	}
	
	public void AlignXRightOut (bool affectDisplacement = true)
	{
		var bounds = GetPlacementBounds();
		var parentBounds = GetPlacementParentBounds();
		
		transform.position = Utils.GetPositionAlignXRightOut(bounds, parentBounds)+Vector3.right*alignXOffset;
		
		if (affectDisplacement )
		{
			CalculateDisplacement();
		}
	}
	
	public void SetAlignY (BoxAlignment newAlign)
	{
		if (newAlign == alignY)
		{
			alignY = BoxAlignment.None;
		}
		else
		{
			alignY = newAlign;
		}
	}
	
	public void AlignYLeftOut (bool affectDisplacement = true)
	{
		var bounds = GetPlacementBounds();
		var parentBounds = GetPlacementParentBounds();
		
		// As on X, the helper sets the full position and the offset is added along world Y only.
		transform.position = Utils.GetPositionAlignYLeftOut(bounds, parentBounds)+Vector3.up*alignYOffset;
		
		if (affectDisplacement )
		{
			CalculateDisplacement();
		}
	}
	
	public void AlignYLeftIn (bool affectDisplacement = true)
	{
		var bounds = GetPlacementBounds();
		var parentBounds = GetPlacementParentBounds();
		
		transform.position = Utils.GetPositionAlignYLeftIn(bounds, parentBounds)+Vector3.up*alignYOffset;
		
		if (affectDisplacement )
		{
			CalculateDisplacement();
		}
	}

	public void AlignYCenter (bool affectDisplacement = true)
	{
		var bounds = GetPlacementBounds();
		var parentBounds = GetPlacementParentBounds();
		
		transform.position = Utils.GetPositionAlignYCenter(bounds, parentBounds)+Vector3.up*alignYOffset;
		
		if (affectDisplacement )
		{
			CalculateDisplacement();
		}
	}
	
	public void AlignYRightIn (bool affectDisplacement = true)
	{
		var bounds = GetPlacementBounds();
		var parentBounds = GetPlacementParentBounds();
		
		transform.position = Utils.GetPositionAlignYRightIn(bounds, parentBounds)+Vector3.up*alignYOffset;
		
		if (affectDisplacement )
		{
			CalculateDisplacement();
		}
	}
	
	public void AlignYRightOut (bool affectDisplacement = true)
	{
		var bounds = GetPlacementBounds();
		var parentBounds = GetPlacementParentBounds();
		
		transform.position = Utils.GetPositionAlignYRightOut(bounds, parentBounds)+Vector3.up*alignYOffset;
		
		if (affectDisplacement )
		{
			CalculateDisplacement();
		}
	}
	
	public void SetAlignZ (BoxAlignment newAlign)
	{
		if (newAlign == alignZ)
		{
			alignZ = BoxAlignment.None;
		}
		else
		{
			alignZ = newAlign;
		}
	}
	
	public void AlignZLeftOut (bool affectDisplacement = true)
	{
		var bounds = GetPlacementBounds();
		var parentBounds = GetPlacementParentBounds();
		
		// On Z, the offset is added along Vector3.forward after the helper's position is applied.
		transform.position = Utils.GetPositionAlignZLeftOut(bounds, parentBounds)+Vector3.forward*alignZOffset;
		
		if (affectDisplacement )
		{
			CalculateDisplacement();
		}
	}
	
	public void AlignZLeftIn (bool affectDisplacement = true)
	{
		var bounds = GetPlacementBounds();
		var parentBounds = GetPlacementParentBounds();
		
		transform.position = Utils.GetPositionAlignZLeftIn(bounds, parentBounds)+Vector3.forward*alignZOffset;
		
		if (affectDisplacement )
		{
			CalculateDisplacement();
		}
	}

	public void AlignZCenter (bool affectDisplacement = true)
	{
		var bounds = GetPlacementBounds();
		var parentBounds = GetPlacementParentBounds();
		
		transform.position = Utils.GetPositionAlignZCenter(bounds, parentBounds)+Vector3.forward*alignZOffset;
		
		if (affectDisplacement )
		{
			CalculateDisplacement();
		}
	}
	
	public void AlignZRightIn (bool affectDisplacement = true)
	{
		var bounds = GetPlacementBounds();
		var parentBounds = GetPlacementParentBounds();
		
		transform.position = Utils.GetPositionAlignZRightIn(bounds, parentBounds)+Vector3.forward*alignZOffset;
		
		if (affectDisplacement )
		{
			CalculateDisplacement();
		}
	}
	
	public void AlignZRightOut (bool affectDisplacement = true)
	{
		var bounds = GetPlacementBounds();
		var parentBounds = GetPlacementParentBounds();
		
		transform.position = Utils.GetPositionAlignZRightOut(bounds, parentBounds)+Vector3.forward*alignZOffset;
		
		if (affectDisplacement )
		{
			CalculateDisplacement();
		}
	}
}
