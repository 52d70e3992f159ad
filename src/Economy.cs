using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Facebook.Unity;
using System;

#if UNITY_ANDROID
using UnityEngine.Analytics;
#endif


public class Economy : MonoBehaviour
{
	#region INTERFACE
	#region Un-Instantiable
	private static Economy instance;
	#endregion Un-Instantiable

	#region Init

	public static void InitServices()
	{
		if (instance != null)
			instance.InitUserServices();
	}

	private string applicationVersionPPKey = "kAppVersion";
	private string _applicationVersion;

	private string dateOfFirstLaunchPPKey = "kDateOfFirstLaunch";
	private DateTime dateOfFirstLaunch;

	
	private string bonusStartPointsPPKey = "kBonusStartPoints";
	private int bonusStartPoints;



	#endregion Init

	#region General

	private string livesPPKey = "kLives";

	public static bool hasInstance
	{
		get { return (instance != null); }
	}

	private int _lives;

	public static int lives
	{
		get
		{
			if (instance == null)
				return -1;
			else
				return instance._lives;
		}
	}


	private string wildcardsPPKey = "kWildcards";
	private int _wildcards;
	public static int wildcards
	{
		get
		{
			if (instance == null)
				return 0;
			else
				return instance._wildcards;
		}
	}
	#endregion General

	#region Events
	public delegate void LivesChangedEventHandler(int deltaLives);

	public static event LivesChangedEventHandler LivesChangedEvent;

	private static void FireLivesChangedEvent(int deltaLives)
	{
		if (LivesChangedEvent != null)
			LivesChangedEvent(deltaLives);
	}
	#endregion Events

	#region GameDataUpdate

	public static bool gameDataUpdated
	{
		get
		{
			if (instance == null)
				return false;

			if (instance.currentSettings == null || instance.newSettings == null)
				return false;
	
			int compare = instance.currentSettings.date.CompareTo(instance.newSettings.date);
			if (instance.newSettings.levelTimes == null || compare >= 0)
				return false;

			return true;
		}
	}

	public static int totalBonusPoints
	{
		get
		{
			if (!gameDataUpdated)
				return 0;

			int[] pointsArray = bonusPoints;
			if (pointsArray == null)
				return 0;

			int totalBonusPoints = 0;
			for (int i = 0; i < pointsArray.Length; i++)
			{
				totalBonusPoints += pointsArray[i];
			}

			return totalBonusPoints;
		}
	}

	public static int[] bonusPoints
	{
		get
		{
			if (!gameDataUpdated)
				return null;

			if (instance.userLevelData == null)
				return null;

			int[] levelBonusPoints = new int[Globals.levelsCount + 1];

			int partialBonus = 0;

			for (int i=1; i<levelBonusPoints.Length;i++)
			{
				partialBonus = instance.GetNumberOfPointsForTimeI(i, instance.userLevelData[i-1].record, instance.newSettings);

				if (partialBonus > instance.userLevelData[i-1].currentPoints)
					levelBonusPoints[i] = partialBonus - instance.userLevelData[i-1].currentPoints;
			}

			return levelBonusPoints;
		}
	}

	public static int GetBonusPointsForLevel(int levelNumber)
	{
		if (!gameDataUpdated)
			return 0;

		int newPointsForLevel = instance.GetNumberOfPointsForTimeI(levelNumber, instance.userLevelData[levelNumber-1].record, instance.newSettings);

		if (newPointsForLevel > instance.userLevelData[levelNumber-1].currentPoints)
			return newPointsForLevel - instance.userLevelData[levelNumber-1].currentPoints;

		return 0;
	}

	public static void ApplyNewSettings()
	{
		if (instance != null)
		{

			instance.currentSettings.Overwrite(instance.newSettings);
			if (instance.newSettings != null)
			{
				instance.newSettings.DeleteFromPlayerPrefs();
				instance.newSettings = null;
			}
			

			instance.RecalculatePoints();
			instance.adManager.LoadSettings(instance.currentSettings);
			instance.notificationsManager.LoadSettings(instance.currentSettings);
		}

	}
	#endregion GameDataUpdate

	#region CONSOMABIL LIVES

	private static bool AddLives(int livesToAdd)
	{
		if (instance != null)
		{
			bool r = true; //for if you ask functionality 
			instance._lives += livesToAdd;
			if (instance._lives < 0)
			{
				r = false;
				instance._lives = 0;
			}

			if (instance._lives > EconomySettings.maxLives)
				instance._lives = EconomySettings.maxLives;

			FireLivesChangedEvent(livesToAdd);

			return r;
		}

		return true;
	}

	public static bool ConsumeLife()
	{
		if (instance == null)
			return true;
		else
			return instance.ConsumeLifeI();
	}

	#endregion CONSUMABIL LIVES

	#region CONSOMABIL WILDCARDS

	public delegate void WildcardsChangedEventHandler(int deltaWildcards);

	public static event WildcardsChangedEventHandler WildcardsChangedEvent;

	private static void FireWildcardsChangedEvent(int deltaWildcards)
	{
		if (WildcardsChangedEvent != null)
			WildcardsChangedEvent(deltaWildcards);
	}

	private static bool AddWildcards(int wildcardsToAdd)
	{
		if (wildcardsToAdd == 0)
			return false;

		if (instance != null)
		{
			bool r = true; //for if you ask functionality 
			instance._wildcards += wildcardsToAdd;
			if (instance._wildcards < 0)
			{
				r = false;
				instance._wildcards = 0;
			}

			if (instance._wildcards > EconomySettings.maxWildcards)
				instance._wildcards = EconomySettings.maxWildcards;

			FireWildcardsChangedEvent(wildcardsToAdd);

			return r;
		}

		return true;
	}

	public static bool ConsumeWildcard()
	{
		if (instance == null)
			return true;
		else
			return instance.ConsumeWildcardI();
	}

	#endregion CONSOMABIL WILDCARDS

	#region ARENAS UNLOCK

	private string arenasPurchasedPPKey = "kArenasUnlocked";
	private bool _arenasPurchased;
	public static bool arenasPurchased
	{
		get
		{
			if (instance == null)
				return false;

			return instance._arenasPurchased;
		}
	}

	public delegate void ArenasPurchasedEventHandler();

	public static event ArenasPurchasedEventHandler ArenasPurchasedEvent;

	private static void FireArenasPurchasedEvent()
	{
		if (ArenasPurchasedEvent != null)
			ArenasPurchasedEvent();
	}
	#endregion ARENAS UNLOCK

	#region ADS DISABLED

	private string adsDisabledPPKey = "kAdsDisabled";
	private bool _adsDisabled;

	public static bool adsDisabled
	{
		get
		{
			if (instance == null)
				return false;

			return instance._adsDisabled;
		}
	}

	public delegate void AdsDisabledEventHandler();

	public static event AdsDisabledEventHandler AdsDisabledEvent;

	private static void FireAdsDisabledEvent()
	{
		if (AdsDisabledEvent != null)
			AdsDisabledEvent();
	}
	#endregion ADS DISABLED

	#region USER LEVEL DATA

	public class LevelData
	{
		private const char valueSeperator = ';';
		private const char arraySeperator = '|';

		public int id;
		public float record;
		public int currentPoints;
		public int[] attemptsPerPoint;
		public bool visited;


		
		public LevelData()
		{
			attemptsPerPoint = new int[EconomySettings.timesCountForEachLevel + 1];
		}

		public LevelData(int i, float recordInSeconds, int points)
		{
			id = i;
			record = recordInSeconds;
			currentPoints = points;
			
			attemptsPerPoint = new int[EconomySettings.timesCountForEachLevel + 1];
		}

		public LevelData(int i, float recordInSeconds, int points, int[] attempts, bool v = false)
		{
			id = i;
			record = recordInSeconds;
			currentPoints = points;

			attemptsPerPoint = attempts;

			visited = v;
		}

		public LevelData(LevelData ld)
		{
			id = ld.id;
			record = ld.record;
			currentPoints = ld.currentPoints;

			attemptsPerPoint = new int[ld.attemptsPerPoint.Length];
			ld.attemptsPerPoint.CopyTo(attemptsPerPoint, 0);

			visited = ld.visited;
		}

		public override string ToString()
		{
			return string.Format("[LevelData] " + (id+1) + " : " + record + " => " + currentPoints + " visited = " + visited.ToString());
		}

		public string Encode()
		{
			StringBuilder sBuilder = new StringBuilder();

			sBuilder.Append(id.ToString());
			sBuilder.Append(valueSeperator);
			sBuilder.Append(record.ToString(System.Globalization.CultureInfo.InvariantCulture));
			sBuilder.Append(valueSeperator);
			sBuilder.Append(currentPoints.ToString());
			sBuilder.Append(valueSeperator);

			if (attemptsPerPoint != null && attemptsPerPoint.Length > 0)
			{
				for (int i=0;i < attemptsPerPoint.Length-1; i++)
				{
					sBuilder.Append(attemptsPerPoint[i]);
					sBuilder.Append(",");
				}

				sBuilder.Append(attemptsPerPoint[attemptsPerPoint.Length-1]);
				sBuilder.Append(valueSeperator);
			}


			sBuilder.Append(visited.ToString());

			return sBuilder.ToString();
		}

