/*
 * Routes custom analytics events to Unity Analytics and the Facebook SDK, and turns times and
 * counts into coarse strings. The static Instance property lazily builds the single component on a
 * new GameObject, loads its saved AnalyticsData, starts Facebook and subscribes to remote-settings
 * updates, so callers should reach it only through Instance. Each event goes to both back ends
 * through LogEventWithNameAndDictionary, and each back end is skipped while it is disabled or not
 * initialised. The formatting helpers group values into rows of (upper bound, increment), where
 * the last row catches everything above.
 */
using UnityEngine;
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine.Analytics;


namespace Gyro
{     
    public class AnalyticsController : MonoBehaviour
    {
        

        /// <summary>
        /// Rows are read in order by the range formatters, so upper bounds must rise; the last
        /// row's bound of 0 is never compared because the last row always matches.
        /// </summary>
        private int [,] TotalPlayTimeFormatter = new int[,]
            { { 60, 1 }, { 600, 30 }, { 10800, 300 }, { 172800, 3600 }, { 0, 86400 } };
            //From 0 to 1 minute -> 1 Second increments
            //From 1 to 10 minutes -> 30 Second increments
            //From 10 Minutes to 3 Hours -> 5 Minutes increments
            //From 3 Hour to 2 Days -> 60 Minutes increments
            //Over 2 Days -> 1 Day increments

        private int[,] LevelTimeFormatter = new int[,]
            { { 60, 1 }, { 300, 5 }, { 0, 30 } };

        private AnalyticsData persistentData;
        /// <summary>
        /// Holds the single instance; nothing else assigns it.
        /// </summary>
        private static AnalyticsController _instance;
        private Vector3 lastGroundPosition;
        private Vector3 lastGroundHeading;
        /// <summary>
        /// AddComponent runs OnEnable at once, before persistentData is assigned, so the setup
        /// below must not rely on OnEnable seeing loaded data.
        /// </summary>
        public static AnalyticsController Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("AnalyticsController").AddComponent<AnalyticsController>();
                    _instance.logDebugMessage("AnalyticsController initializing...");

                    _instance.persistentData = new AnalyticsData();
                    _instance.persistentData.Load();

                    _instance.InitPlugins();
                    // Subscribes to the static RemoteSettings event with this instance's handler,
                    // and nothing here unsubscribes.
                    RemoteSettings.Updated += _instance.RemoteSettingsUpdated;
                }

