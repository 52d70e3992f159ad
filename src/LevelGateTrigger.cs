/*
 * An invisible trigger that forwards the ball's enter and stay events, as messages, to this object
 * and its ancestors, such as LevelEnd.
 */
using UnityEngine;

public class LevelGateTrigger : MonoBehaviour {

	public bool doClose = false;

	void Start() {
		// Removing the renderer hides the volume in play while keeping its collider.
		Destroy(gameObject.GetComponent<MeshRenderer>());
	}

	void OnTriggerEnter(Collider other) {
		if (other.gameObject != BallBehaviour.GetInstance().gameObject) {
			return;
		}

		gameObject.SendMessageUpwards("OnLevelEndTriggerEnter", SendMessageOptions.DontRequireReceiver);
	}

	void OnTriggerStay(Collider other) {
		if (other.gameObject != BallBehaviour.GetInstance().gameObject) {
			return;
		}
		gameObject.SendMessageUpwards("OnLevelEndTriggerStay", SendMessageOptions.DontRequireReceiver);
	}

}
