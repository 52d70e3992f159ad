using UnityEngine;

// Trigger of a fixed-size checkpoint pad baked from ControllerCheckpointInstant. The ball's
// contact puts the respawn point on the pad, raised as the level start raises it.
public class CheckpointInstant : MonoBehaviour
{
	public int checkPointNumber = -1;

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject != BallBehaviour.GetInstance().gameObject)
			return;

		CheckPointOnContact.Activate(this, checkPointNumber, transform.position + transform.up * 0.5415f, transform.rotation);
	}
}
