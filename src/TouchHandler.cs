using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Turns touch or mouse input into one- and two-finger events through EventManager and tracks idle
/// time; the Update order below matters because each branch reads state left by the previous frame.
/// </summary>
public class TouchHandler : MonoBehaviour {
	//Singleton Instance
	private static TouchHandler instance;
	private static GameObject parentObject;
	
	public float tapTimeLimit = .4f;
	public float tapMagnitudeLimit = 10;
	
	//Touch testing
	public bool           isScreenTouched;    //Is a finger currently on the screen ?
	public float          lastTouchStartTime;  //Last moment a finger touched the screen (to the last frame)
	public Vector2        lastTouchStartPoint = Vector2.zero; 
	public TouchDetails   lastTouch;           //Last Touch registered
	public List<TouchDetails> lastTouches = new List<TouchDetails>();

	private bool shortTapPossible = false;

	//Idle Detection for screensaver
	public static float   idleSince;    //Time since the Last user input (Touch or Keyboard or Mouse)
	public float   idleTime;    //Difference between the moment detected by Time.time

	//Variables used with multi touch
	private int     previousNumberOfTouches;  			//Number of finger touches up on previous frame
	private int     handeledTouches;          			//Number of touches handeled in the previous frame

	//Variables used with two finger touch (Zoom)
	private Vector3     previousTouchPosition = Vector3.zero; //Point of the touch begining Two finger touch
	private float   previousTouchDistance;        //Distance between the fingers at the begining of a Two finger Touch

	//Retreive Instance of Touch Handler
	public static TouchHandler GetInstance(){
		// The lookup runs only while no instance is cached, so a missing MainManager is retried on
		// every call and the method returns null until it exists.
		if (!instance) {
			parentObject = GameObject.Find("MainManager");
			if(parentObject!=null)
				instance = parentObject.GetComponent(typeof(TouchHandler)) as TouchHandler;
			else
				Debug.Log("WTF : no instance found for TouchHandler");
		}
		
		return instance;
	}
	
	void Start () {
		idleSince = Time.realtimeSinceStartup;
		
		//Deactivate MultiTouch on Input
        Input.multiTouchEnabled = false;
        // Scales the pixel limit by screen density so a tap allows the same physical movement on
        // every device; if the ratio is 2, the default 10 becomes 20.
        tapMagnitudeLimit *= Teltavex.Utils.GetDPIratio();

    }
	
