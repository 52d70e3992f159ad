/*
 * Drives a platform that tilts, either swinging back and forth on its own or tipping freely on a
 * limited hinge, where a motor returns it to level once nothing has touched it for a while. Setup
 * waits for the level-ready event of its own level root. The first FixedUpdate after that records
 * the starting rotation and then either makes the body kinematic or adds the hinge. A world reset
 * removes the hinge, restores the recorded rotation and clears the counters, so the same setup
 * runs again.
 */
using UnityEngine;

public class PlatformBalance : MonoBehaviour
{
	public bool autoMovement;
	public float angleLimit = 15f;
	public float autoMovementSpeed = 10f;
	public float autoMovementStartDelay;
	
	Vector3 rotateDirection = Vector3.zero;
	private int wait = 10;
	private bool init = true;
	private float direction = 1;
	/// <summary>
	/// Fixed-time clock of this component; -9999 marks it unstarted, and the first step starts it
	/// at 0.
	/// </summary>
	private float myTime = -9999f;

	/// <summary>
	/// Number of colliders touching; the motor levels the platform only when it is 0.
	/// </summary>
	int contacts = 0;
	bool activated = false;
	
	float currentAngle;
	
	Quaternion inititalRotation;

	private Rigidbody rigidbody;
	private HingeJoint hingeJoint;
	
	void Awake()
	{

		rigidbody = GetComponent<Rigidbody>();

		LevelController.LevelReadyEvent += OnLevelReady;
		EventManager.WorldResetEvent += OnWorldReset;

        EventManager.GameFreezeEvent += new EventManager.GameFreezeStateEventHandler(OnGameFreeze);
        EventManager.GameUnfreezeEvent += new EventManager.GameFreezeStateEventHandler(OnGameUnfreeze);
	}

	void OnDestroy()
	{
		LevelController.LevelReadyEvent -= OnLevelReady;
		EventManager.WorldResetEvent -= OnWorldReset;

        EventManager.GameFreezeEvent -= new EventManager.GameFreezeStateEventHandler(OnGameFreeze);
        EventManager.GameUnfreezeEvent -= new EventManager.GameFreezeStateEventHandler(OnGameUnfreeze);
	}

	private void OnLevelReady(Transform levelTransform)
	{
		if (transform.root == levelTransform)
		{
			isActive = true;
			rotateDirection = transform.right;
		}	
	}

	private void OnWorldReset()
	{
		if(!rigidbody.isKinematic)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			rigidbody.isKinematic = true;
		}

		if (hingeJoint != null)
		{
			DestroyImmediate(hingeJoint);
		}

		// Before the first Initialize there is no rotation taken yet, and nothing has turned.
		if (!init)
		{
			transform.rotation = inititalRotation;
		}

		direction = 1; 
		autoRunning = false;
		contacts = 0;
		wait = 0; 
		activated = false;
		init = true;
	}

    void OnGameFreeze()
	{
		if (!autoMovement)
		{
			rigidbody.isKinematic = true;
		}
	}

    void OnGameUnfreeze()
    {
		if (!autoMovement)
		{
			rigidbody.isKinematic = false;
		}
	}
	
	
	private void OnCollisionEnter()
	{
		if (!autoMovement)
		{
			// Any contact turns the motor off and lets the platform tip freely.
			hingeJoint.useMotor = false;
			contacts ++;
			activated = true;
		}
	}
	
	private void OnCollisionExit()
	{
		// A world reset clears the count while the ball may still touch, so its exit can come
		// after.
		if (!autoMovement && contacts > 0)
		{
			contacts --;
		}
	}	


	bool isActive;
	
	private float startTime;

	private bool autoRunning;
	

	private void FixedUpdate()
	{
		// Skips steps while fixed time is effectively stopped.
		if (Time.fixedDeltaTime < 0.001f) return;
		
		if(myTime == -9999f) { myTime = -Time.fixedDeltaTime; }
		myTime += Time.fixedDeltaTime;
		
		if(!isActive) return;

		if (init)
		{
			Initialize ();
			init = false;
		}

		if (init)
		{
			return;
		}

		if (autoMovement)
		{
			// check if delay has passed
			if (!autoRunning && myTime - startTime >= autoMovementStartDelay)
			{
				autoRunning = true;
			}
			
			// if running move to next position in rotation
			if (autoRunning)
			{
				float dt = Time.fixedDeltaTime * autoMovementSpeed * direction;
				currentAngle += dt;
				
				// The direction flips once the angle passes the limit, so the swing overshoots by
				// at most one step; at speed 10 and a 0.02 step that is 0.2 degrees.
				if (currentAngle > angleLimit && direction > 0)
				{
					direction *= -1f;
				}
				if (currentAngle < -angleLimit && direction < 0)
				{
					direction *= -1f;
				}
				// The swing is applied as an offset from the recorded initial rotation, about the
				// right axis captured at level ready.
				rigidbody.MoveRotation(Quaternion.AngleAxis(currentAngle, rotateDirection)*inititalRotation);
				
			}
		}
		else
		{
			// When the last contact leaves, the counter restarts, so the motor waits 10 fixed
			// steps before levelling.
			if (contacts == 0 && activated)
			{
				wait = 0;
				activated = false;
			}
			// The counter stops at 50000 so it cannot overflow.
			wait += wait<50000?1:0;	
			
			if (contacts == 0 && wait >= 10)
			{
				if (Mathf.Abs(hingeJoint.angle) > 0.5f)
				{	
					hingeJoint.useMotor = true;
					JointMotor jm = hingeJoint.motor;
					// Target speed is the angle squared with the opposite sign, and force is 4 per
					// degree up to 20: at 3 degrees the motor turns at -9 degrees per second with
					// force 12.
					jm.targetVelocity = (Mathf.Abs(hingeJoint.angle)*Mathf.Abs(hingeJoint.angle))*Mathf.Sign(hingeJoint.angle)*-1f;
					jm.force = Mathf.Clamp(Mathf.Abs(hingeJoint.angle)*4f,0f,20f);
					hingeJoint.motor = jm;
				}
				else
				{
					// Within half a degree the motor is switched off so the platform rests.
					hingeJoint.useMotor = false;
					JointMotor jm = hingeJoint.motor;
					jm.targetVelocity = 0f;
					jm.force = 0f;
					hingeJoint.motor = jm;
				
				}
			}
			
		}

	}
	
	private void Initialize()
	{

		inititalRotation = transform.rotation;
		
		if (autoMovement)
		{
			currentAngle = 0f;
			startTime = myTime;
			rigidbody.isKinematic = true;
			return;
		}
		else
		{
			rigidbody.isKinematic = false;
			
			// A new hinge is added on each setup and destroyed on world reset; limits of
			// ±angleLimit bound the free tilt.
			hingeJoint = gameObject.AddComponent<HingeJoint>();
			hingeJoint.anchor = Vector3.zero;
			hingeJoint.useLimits = true;
			JointLimits jl = hingeJoint.limits;
			jl.min = -angleLimit;
			jl.max = angleLimit;
			hingeJoint.limits = jl;
		}
	}
}
