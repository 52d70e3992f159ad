using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's ball: swipes push it, it falls with gravity while nothing holds it, it dies once when
/// it drops far below the lowest ground it stood on, and it brakes to a stop on the finish pad.
/// </summary>
public class BallBehaviour : MonoBehaviour
{
	public delegate void BallEventHandler();
	public static event BallEventHandler BallResetEvent, BallFirstMoveEvent, BallWillDieEvent, BallLiftOffEvent, BallInAirPeakedEvent, BallLandedEvent;

	// Full screen-height swipe gives swipeForce units/s; shorter swipes than minSwipe (screen
	// fraction) are taps and ignored.
	public float swipeForce = 15f;
	public float minSwipe = 0.02f;
	public float maxSpeed = 20f;
	// Part of the ground speed lost per second while rolling.
	public float rollingDrag = 0.2f;
	// The ball dies when it falls this far below the lowest ground it has stood on since its reset.
	public float fallDistance = 20f;
	// Without contact for this long the ball counts as airborne.
	public float airDelay = 0.1f;
	public float finishDuration = 1f;

	public bool processTouch = false;
	public bool dying = false;

	public Rigidbody rigidbody { get; private set; }
	public Vector3 velocity { get { return rigidbody.velocity; } }
	public Vector3 heading { get; private set; }
	public bool initState { get; private set; }
	public bool isActive { get; private set; }
	public bool isAirborne { get; private set; }

	private List<GameObject> contacts = new List<GameObject>();
	// Standing on the spawn floor until the host reports leaving it or the ball lifts off.
	private bool onSpawnFloor;
	private float airTime;
	private bool peaked;
	private float lowestGround;
	private bool manual;
	private bool finishing;

	private bool touching;
	private Vector3 touchStart;
	private bool recordTouch;
	private Vector3 recordTouchPos;
	private Teltavex.Utils.TouchState recordTouchState = Teltavex.Utils.TouchState.none;

