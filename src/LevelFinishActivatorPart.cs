/*
 * Tilts an object by 15 degrees about its local x axis at 180 degrees per second, or back again,
 * and swaps its material on arrival. The starting rotation is captured on the first ActivatePart
 * or DeactivatePart call, and Update does nothing before that call or after the target is reached.
 */
using UnityEngine;

public class LevelFinishActivatorPart : MonoBehaviour {

	public Material materialActivated;
	public Material materialDeactivated;

	Quaternion initRotation;
	bool activated = false, init = true;
	float speed = 180f;
	bool dormant = true;
	MeshRenderer renderer;

	void Start() {
		renderer = GetComponent<MeshRenderer>();
	}

	void Update() {
		if (init) {
			return;
		}

		if (dormant) {
			return;
		}

		float step = Time.deltaTime * speed;
		if (activated) {
			// Unity compares quaternions approximately, so the else branch runs once the rotation
			// is close enough to the target.
			if (this.transform.rotation != initRotation * Quaternion.Euler(15, 0, 0)) {
				transform.rotation = Quaternion.RotateTowards(transform.rotation, initRotation * Quaternion.Euler(15, 0, 0), step);
			} else {
				renderer.material = materialActivated;
				dormant = true;
			}
		} else {
			if (this.transform.rotation != initRotation) {
				transform.rotation = Quaternion.RotateTowards(transform.rotation, initRotation, step);
			} else {
				renderer.material = materialDeactivated;
				dormant = true;
			}
		}
		
	}

	void DoInit() {
		if (init) {
			// The rotation is captured at the first call, not in Start, so any rotation applied
			// before then becomes the rest pose.
			initRotation = transform.rotation;
			init = false;
		}
	}

	public void ActivatePartDelayed(float delay) {
		// Invoke calls ActivatePart by name after the given delay in seconds.
		Invoke("ActivatePart", delay);
	}

	public void ActivatePart() {
		DoInit();
		activated = true;
		dormant = false;
	}

	public void DeactivatePart() {
		DoInit();
		activated = false;
		dormant = false;
	}

}
