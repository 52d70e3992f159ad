/*
 * Places an orbiting camera each frame around a followed point, using a yaw, a pitch, a distance
 * and a height above that point. LateUpdate takes the point and heading from the ball, a custom
 * target or a view trigger. It derives goal values from speed and slope, then
 * UpdateCurrentValuesLerped eases the current* fields toward them, or UpdateCurrentValues copies
 * them, and UpdateCamera turns the current values into the transform. Ball, trigger and freeze
 * events, plus the public lateral, air-view and CustomBehaviour methods, change the goals, lerp
 * factors and mode flags that the next LateUpdate reads. The acceleration field scales the easing
 * steps and grows back to 1 over about a second of frame time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class OrbitCamera : MonoBehaviour
{
	//public variables
	//Target Follow Settings
	public Vector3 targetPosition = Vector3.zero;
	/// <summary>
	/// Goal values in degrees and world units; outside lateral view LateUpdate recomputes pitch and
	/// distance every frame, so inspector values for them are replaced while the ball is followed.
	/// </summary>
	public float angleVertical = 25f;
	public float distance = 50f;
	public float height = 1f;
	
	public bool lerpUpdate = true;
	/// <summary>
	/// Each factor is a rate per second: a frame moves the current value by deltaTime × factor ×
	/// acceleration of the remaining gap, so 6 at 60 fps closes a tenth of the gap per frame.
	/// </summary>
	public float lerpFactorTargetPosition = 6f;
	public float lerpFactorAngleHorizontal = 6f;
	public float lerpFactorAngleVertical = 6f;
	public float lerpFactorDistance = 6f;
	public float lerpFactorHeight = 1f;	
	
	/// <summary>
	/// Multiplier on the easing steps; callers lower it so a transition starts slowly, and
	/// UpdateCurrentValuesLerped raises it by deltaTime per frame up to 1.
	/// </summary>
	[HideInInspector] public float acceleration = 1f;

	/// <summary>
	/// True during the rise of a jump in air view; the peak event clears it, which switches
	/// LateUpdate to the descending framing.
	/// </summary>
	public bool inAirViewAscending = true;
	
	/// <summary>
	/// Heading the camera looks along; its vertical part gives the slope angle and is then zeroed
	/// in LateUpdate.
	/// </summary>
	public Vector3 targetDirection = Vector3.forward;
	
    /// <summary>
    /// Empty means follow the ball; otherwise it names the scripted mode, such as
    /// "watchspawnpoint", "gateopen" or "ballreset", that LateUpdate and UpdateCurrentValuesLerped
    /// compare against.
    /// </summary>
    private string customBehaviour = "";
    /// <summary>
    /// Heading used while a fix-mode view trigger is active.
    /// </summary>
    private Vector3 customTargetDirection = Vector3.forward;
    private Vector3 customBallInitPos = Vector3.zero;

    private GameObject customTarget;
    private float customAngleHorizontal;
    private float customAngleVertical;
    private float customDistance;
    private float customHeight;

    // singleton
    private static OrbitCamera instance;
    private static GameObject parentObject;
    /// <summary>
    /// Finds the component on the object named "Z Camera" and caches it; if that object is absent
    /// it logs and returns null, and the lookup is tried again on the next call.
    /// </summary>
    public static OrbitCamera GetInstance()
    {
        if (!instance)
        {
            parentObject = GameObject.Find("Z Camera");
			if (parentObject != null) {
				instance = parentObject.GetComponent<OrbitCamera>();
			}
			else
			{
				Debug.Log("WTF : no instance found for OrbitCamera");
			}
        }
        return instance;
    }	

	public Camera camera;
	public Light light;
	public GameObject target;

	/// <summary>
	/// Yaw in degrees clockwise from world forward, 0 to 360 when derived from a heading;
	/// UpdateCamera renders the current* counterparts below, not these goals.
	/// </summary>
	public float angleHorizontal = 0;
	[HideInInspector]public Vector3 currentTargetPosition;
	[HideInInspector]public float currentAngleHorizontal;
	[HideInInspector]public float currentAngleVertical;
	[HideInInspector]public float currentDistance;
	[HideInInspector]public float currentHeight;

	/// <summary>
	/// One-shot flag: the next LateUpdate of an enabled, unfrozen camera snaps the current values
	/// to the goals and clears it.
	/// </summary>
	public static bool instantToTarget = false;

	public bool lateralView;
	public bool inAirView;
	public bool lockVertical;

	/// <summary>
	/// Set by the game-freeze event; while set, LateUpdate returns at once and the camera holds
	/// still.
	/// </summary>
	bool freezed = false;

	/// <summary>
	/// Real-time window, started by SwitchToLateralView, during which LateUpdate eases
	/// Time.timeScale toward 0.1.
	/// </summary>
	private float timeStart = 0f;
    private float timeLimit = 0f;
		
 	/// <summary>
 	/// Follow mode of the last view trigger entered; it returns to normal on trigger exit or ball
 	/// reset.
 	/// </summary>
 	private CameraHorizontalFollowMode horizontalFollow = CameraHorizontalFollowMode.normal;

	/// <summary>
	/// Snaps the current values to the target's position so the first frame has no easing, then
	/// subscribes to ball, trigger and freeze events.
	/// </summary>
	void Start()
	{
		targetPosition = target.transform.position;
		currentTargetPosition = targetPosition;
		currentAngleHorizontal = angleHorizontal;
		currentAngleVertical = angleVertical;
		currentDistance = distance;
		UpdateCamera();
		
		BallBehaviour.BallLiftOffEvent += OnBallLiftOff;
		BallBehaviour.BallLandedEvent += OnBallLanded;	
        BallBehaviour.BallInAirPeakedEvent += OnBallInAirPeaked;
		BallBehaviour.BallResetEvent += OnBallReset;
		CameraViewTrigger.CameraViewTriggerEnterEvent += OnCameraViewTriggerEnter;
		CameraViewTrigger.CameraViewTriggerExitEvent += OnCameraViewTriggerExit;

        EventManager.GameFreezeEvent += new EventManager.GameFreezeStateEventHandler(OnGameFreeze);
        EventManager.GameUnfreezeEvent += new EventManager.GameFreezeStateEventHandler(OnGameUnfreeze);
	}

	void OnDestroy()
	{
		BallBehaviour.BallLiftOffEvent -= OnBallLiftOff;
		BallBehaviour.BallLandedEvent -= OnBallLanded;
        BallBehaviour.BallInAirPeakedEvent -= OnBallInAirPeaked;
		BallBehaviour.BallResetEvent -= OnBallReset;
		CameraViewTrigger.CameraViewTriggerEnterEvent -= OnCameraViewTriggerEnter;
		CameraViewTrigger.CameraViewTriggerExitEvent -= OnCameraViewTriggerExit;

        // Removing a new delegate instance still detaches the handler, because C# delegate removal
        // matches target and method.
        EventManager.GameFreezeEvent -= new EventManager.GameFreezeStateEventHandler(OnGameFreeze);
        EventManager.GameUnfreezeEvent -= new EventManager.GameFreezeStateEventHandler(OnGameUnfreeze);		
	}

	private IEnumerator RenderOnce ()
	{
		yield return new WaitForEndOfFrame ();
		Debug.Log("RenderOnce");
		camera.Render ();
	}

    private void OnGameFreeze() 
	{
		freezed = true;
		// Also ends a running shake: ShakeCo checks this flag, leaves its loop and restores the
		// camera's local position.
		shaking = false;
	}

    private void OnGameUnfreeze() 
    {
		freezed = false;
	}
	
	public void Enable(bool enable = true)
	{
		camera.enabled = enable;
	}

	void OnBallLiftOff() 
	{
	    // Only a lift-off rising faster than 1 unit per second starts air view; flatter or
	    // downward lift-offs keep the normal view.
	    if (!inAirView && BallBehaviour.GetInstance().velocity.y > 1f)
	    { 
			SwitchToAirView();
		}
	}
	
	void OnBallLanded()
	{
		if (inAirView)
		{
			EndAirView();
		}
	}

    void OnBallInAirPeaked()
	{
		if (inAirView)
		{
			inAirViewAscending = false;
		}
	}

	void OnBallReset()
	{
		horizontalFollow = CameraHorizontalFollowMode.normal;
	}

	void OnCameraViewTriggerEnter(CameraHorizontalFollowMode viewType, GameObject trigger)
	{
		horizontalFollow = viewType;
		// The fixed heading is the trigger's forward, flipped when the ball lies less than 90
		// degrees in front of it, so it points from the ball's side across the trigger; a ball
		// behind a trigger facing +z keeps +z.
		if (viewType == CameraHorizontalFollowMode.fix)
		{
			customTargetDirection = trigger.transform.forward;
			if (Vector3.Angle(trigger.transform.forward, BallBehaviour.GetInstance().gameObject.transform.position - trigger.transform.position) < 90f) customTargetDirection *= -1f;
		}
		
	}

	void OnCameraViewTriggerExit(CameraHorizontalFollowMode viewType, GameObject trigger)
	{
		horizontalFollow = CameraHorizontalFollowMode.normal;
	}

	void LateUpdate ()
	{	
		if(!camera.enabled)
			return;

		if (freezed) return;

		if (target == null) return;
		
		// Stays zero in custom modes, so the speed-based distance and lerp factors below take
		// their resting values.
		Vector3 velocity = Vector3.zero;
		
		if (customBehaviour != "") 
		{
			// When customTarget is unset, as in gate-open mode, targetPosition and targetDirection
			// keep their last values and the camera stops tracking.
			if (customTarget) 
			{
				targetDirection = customTarget.transform.forward;
				targetPosition = customTarget.transform.position;
			}
		}
		else
		{
			velocity = BallBehaviour.GetInstance().velocity; 
			targetDirection = BallBehaviour.GetInstance().heading.normalized;
			
			if (horizontalFollow == CameraHorizontalFollowMode.fix)
			{
				targetDirection = customTargetDirection;
			}
			
			targetPosition = BallBehaviour.GetInstance().transform.position;
		}	

		float vel = velocity.magnitude;
		
		// compute vertical orientation angle
		float angleVerticalFinal = 90f - Vector3.Angle(Vector3.up, targetDirection);
		// update target direction
		targetDirection.y = 0;

		// angleVerticalFinal is the heading's pitch, 90 minus its angle from up: rising 10 degrees
		// gives 10, falling gives -10. The clamp caps the extra downward pitch on steep descents
		// at 60 degrees.
		angleVerticalFinal  = Mathf.Clamp(angleVerticalFinal, -60f, 90f);	
		
		if (lateralView) 
		{
			// Vector3.Angle gives 0 to 180 from forward, and headings with negative x are mirrored
			// to 360 minus that, giving a full clockwise yaw; heading (-1, 0, 0) gives 90 and then
			// 270.
			angleHorizontal = Vector3.Angle(Vector3.forward, targetDirection);
			if (targetDirection.x < 0)
			{
				angleHorizontal = 360f - angleHorizontal;
			}
			// Turns the view 80 degrees to the side of the heading.
			angleHorizontal += 80f;
			    // Inside the slow-motion window the time scale moves a fifth of the way toward 0.1
			    // each frame, and afterwards 8 percent of the way back toward 1; the window is
			    // measured in real time so slow motion does not stretch it.
			    if (Time.realtimeSinceStartup - timeStart < timeLimit)
			        Time.timeScale = Mathf.Lerp(Time.timeScale, 0.1f, 0.2f);
			    else Time.timeScale = Mathf.Lerp(Time.timeScale, 1f, 0.08f);
		}
		else
		{
			float angleHorizontalFinal = Vector3.Angle(Vector3.forward, targetDirection);
						if (targetDirection.x < 0)
						{
							angleHorizontalFinal = 360f - angleHorizontalFinal;
						}
             angleHorizontal = angleHorizontalFinal;	
                    // Pitch rises as the path descends: on a path falling 20 degrees the pitch
                    // becomes camAngleVertical + 20.
                    angleVertical = ConfigParams.camAngleVertical + angleVerticalFinal*-1f;
    				if (lockVertical) 
    				{
    					angleVertical = ConfigParams.camAngleVertical;
    				}
    				// Extra distance grows with the square of speed: at speed 0 it is
    				// (4×0.02)²×25−0.16 = 0, at speed 16 it is 0.4²×25−0.16 = 3.84.
    				distance = ConfigParams.camDistance + 
     					(Mathf.Pow((vel+4f)*0.02f, 2f))*25f-0.16f;
    				
    				float slopeFactor = 1f - Mathf.Clamp(Mathf.Abs(angleVerticalFinal)/5f, 0f, 1f);
    				
    				
    				Vector3 velXZ = velocity;
    				velXZ.y = 0f;
    				// Yaw easing follows horizontal speed squared, halved and capped at 5: at 2
    				// units per second it is 2, and a stopped ball gets 0, so the yaw holds.
    				lerpFactorAngleHorizontal = velXZ.sqrMagnitude * 0.5f;
    
    				if (horizontalFollow == CameraHorizontalFollowMode.slow)
    				{
    					// In slow mode the floor of 0.2 keeps the camera turning slowly even when
    					// the ball stands still.
    					lerpFactorAngleHorizontal = Mathf.Clamp(lerpFactorAngleHorizontal, 0.2f, 5f);
    				}
    				else
    				{
    					lerpFactorAngleHorizontal = Mathf.Clamp(lerpFactorAngleHorizontal, 0f*slopeFactor, 5f);
    				}
    				
    				// Pitch easing is speed + 0.1, capped at 2, so pitch changes slowly when the
    				// ball is nearly still.
    				lerpFactorAngleVertical = vel*1f+0.1f;
    				lerpFactorAngleVertical = Mathf.Clamp(lerpFactorAngleVertical, 0f, 2f);
    				
    				lerpFactorDistance = 4f;
    				
    				// A ball that reports initState and is at rest gets fast easing, so the camera
    				// settles behind it quickly.
    				if ((BallBehaviour.GetInstance().initState) && (vel < 0.01f))
    				{
    					lerpFactorAngleHorizontal = 5f;
    					lerpFactorAngleVertical = 5f;
    				}
		}

		if (inAirView) 
		{
			// While rising, the pitch stays at the configured angle and the distance is 1.5 times
			// the configured one plus 0.08 per unit of speed.
			if (inAirViewAscending)
			{
				angleVertical = ConfigParams.camAngleVertical;
				distance = ConfigParams.camDistance*1.5f + (vel )*0.08f;
				float inAirVel = velocity.y;
				inAirVel = Mathf.Clamp(inAirVel, -10f, 10f);
				inAirVel = Mathf.Abs(inAirVel);
				// Height and distance easing follow vertical speed clamped to 10: rising at 5
				// units per second gives a height factor of 0.5 and a distance factor of 3.
				lerpFactorHeight = inAirVel/10f;
				lerpFactorDistance = inAirVel/10f *6f;
			} 
			else
			{
				// On the way down the rates are halved, pitch follows three quarters of the path
				// slope and height returns to 0.
				angleVertical = ConfigParams.camAngleVertical + angleVerticalFinal*0.75f*-1f;
				height = 0f;
				distance = ConfigParams.camDistance*1.5f + (vel )*0.08f;
				float inAirVel = velocity.y;
				inAirVel = Mathf.Clamp(inAirVel, -10f, 10f);
				inAirVel = Mathf.Abs(inAirVel);
				lerpFactorHeight = inAirVel/20f;
				lerpFactorDistance = inAirVel/20f *6f;
				lerpFactorAngleVertical = inAirVel*0.7f;
				lerpFactorAngleVertical = Mathf.Clamp(lerpFactorAngleVertical, 0f, 2f);
			}
		} 

			// Gate-open and ball-reset modes are applied after all view branches, so they override
			// them.
			if (customBehaviour == "gateopen") 
			{
				distance = customDistance;
				lerpFactorDistance = 6f;
			}

 	 		if (customBehaviour == "ballreset") 
 	 		{
 	 			targetPosition = customTarget.transform.position;
 	 			angleHorizontal = customAngleHorizontal;
 	 			angleVertical = customAngleVertical;
 	 			distance = customDistance;
 	 			// Factors of 100 give a lerp fraction above 1 at normal frame rates, which
 	 			// Mathf.Lerp clamps, so these values are reached in one frame; yaw is still
 	 			// limited to 5 degrees per frame.
 	 			lerpFactorTargetPosition = 100f;
 	 			lerpFactorAngleHorizontal = 100f;
 	 			lerpFactorAngleVertical = 100f;
 	 			lerpFactorDistance = 100f;
 	 		}

		if (lerpUpdate)
		{
			UpdateCurrentValuesLerped();
		}
		else
		{
			UpdateCurrentValues();
		}
		
		// Runs after the easing so that the snap wins for this frame.
		if (instantToTarget)
		{
			UpdateCurrentValues();
			instantToTarget = false;
		}

		UpdateCamera();
	}
	
	/// <summary>
	/// Copies every goal into its current value, so the next UpdateCamera shows the goal pose with
	/// no easing.
	/// </summary>
	void UpdateCurrentValues()
	{
		currentTargetPosition = targetPosition;
		currentAngleHorizontal = angleHorizontal;
		currentAngleVertical = angleVertical;
		currentDistance = distance;
		currentHeight = height;
	}

	public void ApplyTargetValues()
	{
		UpdateCurrentValues();
	}

	/// <summary>
	/// Snaps current values to the custom ones without changing the goals; unless a custom mode
	/// keeps setting the goals, the next eased frames move back toward them.
	/// </summary>
	public void ApplyCustomValues()
	{
	    if (customTarget)
	    {
	        currentTargetPosition = customTarget.transform.position;
	    }
	    else
	    {
	        currentTargetPosition = targetPosition;
	    }
		
		currentAngleHorizontal = customAngleHorizontal;
		currentAngleVertical = customAngleVertical;
		currentDistance = customDistance;
		currentHeight = customHeight;
	}
	
	void UpdateCurrentValuesLerped()
	{
		// special treatment for angles
		if (Mathf.Abs(currentAngleHorizontal - angleHorizontal) > 180)
		{
			// Shifts the current yaw by 360 so the easing takes the short way round: current 350
			// and goal 10 differ by 340, current becomes -10, and the camera turns 20 degrees
			// instead of 340.
			if (angleHorizontal > currentAngleHorizontal)
			{
				currentAngleHorizontal += 360;
			}
			else
			{
				currentAngleHorizontal -= 360;
			}
		}
		
		float t = Time.deltaTime;

        currentTargetPosition = Vector3.Lerp(currentTargetPosition, targetPosition,
            t * lerpFactorTargetPosition*acceleration);
		if (lerpFactorAngleHorizontal >= 0f)
		{
		    float lerpAngle = Mathf.Lerp(currentAngleHorizontal, angleHorizontal, 
                t * lerpFactorAngleHorizontal*acceleration);
		    float angleDiff = lerpAngle - currentAngleHorizontal;
		    
		    // Caps the yaw change at 5 degrees per frame, keeping its sign; an eased step of 12
		    // degrees becomes 5.
		    if (Mathf.Abs(angleDiff) > 5f)
		    {
		        angleDiff = Mathf.Sign(angleDiff) * 5f;
		        currentAngleHorizontal += angleDiff;
		    }
		    else currentAngleHorizontal = lerpAngle;
		}
		else
		{
		    // A negative factor (lateral view sets -1) turns at a constant 30 degrees per
		    // second, then eases in proportion to the gap once within 30 degrees. A step that
		    // would overshoot the target is skipped.
		    float angleDiff = t * 30f * Mathf.Sign(angleHorizontal - currentAngleHorizontal);
		    
		    if (Mathf.Abs(currentAngleHorizontal - angleHorizontal) < 30f)
		    {
		        angleDiff = (t * 1f) * (angleHorizontal - currentAngleHorizontal);
		    }
		    
		    if (Mathf.Abs(currentAngleHorizontal - angleHorizontal) > Mathf.Abs(angleDiff))
		        currentAngleHorizontal += angleDiff;
		}

		currentAngleVertical = Mathf.Lerp(currentAngleVertical, angleVertical, 
			t * lerpFactorAngleVertical*acceleration);
		currentDistance = Mathf.Lerp(currentDistance, distance, 
			t * lerpFactorDistance*acceleration);
		currentHeight = Mathf.Lerp(currentHeight, height, 
            t * lerpFactorHeight*acceleration);
      		
		// Outside the "fly" mode the camera follows the target position exactly and the eased
		// position above is replaced, so only angles, distance and height ease.
		if (customBehaviour != "fly")
		{
		    currentTargetPosition = targetPosition;
		}
		
		// From 0, acceleration is back to 1 after one second of frames.
		acceleration += t;
		if (acceleration > 1f) acceleration = 1f;
	}
	
	void UpdateCamera()
	{
		// Rotating (0, 1, -distance) by pitch and yaw puts the camera behind the target and one
		// unit above it in the rotated frame, and it faces along that same rotation; pitch 0, yaw
		// 0 and distance 5 give target + (0, 1, -5).
		transform.position = Quaternion.Euler(currentAngleVertical, currentAngleHorizontal, 0f) * 
			new Vector3(0f, 1f, -currentDistance) + currentTargetPosition;
		transform.rotation = Quaternion.Euler(currentAngleVertical, currentAngleHorizontal, 0f);
        
		// Height is added straight up in world space, after the orbit offset.
		transform.position += Vector3.up * currentHeight;
		
		// The light turns with the camera's yaw at a fixed 15-degree pitch, so the lighting stays
		// the same relative to the view.
		light.transform.rotation = Quaternion.Euler(15f, currentAngleHorizontal, 0f);
	}
	
	public void SetDefaultLerpFactors()
	{
		lerpFactorTargetPosition = 6f;
		lerpFactorAngleHorizontal = 6f;
		lerpFactorAngleVertical = 6f;
		lerpFactorDistance = 6f;
		lerpFactorHeight = 6f;
	}

	/// <summary>
	/// Returns to ball following; callers set acceleration afterwards, so the hand-back eases in.
	/// </summary>
	void ResetCustomValues()
	{
		customBehaviour = "";
    	customTargetDirection = Vector3.forward;
    	customTarget = null;
        customAngleHorizontal = 0f;
        customAngleVertical = 0f;
        customDistance = 0f;
        customHeight = 0f;	
        customBallInitPos = Vector3.zero;	
	}
	
	public void CustomBehaviourEndAll(float useAcceleration = 1f)
	{
		ResetCustomValues();
		acceleration = useAcceleration;
	}
	
	/// <summary>
	/// Points the camera along the spawn point's flattened forward and sets goals and current
	/// values together, then calls UpdateCamera directly so the pose shows before the next
	/// LateUpdate.
	/// </summary>
	public void CustomBehaviourWatchSpawnPoint()
    {
        inAirView = false;
        customBehaviour = "watchspawnpoint";

        customTarget = SpawnPoint.GetGameObject();
        Vector3 spawnForward = customTarget.transform.forward;
        spawnForward.y = 0f;
        customAngleHorizontal = Vector3.Angle(Vector3.forward, spawnForward);
        if (customTarget.transform.forward.x < 0)
        {
            customAngleHorizontal = 360f - customAngleHorizontal;
        }
        customAngleVertical = ConfigParams.camAngleVertical;
        customDistance = ConfigParams.camDistance + 2f;
        targetPosition = customTarget.transform.position;
        angleVertical = customAngleVertical;
        angleHorizontal = customAngleHorizontal;
        distance = customDistance;
        height = 0f;
        currentHeight = height;
        
        UpdateCurrentValues();
        UpdateCamera();
    }

	public void CustomBehaviourGateOpenStart(GameObject gate)
	{
        inAirView = false;
        customBehaviour = "gateopen";

        // Only the distance and the slow start take effect in LateUpdate for this mode; the custom
        // angles are stored for ApplyCustomValues.
        customAngleHorizontal = gate.transform.eulerAngles.y;
		customAngleVertical = ConfigParams.camAngleVertical;
		customDistance = 6f;

		acceleration = 0.3f;
		
		height = 0f;
		currentHeight = height;
		
		customBallInitPos = BallBehaviour.GetInstance().transform.position;
		// Turns the yaw 180 degrees when the ball is on the gate's forward side, so the camera
		// looks from the ball's side toward the gate.
		if (Vector3.Angle(gate.transform.position - customBallInitPos, gate.transform.forward) > 90f)
		{
			customAngleHorizontal += 180f;
		}
	}

    public void CustomBehaviourGateOpenEnd()
    {
        // Ends only its own mode, so a mode started in between is left alone; acceleration 0 makes
        // the return to ball following start from rest.
        if (customBehaviour == "gateopen")
        {
            ResetCustomValues();
            acceleration = 0f;
        }
    }

	public void CustomBehaviourOnBallResetStartDelayed(float delay)
	{
		// Invoke calls the method by name after the delay in seconds, so this string must match
		// the method's name.
		Invoke("CustomBehaviourOnBallResetStart", delay);	
	}

	/// <summary>
	/// Sets the spawn-point pose as both goal and current values; LateUpdate keeps reapplying it in
	/// "ballreset" mode until CustomBehaviourOnBallResetEnd runs.
	/// </summary>
	public void CustomBehaviourOnBallResetStart()
	{
		inAirView = false;
		customBehaviour = "ballreset";
		
		customTarget = SpawnPoint.GetGameObject();
		
		customAngleHorizontal = Vector3.Angle(Vector3.forward, customTarget.transform.forward);
			if (customTarget.transform.forward.x < 0)
			{
				customAngleHorizontal = 360f - customAngleHorizontal;
			}
		customAngleVertical = ConfigParams.camAngleVertical;
		customDistance = ConfigParams.camDistance + 2f;
		targetPosition = customTarget.transform.position;
		angleVertical = customAngleVertical;
		angleHorizontal = customAngleHorizontal;
		distance = customDistance;
		height = 0f;
		currentHeight = height;

		UpdateCurrentValues();
	}

	public void CustomBehaviourOnBallResetEndDelayed(float delay)
	{
		Invoke("CustomBehaviourOnBallResetEnd", delay);
	}

	public void CustomBehaviourOnBallResetEnd()
	{		
		if (customBehaviour == "ballreset")
		{
			ResetCustomValues();
			acceleration = 0f;
		}
	}
	
	public void SwitchToLateralView()
	{
		float vel = target.GetComponent<Rigidbody>().velocity.magnitude;
	
		float vel_max = 18f;
		// The speed factor is speed clamped to 18 and divided by 18: at 9 units per second it is
		// 0.5, giving 3 extra distance, a height of -1.5 and 1.5 seconds of slow motion.
		float vel_factor = Mathf.Clamp(vel, 0f, vel_max)/vel_max;
		
		angleVertical = ConfigParams.camAngleVertical;
		distance = ConfigParams.camDistance + 6f * vel_factor;
		
		height = -3f*vel_factor;
		lerpFactorAngleHorizontal = -1f;
		lerpFactorDistance = 18f;
		lerpFactorHeight = 6f;
		// From 0, distance and height ease in from rest.
		acceleration = 0f;
		
		timeStart = Time.realtimeSinceStartup;
		timeLimit = 3f*vel_factor;
		
		lateralView = true;
	}
	
	public void EndLateralView()
	{
		lateralView = false;
		height = 0f;
		// Only the lateral view eases the time scale back, so it is restored here.
		Time.timeScale = 1f;
	}

	public void SwitchToAirView()
	{
		// Ignored while lateral or air view is already active, so the mode entered first keeps
		// control.
		if ((lateralView)||(inAirView)) return;
		
		float vel = target.GetComponent<Rigidbody>().velocity.y;
	
		float vel_max = 12f;
		float vel_factor = Mathf.Clamp(vel, -vel_max, vel_max)/vel_max;
		
		distance = ConfigParams.camDistance + ConfigParams.camDistance*(5f * vel_factor) * (5f * vel_factor);
		angleVertical = ConfigParams.camAngleVertical;
		
		// Rising at 6 units per second gives vel_factor 0.5 and a height of -9, clamped to -5;
		// falling speeds give positive heights, clamped to 0.
		height = -18f*vel_factor;
		height = Mathf.Clamp(height, -5f, 0f);
		lerpFactorHeight = 1f;
		
		inAirView = true;
		inAirViewAscending = true;
	}

	public void EndAirView()
	{
		inAirView = false;
		height = 0f;
		lerpFactorHeight = 1f;
	}
	
	/// <summary>
	/// Puts the goals close behind the current heading, at distance 1.5, and snaps to them;
	/// acceleration 0 makes the first easing toward the in-game distance start slowly.
	/// </summary>
	public void SetForGameStart()
	{
		angleHorizontal = Vector3.Angle(Vector3.forward, targetDirection);
		if (targetDirection.x < 0)
		{
			angleHorizontal = 360f - angleHorizontal;
		}
		angleVertical = ConfigParams.camAngleVertical;
		distance = 1.5f;
		
		acceleration = 0f;
		
		height = 0f;
		
		customBehaviour = "";
		
		UpdateCurrentValues();
	}
	
	static float ClampAngle (float angle, float min, float max) 
	{
		
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return Mathf.Clamp (angle, min, max);
	}
	
	float NormalizeAngle (float angle) 
	{
		angle = angle % 360;
		if (angle < 0f) 
		{
			angle = (angle + 360) % 360;
		} 
		return angle;
	}
	
	bool shaking = false;
	
	public void Shake(float shakeDuration = 0.15f, float shakeMagnitude = 0.15f)
	{

		// Ignored while a shake runs; ShakeCo clears the flag when it ends, and a game freeze
		// clears it to stop the shake early.
		if (shaking) return;
		shaking = true;
		StartCoroutine(ShakeCo(shakeDuration, shakeMagnitude));
	}

	IEnumerator ShakeCo (float shakeDuration, float shakeMagnitude) 
	{
		float elapsed = 0.0f;
		
		Vector3 originalCamPos = Vector3.zero;
		
		// The shake also stops early once the ball is airborne.
		while (elapsed < shakeDuration && !BallBehaviour.GetInstance().isAirborne && shaking) 
		{
			
			elapsed += Time.deltaTime;          
			
			float percentComplete = elapsed / shakeDuration;         
			// Full strength for the first three quarters of the duration, then fading linearly to
			// 0; at 87.5 percent done the damper is 0.5.
			float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
			
			// map value to [-1, 1]
			float x = UnityEngine.Random.value * 2.0f - 1.0f;
			float y = UnityEngine.Random.value * 2.0f - 1.0f;
			x *= shakeMagnitude * damper;
			y *= shakeMagnitude * damper;
			
			{
				// The z offset comes from originalCamPos, which is zero, so the shake assumes the
				// camera sits at this object's origin.
				camera.transform.localPosition = new Vector3(x, y, originalCamPos.z);
			}
			
			yield return null;
		}
		
		shaking = false;
		camera.transform.localPosition = originalCamPos;
	}
	
	
}
