using UnityEngine;

// Runtime spawner baked from ControllerBulletBallSpawner2. From level ready, after delay, it fires
// a bulletBall every interval ± intervalVariation seconds from bulletStartLocal to bulletEndLocal
// (its spawner and receiver portals). A world reset restarts the delay.
public class BulletBallSpawner2 : MonoBehaviour
{
	public GameObject bulletBall;
	public float bulletSpeed = 1;
	public float bulletRange = 10;
	public float delay;
	public float interval = 1;
	public float intervalVariation;
	public Vector3 bulletStartLocal;
	public Vector3 bulletEndLocal;

	private bool init = true;
	private bool isActive;
	private bool running;
	private float startTime;
	private float lastIntervalTime;
	private float nextDuration;

	void Awake()
	{
		LevelController.LevelReadyEvent += OnLevelReady;
		EventManager.WorldResetEvent += OnWorldReset;
	}

	void OnDestroy()
	{
		LevelController.LevelReadyEvent -= OnLevelReady;
		EventManager.WorldResetEvent -= OnWorldReset;
	}

	private void OnLevelReady(Transform levelTransform)
	{
		if (transform.root == levelTransform)
			isActive = true;
	}

	private void OnWorldReset()
	{
		init = true;
		running = false;
	}

	void FixedUpdate()
	{
		if (!isActive)
			return;

		if (init)
		{
			startTime = Time.time;
			init = false;
		}

		// Same timing as ControllerBulletBallSpawner: half a fixed step of tolerance, and the base
		// advances by interval so the variation does not accumulate.
		if (!running && Time.time - startTime - delay >= -Time.fixedDeltaTime / 2f)
		{
			running = true;
			lastIntervalTime = Time.time;
			nextDuration = NextDuration();
		}
		if (running && Time.time - lastIntervalTime - nextDuration >= -Time.fixedDeltaTime / 2f)
		{
			Shot();
			lastIntervalTime += interval;
			nextDuration = NextDuration();
		}
	}

	private float NextDuration()
	{
		return interval + (intervalVariation > 0 ? Random.Range(0f, intervalVariation * 2f) - intervalVariation : 0);
	}

	private void Shot()
	{
		GameObject go = Instantiate(bulletBall);
		go.transform.parent = transform;
		go.GetComponent<BulletBall>().Shot(transform.TransformPoint(bulletStartLocal), transform.TransformPoint(bulletEndLocal), bulletSpeed, true);
	}
}
