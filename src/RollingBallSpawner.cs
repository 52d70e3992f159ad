/*
 * Spawns copies of the rollingBall prefab as children of this object on a timer, once the level
 * whose root is this object's root reports ready. FixedUpdate records a start time, waits delay
 * seconds, then fires at interval spacing with a random jitter of up to plus or minus
 * intervalVariation. A world reset clears init and running, so the delay starts over.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RollingBallSpawner : MonoBehaviour {
	public GameObject rollingBall;
	public float interval = 1.0F;
	public float delay = 0F;
	public float intervalVariation;
	
	public float fallDistance = 100F;
	
	private bool init = true;
	private bool isActive = false;
	
	private float startTime = 0F;
	private bool running;
	private float lastIntervalTime;
	private float nextDuration;
	
	void Awake() {
		LevelController.LevelReadyEvent += OnLevelReady;
		EventManager.WorldResetEvent += OnWorldReset;
	}

	void OnDestroy() {
		LevelController.LevelReadyEvent -= OnLevelReady;
		EventManager.WorldResetEvent -= OnWorldReset;
	}

	private void OnLevelReady(Transform levelTransform) {
		if (this.transform.root == levelTransform) {
			Activate();
		}
	}

	private void OnWorldReset() {
		init = true;
		running = false;
	}
	
	public void Activate() {
		isActive = true;
	}
	
	void FixedUpdate() {
		if (!isActive) {
			return;
		}
		
		if (init) {
			startTime = Time.time;
			init = false;
		}
		
		if (init) {
			return;
		}
		
		// The half-fixed-step tolerance lets a deadline fire on the nearest physics tick instead
		// of slipping a tick to rounding; with fixedDeltaTime 0.02 it fires up to 0.01 s early.
		if (!running && Time.time - startTime - delay >= -Time.fixedDeltaTime/2F) {
			running = true;
			
			// Backdating by one interval makes the first shot fire on this same tick whenever the
			// jitter is below interval; for example, interval 1 and jitter 0.2 leave 1 - 0.2 =
			// 0.8, which is at least 0.
			lastIntervalTime = Time.time - interval;
			nextDuration = (intervalVariation > 0F ? Random.Range(0F, intervalVariation * 2F) - intervalVariation : 0F);
		}
		
		if (running && Time.time - lastIntervalTime - nextDuration >= -Time.fixedDeltaTime/2F) {
			Shot();
			lastIntervalTime += interval;
			nextDuration = interval + (intervalVariation > 0F ? Random.Range(0F, intervalVariation * 2F) - intervalVariation : 0F);
		}
	}
	
	private void Shot() {
		Vector3 startPosition = transform.position;
		GameObject ballObj = GameObject.Instantiate(rollingBall);
		ballObj.transform.parent = this.transform;
		RollingBall ball = ballObj.GetComponent<RollingBall>();
		// A fallDistance of 100 becomes a destroyYLimit of -100, the drop below the spawn height
		// at which the ball removes itself.
		ball.destroyYLimit = -fallDistance;
		ballObj.transform.rotation = this.transform.rotation * ballObj.transform.rotation;
		ball.Shot(startPosition);
	}
}