	private static BallBehaviour instance;
	public static BallBehaviour GetInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
		rigidbody = GetComponent<Rigidbody>();
		if (rigidbody == null)
			rigidbody = gameObject.AddComponent<Rigidbody>();
		// The ball applies its own gravity, and only while nothing holds it.
		rigidbody.useGravity = false;
		heading = Vector3.forward;
		EventManager.OneTouchBeginEvent += OnTouchBegin;
		EventManager.OneTouchEndEvent += OnTouchEnd;
		LevelEnd.LevelEndEnterEvent += OnLevelEnd;
	}

	void OnDestroy()
	{
		EventManager.OneTouchBeginEvent -= OnTouchBegin;
		EventManager.OneTouchEndEvent -= OnTouchEnd;
		LevelEnd.LevelEndEnterEvent -= OnLevelEnd;
	}

	static void Fire(BallEventHandler e)
	{
		if (e != null)
			e();
	}

	//SPAWN & STATE
	//=============================================================================
	public void Reset(float viewRadius)
	{
		Transform spawn = SpawnPoint.GetGameObject().transform;
		CancelInvoke("FinishEnd");
		finishing = false;
		manual = false;
		touching = false;
		transform.position = spawn.position;
		transform.rotation = spawn.rotation;
		transform.localScale = Vector3.one * (viewRadius * 2f);
		rigidbody.isKinematic = false;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		heading = spawn.forward;
		lowestGround = spawn.position.y;
		contacts.Clear();
		onSpawnFloor = true;
		airTime = 0f;
		initState = true;
		isActive = true;
		isAirborne = false;
		dying = false;
		processTouch = true;
		Fire(BallResetEvent);
	}

	public void StopMovement()
	{
		CancelInvoke("FinishEnd");
		finishing = false;
		touching = false;
		processTouch = false;
		isActive = false;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		rigidbody.isKinematic = true;
	}

	public void SetToNeutralPosition()
	{
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;
		heading = Vector3.forward;
		initState = true;
		isAirborne = false;
	}

	public void ResumeMovement()
	{
		manual = false;
		isActive = true;
		rigidbody.isKinematic = false;
	}

	//RECORDING & PLAYBACK
	//=============================================================================
	public void GetRecordData(out Vector3 pos, out Quaternion rot, out Vector3 vel, out Vector3 angVel, out bool touchPeriod, out Vector3 touchPos, out Teltavex.Utils.TouchState touchState)
	{
		pos = transform.position;
		rot = transform.rotation;
		vel = rigidbody.velocity;
		angVel = rigidbody.angularVelocity;
		// Each touch begin or end is reported once, at the next physics step.
		touchPeriod = recordTouch;
		touchPos = recordTouchPos;
		touchState = recordTouchState;
		recordTouch = false;
	}

	public void SetManualData(Vector3 pos, Quaternion rot, Vector3 vel, Vector3 angVel)
	{
		// Playback drives the ball: its own forces and the player's swipes pause until ResumeMovement.
		manual = true;
		rigidbody.isKinematic = false;
		transform.position = pos;
		transform.rotation = rot;
		rigidbody.velocity = vel;
		rigidbody.angularVelocity = angVel;
	}

	//TOUCH
	//=============================================================================
	void OnTouchBegin(Vector3 position)
	{
		touching = processTouch && isActive && !manual && !dying && !finishing;
		if (!touching)
			return;
		touchStart = position;
		RecordTouch(position, Teltavex.Utils.TouchState.touchBegin);
	}

	void OnTouchEnd(Vector3 position)
	{
		if (!touching)
			return;
		touching = false;
		if (!processTouch || !isActive || manual || dying || finishing || Time.timeScale == 0f)
			return;
		RecordTouch(position, Teltavex.Utils.TouchState.touchEnd);

		Vector3 swipe = (position - touchStart) / Mathf.Max(1, Screen.height);
		if (new Vector2(swipe.x, swipe.y).magnitude < minSwipe)
			return;

		// Screen up pushes away from the camera (or along the heading without one), screen right to
		// its right.
		Vector3 forward = heading;
		OrbitCamera cam = OrbitCamera.GetInstance();
		if (cam != null)
			forward = cam.transform.forward;
		forward.y = 0f;
		if (forward.sqrMagnitude < 0.0001f)
			forward = Vector3.forward;
		forward.Normalize();
		Vector3 right = Vector3.Cross(Vector3.up, forward);

		Vector3 v = rigidbody.velocity + (right * swipe.x + forward * swipe.y) * swipeForce;
		Vector3 ground = new Vector3(v.x, 0f, v.z);
		if (ground.magnitude > maxSpeed)
			ground = ground.normalized * maxSpeed;
		rigidbody.velocity = new Vector3(ground.x, v.y, ground.z);

		if (initState)
		{
			initState = false;
			Fire(BallFirstMoveEvent);
		}
	}

	void RecordTouch(Vector3 position, Teltavex.Utils.TouchState state)
	{
		recordTouch = true;
		recordTouchPos = position;
		recordTouchState = state;
	}

	//CONTACTS
	//=============================================================================
	void OnCollisionEnter(Collision collision)
	{
		if (!contacts.Contains(collision.gameObject))
			contacts.Add(collision.gameObject);
	}

	void OnCollisionStay(Collision collision)
	{
		OnCollisionEnter(collision);
	}

	void OnCollisionExit(Collision collision)
	{
		contacts.Remove(collision.gameObject);
		onSpawnFloor = false;
	}

	//PHYSICS
	//=============================================================================
	void FixedUpdate()
	{
		// A resting ball at its spawn, a stopped ball and a replayed ball get no forces of their own.
		if (!isActive || manual || initState)
			return;

		float dt = Time.fixedDeltaTime;
		Vector3 v = rigidbody.velocity;
		contacts.RemoveAll(c => !c);
		// Something pushed the ball up (a trampoline): it leaves the ground it touched.
		if (v.y > 1f)
		{
			contacts.Clear();
			onSpawnFloor = false;
		}

		bool grounded = contacts.Count > 0 || onSpawnFloor;
		if (grounded)
		{
			// The floor holds the ball: no gravity, no sinking, and rolling slowly brakes it.
			airTime = 0f;
			if (v.y < 0f)
				v.y = 0f;
			float keep = Mathf.Max(0f, 1f - rollingDrag * dt);
			v.x *= keep;
			v.z *= keep;
			lowestGround = Mathf.Min(lowestGround, transform.position.y);
		}
		else
		{
			airTime += dt;
			v += Physics.gravity * dt;
		}
		if (finishing)
		{
			v.x *= 0.9f;
			v.z *= 0.9f;
		}
		rigidbody.velocity = v;

		Vector3 h = isAirborne ? new Vector3(v.x, 0f, v.z) : v;
		if (h.magnitude > 0.5f)
			heading = h.normalized;

		if (!isAirborne && airTime > airDelay)
		{
			isAirborne = true;
			peaked = false;
			Fire(BallLiftOffEvent);
		}
		else if (isAirborne && grounded)
		{
			isAirborne = false;
			Fire(BallLandedEvent);
		}
		if (isAirborne && !peaked && v.y <= 0f)
		{
			peaked = true;
			Fire(BallInAirPeakedEvent);
		}

		// Falling off the level: one death per life; the reset that follows clears dying.
		if (!dying && !finishing && transform.position.y < lowestGround - fallDistance)
		{
			dying = true;
			processTouch = false;
			Fire(BallWillDieEvent);
		}
	}

	//FINISH
	//=============================================================================
	void OnLevelEnd(GameObject levelEnd)
	{
		if (finishing || !isActive)
			return;
		// The ball brakes on the finish pad; once it has stopped the finish screen opens, once per
		// finish (finishing holds until the next reset).
		finishing = true;
		processTouch = false;
		Invoke("FinishEnd", finishDuration);
	}

	void FinishEnd()
	{
		Game.FireGameFinishEvent();
	}
}
