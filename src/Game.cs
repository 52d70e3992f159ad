/*
 * Runs the level lifecycle for a ball game from one scene object named "_GAME_", reached through
 * static methods that forward to the cached instance. A load runs in a coroutine that unloads the
 * old level, loads a prefab from Resources, places it, sets the spawn point and starts it. A
 * respawn moves the game through WillSpawn, a Spawning state and a Ready state, and the ball's
 * first move and the level end switch it to Playing and Finished. Every state change goes through
 * SetGameState, which keeps the previous state that respawn and unpause read back. Pausing zeroes
 * time scale and stops the level timer kept by GameTimeKeeper, and static events report each step
 * to other components.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class Game : MonoBehaviour {

    /// <summary>
    /// Cached component found on the "_GAME_" object by GetInstance; some static properties below
    /// read it directly, so GetInstance must have succeeded before they are used.
    /// </summary>
    private static Game instance = null;
    private static GameObject parentObject = null;

    /// <summary>
    /// This class changes these two only through SetGameState, which copies the current state into
    /// gameStatePrevious on every call, even when the new state is the same.
    /// </summary>
    public static GameState     gameState = GameState.NoGame;
    public static GameState     gameStatePrevious = GameState.NoGame;

    /// <summary>
    /// Hold the loaded level's number and asset name; DoUnloadLevel sets them back to -1, empty and
    /// Unknown.
    /// </summary>
    public static int           currentLevelNumber = -1;
    public static string        currentLevelName = "";
    public static GameMode      currentGameMode = GameMode.Unknown;

    private GameTimeKeeper       gameTimeKeeper = null;

    /// <summary>
    /// True from DoLoadLevel until LoadLevelCO has started the level, and cleared even when the
    /// prefab was not found.
    /// </summary>
    [HideInInspector]
    private bool                levelLoading = false;

    /// <summary>
    /// Gate the first-start and first-finish handling: set by the first ball move and the first
    /// level-end entry, cleared on unload and on every level restart, and checked before the timer
    /// is stopped or resumed around pauses.
    /// </summary>
    private bool                gameStarted = false;
    private bool                gameFinished = false;

    /// <summary>
    /// The instantiated level and its direct children "Level Start" (or "Level Start Old") and
    /// "Level Finish"; either child may be null.
    /// </summary>
    private GameObject          levelCurrent = null;
    private GameObject          levelCurrentStart = null;
    private GameObject          levelCurrentFinish = null;

    /// <summary>
    /// Requests served in LateUpdate: an immediate unload, or one that waits more than 300 frames.
    /// </summary>
    private static bool         unloadResources = false;
    private static bool         unloadResourcesLater = false;
    private static int          unloadResourcesFrameCounter = 0;

    private BallBehaviour       ball;
    private BallGiro            ballGiro;
    private OrbitCamera         orbitCamera;

    //PARENT OBJECT & ACCESS METHOD
    //=============================================================================
    public static Game GetInstance () {
        // Unity's object comparison also treats a destroyed instance as missing, so it is looked
        // up again; returns null when no "_GAME_" object exists, and the static wrappers below
        // then do nothing.
        if (!instance) {
            parentObject = GameObject.Find("_GAME_");
            if (parentObject != null)
                instance = parentObject.GetComponent<Game>();
        }
        return instance;
    }

    //EVENTS
    //=============================================================================
    //GAME START EVENT (game first timer start)
    public delegate void                GameEventHandler ();
    /// <summary>
    /// Each Fire method checks for subscribers first, so firing with none attached does nothing.
    /// </summary>
    public static event GameEventHandler GameStartEvent;
    public static void FireGameStartEvent () {
        //fire GameStartEvent -> only for FIRST Start
        if (GameStartEvent != null)
            GameStartEvent.Invoke();
    }

    //GAME WILL FINISH EVENT (game first timer stop)
    public static event GameEventHandler GameWillFinishEvent;
    public static void FireGameWillFinishEvent () {
        //fire GameWillFinishEvent -> before any animation -> only for FIRST FINISH
        if (GameWillFinishEvent != null)
            GameWillFinishEvent.Invoke();
    }

    //GAME END EVENT (game finish screen appears)
    public static event GameEventHandler GameFinishEvent;
    public static void FireGameFinishEvent () {
        //fire GameFinishEvent -> only for FIRST FINISH
        if (GameFinishEvent != null)
            GameFinishEvent.Invoke();
    }

    //GAME STATE CHANGED EVENT
    public static event GameEventHandler GameStateChangedEvent;
    public static void FireGameStateChangedEvent () {
        if (GameStateChangedEvent != null)
            GameStateChangedEvent.Invoke();
    }

    //DEATH EVENT
    public static event GameEventHandler WillDieEvent;
    public static void FireWillDieEvent () {
        if (WillDieEvent != null)
            WillDieEvent.Invoke();
    }

    //RESPAWN EVENTS
    public static event GameEventHandler WillRespawnEvent;
    public static void FireWillRespawnEvent () {
        if (WillRespawnEvent != null)
            WillRespawnEvent.Invoke();
    }

    //CHECKPOINT EVENT
    public delegate void CheckpointEventHandler ( int checkPointNumber );
    public static event CheckpointEventHandler CheckpointActivatedEvent;
    public static void FireCheckpointActivatedEvent ( int checkPointNumber ) {
        if (CheckpointActivatedEvent != null)
            CheckpointActivatedEvent.Invoke(checkPointNumber);
    }

    //GAME STATE MANAGER
    //=============================================================================
    public static void SetGameState ( GameState state ) {
        //save current state as previous state
        gameStatePrevious = gameState;
        //update current state
        gameState = state;
        //fire state changed event
        FireGameStateChangedEvent();
    }

    //Get Current Level Time
    public static float levelTime {
        // Returns 0 when there is no Game or no time keeper yet (before Start); otherwise the
        // keeper's time rounded to 2 decimals.
        get {
            if ( GetInstance() != null ) {
                if ( instance.gameTimeKeeper ) {
                    return instance.gameTimeKeeper.GetTimer();
                } else
                    return 0.0f;
            }
            return 0.0f;
        }
    }

    //LEVEL LOADER & UNLOADER
    //=============================================================================
    public static void LoadLevel ( int levelNumber ) {
        if ( GetInstance() != null ) {
            //computes level prefab path
            string levelPrefabsFolder = "LevelPrefabs";
            // Example: level 3 gives "Level.03" and the path "LevelPrefabs/Level.03/Level.03";
            // numbers with two or more digits are not padded, so 12 gives "Level.12".
            string levelName = "Level." + levelNumber.ToString().PadLeft(2, '0');
            string levelPrefabPath = levelPrefabsFolder + "/" + levelName + "/" + levelName;
            instance.DoLoadLevel( levelPrefabPath, levelNumber);
        }
    }

    /// <summary>
    /// Loads from any Resources path; levelNumber is only stored as currentLevelNumber.
    /// </summary>
    public static void LoadLevel( string prefabPath, int levelNumber) {
        if ( GetInstance() != null ) {
            instance.DoLoadLevel( prefabPath, levelNumber );
        }
    }

    public static void UnloadLevel () {
        if ( GetInstance() != null ) {
            instance.DoUnloadLevel();
        }
    }

    public static void ResetLevel () {
        if (GetInstance() != null) {
            instance.DoResetLevel();
        }
    }

    public static bool IsLevelLoading () {
        if (GetInstance() == null)
            return false;

        return instance.levelLoading;
    }

    //RESPAWN
    //
    public static void Respawn ( bool restart = false, float delay = 0.0f ) {
        if ( GetInstance() != null ) {
            instance.DoRespawn ( restart, delay );
        }
    }

    public static void CancelRespawn () {
        if (GetInstance() != null) {
            instance.DoCancelRespawn();
        }
    }

    public static void ContinueRespawn () {
        if (GetInstance() != null) {
            instance.DoContinueRespawn();
        }
    }

    //PAUSE
    //
    public static void Pause () {
        if ( GetInstance () != null ) {
            instance.DoPause(GameState.Paused);
        }
    }

    public static void Unpause ( bool restorePreviousState = true ) {
        if ( GetInstance () != null ) {
            instance.DoUnpause(restorePreviousState);
        }
    }
    
    //HARDWARE CONTROL ACCESS METHODS
    //
    public static bool   touchActive {
        // Unlike the wrappers above, these accessors neither call GetInstance nor check for null:
        // instance and its ball must already be set by an earlier GetInstance call and by Start.
        get {
            return instance.ball.processTouch;
        }
        set {
            instance.ball.processTouch = value;
        }
    }
    public static bool dying {
        get {
            return instance.ball.dying;
        }
        set {
            instance.ball.dying = value;
        }
    }
    public static bool ballActive {
        get{
            return instance.ball.isActive;
        }
    }

    public static bool  ballAirborne {
        get {
            return instance.ball.isAirborne;
        }
    }

    public static void  StopBall () {
        if ( GetInstance () != null ) {
            instance.ball.StopMovement();
        }
    }
    

    // RESOURCES UNLOADER
    //
    public static void  UnloadResources () {
        // Only sets a flag; the unload starts in the next LateUpdate of the Game component.
        unloadResources = true;
    }
    public static void  UnloadResourcesLater () {
        // A second request while one is pending is ignored and does not restart the 300-frame
        // count.
        if (unloadResourcesLater)
            return;

        unloadResourcesLater = true;
        unloadResourcesFrameCounter = 0;
    }
        


    //LIFECYCLE
    //=============================================================================
    void Awake () {
        Application.targetFrameRate = Globals.targetFramerate;

        //DO NOT Sync frame with monitor refresh rate to allow precise FPS target
        //=> REQUIRED to activate targetFramerate
        QualitySettings.vSyncCount = 0;
    }

	// Use this for initialization
	void Start () {
        // Caches the singletons that later load, respawn and pause steps use without null checks,
        // so those steps need Start to have run.
        gameTimeKeeper = GameTimeKeeper.GetInstance();

        ball = BallBehaviour.GetInstance();
        ballGiro = BallGiro.GetInstance();
        orbitCamera = OrbitCamera.GetInstance();

        // Static event subscriptions; OnDestroy removes them so the static events keep no
        // reference to a destroyed Game.
        BallBehaviour.BallWillDieEvent += OnBallWillDie;
        BallBehaviour.BallFirstMoveEvent += OnGameStart;
        LevelEnd.LevelEndEnterEvent += OnGameFinish;

        // Without an Economy instance, the level already in the scene is started and the ball
        // spawned after 0.2 s.
        if (!Economy.hasInstance)
            Invoke("StartGameForDebug", 0.2f);
    }

    void StartGameForDebug () {
        Debug.Log("Starting game for debug ... ");
        DoStartLevel();
        DoRespawn(false, 0.0f);
    }

    void OnDestroy () {
        BallBehaviour.BallWillDieEvent -= OnBallWillDie;
        BallBehaviour.BallFirstMoveEvent -= OnGameStart;
        LevelEnd.LevelEndEnterEvent -= OnGameFinish;
    }

    void LateUpdate () {
        // The deferred request counts LateUpdate frames and unloads on the 301st; it also clears
        // the immediate flag, so that frame starts one unload, not two.
        if (unloadResourcesLater) {
            unloadResourcesFrameCounter++;
            if ( unloadResourcesFrameCounter > 300 ) {
                StartCoroutine(UnloadResourcesCo());
                unloadResourcesLater = false;
                unloadResources = false;
            }
        }
        if (unloadResources) {
            StartCoroutine(UnloadResourcesCo());
            unloadResources = false;
        }
    }

    IEnumerator UnloadResourcesCo(){
        // Waits for the end of the frame so the unload runs after that frame has rendered.
        yield return new WaitForEndOfFrame();

        Resources.UnloadUnusedAssets();
    }

    //WORLD & LEVEL OPERATIONS
    //=============================================================================
    void DoResetLevel () {
        // Broadcasts the world reset and then its after-reset step before moving the spawn point
        // back to the level start.
        EventManager.WorldReset();
        EventManager.AfterWorldReset();
        SetSpawnPointToLevelStart();
    }

    void DoUnloadLevel () {
        // With nothing loaded it returns without touching the ball, camera, timer or state.
        if (levelCurrent == null)
            return;

        ball.StopMovement();
        ball.SetToNeutralPosition();
        ballGiro.Hide();
        orbitCamera.Enable( false );

        gameTimeKeeper.ResetTimer();

        // Destroy takes effect at the end of the frame; levelCurrent is cleared below so later
        // code sees no level at once.
        Destroy( levelCurrent );

        SetGameState(GameState.NoGame);

        currentLevelNumber = -1;
        currentLevelName = "";
        currentGameMode = GameMode.Unknown;

        levelCurrent = null;

        gameStarted = false;
        gameFinished = false;
    }

    void DoLoadLevel ( string prefabPath, int levelNumber = 0 ) {
        // The flag and LevelLoading state are set at once; the work runs in LoadLevelCO over later
        // frames.
        levelLoading = true;
        SetGameState(GameState.LevelLoading);

        StartCoroutine( LoadLevelCO( prefabPath, levelNumber ) );
    }

    void DoStartLevel () {

        // When no level came through LoadLevelCO, an object named exactly "LEVEL" in the scene is
        // used; a loaded level is renamed "LEVEL " plus its asset name, so this lookup does not
        // match it.
        if (levelCurrent == null) {
            Debug.Log("Game -> DoStartLevel : levelCurrent = null, looking for current level ...");
            levelCurrent = GameObject.Find("LEVEL");

            levelCurrentStart = GetStartObject(levelCurrent);
            levelCurrentFinish = GetFinishObject(levelCurrent);
        }
        if (levelCurrent == null)
            return;

        LevelController levelController = levelCurrent.GetComponent<LevelController>();
        // A level without a LevelController gets one added, so StartLevel can always be called.
        if (levelController == null) {
            Debug.Log("Game -> DoStartLevel : levelController = null, creating LevelController component ...");
            levelController = levelCurrent.AddComponent<LevelController>();
        }

        levelController.StartLevel();

        SetGameState(GameState.LevelReady);
    }

    void CreateCheckpointsList () {

    }

    IEnumerator LoadLevelCO ( string prefabPath, int levelNumber = 0 ) {
        // Lets a frame pass after the LevelLoading state is set, before the old level is unloaded.
        yield return null;

        DoUnloadLevel();

        ResourceRequest request = Resources.LoadAsync(prefabPath);
        // LoadAsync completes over later frames; asset is null when nothing exists at the path.
        yield return request;

        if (request.asset != null) {
            currentLevelNumber = levelNumber;
            currentLevelName = request.asset.name;
            levelCurrent = Instantiate( request.asset as GameObject );
            levelCurrent.name = "LEVEL " + currentLevelName;

            levelCurrentStart = GetStartObject(levelCurrent);
            levelCurrentFinish = GetFinishObject(levelCurrent);

            // Sets the level root to half the vector from finish to start, both measured in world
            // space after instantiation: start at (4, 0, 0) and finish at (0, 0, 0) place the
            // level at (2, 0, 0).
            if (levelCurrentStart != null && levelCurrentFinish != null) {
                //center levelCurrent: if LevelStart / LevelFinish Vector = 0, levelCurrent will become centered
                levelCurrent.transform.position = (levelCurrentStart.transform.position - levelCurrentFinish.transform.position) / 2.0f;
            }

            // The spawn point is set only for a found prefab; after a failed load it keeps its
            // previous value.
            SetSpawnPointToLevelStart();
        }
        else
            Debug.Log("ERROR : level " + levelNumber + " prefab not found at path: " + prefabPath);

        // The steps below run even when the prefab was missing: DoStartLevel then looks for a
        // "LEVEL" object, the camera is enabled and the loading flag cleared.
        yield return null;


        DoStartLevel();
        orbitCamera.Enable( true );

        levelLoading = false;
    }

    void DoRespawn ( bool restart = false, float delay = 0.0f ) {
        SetGameState(GameState.WillSpawn);
        // Only an exact zero delay spawns within this call.
        if ( delay == 0.0f) {
            DoRespawnInstant(restart);
        } else {
            StartCoroutine(DoRespawnDelayed(restart, delay));
        }
    }

    IEnumerator DoRespawnDelayed ( bool restart = false, float delay = 0.0f ) {
        // With a restart, the timer is reset when the delay begins, not after it.
        if (restart)
            gameTimeKeeper.ResetTimer();

        // WaitForSeconds counts scaled time, so the wait stands still while paused; the respawn
        // runs only if the state is still WillSpawn when the wait ends.
        yield return new WaitForSeconds( delay );

        if ( gameState == GameState.WillSpawn )
            DoRespawnInstant(restart);
    }

    void DoRespawnInstant ( bool restart = false ) {
        bool restartLevel;
        restartLevel = restart;
        // A respawn at the level start always counts as a restart: the timer, the start and finish
        // flags and the world are all reset.
        if (!restartLevel && SpawnPoint.isLevelStart)
            restartLevel = true;

        if (restartLevel) {
            gameStarted = false;
            gameFinished = false;
            gameTimeKeeper.ResetTimer();

            // The spawn point is moved to the start before DoResetLevel, which sets it there again
            // after the reset events.
            SetSpawnPointToLevelStart();
            DoResetLevel();
        }

        //fire game state event (UI changes text from TAP TO START to TAP TO CONTINUE, for example)
        if (gameStatePrevious == GameState.LevelReady || gameStatePrevious == GameState.NoGame) {
            // Chosen from gameStatePrevious, normally the state before DoRespawn set WillSpawn:
            // LevelReady or NoGame then WillSpawn gives SpawningForStart; a later restart gives
            // SpawningForRestart, and a respawn at another spawn point gives SpawningForReset.
            SetGameState(GameState.SpawningForStart);
        } else if (restartLevel) {
            SetGameState(GameState.SpawningForRestart);
        } else {
            SetGameState(GameState.SpawningForReset);
        }

        //spawn camera
        orbitCamera.CustomBehaviourWatchSpawnPoint(); 

        //hide ball giro
        ballGiro.Hide();

        //fire will respawn event
        FireWillRespawnEvent();

        //if there is no UserInterface, just continue respawn right now
        if (UserInterface.GetInstance() == null && gameState != GameState.CanceledSpawn)
            DoContinueRespawn();
    }

    void DoCancelRespawn () {
        // Pausing with the CanceledSpawn state keeps the Spawning state in gameStatePrevious,
        // where DoContinueRespawn finds it.
        DoPause( GameState.CanceledSpawn );
    }

    void DoContinueRespawn () {
        // After a cancel, unpausing restores the saved Spawning state, so the Ready state chosen
        // below matches it: SpawningForStart or SpawningForRestart give ReadyToStart, anything
        // else gives ReadyToContinue.
        if (gameState == GameState.CanceledSpawn)
            DoUnpause( true ); //restore previous gameState

        // The giro's Appear result is passed to the ball reset as its view radius.
        float ballViewRadius = ballGiro.Appear();
        ball.Reset( ballViewRadius );

        orbitCamera.CustomBehaviourEndAll( 1.0f );

        //CHANGE GAME STATE
        if (gameState == GameState.SpawningForStart || gameState == GameState.SpawningForRestart) {
            SetGameState(GameState.ReadyToStart);
        } else {
            SetGameState(GameState.ReadyToContinue);
        }
    }

    void DoPause ( GameState pauseState = GameState.Paused ) {
        //PAUSE TIME ( Time.timeScale must be set BEFORE Time.fixedDeltaTime )
        Time.timeScale = 0.0f;
        // fixedDeltaTime is derived from the new timeScale, so at time scale 0 it becomes 0. The
        // timer counts real time, so it is stopped here, but only between the first move and the
        // finish.
        Time.fixedDeltaTime = Time.timeScale * Globals.fixedFrameTime;

        //PAUSE TIMER
        if (gameStarted & !gameFinished)
            gameTimeKeeper.StopTimer();

        //EVENT: FREEZE
        EventManager.GameFreeze();

        // This call stores the state before the pause as gameStatePrevious for DoUnpause; a second
        // pause before unpausing replaces it with the first pause state.
        SetGameState(pauseState);
    }

    void DoUnpause ( bool restorePreviousState = true ) {
        //RESUME TIME ( Time.timeScale must be set BEFORE Time.fixedDeltaTime )
        Time.timeScale = 1.0f;
        // Restores a time scale of 1 and the fixed step from Globals; the timer resumes only for a
        // started and unfinished game, as in DoPause.
        Time.fixedDeltaTime = Time.timeScale * Globals.fixedFrameTime;

        //RESUME TIMER
        if ( gameStarted & !gameFinished )
            gameTimeKeeper.StartTimer();

        //EVENT: UNFREEZE
        EventManager.GameUnfreeze();

        // Restoring goes through SetGameState, so the pause state becomes gameStatePrevious
        // afterwards.
        if ( restorePreviousState )
            SetGameState( gameStatePrevious );
    }

    //GAME LOGIC
    //=============================================================================
    void OnBallWillDie() {
        // Without an Economy instance the ball respawns at once at the current spawn point,
        // without a restart; otherwise no respawn is started here.
        FireWillDieEvent();
        if(!Economy.hasInstance)
            DoRespawn( false, 0.0f );
        
    }

    void OnGameStart() {
        // Every first move sets Playing, but the timer start and GameStartEvent happen once until
        // a restart or unload clears gameStarted.
        if (!gameStarted) {
            gameStarted = true;
            gameTimeKeeper.StartTimer();
            FireGameStartEvent();
        }
        SetGameState(GameState.Playing);
    }
    void OnGameFinish( GameObject levelEnd ) {
        // Only the first level-end entry stops the timer and fires GameWillFinishEvent; every
        // entry sets Finished.
        if (!gameFinished) {
            gameFinished = true;
            gameTimeKeeper.StopTimer();
            FireGameWillFinishEvent();
        }
        SetGameState(GameState.Finished);
    }

    //LEVEL TOOLS
    //=============================================================================
    GameObject GetStartObject (GameObject level) {
        // Transform.Find without a slash searches only direct children; "Level Start Old" is used
        // when "Level Start" is absent.
        if (level == null)
            return null;

        GameObject obj = null;

        Transform t = level.transform.Find("Level Start");
        if (t == null)
            t = level.transform.Find("Level Start Old");

        if (t != null)
            obj = t.gameObject;

        return obj;
    }

    GameObject GetFinishObject (GameObject level) {
        if (level == null)
            return null;

        GameObject obj = null;

        Transform t = level.transform.Find("Level Finish");

        if (t != null)
            obj = t.gameObject;

        return obj;
    }

    void SetSpawnPointToLevelStart () {
        // Without a start object the spawn point goes to the world origin with no rotation.
        if (levelCurrentStart == null) {
            SpawnPoint.SetPosition(Vector3.zero, true);
            SpawnPoint.SetRotation(Quaternion.identity);
            return;
        }
        // The offset runs along the start object's local up axis and is scaled by its transform; a
        // start named "Level Start Old" gets a larger offset that replaces this one.
        SpawnPoint.SetPosition(levelCurrentStart.transform.TransformPoint(Vector3.up * 0.5415f), true);

        if (levelCurrentStart.name == "Level Start Old")
            SpawnPoint.SetPosition(levelCurrentStart.transform.TransformPoint(Vector3.up * 0.75f), true);

        SpawnPoint.SetRotation(levelCurrentStart.transform.rotation);
    }

}