		public void Decode(string encoded)
		{
			if (encoded == null || encoded == string.Empty || encoded == "")
				return;

			string[] vals = encoded.Split(valueSeperator);
			if (vals == null || vals.Length == 0)
				return;

			id = int.Parse(vals[0]);

			if (vals.Length < 2)
				return;

			record = float.Parse(vals[1], System.Globalization.CultureInfo.InvariantCulture);

			if (vals.Length < 3)
				return;

			currentPoints = int.Parse(vals[2]);

			if (vals.Length < 4)
				return ;

			string[] attemptsString = vals[3].Split(',');
			if (attemptsString != null && attemptsString.Length == EconomySettings.timesCountForEachLevel + 1)
			{
				attemptsPerPoint = new int[EconomySettings.timesCountForEachLevel + 1];
				for (int i=0; i<attemptsString.Length; i++)
					attemptsPerPoint[i] = int.Parse(attemptsString[i]);
			}

			if (vals.Length < 5)
				return;

			visited = bool.Parse(vals[4]);

		}

		public LevelData Copy()
		{
			LevelData copy = new LevelData(this);

			return copy;
		}

		public static string Encode(LevelData[] ldArray)
		{
			if (ldArray == null || ldArray.Length == 0)
				return "";

			StringBuilder sBuilder = new StringBuilder();

			for (int i=0; i< ldArray.Length-1; i++)
			{
				sBuilder.Append(ldArray[i].Encode());
				sBuilder.Append(arraySeperator);
			}

			sBuilder.Append(ldArray[ldArray.Length-1].Encode());

			return sBuilder.ToString();
		}

		public static bool Decode(string encoded, out LevelData[] ldArray)
		{
			ldArray = null;

			if (encoded == null || encoded == string.Empty || encoded == "")
				return false;

			string[] vals = encoded.Split(arraySeperator);

			if (vals == null || vals.Length == 0)
				return false;

			ldArray = new LevelData[vals.Length];

			for (int i =0; i<vals.Length; i++)
			{
				ldArray[i] = new LevelData();
				ldArray[i].Decode(vals[i]);
			}

			return true;
		}
	}

	private string economySettingsPPKeyPrefix = "kEcSettings_";


	private string newEconomySettingsPPKeyPrefix = "kEcSettings_new_";



	private string levelDataKeyPrefix = "kLevelData_";
	private LevelData[] userLevelData;

	private string recordAttemptsStartedPPKey = "kRecordAttemptsStarted";

	private int _recordAttemptsStarted;

	private string recordAttemptsAchievedPPKey = "kRecordAttemptsAchieved";

	private int _recordAttemptsAchieved;

	public class TutorialLevelData
	{
		private const char valueSeperator = ';';
		private const char arraySeperator = '|';

		public int id;
		public bool started;
		public bool finished;
		public bool startedVideo;
		public bool finishedVideo;

		public TutorialLevelData()
		{
		}

		public TutorialLevelData(int i, bool s, bool f, bool sv, bool fv)
		{
			id = i;
			started = s;
			finished = f;
			startedVideo = sv;
			finishedVideo = fv;
		}

		public TutorialLevelData(TutorialLevelData tld)
		{
			id = tld.id;
			started = tld.started;
			finished = tld.finished;
			startedVideo = tld.startedVideo;
			finishedVideo = tld.finishedVideo;
		}

		public override string ToString()
		{
			return string.Format("[TutorialLevelData] " + (id + 1) + " : " + finished.ToString());
		}

		public string Encode()
		{
			StringBuilder sBuilder = new StringBuilder();

			sBuilder.Append(id.ToString());
			sBuilder.Append(valueSeperator);
			sBuilder.Append(started.ToString());
			sBuilder.Append(valueSeperator);
			sBuilder.Append(finished.ToString());
			sBuilder.Append(valueSeperator);
			sBuilder.Append(startedVideo.ToString());
			sBuilder.Append(valueSeperator);
			sBuilder.Append(finishedVideo.ToString());

			return sBuilder.ToString();
		}

		public void Decode(string encoded)
		{
			if (encoded == null || encoded == string.Empty || encoded == "")
				return;

			string[] vals = encoded.Split(valueSeperator);
			if (vals == null || vals.Length == 0)
				return;

			id = int.Parse(vals[0]);

			if (vals.Length < 2)
				return;

			started = bool.Parse(vals[1]);

			if (vals.Length < 3)
				return;

			finished = bool.Parse(vals[2]);

			if (vals.Length < 4)
				return;

			startedVideo = bool.Parse(vals[3]);

			if (vals.Length < 5)
				return;

			finishedVideo = bool.Parse(vals[4]);
		}

		public TutorialLevelData Copy()
		{
			TutorialLevelData copy = new TutorialLevelData(this);

			return copy;
		}

		public static string Encode(TutorialLevelData[] tldArray)
		{
			if (tldArray == null || tldArray.Length == 0)
				return "";

			StringBuilder sBuilder = new StringBuilder();

			for (int i = 0; i < tldArray.Length - 1; i++)
			{
				sBuilder.Append(tldArray[i].Encode());
				sBuilder.Append(arraySeperator);
			}

			sBuilder.Append(tldArray[tldArray.Length - 1].Encode());

			return sBuilder.ToString();
		}

		public static bool Decode(string encoded, out TutorialLevelData[] tldArray)
		{
			tldArray = null;

			if (encoded == null || encoded == string.Empty || encoded == "")
				return false;

			string[] vals = encoded.Split(arraySeperator);

			if (vals == null || vals.Length == 0)
				return false;

			tldArray = new TutorialLevelData[vals.Length];

			for (int i = 0; i < tldArray.Length; i++)
			{
				tldArray[i] = new TutorialLevelData();
				tldArray[i].Decode(vals[i]);
			}

			return true;
		}
	}

	private string tutorialLevelDataPPKey = "kTutorialLevelData";
	private TutorialLevelData[] userTutorialLevelData;

	private string totalLivesSpentPPKey = "kTotalLivesSpent";
	private int _totalLivesSpent;

	private string totalLivesPurchasedPPKey = "kTotalLivesPurchased";
	private int _totalLivesPurchased;

	private string totalLivesRewardedPPKey = "kTotalLivesRewarded";
	private int _totalLivesRewarded;


	private string totalWildcardsSpentPPKey = "kTotalWildcardsSpent";
	private int _totalWildcardsSpent;

	private string totalWildcardsPurchasedPPKey = "kTotalWildcardsPurchased";
	private int _totalWildcardsPurchased;

	private string totalWildcardsRewardedPPKey = "kTotalWildcardsRewarded";
	private int _totalWildcardsRewarded;

	private string hasMadeAPurchasePPKey = "kHasMadeAPurchase";
	private bool _hasMadeAPurchase;

	private string livesPackagesPurchasedPPKey = "kLivesPachakgesPurchased";
	private int livesPackagesPurchased;

	private string wildcardsPackagesPurchasedPPKey = "kWildcardsPachakgesPurchased";
	private int wildcardsPackagesPurchased;

	private string newLevelTimesURL = "https://settings.example/gyrospheretrialssettingsupdate";

	//play time

	private string totalPlayTimePPKey = "kTotalPlayTime";
	private int totalPlayTime;

	private string livesRewardedPerPlayTimePPKey = "kLivesRewardedPerPlayTime";
	private int livesRewardedPerPlayTime;

	private string livesSpentPerPlayTimePPKey = "kLivesSpentPerPlayTime";
	private int livesSpentPerPlayTime;



	private string livesSpentPerWildcardPPKey = "kLivesSpentPerWildcard";
	private int _livesSpentPerWildcard;

	public static int totalLivesSpent { get { if (instance == null) return 0; return instance._totalLivesSpent; } }
	public static int totalLivesPurchased { get { if (instance == null) return 0; return instance._totalLivesPurchased; } }
	public static int totalLivesRewarded { get { if (instance == null) return 0; return instance._totalLivesRewarded; } }

	public static int totalWildcardsSpent { get { if (instance == null) return 0; return instance._totalWildcardsSpent; } }
	public static int totalWildcardsPurchased { get { if (instance == null) return 0; return instance._totalWildcardsPurchased; } }
	public static int totalWildcardsRewarded { get { if (instance == null) return 0; return instance._totalWildcardsRewarded; } }

	public static int livesSpentPerWildcard { get { if (instance == null) return 0; return instance._livesSpentPerWildcard; } }

	private static int highestFinishedLevel = 0;

	private string arenasUnlockedAtLevelFinishPPKey = "kArenasUnlockedAtLevelFinish";
	private List<int> arenasUnlockedAtLevelFinish; //for adding wildcards

	private EconomyVariableSettings currentSettings;
	private EconomyVariableSettings newSettings;

	public static float[] GetPointTimesForLevel(int levelNumber)
	{
		if (instance == null || instance.currentSettings == null)
		{
			if (EconomySettings.timesForLevel != null && EconomySettings.timesForLevel.ContainsKey(levelNumber))
				return EconomySettings.timesForLevel[levelNumber];

			return null;
		}
		else
		{
			float[] result = instance.currentSettings.GetTimesForLevel(levelNumber);

			if (result == null)
			{
				if (EconomySettings.timesForLevel != null && EconomySettings.timesForLevel.ContainsKey(levelNumber))
					return EconomySettings.timesForLevel[levelNumber];
			}
			return result;
		}
	}

