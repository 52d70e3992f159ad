using UnityEngine;

/******************** CLASSES *************************/

/// <summary>
/// Class for the economy play time timer. Fires an trigger event when crossing a trigger point.
/// </summary>
public class EconomyPlayTimeTimer : MonoBehaviour
{
	/// <summary>
	/// Triggers must stay in ascending order of seconds, because GetPlayTimeFormatted and
	/// CheckTrigger walk them by index. The prefix 'm' means minutes and 'h' means hours, so "h02"
	/// is 7200 seconds.
	/// </summary>
	public static string[] playTimeTriggerValues = { "m00", "m05", "m10", "m15", "m30", "m45", "m60", "m90", "h02", "h03", "h04", "h05", "h07", "h10", "h15", "h20", "h30", "h45", "h60", "h80", "h99" };
	
	/// <summary>
	/// Play time is only added every 60 frames, so a trigger can fire up to 60 frames after it is
	/// crossed.
	/// </summary>
	private int frameResetCounter = 60;
	
	private int frameCount = 0;

	private bool running = false;

	private float totalPlayTime;

	private string lastTimeTrigger;

	private float lastTime;

	//returns the time in seconds for the given trigger value. E.g. m05 = 5 * 60 = 300, h1 = 1 * 60 * 60 = 3600
	public static int GetTimeInSecondsForTriggerValue(string triggerValue)
	{
		if (triggerValue == string.Empty || triggerValue == "")
		{
			return 0;
		}

		// An unknown prefix leaves the factor at 0, so that value counts as 0 seconds.
		int multiplierFactor = 0;
		char firstChar = triggerValue[0]; //get the first character (h,m)

		switch (firstChar)
		{
			case 'h':
				multiplierFactor = 3600;
				break;
			case 'm':
				multiplierFactor = 60;
				break;
		}

		int value = 0;
		// Digits that fail to parse leave value at 0, so the result is 0 seconds.
		int.TryParse(triggerValue.Substring(1), out value);

		return multiplierFactor * value;
	}

	//returns a formated string with the playTime triggers, based on the given total play time in seconds(e,g, m10 for 10 minutes, h02 for 120 minutes)
	public static string GetPlayTimeFormatted(int playTimeInSeconds)
	{
		//run through the list of triggers, and return the formatted value when playtime is between two triggers

		for (int i = 1; i < playTimeTriggerValues.Length; ++i)
		{
			if (playTimeInSeconds >= GetTimeInSecondsForTriggerValue(playTimeTriggerValues[i - 1]) && playTimeInSeconds < GetTimeInSecondsForTriggerValue(playTimeTriggerValues[i]))
			{
				return playTimeTriggerValues[i - 1];
			}
		}

		// Play time at or past the last trigger (h99 = 356400 seconds) maps to the last trigger.
		return playTimeTriggerValues[playTimeTriggerValues.Length - 1];
	}

	public delegate void PlayTimeTriggerEventHandler(string newTimeTrigger);
	public event PlayTimeTriggerEventHandler PlayTimeTriggerEvent;

	void FirePlayTimeTriggerEvent(string newTimeTrigger)
	{
		if (PlayTimeTriggerEvent != null)
		{
			PlayTimeTriggerEvent(newTimeTrigger);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!running)
		{
			return;
		}

		frameCount++;
		
		if (frameCount < frameResetCounter)
		{
			return;
		}
		
		frameCount = 0;

		//calculate the total play time in seconds
		float deltaTime = Time.realtimeSinceStartup - lastTime;

		// The gap is measured with realtimeSinceStartup, so Time.timeScale does not affect the
		// counted play time.
		totalPlayTime += deltaTime;

		lastTime = Time.realtimeSinceStartup;
		
		//check if we reached a new play time trigger value
		CheckTrigger();
	}

	/// <summary>
	/// Call before StartTimer. Setting the last trigger from the restored play time keeps triggers
	/// that were already passed from firing again.
	/// </summary>
	public void Init(int tPlayTime)
	{
		this.totalPlayTime = tPlayTime;
		
		this.lastTimeTrigger = EconomyPlayTimeTimer.GetPlayTimeFormatted(tPlayTime);
	}
	
	public void StartTimer()
	{
		Debug.Log("Starting play time timer!");
		
		// Resetting lastTime here keeps the time spent paused out of the total.
		lastTime = Time.realtimeSinceStartup;
		
		this.running = true;
	}
	
	public void PauseTimer()
	{
		this.running = false;

		//update the playtime one last time before pausing the timer
		//calculate the total play time in seconds
		float deltaTime = Time.realtimeSinceStartup - lastTime;

		totalPlayTime += deltaTime;

		lastTime = Time.realtimeSinceStartup;

		Debug.Log("Pausing play time timer! " + totalPlayTime);
		
		//check if we reached a new trigger value, because total playtime might got updated and passed a trigger value(e.g. from m04 to m05)
		CheckTrigger();
	}
	
	/// <summary>
	/// At most one trigger is advanced per call, so crossing several triggers at once fires them
	/// one by one on later checks.
	/// </summary>
	private void CheckTrigger()
	{
		//don't check any trigger, when we have already reached the end of the trigger list
		if (lastTimeTrigger == playTimeTriggerValues[playTimeTriggerValues.Length - 1])
		{
			return;
		}
		
		if (lastTimeTrigger != "")
		{
			int index = 0;
			
			while (index < playTimeTriggerValues.Length)
			{
				if (playTimeTriggerValues[index] == lastTimeTrigger)
				{
					break;
				}
				
				index++;
			}
			
			//now get the next trigger times field with index + 1
			
			int timeTriggerValue = GetTimeInSecondsForTriggerValue(playTimeTriggerValues[index + 1]); //from the array playTimeTriggerValues get the next time to trigger in seconds
			
			// A next trigger worth 0 seconds stops the check.
			if (timeTriggerValue == 0)
			{
				return;
			}
			
			// The comparison is strict, so play time exactly equal to a trigger does not fire it
			// yet.
			if (totalPlayTime > timeTriggerValue)
			{
				lastTimeTrigger = playTimeTriggerValues[index + 1];
				
				FirePlayTimeTriggerEvent(playTimeTriggerValues[index + 1]);
			}
			
		}
	}
	
	public int GetTotalPlayTime()
	{
		// The total is rounded to the nearest whole second.
		return Mathf.RoundToInt(this.totalPlayTime);
	}
	
	public int GetTotalPlayTimeInMinutes()
	{
		return Mathf.RoundToInt(this.totalPlayTime / 60.0f);
	}
	
	public string GetLastTimeTrigger()
	{
		return this.lastTimeTrigger;
	}

}
