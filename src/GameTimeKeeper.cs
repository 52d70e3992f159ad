/*
 * Keeps one level timer in real time since startup, so it keeps running while time scale is zero
 * and pauses only on explicit StopTimer calls. The timer moves between reset, running, paused and
 * a clamped limit state. Stopping adds the running span to the kept total, and reading adds the
 * current span without storing it. A shared instance is found by object name or created on demand.
 */
using UnityEngine;
using Teltavex;

public class GameTimeKeeper : MonoBehaviour {

    /// <summary>
    /// Limit in seconds, just under one hour; the timer is clamped here.
    /// </summary>
    float gameTimeLimit = 3599.99f; //59:59:99

    enum TimerState {
        reset = 0,
        running = 1,
        paused = 2,
        /// <summary>
        /// Once hitlimit is reached StartTimer no longer restarts the timer; only ResetTimer leaves
        /// this state.
        /// </summary>
        hitlimit = -1
    }

    private static GameTimeKeeper instance = null;
    private static GameObject parentObject = null;

    private TimerState   sessionTimerState;
    private float        sessionTimeKeep;
    private float        sessionTimeStart;

    public static GameTimeKeeper GetInstance () {
        if (!instance) {
            // Looks for an object named "GameTimeKeeper" and creates one with this component when
            // none exists, so a scene without one still gets a timer.
            parentObject = GameObject.Find("GameTimeKeeper");
            if (parentObject != null)
                instance = parentObject.GetComponent<GameTimeKeeper>();
            else {
                parentObject = new GameObject("GameTimeKeeper");
                instance = parentObject.AddComponent<GameTimeKeeper>();
            }
        }
        return instance;
    }

    //USED AT EACH LEVEL LOAD/START
    public void ResetTimer () {
        sessionTimerState = TimerState.reset;
        sessionTimeKeep = 0.0f;
        sessionTimeStart = 0.0f;
    }

    public void StartTimer () {
        // Starting a timer that is already running does nothing, so its running span is not lost.
        if (sessionTimerState == TimerState.reset || sessionTimerState == TimerState.paused ) {
            sessionTimerState = TimerState.running;
            sessionTimeStart = Time.realtimeSinceStartup;
        }
    }

    public void StopTimer () {
        if (sessionTimerState == TimerState.running) {
            sessionTimerState = TimerState.paused;
            // Example: started at 10.0 s and stopped at 12.5 s, this adds 2.5 s to the kept time.
            sessionTimeKeep += (Time.realtimeSinceStartup - sessionTimeStart);
            if (sessionTimeKeep > gameTimeLimit) {
                sessionTimerState = TimerState.hitlimit;
                sessionTimeKeep = gameTimeLimit;
            }
        }
    }

    /// <summary>
    /// True once started, including while paused or at the limit.
    /// </summary>
    public bool IsStarted () {
        if (sessionTimerState == TimerState.reset)
            return false;

        return true;
    }

    //Get LEVEL (SESSION) Time (until session end)
    public float GetTimer ( int decimals = 2 ) {
        float retval = sessionTimeKeep;

        // Example: 2.5 s kept and running since 20.0 s, read at 21.234 s, gives 3.734 before
        // Utils.RoundFloat is applied with the given decimals.
        if (sessionTimerState == TimerState.running) {
            //because we are KEEPING previous session passed time
            retval += (Time.realtimeSinceStartup - sessionTimeStart);
        }

        // Reading can also switch a running timer to hitlimit and store the limit.
        if (retval > gameTimeLimit) {
            sessionTimerState = TimerState.hitlimit;
            sessionTimeKeep = gameTimeLimit;
            retval = gameTimeLimit;
        }

        retval = Utils.RoundFloat(retval, decimals);

        return retval;
    } 

    //Get MINUTES : SECONDS : HUNDREDS
    public void GetTimer (out int minutes, out int seconds, out int hundreds) {
        // Splits the time read with the default 2 decimals.
        Utils.GetSplitedTime( GetTimer(), out minutes, out seconds, out hundreds );
    }

    public override string ToString () {
        int minutes, seconds, centSeconds;

        this.GetTimer( out minutes, out seconds, out centSeconds );

        // Two-digit fields in the form mm:ss.cc.
        return minutes.ToString("00") + ":" + seconds.ToString("00") + "." + centSeconds.ToString("00");
    }
}