	public static int GetNumberOfPointsForTime(int levelNumber, float timeInSeconds)
	{
		if (instance != null && instance.currentSettings != null)
			return instance.GetNumberOfPointsForTimeI(levelNumber, timeInSeconds, instance.currentSettings);

		return -1;
	}

	public static int livesForRecord
	{
		get
		{
			if (instance != null)
				return instance.currentSettings.livesForRecord;

			return 0;
		}
	}

	public static bool applicationVersionChanged
	{
		get
		{
			if (instance == null)
				return false;

			return instance._applicationVersionChanged;
		}
	}

	private bool _applicationVersionChanged;


	
	public static void RefreshHighestFinishedLevel()
	{
		highestFinishedLevel = 0;

		if (instance == null)
			return;

		LevelData ld;

		for (int i=1; i<=Globals.levelsCount; i++)
		{
			ld = GetLevelData(i);
			if (ld.record > 0f)
				highestFinishedLevel = i;
		}
	}

	public static LevelData GetLevelData(int levelNumber)
	{
		if (instance != null && instance.userLevelData != null && levelNumber >= 1 && levelNumber <= instance.userLevelData.Length)
			return instance.userLevelData[levelNumber - 1];

		return null;
	}


	public static int totalPoints
	{
		get
		{
			int points = 0;

			if (instance != null)
			{
				points += instance.bonusStartPoints;

				if (instance.userLevelData != null && instance.userLevelData.Length > 0)
				{
					for (int i = 0; i < instance.userLevelData.Length; i++)
					{
						points += instance.userLevelData[i].currentPoints;
					}
				}
			}

			return points;
		}
	}

	private int recordAttemptCount;
	private bool recordAttemptInProgress;
	private float recordAttemptRecord = -1f;


	public static int GetHighestFinishedLevel(bool refresh = false)
	{
		if (refresh)
			RefreshHighestFinishedLevel();

		return highestFinishedLevel;
	}

	public static void Save()
	{
		if (instance != null)
			instance.SaveInfoToPlayerPrefs();
	}

	#endregion USER LEVEL DATA

	#region Special offers

	private static readonly string specialOfferUnlockAll_ShowCanStartTime_PPKey = "kSpecialOfferUnlockAllShowCanStartTime";
	private static readonly string specialOfferUnlockAll_ShowStartedTime_PPKey = "kSpecialOfferUnlockAllShowStartedTime";

	private DateTime specialOfferUnlockAll_ShowCanStartTime;
	private DateTime specialOfferUnlockAll_ShowStartedTime;
	private DateTime specialOfferUnlockAll_ShowFinishTime;

	private static readonly float specialOfferUnlockAllFirstDelay = 24f;
	private static readonly float specialOfferUnlockAllInterval = 24f;
	private static readonly float specialOfferUnlockAllDelay = 72f;

	public static bool CanShowSpecialOfferUnlockAll()
	{
		if (!hasInstance)
			return false;

		bool result = false;

		DateTime now = DateTime.Now;

		instance.specialOfferUnlockAll_ShowCanStartTime = UserPrefs.getDate(specialOfferUnlockAll_ShowCanStartTime_PPKey, now + TimeSpan.FromHours(specialOfferUnlockAllFirstDelay));

		if (!UserPrefs.HasKey(specialOfferUnlockAll_ShowCanStartTime_PPKey))
			UserPrefs.setDate(specialOfferUnlockAll_ShowCanStartTime_PPKey, instance.specialOfferUnlockAll_ShowCanStartTime);

		if (instance.specialOfferUnlockAll_ShowCanStartTime < now)
		{
			//show is allowed to start, check if already started

			instance.specialOfferUnlockAll_ShowStartedTime = UserPrefs.getDate(specialOfferUnlockAll_ShowStartedTime_PPKey, now);

			if (instance.specialOfferUnlockAll_ShowStartedTime < instance.specialOfferUnlockAll_ShowCanStartTime)
			{
				instance.specialOfferUnlockAll_ShowStartedTime = now;
			}

			if (instance.specialOfferUnlockAll_ShowStartedTime == now)
			{
				UserPrefs.setDate(specialOfferUnlockAll_ShowStartedTime_PPKey, instance.specialOfferUnlockAll_ShowStartedTime);
			}

			instance.specialOfferUnlockAll_ShowFinishTime = instance.specialOfferUnlockAll_ShowStartedTime + TimeSpan.FromHours(specialOfferUnlockAllInterval);

			if (instance.specialOfferUnlockAll_ShowFinishTime > now)
			{
				result = true;
			}
			else
			{
				result = false;
				UserPrefs.setDate(specialOfferUnlockAll_ShowCanStartTime_PPKey, instance.specialOfferUnlockAll_ShowFinishTime + TimeSpan.FromHours(specialOfferUnlockAllDelay));
			}
		}

		return result;
	}

	static string formattedTimeString;
	public static string SpecialOfferTimeLeft()
	{
		TimeSpan offerTimeLeft = instance.specialOfferUnlockAll_ShowFinishTime - DateTime.Now;
		formattedTimeString = offerTimeLeft.Hours.ToString("00") + ":" + offerTimeLeft.Minutes.ToString("00") + ":";
		formattedTimeString += Mathf.Floor(offerTimeLeft.Seconds).ToString("00");
		return formattedTimeString;
	}
	#endregion Special offers

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	private void Start()
	{
		Init();
	}

	private void OnDestroy()
	{
		if (instance != this)
			return;

		SaveInfoToPlayerPrefs();

		instance = null;
	}

	private void OnApplicationPause(bool paused)
	{
		if (instance == null)
			return;

		if (paused)
		{
			//saving just in case
			SaveInfoToPlayerPrefs();

			PausePlayTimeTimer();

			if(Game.gameState == GameState.Paused && Game.currentLevelNumber != -1 && Globals.appBackgroundReason == AppBackgroundReason.NONE)
			{
				FromPlayQuitFromApp(Game.currentLevelNumber);
			}
		}
		else
		{
			//after app focus has resumed
			UnityEngine.Debug.Log("!!!App received FOCUS!!!");
			Init();

			if (notificationsManager.CheckForCheating())
			{
				RefreshActiveNotifications();

				if (!IsNotificationReadyAndAvailable(NotificationsManager.NotificationName.DailyReward))
				{
					ScheduleOSNotificationForDailyReward();
				}
			}
		}

		if (adManager != null)
			adManager.HandleApplicationPause(paused);
	}

	private void OnApplicationQuit()
	{
		SaveInfoToPlayerPrefs();
	}

	private EconomyTimer bonusLivesTimer;
	private bool requestRunning;

	private void Init()
	{

		dateAppReceivedFocus = DateTime.UtcNow;
		
		LoadInfoFromPlayerPrefs();

		RequestNewSettings();

		InitPlayTimeTimer();
		InitNotifications();

		RefreshHighestFinishedLevel();

		
		Game.GameStateChangedEvent -= GameStateChanged;
		Game.GameStateChangedEvent += GameStateChanged;

		Game.CheckpointActivatedEvent -= CheckpointReached;
		Game.CheckpointActivatedEvent += CheckpointReached;
	}

	private void InitUserServices()
	{
		CustomAnalytics.Init();

		InitIAP();
		InitSocial();
		TrackingManager.initTracking();
		InitAds();
	}

	private bool ConsumeLifeI()
	{
		bool r = AddLives(-1);

		if (r)
		{
			_totalLivesSpent += 1;

			livesSpentPerPlayTime += 1;

			livesSpentPerCheckPoint += 1;
			_livesSpentPerWildcard += 1;
		}

		return r;

	}

	private bool ConsumeWildcardI()
	{
		bool r = AddWildcards(-1);

		if (r)
		{
			_totalWildcardsSpent += 1;

			CustomAnalytics.LogWildcardUse(Game.currentLevelNumber, lives, _livesSpentPerWildcard);

			_livesSpentPerWildcard = 0;
		}
		return r;

	}

	private void RequestNewSettings()
	{
		if (requestRunning)
			return;

		StartCoroutine(RequestNewSettingsCoroutine());
	}

	private IEnumerator RequestNewSettingsCoroutine()
	{
		requestRunning = true;

		WWW www = new WWW(newLevelTimesURL);

		yield return www;

		if (www.error != null && www.error != "")
		{
			//error downloading new settings
			UnityEngine.Debug.Log("Error getting new settings " + www.error);
		}
		else
		{
			// no error
			if (www.text == null || www.text == "" || www.text == System.String.Empty)
			{
				UnityEngine.Debug.Log("No text found at adress : " + newLevelTimesURL);
			}
			else
			{
				UnityEngine.Debug.Log("Downloaded new settings from : " + newLevelTimesURL);

				bool testResponse = false;

				EconomyVariableSettings downloadedSettings = EconomyVariableSettings.LoadFromJson(newEconomySettingsPPKeyPrefix, www.text, testResponse);

				if (downloadedSettings != null)
				{
					if (newSettings == null)
					{
						newSettings = new EconomyVariableSettings(newEconomySettingsPPKeyPrefix);
					}

					newSettings.Overwrite(downloadedSettings);
					UnityEngine.Debug.Log("Parsed new settings : " + newSettings.date);
				}
				else
				{
					UnityEngine.Debug.Log("Could not parse new settings.");
				}

				yield return true;
			}
		}

		www.Dispose();
		requestRunning = false;
	}

