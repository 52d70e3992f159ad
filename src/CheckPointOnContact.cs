using UnityEngine;

// Checkpoint trigger box baked from ControllerCheckPoint. When the ball enters it, the respawn
// point moves to spawnPointObject and the checkpoint is announced.
public class CheckPointOnContact : MonoBehaviour
{
	public GameObject spawnPointObject;
	public int checkPointNumber = -1;

	// The checkpoint that last moved the respawn point (shared with CheckpointInstant).
	private static Object activeCheckpoint;

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject != BallBehaviour.GetInstance().gameObject)
			return;

		Transform spawn = spawnPointObject != null ? spawnPointObject.transform : transform;
		Activate(this, checkPointNumber, spawn.position, spawn.rotation);
	}

	// A checkpoint activates when the respawn point is not already its own: the first touch after
	// the level starts or restarts (respawn point back at the level start), or after another
	// checkpoint took over. Touching it again while it holds the respawn point does nothing.
	public static void Activate(Object checkpoint, int number, Vector3 position, Quaternion rotation)
	{
		if (activeCheckpoint == checkpoint && !SpawnPoint.isLevelStart)
			return;

		activeCheckpoint = checkpoint;
		SpawnPoint.SetPosition(position);
		SpawnPoint.SetRotation(rotation);
		Game.FireCheckpointActivatedEvent(number);
	}
}
