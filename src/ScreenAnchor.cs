/*
 * Moves this object in world space so it sits at a screen-aligned point: an alignment multiple of
 * half the screen plus an offset in pixels, screen fractions or sprite sizes. That point is
 * projected onto a plane facing -Z through the object or a reference collider. Update rebuilds the
 * plane, measures the on-screen size, then moves the object. At runtime this happens once unless
 * doUpdate is set again, but it runs every frame in the editor. GetSpritePosition relies on
 * projPlane and the sizes from the last measurement.
 */
using UnityEngine;
using Teltavex;

[ExecuteInEditMode] // For Editor workflow.
public class ScreenAnchor : MonoBehaviour {
	public new Camera camera;
	public HAlign H_align;
	public float H_offset;
	public OffsetUnits H_units;
	public VAlign V_align;
	public float V_offset;
	public OffsetUnits V_units;

	public bool doUpdate = true;

	Renderer sprite; // Our Sprite being aligned.
	bool firstUpdate = true;
	float spriteScreenWidth; // Width of the sprite in pixels.
	float spriteScreenHeight; // Height of the sprite in pixels.
	public BoxCollider referenceCollider = null;

	Plane projPlane;

	void Start(){
		sprite = GetComponent<Renderer>();
	}

	// Update the Sprites position every frame.
	void Update(){

		if (camera == null) {
			return;
		}

		if (doUpdate || firstUpdate || Application.isEditor) { // Optimization: No need for constant updated since camera doesn't move during runtime
			// The reference collider is enabled only while its bounds are measured, and this block
			// disables it again at the end.
			if (referenceCollider != null) {
				referenceCollider.enabled = true;
				// The plane normal is world back, so anchoring moves the object in X and Y at the
				// reference's depth.
				projPlane = new Plane(Vector3.back, referenceCollider.transform.position);
			} else {
				projPlane = new Plane(Vector3.back, sprite.transform.position);
			}

			UpdateScreenSize();

			UpdatePosition();

			doUpdate = false;
			firstUpdate = false;

			if (referenceCollider != null) {
				referenceCollider.enabled = false;
			}
		}
	}

	// Update our position based on the alignment enumerations.
	void UpdatePosition(){

		transform.position = GetSpritePosition(H_align, H_units, H_offset, V_align, V_units, V_offset);
	}

	public void UpdateScreenSize() {

		Bounds spriteBounds = GetSpriteBounds();

		// The width is the pixel distance between the projected left and right edge midpoints of
		// the bounds; the height uses the top and bottom midpoints.
		spriteScreenWidth = Vector3.Distance(camera.WorldToScreenPoint(spriteBounds.center + Vector3.left * spriteBounds.extents.x), camera.WorldToScreenPoint(spriteBounds.center + Vector3.right * spriteBounds.extents.x));
		spriteScreenHeight = Vector3.Distance(camera.WorldToScreenPoint(spriteBounds.center + Vector3.up * spriteBounds.extents.y), camera.WorldToScreenPoint(spriteBounds.center + Vector3.down * spriteBounds.extents.y));
	}

	Bounds GetSpriteBounds() {
		if (referenceCollider != null) {
			return referenceCollider.bounds;
		} else {
			return sprite.bounds;
		}
	}

	float WorldToScreenSize(float size) {
		return Vector3.Distance(camera.WorldToScreenPoint(Vector3.zero), camera.WorldToScreenPoint(Vector3.right * size));
	}

	float ScreenToWorldSize(float size) {
		Ray ray = camera.ScreenPointToRay(Vector3.zero);
		float distance;
		projPlane.Raycast(ray, out distance);
		Vector3 zeroWorld = ray.GetPoint(distance);
		ray = camera.ScreenPointToRay(Vector3.right * size);
		projPlane.Raycast(ray, out distance);
		Vector3 sizeWorld = ray.GetPoint(distance);
		return Vector3.Distance(zeroWorld, sizeWorld);
	}

	// Returns the position of Sprite based on x,y alignment enumeration and biasing offset.
	public Vector3 GetSpritePosition(HAlign h_align, OffsetUnits h_units, float h_offset, VAlign v_align, OffsetUnits v_units, float v_offset){
		float x = 0;
		float y = 0;

		// X Coordinate
		float offset = h_offset;
		if (h_units == OffsetUnits.ScreenSize) {
			offset *= Screen.width;
		} else if (h_units == OffsetUnits.SpriteUnits) {
			offset *= spriteScreenWidth;
		}

		// With Screen.width 1920, an alignment value of 1 and a ScreenSize offset of 0.1, x = 960
		// + 192 = 1152; any other unit leaves the offset in raw pixels.
		x = (((int)h_align) * (float)Screen.width / 2f) + offset;

		// Y Coordinate
		offset = v_offset;
		if (v_units == OffsetUnits.ScreenSize) {
			offset *= Screen.height;
		} else if (v_units == OffsetUnits.SpriteUnits) {
			offset *= spriteScreenHeight;
		}

		y = (((int)v_align) * (float)Screen.height / 2f) + offset;

		// The screen point becomes a camera ray that is intersected with projPlane, so the result
		// lies at the plane's depth.
		Ray ray = camera.ScreenPointToRay(new Vector3(x, y, 0f));
		float distance = 0;
		projPlane.Raycast(ray, out distance);
		Vector3 worldPoint = ray.GetPoint(distance);

		return worldPoint;
	}
}
