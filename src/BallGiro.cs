using UnityEngine;

/// <summary>
/// Ring shown at the spawn point while the ball appears; it hands Game the ball's view radius.
/// </summary>
public class BallGiro : MonoBehaviour
{
	public GameObject ring;
	public float viewRadius = 0.5f;

	private static BallGiro instance;
	public static BallGiro GetInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	public float Appear()
	{
		Transform spawn = SpawnPoint.GetGameObject().transform;
		transform.position = spawn.position;
		transform.rotation = spawn.rotation;
		if (ring != null)
			ring.SetActive(true);
		return viewRadius;
	}

	public void Hide()
	{
		if (ring != null)
			ring.SetActive(false);
	}
}
