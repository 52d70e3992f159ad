/*
 * Counts down from a duration to a UTC end time and, while running, refreshes each frame the whole
 * seconds left plus a long and a short text form, invoking OnTimerFinished when the end is
 * reached. Init, ResetTimer or AddTimer set the end time, and StartTimer must follow before
 * anything counts. ResetTimer also stops the timer, so StartTimer is needed again after it. While
 * stopped, Update holds both strings at their zero forms but leaves the seconds value as it was.
 */
using System;
using UnityEngine;

public class EconomyTimer : MonoBehaviour
{
	public delegate void TimerFinishedEvent();
	
	public TimerFinishedEvent OnTimerFinished;
	
	private DateTime startDate;
	private float timerDuration;
	private int timeRemainingInSeconds;
	private string timeRemainingAsString;
	private string timeRemainingAsStringShort;
	private DateTime endDate;

	private bool running = false;

	
	// Use this for initialization
	public void Init(float newTime)
	{
		startDate = DateTime.UtcNow;
		timerDuration = newTime;
		// One extra second is added: Init(60) puts the end 61 s away, so the first running frame
		// shows "1m:01s".
		endDate = startDate.AddSeconds(timerDuration + 1);
	}
	
	public  void ResetTimer(float newTime)
	{
		StopTimer();

		startDate = DateTime.UtcNow;
		timerDuration = newTime; 
		endDate = startDate.AddSeconds(timerDuration + 1);
	}

	public void StartTimer()
	{
		if (running)
		{
			Debug.Log("Timer running , call stop timer before starting new one!");
			return;
		}

		running = true;
	}

	void StopTimer()
	{
		running = false;
	}
	
	public string GetTimeRemaining()
	{
		return timeRemainingAsString;
	}
	
	public string GetTimeRemainingShortened()
	{
		return timeRemainingAsStringShort;
	}
	
	public int GetTimeRemainingInSeconds()
	{
		return timeRemainingInSeconds;
	}

	void Update()
	{
		if (!running)
		{
			timeRemainingAsString = "0s";
			timeRemainingAsStringShort = "0m:00s";
			return;
		}

		DateTime currentDate = DateTime.UtcNow;

		// On reaching the end the timer stops itself, so the callback fires only once; execution
		// then carries on below with a difference that is zero or negative.
		if (currentDate.CompareTo(endDate) >= 0)
		{
			running = false;
			timeRemainingInSeconds = 0;
			timeRemainingAsString = "0s";
			timeRemainingAsStringShort = "0m:00s";

			if (OnTimerFinished != null)
			{
				OnTimerFinished();
			}
		}

		TimeSpan dateDiff = endDate - currentDate;

		try
		{
			// The cast truncates toward zero, e.g. 90.7 s left gives 90.
			timeRemainingInSeconds = (int)dateDiff.TotalSeconds;

			if ((float)dateDiff.TotalMinutes < 0)//may be too small, cannot be converted to System.Single
			{
				timeRemainingAsString = "0s";
				timeRemainingAsStringShort = "0m:00s";
				return;
			}
		}
		catch (ArgumentOutOfRangeException e)
		{
			Debug.Log(e.Message);
			timeRemainingInSeconds = 0;
			timeRemainingAsString = "0s";
			timeRemainingAsStringShort = "0m:00s";
			return;
		}


		SetTimeRemainingString(dateDiff);

		SetTimeRemainingShortString(dateDiff);
	}

	void SetTimeRemainingString(TimeSpan dateDiff)
	{
		try
		{
			// Only the largest nonzero unit leads: 1 day and 5 hours reads "1 day", while 3725 s
			// reads "1h:02m:05s".
			if (dateDiff.Days != 0)
			{
				if (dateDiff.Days == 1)
				{
					timeRemainingAsString = dateDiff.Days + " day";
				}
				else
				{
					timeRemainingAsString = dateDiff.Days + " days";
				}

				return;
			}

			if (dateDiff.Hours != 0)
			{
				timeRemainingAsString = dateDiff.Hours + "h:" + dateDiff.Minutes.ToString("D2") + "m:" + dateDiff.Seconds.ToString("D2") + "s";
				return;
			}

			if (dateDiff.Minutes != 0)
			{
				timeRemainingAsString = dateDiff.Minutes + "m:" + dateDiff.Seconds.ToString("D2") + "s";
				return;
			}

			timeRemainingAsString = dateDiff.Seconds + "s";
		}
		catch (ArgumentOutOfRangeException e)
		{
			Debug.Log(e.Message);
			timeRemainingInSeconds = 0;
			timeRemainingAsString = "";
		}
	}

	void SetTimeRemainingShortString(TimeSpan dateDiff)
	{
		try
		{
			if (dateDiff.Days != 0)
			{
				// Minutes are zero-padded only in the last form: 3725 s gives "1h:2m", while 125 s
				// gives "2m:05s".
				timeRemainingAsStringShort = dateDiff.Days + "d:" + dateDiff.Hours + "h";
				return;
			}

			if (dateDiff.Hours != 0)
			{
				timeRemainingAsStringShort = dateDiff.Hours + "h:" + dateDiff.Minutes + "m";
				return;
			}

			timeRemainingAsStringShort = dateDiff.Minutes + "m:" + dateDiff.Seconds.ToString("D2") + "s";

		}
		catch (ArgumentOutOfRangeException e)
		{
			Debug.Log(e.Message);
			timeRemainingInSeconds = 0;
			timeRemainingAsStringShort = "0m:00s";
		}
	}

	public static EconomyTimer AddTimer(GameObject go, float duration)
	{

		if (go == null)
		{
			return null;
		}

		// The new timer is reset but not started, so the caller must still call StartTimer.
		EconomyTimer timer = go.AddComponent<EconomyTimer>();

		if (timer != null)
		{
			timer.ResetTimer(duration);
		}

		return timer;
	}
}//end class