                return _instance;
            }
        }

        /// <summary>
        /// Paired with OnDisable so the static event never keeps a disabled component subscribed.
        /// </summary>
        void OnEnable()
        {
            GameAnalyticsController.OnRemoteConfigsUpdated += GameAnalyticsController_OnRemoteConfigsUpdated;
        }

        void OnDisable()
        {
            GameAnalyticsController.OnRemoteConfigsUpdated -= GameAnalyticsController_OnRemoteConfigsUpdated;
        }

        /// <summary>
        /// Empty, so remote config updates are received but change nothing.
        /// </summary>
        void GameAnalyticsController_OnRemoteConfigsUpdated()
        {

        }

        private void InitPlugins()
        {
            InitFacebookAnalytics();
        }
        
        private void InitFacebookAnalytics()
        {
            if (!FB.IsInitialized)
            {
              // Initialize the Facebook SDK
              FB.Init(InitCallback, OnHideUnity);
            }
            else
            {
              // Already initialized, signal an app activation App Event
              FB.ActivateApp();
            }
        }
        
        private void InitCallback ()
        {
            if (FB.IsInitialized) {
                FB.ActivateApp();
                logDebugMessage("Initialised Facebook SDK");
            } else {
                logDebugMessage("Failed to Initialize the Facebook SDK");
            }
        }

        /// <summary>
        /// Signals an app activation on every resume, not on pause; if the SDK never finished
        /// initialising, it starts it again first.
        /// </summary>
        private void OnApplicationPause (bool pauseStatus)
        {
            if (!pauseStatus) {
                //app resume
                if (FB.IsInitialized) {
                    FB.ActivateApp();
                } else {
                    //Handle FB.Init
                    FB.Init(() => {
                        FB.ActivateApp();
                    });
                }
            }
        }

        private void OnHideUnity (bool isGameShown)
        {
            if (!isGameShown) {
                logDebugMessage("Facebook send OnHide message!");
            } else {
                logDebugMessage("Facebook send OnShow message!");
            }
        }
        
        /// <summary>
        /// Sends the same name and parameters to both back ends, and each one may drop the event on
        /// its own.
        /// </summary>
        public void LogEventWithNameAndDictionary(string eventName, Dictionary<string, object> eventParams)
        {
            logUnityAnalyticsEventWithNameAndParameters(eventName, eventParams);
            logFacebookAnalyticsEventWithNameAndParameters(eventName, eventParams);
        }

        private void logUnityAnalyticsEventWithNameAndParameters(string eventName, Dictionary<string, object> eventParams)
        {
            if (UnityEngine.Analytics.Analytics.enabled)
            {
                UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventParams);
            }
        }

        private void logFacebookAnalyticsEventWithNameAndParameters(string eventName, Dictionary<string, object> eventParams)
        {
            if (FB.IsInitialized)
            {
                // valueToSum is null, so only the name and parameters are sent, with no summed
                // value.
                FB.LogAppEvent(eventName, valueToSum: null, parameters: eventParams);
            }
        }

        /// <summary>
        /// Rounds up to 5 s steps up to 300 s and to 30 s steps above that: 123 gives
        /// ceil(24.6)=25, so "125"; 301 gives 11×30, so "330".
        /// </summary>
        private string FormatTime(float timeInSeconds)
        {
            string formattedTime;

            if (timeInSeconds <= 300)
            {
                formattedTime = (Mathf.CeilToInt(timeInSeconds / 5) * 5).ToString();
            }
            else
            {
                formattedTime = (Mathf.CeilToInt(timeInSeconds / 30) * 30).ToString();
            }

            return formattedTime;
        }

        /// <summary>
        /// Like FormatTime, but the first minute keeps whole seconds rounded up, so 42.3 gives
        /// "43".
        /// </summary>
        private string FormatTimeFirstMinuteInSeconds(float timeInSeconds)
        {
            string formattedTime;

            if (timeInSeconds <= 60)
            {
                formattedTime = Mathf.CeilToInt(timeInSeconds).ToString();
            }
            else if (timeInSeconds <= 300)
            {
                formattedTime = (Mathf.CeilToInt(timeInSeconds / 5) * 5).ToString();
            }
            else
            {
                formattedTime = (Mathf.CeilToInt(timeInSeconds / 30) * 30).ToString();
            }

            return formattedTime;
        }

        /// <summary>
        /// Picks the first row whose bound is at least the value and rounds to the nearest
        /// increment: with TotalPlayTimeFormatter, 95 falls in the 600 row and gives
        /// RoundToInt(3.17)×30 = "90". It returns null if the table has no rows.
        /// </summary>
        private string FormatFloatForRangeWithIncrementRounded_UNUSED(float value, int[,] rangesAndIncrements)
        {
            string formattedString = null;
            int rangeAndIncrementCount = rangesAndIncrements.GetLength(0);
            for (int i = 0; i < rangeAndIncrementCount; i++)
            {
                if (value <= rangesAndIncrements[i,0] || (i == rangeAndIncrementCount - 1))
                {
                    int increment = rangesAndIncrements[i,1];
                    formattedString = (Mathf.RoundToInt(value / increment) * increment).ToString();
                    break;
                }
            }
            return formattedString;
        }
        /// <summary>
        /// Same row choice, but floored: with LevelTimeFormatter, 200 gives 40×5 = "200", and a
        /// negative value falls in the first row.
        /// </summary>
        private string FormatFloatForRangeWithIncrementFloored(float value, int[,] rangesAndIncrements)
        {
            string formattedString = null;
            int rangeAndIncrementCount = rangesAndIncrements.GetLength(0);
            for (int i = 0; i < rangeAndIncrementCount; i++)
            {
                if (value <= rangesAndIncrements[i, 0] || (i == rangeAndIncrementCount - 1))
                {
                    int increment = rangesAndIncrements[i, 1];
                    formattedString = (Mathf.FloorToInt(value / increment) * increment).ToString();
                    break;
                }
            }
            return formattedString;
        }

        /// <summary>
        /// Times under 3 s keep two decimals; longer times round up to 5 s or 30 s steps, as in
        /// FormatTime.
        /// </summary>
        private string FormatFloat2DecimalsUpTo3ThanInt_UNUSED(float timeInSeconds)
        {
            string formattedTime;

            if (timeInSeconds < 3)
            {
                formattedTime = timeInSeconds.ToString("F2");
            }
            else if (timeInSeconds <= 300)
            {
                formattedTime = (Mathf.CeilToInt(timeInSeconds / 5) * 5).ToString();
            }
            else
            {
                formattedTime = (Mathf.CeilToInt(timeInSeconds / 30) * 30).ToString();
            }

            return formattedTime;
        }
        
        /// <summary>
        /// Grows divider by tenfold until it reaches the value, for at most 8 steps, then floors to
        /// one tenth of it: 345 stops at 1000 and gives "300", 100 stops at 100 and gives "100",
        /// and 0 gives "0".
        /// </summary>
        private string FormatIntRoundToOrder(int value)
        {
            int divider = 10;
            for (int i = 0; i < 8; i++)
            {
                if (value <= divider)
                {
                    break;
                }
                else
                {
                    divider *= 10;
                }
            }
            return (value / (divider / 10) * (divider / 10)).ToString();
        }

        /// <summary>
        /// The body is empty, so every debug message is thrown away.
        /// </summary>
        private void logDebugMessage(string messageString)
        {
        }

        private void RemoteSettingsUpdated()
        {
        }
    }
}