	private void LoadInfoFromPlayerPrefs()
	{
		if (_lives != 0)
			return;

		bonusStartPoints = UserPrefs.getInt(bonusStartPointsPPKey, -1);
		if (bonusStartPoints == -1)
		{
			bonusStartPoints = 0;

			LoadUserTutorialLevelData();

			if (userTutorialLevelData != null && userTutorialLevelData.Length > 0)
			{
				for (int i = 0; i < userTutorialLevelData.Length; i++)
				{
					if (userTutorialLevelData[i].finished)
						bonusStartPoints++;
				}
			}
		}


		_lives = UserPrefs.getInt(livesPPKey, -1);
		if (_lives == -1)
			_lives = EconomySettings.startingLives;

		_wildcards = UserPrefs.getInt(wildcardsPPKey, -1);
		if (_wildcards == -1)
			_wildcards = EconomySettings.startingWildcards;


		dateOfFirstLaunch = UserPrefs.getDate(dateOfFirstLaunchPPKey, DateTime.UtcNow.Date);


		_applicationVersion = UserPrefs.getString(applicationVersionPPKey, "");

		if (_applicationVersion == "")
		{
			_applicationVersion = Globals.applicationVersion;
		}
		else
		{
			if (_applicationVersion != Globals.applicationVersion)
			{
				_applicationVersionChanged = true;
				_applicationVersion = Globals.applicationVersion;
			}
		}

		_arenasPurchased = UserPrefs.getBool(arenasPurchasedPPKey, false);
		_adsDisabled = UserPrefs.getBool(adsDisabledPPKey, false);
		dateOfLastAdShown = UserPrefs.getDate(dateOfLastAdShownPPKey, DateTime.UtcNow);
		playTimeInMinutesAtLastRewardedVideo = UserPrefs.getInt(playTimeInMinutesAtLastRewardedVideoPPKey, 0);

		_totalLivesSpent = UserPrefs.getInt(totalLivesSpentPPKey, 0);
		_totalLivesPurchased = UserPrefs.getInt(totalLivesPurchasedPPKey, 0);
		_totalLivesRewarded = UserPrefs.getInt(totalLivesRewardedPPKey, 0);
		_totalWildcardsSpent = UserPrefs.getInt(totalWildcardsSpentPPKey, 0);
		_totalWildcardsPurchased = UserPrefs.getInt(totalWildcardsPurchasedPPKey, 0);
		_totalWildcardsRewarded = UserPrefs.getInt(totalWildcardsRewardedPPKey, 0);

		_hasMadeAPurchase = UserPrefs.getBool(hasMadeAPurchasePPKey, false);

		livesPackagesPurchased = UserPrefs.getInt(livesPackagesPurchasedPPKey, 0);
		wildcardsPackagesPurchased = UserPrefs.getInt(wildcardsPackagesPurchasedPPKey, 0);

		totalPlayTime = UserPrefs.getInt(totalPlayTimePPKey, 0);
		livesSpentPerPlayTime = UserPrefs.getInt(livesSpentPerPlayTimePPKey, 0);
		livesRewardedPerPlayTime = UserPrefs.getInt(livesRewardedPerPlayTimePPKey, 0);

		_livesSpentPerWildcard = UserPrefs.getInt(livesSpentPerWildcardPPKey, 0);

		_recordAttemptsStarted = UserPrefs.getInt(recordAttemptsStartedPPKey, 0);
		_recordAttemptsAchieved = UserPrefs.getInt(recordAttemptsAchievedPPKey, 0);



		string arenasUnlocked = UserPrefs.getString(arenasUnlockedAtLevelFinishPPKey, "");
		if (arenasUnlocked != "")
		{
			string[] data = arenasUnlocked.Split(',');
			if (data != null && data.Length > 0)
			{
				arenasUnlockedAtLevelFinish = new List<int>();

				foreach (string d in data)
				{
					arenasUnlockedAtLevelFinish.Add(int.Parse(d));
				}
			}


		}

		LoadEconomySettings();

		LoadUserData();
	}

	private void SaveInfoToPlayerPrefs()
	{
		SaveUserData();
		SaveEconomySettings();
		UserPrefs.Save();
	}

	private void LoadUserData()
	{
		LoadUserLevelData_CustomEncoding();

	}

	private void LoadUserLevelData_CustomEncoding()
	{
		if (!LevelData.Decode(UserPrefs.getString(levelDataKeyPrefix, ""), out userLevelData))
		{
			userLevelData = new LevelData[Globals.levelsCount];
			for (int i = 0; i < userLevelData.Length; i++)
			{
				int[] attempts = new int[EconomySettings.timesCountForEachLevel + 1];
				for (int j = 0; j < attempts.Length; j++)
				{
					attempts[j] = -1;
				}

				userLevelData[i] = new LevelData(i, 0f, 0, attempts);
			}
		}
		else
		{
			if (userLevelData.Length < Globals.levelsCount)
			{
				LevelData[] newLDArray = new LevelData[Globals.levelsCount];

				//first copy the previous entries from the outDatedArray
				for (int i = 0; i < userLevelData.Length; i++)
				{
					newLDArray[i] = userLevelData[i];
				}

				//add new values for missing levels
				for (int i = userLevelData.Length; i < newLDArray.Length; i++)
				{
					int[] attempts = new int[EconomySettings.timesCountForEachLevel + 1];
					for (int j = 0; j < attempts.Length; j++)
					{
						attempts[j] = -1;
					}

					newLDArray[i] = new LevelData(i, 0f, 0, attempts);
				}

				//finally put the new array in place of the old array
				userLevelData = newLDArray;

			}
		}


	}

	private void LoadUserTutorialLevelData()
	{
		string encodedResult = UserPrefs.getString(tutorialLevelDataPPKey, "");

		if (encodedResult != null && encodedResult != string.Empty && encodedResult != "")
			TutorialLevelData.Decode(encodedResult, out userTutorialLevelData);
	}

	private void SaveUserData()
	{
		UserPrefs.setInt(bonusStartPointsPPKey, bonusStartPoints);

		UserPrefs.setInt(livesPPKey, _lives);
		UserPrefs.setInt(wildcardsPPKey, _wildcards);
		UserPrefs.setBool(arenasPurchasedPPKey, _arenasPurchased);
		UserPrefs.setBool(adsDisabledPPKey, _adsDisabled);
		UserPrefs.setDate(dateOfLastAdShownPPKey, dateOfLastAdShown);
		UserPrefs.setInt(playTimeInMinutesAtLastRewardedVideoPPKey, playTimeInMinutesAtLastRewardedVideo);

		UserPrefs.setDate(dateOfFirstLaunchPPKey, dateOfFirstLaunch);
		UserPrefs.setString(applicationVersionPPKey, _applicationVersion);

		UserPrefs.setInt(totalLivesSpentPPKey, _totalLivesSpent);
		UserPrefs.setInt(totalLivesPurchasedPPKey, _totalLivesPurchased);
		UserPrefs.setInt(totalLivesRewardedPPKey, _totalLivesRewarded);
		UserPrefs.setInt(totalWildcardsSpentPPKey, _totalWildcardsSpent);
		UserPrefs.setInt(totalWildcardsPurchasedPPKey, _totalWildcardsPurchased);
		UserPrefs.setInt(totalWildcardsRewardedPPKey, _totalWildcardsRewarded);

		UserPrefs.setBool(hasMadeAPurchasePPKey, _hasMadeAPurchase);

		UserPrefs.setInt(livesPackagesPurchasedPPKey, livesPackagesPurchased);
		UserPrefs.setInt(wildcardsPackagesPurchasedPPKey, wildcardsPackagesPurchased);

		if (playTimeTimer != null)
		{
			UserPrefs.setInt(totalPlayTimePPKey, playTimeTimer.GetTotalPlayTime());
			UserPrefs.setInt(livesSpentPerPlayTimePPKey, livesSpentPerPlayTime);
			UserPrefs.setInt(livesRewardedPerPlayTimePPKey, livesRewardedPerPlayTime);
		}
		else
		{
			UserPrefs.setInt(totalPlayTimePPKey, totalPlayTime);
			UserPrefs.setInt(livesSpentPerPlayTimePPKey, livesSpentPerPlayTime);
			UserPrefs.setInt(livesRewardedPerPlayTimePPKey, livesRewardedPerPlayTime);
		}

		UserPrefs.setInt(livesSpentPerWildcardPPKey, _livesSpentPerWildcard);

		if (arenasUnlockedAtLevelFinish != null && arenasUnlockedAtLevelFinish.Count > 0)
		{
			string arenasUnlocked = "";

			for (int i = 0; i < arenasUnlockedAtLevelFinish.Count - 1; i++)
			{
				arenasUnlocked += (arenasUnlockedAtLevelFinish[i] + ",");
			}

			arenasUnlocked += (arenasUnlockedAtLevelFinish[arenasUnlockedAtLevelFinish.Count - 1].ToString());

			UserPrefs.setString(arenasUnlockedAtLevelFinishPPKey, arenasUnlocked);
		}
		else
		{
			UserPrefs.DeleteKey(arenasUnlockedAtLevelFinishPPKey);
		}

		UserPrefs.setInt(recordAttemptsStartedPPKey, _recordAttemptsStarted);
		UserPrefs.setInt(recordAttemptsAchievedPPKey, _recordAttemptsAchieved);
		

		SaveUserData_CustomEncoding();

	}

