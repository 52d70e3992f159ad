/*
 * Bridges the game to the GameAnalytics SDK. The Instance getter lazily builds a persistent
 * GameObject carrying this component and instantiates the SDK prefab from Resources. Unity then
 * calls Start, which initializes the SDK, and OnEnable, which subscribes to its remote-config
 * event. That event is re-raised to game code through the static OnRemoteConfigsUpdated.
 */
using UnityEngine;


public class GameAnalyticsController : MonoBehaviour {
    private static GameAnalyticsController _instance;
    private static GameObject gameAnalyticsGO;
    public static event System.Action OnRemoteConfigsUpdated;
    private static bool didInitializeGA;
    public static GameAnalyticsController Instance
    {
        get
        {
            // Creation happens only on first access. The object is marked DontDestroyOnLoad, so
            // the controller and the SDK prefab survive scene loads.
            if (_instance == null)
            {
                GameObject go = new GameObject("GAController");
                DontDestroyOnLoad(go);

                _instance = go.AddComponent<GameAnalyticsController>();

                gameAnalyticsGO = GameObject.Instantiate(Resources.Load<GameObject>("GameAnalytics/GameAnalytics"));
                gameAnalyticsGO.name = "GameAnalytics";

            }
            return _instance;
        }
    }

    void Start()
    {
        GameAnalyticsSDK.GameAnalytics.Initialize();
        didInitializeGA = true;
    }

    void OnEnable()
    {
        GameAnalyticsSDK.GameAnalytics.OnRemoteConfigsUpdatedEvent += GameAnalytics_OnRemoteConfigsUpdatedEvent;
    }

    void OnDisable()
    {
        GameAnalyticsSDK.GameAnalytics.OnRemoteConfigsUpdatedEvent -= GameAnalytics_OnRemoteConfigsUpdatedEvent;
    }

    /// <summary>
    /// Listeners are notified only when the SDK reports its remote configs as ready; otherwise the
    /// update is dropped silently.
    /// </summary>
    void GameAnalytics_OnRemoteConfigsUpdatedEvent()
    {
        if (GameAnalyticsSDK.GameAnalytics.IsRemoteConfigsReady())
        {
            if (OnRemoteConfigsUpdated != null)
            {
                OnRemoteConfigsUpdated();
            }
        }
    }

    public void LogSegment()
    {

    }


    /// <summary>
    /// Start maps to Start, Finish to Complete, and every other status to Fail. The level number is
    /// zero-padded to four digits, e.g. 7 becomes "Level0007".
    /// </summary>
    public void LogProgression(ProgressionStatus status, int level)
    {
        if (status == ProgressionStatus.Start)
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "Level" + level.ToString("D4"));
        }
        else if (status == ProgressionStatus.Finish)
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Level" + level.ToString("D4"));
        }
        else
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "Level" + level.ToString("D4"));
        }
    }

    public void RewardedAdCallback(Teltavex.AdViewInfo adView)
    {
    }

    public void InterstitialAdCallback(Teltavex.AdViewInfo adView)
    {
    }


}