	// Update is called once per frame
	void Update () {
    float time;

    // The history is trimmed before each Add once it holds more than 20 entries, so it settles at
    // 21 entries rather than 20.
    int lastTouchesHistoryLenght = 20;

    Teltavex.Utils.TouchState touchState = Teltavex.Utils.getTouchState(0);
    if (touchState != Teltavex.Utils.TouchState.none)
    {
        Vector2 pos = Teltavex.Utils.getTouchPositionVector2(0);
        time = Time.time;

        // Start point and time still hold the previous touch's values here; the touchBegin branch
        // below overwrites them on this record.
        TouchDetails t = new TouchDetails(pos, time, lastTouchStartPoint, lastTouchStartTime, touchState);

        if (touchState == Teltavex.Utils.TouchState.touchBegin)
        {
            isScreenTouched = true;
            lastTouchStartPoint = pos;
            lastTouchStartTime = time;
            t.startPoint = lastTouchStartPoint;
            t.startTime  = lastTouchStartTime;

            if (lastTouches.Count > lastTouchesHistoryLenght)
            {
                lastTouches.RemoveAt(0);
            }
            lastTouches.Add(t);

            if (Input.touchCount == 1 || Input.GetMouseButton(0))
            {
                shortTapPossible = true;
            }

        }
        else if (touchState == Teltavex.Utils.TouchState.touchEnd)
        {
            isScreenTouched = false;

            if (lastTouches.Count > lastTouchesHistoryLenght)
            {
                lastTouches.RemoveAt(0);
            }
            // On release the end point is replaced by the last recorded point, so the release
            // frame does not shift the tap distance check below.
            t.point = lastTouch.point;
            lastTouches.Add(t);

        }
        else
        {
            isScreenTouched = true;
            if (lastTouches.Count > lastTouchesHistoryLenght)
            {
                lastTouches.RemoveAt(0);
            }
            lastTouches.Add(t);
        }

        // The short-tap test at the end of Update reads this record, so it must be set before that
        // test runs.
        lastTouch = t;
    }

    //Mobile / Multitouch Move Management
    if (Input.touchCount > 0)
		{
			idleSince = Time.realtimeSinceStartup;
			
			if(Input.touchCount == 1)
			{
				//Fire the TwoTouchEnd event ifthere was two fingers Touching the screen during the last frame.
				if(handeledTouches==2)
				{
					EventManager.FireTwoTouchEnd(previousTouchPosition, previousTouchDistance);
				}
				
				//Start of Touch detection
				Touch theTouch = Input.touches[0];
				if (theTouch.phase == TouchPhase.Began)
				{
					EventManager.FireOneTouchBegin(theTouch.position);
				}
				
				//Move position check
				if (theTouch.phase == TouchPhase.Moved)
				{
					EventManager.FireOneTouchMove(theTouch.position);
				}
				
				//Release touches check
				if (theTouch.phase == TouchPhase.Ended || theTouch.phase == TouchPhase.Canceled)
				{
					EventManager.FireOneTouchEnd(theTouch.position);
				}
				
				//Setting variables for next frame
				handeledTouches=1;
				// The position and distance are kept so that End events fired on a later frame,
				// when the finger count changes, can report where the gesture was.
				previousTouchPosition = theTouch.position;
				previousTouchDistance=0;
			}
			
			//Zoom Management for iPhone
			else if(Input.touchCount == 2)
			{
				//Fire the OneFingerTouchEnd event if there was one finger touching the screen during the last frame.
				if(handeledTouches==1)
				{
					EventManager.FireOneTouchEnd(previousTouchPosition);
				}
				
				//Last 2 touches
				Touch touchZero = Input.touches[0];
				Touch touchOne = Input.touches[1];
				
				//Middle of the TouchS
				Vector3 middlePosition = (touchZero.position + touchOne.position)/2;
				
				//Distance difference beween the touch for the zoom in pixel
				float touchDistance = Vector2.Distance(touchZero.position, touchOne.position);
				
				// Begin fires only on the first frame with two fingers; each later two-finger
				// frame reports a move.
				if(previousNumberOfTouches!=2)
				{
					EventManager.FireTwoTouchBegin(middlePosition, touchDistance);
				}
				else
				{
					EventManager.FireTwoTouchMove(middlePosition, touchDistance);
				}
				
				handeledTouches = 2;
				previousTouchPosition = middlePosition;
				previousTouchDistance = touchDistance;
			}
			else
			{    
				//fire the TwoFingerTouchEnd if there was two fingers
				if(handeledTouches==2)
				{
					EventManager.FireTwoTouchEnd(previousTouchPosition, previousTouchDistance);
				}
				//Fire the OneFingerTouchEnd event if there was one finger
				if(handeledTouches==1)
				{
					EventManager.FireOneTouchEnd(previousTouchPosition);
				}
				//resetting values
				handeledTouches=0;
				previousTouchPosition = Vector3.zero;
				previousTouchDistance = 0;
			}
		}
		
		//Mac/windows/web editor touch detection
		else
		{
			//Release the TwoFinger move management if not done previously.
			if(handeledTouches==2)
			{
				EventManager.FireTwoTouchEnd(previousTouchPosition, previousTouchDistance);
				handeledTouches = 0;
			}
			
			//One Finger Touch Management
			if(Input.GetMouseButtonDown(0))
			{
				idleSince = Time.realtimeSinceStartup;
				EventManager.FireOneTouchBegin(Input.mousePosition);
			}
			else if(Input.GetMouseButton(0))
			{
				idleSince = Time.realtimeSinceStartup;
				EventManager.FireOneTouchMove(Input.mousePosition);
			}
			else if(Input.GetMouseButtonUp(0))
			{
				idleSince = Time.realtimeSinceStartup;
				EventManager.FireOneTouchEnd(Input.mousePosition);
			}
			
			//Two Finger Touch Management
			if(Input.GetMouseButtonDown(1))
			{
				idleSince = Time.realtimeSinceStartup;
				EventManager.FireTwoTouchBegin(Input.mousePosition, 0);
			}
			else if(Input.GetMouseButton(1))
			{
				idleSince = Time.realtimeSinceStartup;
				EventManager.FireTwoTouchMove(Input.mousePosition, 0);
			}
			else if(Input.GetMouseButtonUp(1))
			{
				idleSince = Time.realtimeSinceStartup;
				EventManager.FireTwoTouchEnd(Input.mousePosition, 0);
			}
		}

		// Saved only after both branches, so the two-finger Begin check compares against the
		// previous frame's count.
		previousNumberOfTouches = Input.touchCount;

    // Any frame without exactly one finger or a held left button cancels a pending short tap.
    if (shortTapPossible && Input.touchCount != 1 && !Input.GetMouseButton(0))
    {
        shortTapPossible = false;
    }

    if (shortTapPossible)
    {
        // The tap is lost once it lasts at least tapTimeLimit seconds or moves more than
        // tapMagnitudeLimit pixels; with the defaults, 0.4 s or 10 px times the DPI ratio.
        if ((lastTouch.time - lastTouch.startTime) >= tapTimeLimit)
        {
            shortTapPossible = false;
        }
        else if ((lastTouch.point - lastTouch.startPoint).magnitude > tapMagnitudeLimit)
        {
            shortTapPossible = false;
        }
    }

    idleTime = Time.realtimeSinceStartup - idleSince;
  }

    /// <summary>
    /// Computed from the static idleSince, so it is current even on frames where Update has not run
    /// yet.
    /// </summary>
    public static float GetIdleTime(){
		return 	Time.realtimeSinceStartup - idleSince;
	}

}