	private void SaveUserData_CustomEncoding()
	{
		UserPrefs.setString(levelDataKeyPrefix, LevelData.Encode(userLevelData));
	}

	private void LoadEconomySettings()
	{
		currentSettings = new EconomyVariableSettings(economySettingsPPKeyPrefix);
		currentSettings.LoadFromPlayerPrefs(true); //if not found from player prefs, load from resources

		newSettings = new EconomyVariableSettings(newEconomySettingsPPKeyPrefix);
		if (!newSettings.LoadFromPlayerPrefs(false))  //no fall back do resources
			newSettings = null;
	}

	private void SaveEconomySettings()
	{
		if (currentSettings != null)
			currentSettings.SaveToPlayerPrefs();

		if (newSettings != null)
			newSettings.SaveToPlayerPrefs();

	}

	private void RecalculatePoints()
	{
		int calculatedNewPoints = 0;

		for (int i = 0; i < userLevelData.Length; i++)
		{
			calculatedNewPoints = GetNumberOfPointsForTimeI(i + 1, userLevelData[i].record, currentSettings);

			if (calculatedNewPoints > userLevelData[i].currentPoints)
			{
				userLevelData[i].currentPoints = calculatedNewPoints;
			}
		}
	}



	#region Wildcards for Arena Unlock

	public static int GetWildcardsForArenaUnlock()
	{
		if (instance != null)
			return instance.GetWildcardsForArenaUnlockI();

		return 0;
	}

	public static void AddWildcardsForArenaUnlock()
	{
		if (instance != null)
			instance.AddWildcardsForArenaUnlockI();
	}

	private void AddWildcardsForArenaUnlockI()
	{
		if (arenasUnlockedAtLevelFinish != null)
		{
			UnityEngine.Debug.Log("adding wildcards for unlocking arenas :" + arenasUnlockedAtLevelFinish.Count);

			_totalWildcardsRewarded += EconomySettings.wildcardsForArenaUnlock * arenasUnlockedAtLevelFinish.Count;
			AddWildcards(EconomySettings.wildcardsForArenaUnlock * arenasUnlockedAtLevelFinish.Count);

			arenasUnlockedAtLevelFinish.Clear();
			arenasUnlockedAtLevelFinish = null;

			//save will be called down the line all on the same frame. after calls to level finish, restart hud anim, etc

		}
	}

	private int GetWildcardsForArenaUnlockI()
	{
		int wildcards = 0;

		if (arenasUnlockedAtLevelFinish != null)
		{
			wildcards += (EconomySettings.wildcardsForArenaUnlock * arenasUnlockedAtLevelFinish.Count);
		}

		return wildcards;

	}

	#endregion Wildcards for Arena Unlock

	#region Reset

	public void Reset()
	{
		//no pp reset
		//no level data reset
		//no lives reset
	}

	#endregion Reset

	#region MODULES

	#region IAP

	private IAPManager iapManager;

	private void InitIAP()
	{
		if (iapManager != null)
			return;

		iapManager = new IAPManager();

		iapManager.PurchaseSuccessEvent += IAPSuccess;
		iapManager.PurchaseFailedEvent += IAPFailed;
		iapManager.RestorePurchaseFinishedEvent += RestoreFinished;
		iapManager.ProductListReceivedEvent += ProductListReceived;
	}

	public static bool CanPurchase(IAPManager.ProductIdsInternal productId)
	{
		if (instance != null && instance.iapManager != null)
		{
			switch (productId)
			{
				case IAPManager.ProductIdsInternal.LivesPack1:
				case IAPManager.ProductIdsInternal.LivesPack2:
				case IAPManager.ProductIdsInternal.LivesPack3:

					int livesQuantity = instance.iapManager.GetQuantityForProductId(productId);
					if (lives + livesQuantity > EconomySettings.maxLives)
						return false;

					break;

				case IAPManager.ProductIdsInternal.WildcardsPack1:
				case IAPManager.ProductIdsInternal.WildcardsPack2:
				case IAPManager.ProductIdsInternal.WildcardsPack3:

					int wildcardsQuantity = instance.iapManager.GetQuantityForProductId(productId);
					if (wildcards + wildcardsQuantity > EconomySettings.maxWildcards)
						return false;

					break;

				case IAPManager.ProductIdsInternal.RemoveAds:

					if (instance._adsDisabled)
						return false;

					break;

				case IAPManager.ProductIdsInternal.Unlock:

					if (instance._arenasPurchased)
						return false;

					break;
			}

			return instance.iapManager.CanPurchase(productId);
		}

		return false;
	}

	public static bool hasMadeAPurchase
	{
		get
		{
			if (instance == null)
				return false;

			return instance._hasMadeAPurchase;
		}
	}

	public static string GetFormattedPriceForProduct(IAPManager.ProductIdsInternal productId)
	{
		return IAPManager.GetLocalizedPrice(productId);
	}

	public static float GetPriceForProduct(IAPManager.ProductIdsInternal productId)
	{
		return (float)IAPManager.GetLocalizedPriceDecimal(productId);
	}

	public static int GetQuantityForProduct(IAPManager.ProductIdsInternal productId)
	{
		if (instance != null && instance.iapManager != null)
			return instance.iapManager.GetQuantityForProductId(productId);

		return -1;
	}

	public static void PurchaseProduct(IAPManager.ProductIdsInternal productId)
	{
		if (instance != null && CanPurchase(productId))
			instance.PurchaseProductI(productId);
	}

	public static void RestorePurchases()
	{
		if (instance != null && instance.iapManager != null)
			instance.iapManager.RestorePurchases();
	}

	private void PurchaseProductI(IAPManager.ProductIdsInternal productId)
	{
		if (iapManager == null)
			return;

		TrackingManager.SendPurchaseStarted(CustomAnalytics.ProductIdToProductString(productId), productId.ToString(), IAPManager.GetLocalizedPriceDecimal(productId), IAPManager.GetPriceCurrency(productId));

		iapManager.Purchase(productId);
	}

	private void IAPSuccess(IAPManager.ProductIdsInternal productId, bool isNewPurchase)
	{
		int livesPurchased = 0;
		int wildcardsPurchased = 0;

		switch (productId)
		{
			case IAPManager.ProductIdsInternal.LivesPack1:
			case IAPManager.ProductIdsInternal.LivesPack2:
			case IAPManager.ProductIdsInternal.LivesPack3:

				livesPurchased = iapManager.GetQuantityForProductId(productId);

				AddLives(livesPurchased);
				_totalLivesPurchased += livesPurchased;
				livesPackagesPurchased++;

				break;

			case IAPManager.ProductIdsInternal.WildcardsPack1:
			case IAPManager.ProductIdsInternal.WildcardsPack2:
			case IAPManager.ProductIdsInternal.WildcardsPack3:

				wildcardsPurchased = iapManager.GetQuantityForProductId(productId);

				AddWildcards(wildcardsPurchased);
				_totalWildcardsPurchased += wildcardsPurchased;
				wildcardsPackagesPurchased++;

				break;

			case IAPManager.ProductIdsInternal.RemoveAds:

				if (_adsDisabled == false)
				{
					_adsDisabled = true;

					AddLives(EconomySettings.livesBonusForRemoveAdPurchase);
					_totalLivesPurchased += EconomySettings.livesBonusForRemoveAdPurchase;

					AddWildcards(EconomySettings.wildcardsBonusForRemoveAdPurchase);
					_totalWildcardsPurchased += EconomySettings.wildcardsBonusForRemoveAdPurchase;

					FireAdsDisabledEvent();

				}
				else
				{
					//player already has ads disabled, should be restorepurchase
				}

				break;

			case IAPManager.ProductIdsInternal.Unlock:
			case IAPManager.ProductIdsInternal.UnlockSpecial:

				if (_arenasPurchased == false)
				{
					_arenasPurchased = true;

					if (IAPManager.DoesPurchaseRemoveAds(productId))
						_adsDisabled = true;

					AddLives(EconomySettings.livesBonusForUnlockPurchase);
					_totalLivesPurchased += EconomySettings.livesBonusForUnlockPurchase;

					AddWildcards(EconomySettings.wildcardsBonusForUnlockPurchase);
					_totalWildcardsPurchased += EconomySettings.wildcardsBonusForUnlockPurchase;

					FireArenasPurchasedEvent();
				}
				else
				{
					//player already has arenas unlocked, should be restorepurchase
				}

				break;
			case IAPManager.ProductIdsInternal.UnlockSpecialDiscount:

				if (_arenasPurchased == false)
				{
					_arenasPurchased = true;

					if (IAPManager.DoesPurchaseRemoveAds(productId))
						_adsDisabled = true;

					FireArenasPurchasedEvent();
				}
				else
				{
					//player already has arenas unlocked, should be restorepurchase
				}

				break;

			case IAPManager.ProductIdsInternal.UnlockAndRemoveAds:

				if (_arenasPurchased == false)
				{
					_arenasPurchased = true;

					if (IAPManager.DoesPurchaseRemoveAds(productId))
						_adsDisabled = true;

					AddLives(EconomySettings.livesBonusForUnlockAndRemovePurchase);
					_totalLivesPurchased += EconomySettings.livesBonusForUnlockAndRemovePurchase;

					AddWildcards(EconomySettings.wildcardsBonusForUnlockAndRemovePurchase);
					_totalWildcardsPurchased += EconomySettings.wildcardsBonusForUnlockAndRemovePurchase;

					FireArenasPurchasedEvent();
				}
				else
				{
					//player already has arenas unlocked, should be restorepurchase
				}

				break;
		}

		_hasMadeAPurchase = true;

		if (Debug.isDebugBuild)
			Debug.Log("Crash Producing String pType:" + productId.ToString());

		if (Debug.isDebugBuild)
			Debug.Log("Crash Producing String playtTime:" + playTimeTimer.GetLastTimeTrigger());

		//purchase event last just in case what remains from it doesn't go well
		if (isNewPurchase)
		{
			TrackingManager.SendPurchaseCompleted(CustomAnalytics.ProductIdToProductString(productId), productId.ToString(), IAPManager.GetLocalizedPriceDecimal(productId), IAPManager.GetPriceCurrency(productId));

			CustomAnalytics.LogPurchaseFinished(productId);

			CustomAnalytics.LogIAPByPlayTime(productId, playTimeTimer.GetLastTimeTrigger());
		}

		SaveInfoToPlayerPrefs();

		FirePurchaseFinishedEvent(true);
	}


	private void IAPFailed()
	{
		FirePurchaseFinishedEvent(false);
	}

	private void RestoreFinished(bool success)
	{
		SaveInfoToPlayerPrefs();

		FireRestorePurchasesFinishedEvent(success);
	}

	private void ProductListReceived()
	{
	}

	#region Events
	public delegate void PurchaseFinishedEventHandler(bool success);

	public static event PurchaseFinishedEventHandler PurchaseFinishedEvent;

	private static void FirePurchaseFinishedEvent(bool success)
	{
		if (PurchaseFinishedEvent != null)
			PurchaseFinishedEvent(success);
	}

	public delegate void RestorePurchasesFinishedEventHandler(bool success);

	public static event RestorePurchasesFinishedEventHandler RestorePurchasesFinishedEvent;

	private static void FireRestorePurchasesFinishedEvent(bool success)
	{
		if (RestorePurchasesFinishedEvent != null)
			RestorePurchasesFinishedEvent(success);
	}
	#endregion Events

	#endregion IAP

	#region SOCIAL

	private SocialManager socialManager;

	public static bool isFacebookAvailable
	{
		get
		{
			return instance != null && instance.socialManager != null && instance.socialManager.canUseFB;
		}
	}

	public static bool isTwitterAvailable
	{
		get
		{
			return instance != null && instance.socialManager != null && instance.socialManager.canUseTwitter;
		}
	}

	private void InitSocial()
	{
		if (socialManager != null)
			return;

		socialManager = new SocialManager();

		socialManager.ShareResultEvent += SharingResult;
	}

	private bool rewardOnSuccess;

	public static void Share(SocialManager.SharePlatform platform, bool withReward, string imagePath = "")
	{
		if (instance == null)
			return;

		if (withReward)
		{
			switch (platform)
			{
				case SocialManager.SharePlatform.Facebook:
					if (isFacebookAvailable)
						instance.ShareI(SocialManager.SharePlatform.Facebook, withReward, "");
					break;

				case SocialManager.SharePlatform.Twitter:
					if (isTwitterAvailable)
						instance.ShareI(SocialManager.SharePlatform.Twitter, withReward, "");
					break;

				default:
					instance.ShareI(platform, withReward, "");
					break;
			}
		}
		else
		{
			instance.ShareI(platform, withReward, ShareScreenshot.screenshotImagePath);
		}
	}

	private void ShareI(SocialManager.SharePlatform platform, bool withReward, string imagePath = "")
	{
		if (socialManager == null)
			return;

		rewardOnSuccess = withReward;

		socialManager.Share(platform, withReward, imagePath);
	}

	private void SharingResult(SocialManager.SharePlatform platform, bool success)
	{
		UnityEngine.Debug.Log(platform + " Sharing result " + success + " with reward = " + rewardOnSuccess);

		rewardOnSuccess = false;

		FireSharingFinishedEvent(success);
	}


	#region Events
	public delegate void SharingFinishedEventHandler(bool success);

	public static event SharingFinishedEventHandler SharingFinishedEvent;

	private static void FireSharingFinishedEvent(bool succes)
	{
		if (SharingFinishedEvent != null)
			SharingFinishedEvent(succes);
	}

	#endregion Events

	#endregion SOCIAL

	#region NOTIFICATIONS

	private NotificationsManager notificationsManager;

	private void InitNotifications()
	{
		if (notificationsManager == null)
		{
			notificationsManager = new NotificationsManager();
			notificationsManager.LoadSettings(currentSettings);
			notificationsManager.CheckForCheating();
			RefreshActiveNotifications();
		}
	}

	public static bool IsNotificationReadyAndAvailable(NotificationsManager.NotificationName notificationName)
	{
		return instance != null && instance.notificationsManager.IsReadyAndAvailable(notificationName);
	}

	public static string TimeUntilActive(NotificationsManager.NotificationName notificationName)
	{
		return instance.notificationsManager.TimeUntilActive(notificationName);
	}

	public static void CompleteNotification(NotificationsManager.NotificationName notificationName)
	{
		if (instance != null)
		{
			int reward = GetNotificationReward(notificationName);

			AddLives(reward);
			instance._totalLivesRewarded += reward;
			instance.livesRewardedPerPlayTime += reward;

			instance.notificationsManager.Complete(notificationName);

			instance.SaveInfoToPlayerPrefs();
		}
	}

	public static void ResetOSNotificationBadgeIcon()
	{
	}

	public static void ScheduleOSNotificationForDailyReward()
	{
	}

	public static void DismissNotification(NotificationsManager.NotificationName notificationName)
	{
		if (instance != null)
			instance.notificationsManager.Dismiss(notificationName);
	}

	public static int GetNotificationRemainingSeconds(NotificationsManager.NotificationName notificationName)
	{
		if (instance != null)
			return instance.notificationsManager.GetRemainingSeconds(notificationName);

		return -1;
	}

	public delegate void NotificationsEventHandler();

	public static event NotificationsEventHandler ActiveNotificationsChangedEvent;

	public static void FireActiveNotificationsChangedEvent()
	{
		if (ActiveNotificationsChangedEvent != null)
			ActiveNotificationsChangedEvent();
	}

	public static bool RefreshActiveNotifications()
	{
		bool changed = false;

		if (instance != null)
		{
			changed = instance.notificationsManager.RefreshActiveNotifications();

			if (changed)
				FireActiveNotificationsChangedEvent();
		}

		return changed;
	}

	public static int GetActiveNotificationsCount()
	{
		if (instance != null)
			return instance.notificationsManager.GetActiveNotificationsCount();

		return 0;
	}

	public static List<NotificationsManager.NotificationName> GetActiveNotifications()
	{
		if (instance != null)
			return instance.notificationsManager.activeNotifications;

		return null;
	}

	public static int GetNotificationReward(NotificationsManager.NotificationName notificationName)
	{
		if (instance != null)
			return instance.notificationsManager.GetReward(notificationName);

		return 0;
	}

	#endregion NOTIFICATIONS

	#region ADS

	private Teltavex.AdManager adManager;

	private string dateOfLastAdShownPPKey = "kdateOfLastAdShown";
	private DateTime dateOfLastAdShown;
	private DateTime dateAppReceivedFocus;

	private string playTimeInMinutesAtLastRewardedVideoPPKey = "kPlayTimeAtLastRewardedVideo";


	public static Teltavex.AdManager GetAdManager()
	{
		if (instance != null)
		{
			return instance.adManager;
		}

		return null;
	}

	private void InitAds()
	{
		if (adManager != null)
			return;

		adManager = new Teltavex.AdManager();

		adManager.LoadSettings(currentSettings);

		adManager.RewardedVideoFinishedEvent += FinishedWatchingRewardedVideo;
		adManager.RewardedVideoComplete += DidCompleteRewardedVideo;
		adManager.AdShowEvent += ShowedAd;
		adManager.FinishedWatchingAdEvent += FinishedWatchingAd;
		adManager.InterstitialAdClickEvent += InterstitialAdClicked;
		adManager.RewardedAdClickEvent += RewardedAdClicked;
	}

	public static bool CanShowAd(Teltavex.AdManager.AdLocationName adLocation)
	{
		return !adsDisabled && instance.adManager.CanShowAd(adLocation);
	}

	public static void ShowAd(Teltavex.AdManager.AdLocationName adLocation)
	{
		if (!CanShowAd(adLocation))
			return;

		instance.adManager.ShowAd(adLocation);
	}

	public static bool isRewardedAdAvailable(Teltavex.AdManager.AdLocationName adLocation)
	{
		return instance != null && instance.adManager != null && instance.adManager.IsRewardedAdLoaded();
	}

	public static void ShowRewardedAd(Teltavex.AdManager.AdLocationName adLocation)
	{
		if (isRewardedAdAvailable(adLocation) && instance != null && instance.adManager != null)
		{
			instance.adManager.ShowRewardedAd(adLocation);

			int playTimeInMinutes = instance.playTimeTimer.GetTotalPlayTimeInMinutes();
			instance.playTimeInMinutesAtLastRewardedVideo = playTimeInMinutes;
		}
	}

	#region Events

	public delegate void FinishedWatchingAdEventHandler();

	public static event FinishedWatchingAdEventHandler FinishedWatchingAdEvent;

	private static void FireFinishedWatchingAdEvent()
	{
		if (FinishedWatchingAdEvent != null)
			FinishedWatchingAdEvent();
	}

	public delegate void FinishedWatchingRewardedAdEventHandler();

	public static event FinishedWatchingRewardedAdEventHandler FinishedWatchingRewardedAdEvent;

	private static void FireFinishedWatchingRewardedAdEvent()
	{
		if (FinishedWatchingRewardedAdEvent != null)
			FinishedWatchingRewardedAdEvent();
	}

	public delegate void CompleteWatchingRewardedAdEventHandler();

	public static event CompleteWatchingRewardedAdEventHandler CompleteWatchingRewardedAdEvent;

	private static void FireCompleteWatchingRewardedAdEventHandler()
	{
		if (CompleteWatchingRewardedAdEvent != null)
			CompleteWatchingRewardedAdEvent();
	}

	#endregion Events

	#region Event Handlers

	private void FinishedWatchingRewardedVideo(Teltavex.AdViewInfo adViewInfo)
	{
		FireFinishedWatchingRewardedAdEvent();

		if (adViewInfo.adDidShow)
		{
			TrackingManager.sendAdView(adViewInfo);
		}
	}

	private void DidCompleteRewardedVideo(Teltavex.AdViewInfo adViewInfo)
	{
		dateOfLastAdShown = DateTime.UtcNow;

		FireCompleteWatchingRewardedAdEventHandler();
	}

	private void FinishedWatchingAd(Teltavex.AdViewInfo adViewInfo)
	{
		dateOfLastAdShown = DateTime.UtcNow;

		FireFinishedWatchingAdEvent();

		if (adViewInfo.adDidShow)
		{
			TrackingManager.sendAdView(adViewInfo);
		}
	}

	private void InterstitialAdClicked(Teltavex.AdViewInfo adViewInfo)
	{
		TrackingManager.sendAdClick(adViewInfo);
	}

	private void RewardedAdClicked(Teltavex.AdViewInfo adViewInfo)
	{
		TrackingManager.sendAdClick(adViewInfo);
	}

	private void ShowedAd(Teltavex.AdViewInfo adViewInfo)
	{
		//no analytics for now
	}

	#endregion Event Handlers

	#endregion ADS

	#endregion MODULES

	#region PLAY TIME TIMER

	private bool levelStarted;

	private int playTimeInMinutesAtLastRewardedVideo;

	public static int GetTotalPlayTime()
	{
		if (instance != null)
		{
			if (instance.playTimeTimer != null)
				return instance.playTimeTimer.GetTotalPlayTime();
			else
				Debug.Log("PlayTimeTimer NOT FOUND !!!");
		}

		return 0;
	}

	private EconomyPlayTimeTimer playTimeTimer;

	private void InitPlayTimeTimer()
	{
		Debug.Log("init play timer");
		if (playTimeTimer == null)
		{
			playTimeTimer = gameObject.AddComponent<EconomyPlayTimeTimer>();
			playTimeTimer.Init(totalPlayTime);
			playTimeTimer.PlayTimeTriggerEvent += PlayTimeChanged;
			playTimeTimer.StartTimer();
		}
		else
		{
			StartPlayTimeTimer();
		}
	}

	private void StartPlayTimeTimer()
	{
		if (playTimeTimer != null)
		{
			playTimeTimer.StartTimer();
		}
	}

	private void PausePlayTimeTimer()
	{
		if (playTimeTimer != null)
		{
			playTimeTimer.PauseTimer();
		}
	}

	private void PlayTimeChanged(string newPlayTimeString)
	{
		int daysSinceFirstLaunch;

		//compute days
		DateTime currentDate = DateTime.UtcNow;
		currentDate = currentDate.Date;
		daysSinceFirstLaunch = Mathf.RoundToInt((float)(currentDate.Subtract(dateOfFirstLaunch)).TotalDays);


		CustomAnalytics.LogPlayTimeTrigger(newPlayTimeString, livesRewardedPerPlayTime, livesSpentPerPlayTime, totalLivesRewarded, totalLivesSpent, livesPackagesPurchased, wildcardsPackagesPurchased, _adsDisabled, _arenasPurchased, totalPoints, daysSinceFirstLaunch);
		
		livesSpentPerPlayTime = 0;
		livesRewardedPerPlayTime = 0;
	}
	#endregion PLAY TIME TIMER

	#region ANALYTICS

	private int lastCheckPoint = -1;

	private int currentCheckPoint;

	private int livesSpentPerCheckPoint;

	private void CheckpointReached(int checkPointNumber) //non json event
	{
		if (checkPointNumber == -1)
			UnityEngine.Debug.Log("WTF!!! REACHED CHECKPOINT -1:  lastCheckPoint=" + lastCheckPoint + " currentCheckPoint=" + currentCheckPoint);

		if (Game.gameState != GameState.Playing && Game.gameState != GameState.Finished)
			return;

		if (currentCheckPoint == checkPointNumber)
			return;

		lastCheckPoint = currentCheckPoint;
		currentCheckPoint = checkPointNumber;

		if (Game.currentGameMode != GameMode.NormalWildcard)
			CustomAnalytics.LogLivesSpentBetweenCheckpoints(Game.currentLevelNumber, lastCheckPoint, currentCheckPoint, livesSpentPerCheckPoint);

		livesSpentPerCheckPoint = 0;
	}

	#region Events



	private void GameStateChanged()
	{
		GameState lastGameState = Game.gameStatePrevious;
		GameState newGameState = Game.gameState;


		if (Game.currentGameMode == GameMode.Normal && newGameState == GameState.Playing)
		{
			if (lastGameState == GameState.ReadyToContinue || lastGameState == GameState.ReadyToStart)
			{
				//Release means button from start up game and give feedback
				ConsumeLife();
			}

		}

		if (lastGameState == GameState.SpawningForRestart && newGameState == GameState.ReadyToStart)
		{
			GeneralLevelRestarted();
		}

		if (newGameState == GameState.LevelLoading)
		{
			GeneralLevelInit();
			return;
		}

		int levelNumber = Game.currentLevelNumber;
		int ldIndex = levelNumber - 1;

		if (levelNumber == -1)
		{
			Log("ERROR : invalid level number!");
			return;
		}

		if (Game.currentGameMode == GameMode.Normal || Game.currentGameMode == GameMode.NormalWildcard)
		{
			if (ldIndex < 0 || ldIndex >= userLevelData.Length)
			{
				Log("level id not found in levels array");
				return;
			}
		}

		if (newGameState == GameState.ReadyToStart)
		{
			GeneralLevelEntered(levelNumber);
		}
		else if (lastGameState == GameState.ReadyToStart && newGameState == GameState.Playing)
		{
			GeneralLevelStarted(levelNumber);
		}
		else if (lastGameState == GameState.Playing && newGameState == GameState.Finished)
		{
			GeneralLevelFinished(levelNumber);
		}

		else if ((lastGameState == GameState.Paused && newGameState == GameState.NoGame) || (lastGameState == GameState.ReadyToContinue && newGameState == GameState.NoGame))
		{
			if (Game.currentGameMode == GameMode.Normal || Game.currentGameMode == GameMode.NormalWildcard)
			{
				FromPlayQuitToMenu(levelNumber);
			}
		}

	}
	#endregion Events

	#region GENERAL EVENT HANDLERS

	private void GeneralLevelInit()
	{
		ResetRecordAttemptData();
	}

	private void GeneralLevelEntered(int levelNumber)
	{
		//first has to be the game mode
		switch (Game.currentGameMode)
		{
			case GameMode.Normal:
			case GameMode.NormalWildcard:
				LevelEntered(levelNumber);
				break;
		}
	}

	private void GeneralLevelStarted(int levelNumber)
	{
		//first has to be the game mode
		switch (Game.currentGameMode)
		{
			case GameMode.Normal:
			case GameMode.NormalWildcard:
				LevelStarted(levelNumber);
				break;
		}
	}

	private void GeneralLevelFinished(int levelNumber)
	{
		//first has to be the game mode
		switch (Game.currentGameMode)
		{
			case GameMode.Normal:
			case GameMode.NormalWildcard:
				LevelFinished(levelNumber);
				break;
		}
	}

	private void GeneralLevelRestarted()
	{
		//first has to be the game mode
		switch (Game.currentGameMode)
		{
			case GameMode.Normal:
			case GameMode.NormalWildcard:
				LevelRestarted();
				break;
		}
	}


	//events for no json log
	private void LevelEntered(int levelNumber) //not stacking on restart
	{
		LogFirstLevelEntry(levelNumber);

	}

	private void LevelStarted(int levelNumber) //stack on restart aswell 
	{
		lastCheckPoint = -1;
		currentCheckPoint = 0;

		IncreaseAttempts(levelNumber);

		CheckRecordAttemptStart(levelNumber);

		if (Game.currentGameMode != GameMode.NormalWildcard)
			CustomAnalytics.LogLivesSpentBetweenCheckpoints(levelNumber, 0, 0, livesSpentPerCheckPoint);

		levelStarted = true;
	}

	private void LevelFinished(int levelNumber)
	{
		int ldIndex = levelNumber - 1;

		float levelTime = Game.levelTime;

		CustomAnalytics.LogFinishTime(levelNumber, levelTime);
		TrackingManager.sendLevelComplete("Level " + levelNumber.ToString("D3"), Mathf.RoundToInt(levelTime));

		CheckpointReached(99);

		CheckRecordAttemptFinish(levelNumber);

		livesSpentPerCheckPoint = 0;


		int pointsForCurrentLevel = instance.GetNumberOfPointsForTimeI(levelNumber, levelTime, currentSettings);

		if (pointsForCurrentLevel == -1)
		{
			UnityEngine.Debug.Log("Could not get points for level " + levelNumber);
			return;
		}

		int previousTotalPoints = totalPoints;
		if (userLevelData[ldIndex].record == 0f)
		{
			//first attempt - means record time is actually the first finish time after entering the level
			userLevelData[ldIndex].record = levelTime;
			userLevelData[ldIndex].currentPoints = pointsForCurrentLevel;

			int attemptsBackup = userLevelData[ldIndex].attemptsPerPoint[0];
			userLevelData[ldIndex].attemptsPerPoint[0] = -1;

			for (int i = 0; i < pointsForCurrentLevel; i++)
			{
				if (userLevelData[ldIndex].attemptsPerPoint[i] == -1)
				{
					CustomAnalytics.LogPointsEarnedByAttempts(levelNumber, i, 0);
					userLevelData[ldIndex].attemptsPerPoint[i] = 0;
				}
			}

			CustomAnalytics.LogPointsEarnedByAttempts(levelNumber, pointsForCurrentLevel, attemptsBackup);

			userLevelData[ldIndex].attemptsPerPoint[pointsForCurrentLevel] = attemptsBackup;
		}
		else if (levelTime < userLevelData[ldIndex].record)
		{
			if (userLevelData[ldIndex].currentPoints == EconomySettings.maxPointsForLevel) //pefect level previously, and new time
			{
				_totalLivesRewarded += currentSettings.livesForRecord;
				livesRewardedPerPlayTime += currentSettings.livesForRecord;
				AddLives(currentSettings.livesForRecord);
			}
			userLevelData[ldIndex].record = levelTime;

			if (pointsForCurrentLevel > userLevelData[ldIndex].currentPoints)
			{
				//find current - the last point already stored

				int attemptsBackup = -1;
				for (int i = userLevelData[ldIndex].attemptsPerPoint.Length - 1; i >= 0; i--)
				{
					if (userLevelData[ldIndex].attemptsPerPoint[i] != -1)
					{
						attemptsBackup = userLevelData[ldIndex].attemptsPerPoint[i];
						userLevelData[ldIndex].attemptsPerPoint[i] = -1;
						break;
					}
				}

				if (attemptsBackup != -1)
				{

					for (int i = 0; i < pointsForCurrentLevel; i++)
					{
						if (userLevelData[ldIndex].attemptsPerPoint[i] == -1)
						{
							CustomAnalytics.LogPointsEarnedByAttempts(levelNumber, i, 0);
							userLevelData[ldIndex].attemptsPerPoint[i] = 0;
						}
					}

					CustomAnalytics.LogPointsEarnedByAttempts(levelNumber, pointsForCurrentLevel, attemptsBackup);

					userLevelData[ldIndex].attemptsPerPoint[pointsForCurrentLevel] = attemptsBackup;
				}

				userLevelData[ldIndex].currentPoints = pointsForCurrentLevel;
			}
		}
		//worst time, ignore

		//wildcards for unlock arena
		if (!arenasPurchased)
		{
			arenasUnlockedAtLevelFinish = new List<int>();

			int currentTotalPoints = totalPoints;
			for (int i = 1; i <= Globals.arenaCount; i++)
			{
				int arenaUnlockPoints = EconomySettings.GetUnlockPointsForArena(i);

				if (previousTotalPoints < arenaUnlockPoints && currentTotalPoints >= arenaUnlockPoints)
				{
					UnityEngine.Debug.Log("need to add wildcards for arena " + i);
					arenasUnlockedAtLevelFinish.Add(i);
				}

			}
		}

		levelStarted = false;

	}

	private void LevelRestarted()
	{
		livesSpentPerCheckPoint = 0;
	}

	private void FromPlayQuitToMenu(int levelNumber)
	{

		if (levelStarted && Game.currentGameMode != GameMode.NormalWildcard)
			CustomAnalytics.LogLivesSpentCheckpointToExit(levelNumber, currentCheckPoint, livesSpentPerCheckPoint);

		livesSpentPerCheckPoint = 0;

		levelStarted = false;

	}

	private void FromPlayQuitFromApp(int levelNumber)
	{
		if (levelStarted && Game.currentGameMode != GameMode.NormalWildcard)
			CustomAnalytics.LogLivesSpentCheckpointToExit(levelNumber, currentCheckPoint, livesSpentPerCheckPoint);

		livesSpentPerCheckPoint = 0;
	}

	#endregion GENERAL EVENT HANDLERS
	#endregion ANALYTICS

	#region LEVEL LOGGING

	private void LogFirstLevelEntry(int levelNumber)
	{
		int levelIndex = levelNumber - 1;
		if (!userLevelData[levelIndex].visited)
		{
			CustomAnalytics.LogFirstLevelPlay(levelIndex + 1);
			userLevelData[levelIndex].visited = true;
		}
	}

	private void IncreaseAttempts(int levelNumber)
	{
		int ldIndex = levelNumber - 1;

		int currentPoints = userLevelData[ldIndex].currentPoints;
		if (currentPoints == EconomySettings.maxPointsForLevel)
		{
			//allready performed level, this function is for wild cards, don't count wildcards for max points level
			return;
		}

		if (userLevelData[ldIndex].record == 0f)
		{
			//first attempt
			if (userLevelData[ldIndex].attemptsPerPoint[0] == -1)
			{
				//first attempt of the attempt for this level
				userLevelData[ldIndex].attemptsPerPoint[0] = 1;
			}
			else
			{
				//increase existing attempts
				userLevelData[ldIndex].attemptsPerPoint[0]++;
			}
		}
		else
		{
			//not first attempt, but never passed this level (wildcard usage)
			if (userLevelData[ldIndex].attemptsPerPoint[currentPoints + 1] == -1)
			{
				//first attempt of the attempt for this level
				userLevelData[ldIndex].attemptsPerPoint[currentPoints + 1] = 1;
			}
			else
			{
				//increase existing attempts
				userLevelData[ldIndex].attemptsPerPoint[currentPoints + 1]++;
			}
		}
	}


	#endregion LEVEL LOGGING

	#region RECORD ATTEMPT LOGGING

	private void ResetRecordAttemptData()
	{
		recordAttemptRecord = -1f;
		recordAttemptCount = 0;
		recordAttemptInProgress = false;
	}

	private void CheckRecordAttemptStart(int levelNumber)
	{
		int ldIndex = levelNumber - 1;
		if (userLevelData[ldIndex].currentPoints < EconomySettings.maxPointsForLevel)
			return;

		if (recordAttemptInProgress == false)
		{
			//no record attempt in progress
			recordAttemptInProgress = true;
			recordAttemptRecord = userLevelData[ldIndex].record;

			_recordAttemptsStarted++;

			//log start data
			CustomAnalytics.LogRecordAttemptStarted(levelNumber, lives, _recordAttemptsStarted);
		}

		recordAttemptCount++;
	}

	private void CheckRecordAttemptFinish(int levelNumber)
	{
		if (recordAttemptInProgress && Game.levelTime < recordAttemptRecord)
		{
			//log acheivement data
			//increase achieved

			_recordAttemptsAchieved++;
			//increment achieved attempted count
			CustomAnalytics.LogRecordAttemptAchieved(levelNumber, recordAttemptCount, _recordAttemptsAchieved);

			ResetRecordAttemptData();
		}
	}
	#endregion RECORD ATTEMPT LOGGING

	#region UTIL
	private void Log(string message)
	{
	}
	#endregion UTIL

	#region OTHER

	private int GetNumberOfPointsForTimeI(int levelNumber, float timeInSeconds, EconomyVariableSettings settings)
	{
		if (settings == null || timeInSeconds == 0f)
			return -1;

		float[] timesForLevel = settings.GetTimesForLevel(levelNumber);

		if (timesForLevel == null || timesForLevel.Length == 0)
			return -1;

		int nrOfPoints = -1;

		if (timeInSeconds > timesForLevel[0])
			nrOfPoints = 0;
		else if (timeInSeconds <= timesForLevel[timesForLevel.Length-1])
			nrOfPoints = timesForLevel.Length;
		else
		{
			for (int i = 1; i < timesForLevel.Length; i++)
			{
				if (timeInSeconds <= timesForLevel[i-1] && timeInSeconds > timesForLevel[i])
				{
					nrOfPoints = i;
					break;
				}
			}
		}

		return nrOfPoints;
	}


	#endregion OTHER

	#endregion INTERFACE
}
