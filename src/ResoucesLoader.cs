/*
 * Runs the app's start-up. It shows a splash, then loads and instantiates the core prefabs from
 * Resources one stage at a time while driving a progress bar, and finally fades the splash out and
 * removes itself. Awake sets frame-rate options first. Start puts up the splash and launches Load,
 * which yields a frame between stages so the bar and splash keep drawing. Each stage's time is
 * recorded by name and logged at the end, after which the app state becomes menu and the UI is
 * told that loading has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResoucesLoader : MonoBehaviour {
  public Object[] objectsToLoad;
  public Camera loadCamera;
  public SpriteRenderer splashGreyLeft;
  public SpriteRenderer splashGreyRight;
  public SpriteRenderer splash;
  public SpriteRenderer loading;
  public SpriteRenderer loadingBG;
  private Sprite splashSprite;

  void Awake() {
    // Analytics stay off from the first frame, and with vSync off, targetFrameRate governs the
    // frame rate.
    UnityEngine.Analytics.Analytics.enabled = false;
    Application.targetFrameRate = Globals.targetFramerate;
    QualitySettings.vSyncCount = 0;
  }

  void Start() {
    Globals.appState = AppState.init;

    //splash at screen
    splashSprite = Resources.Load<Sprite>("Splash");
    splash.sprite = splashSprite;
    // The grey side panels are made fully opaque so the splash starts solid; only their alpha
    // changes.
    splashGreyLeft.color = new Color(splashGreyLeft.color.r, splashGreyLeft.color.g, splashGreyLeft.color.b, 1);
    splashGreyRight.color = new Color(splashGreyRight.color.r, splashGreyRight.color.g, splashGreyRight.color.b, 1);

    StartCoroutine(Load());
  }

  Dictionary<string, float> loadingTimes;

  IEnumerator Load() {
    // This flag stays set for the whole of loading and is cleared only at the very end of Load.
    Globals.initialResourceLoading = true;

    loadingTimes = new Dictionary<string, float>();

    // These singletons are initialised before any prefab is created.
    UserPrefs.Init();
    GyroGDPR.Init();
    RemoteVariables.Init();

    DG.Tweening.DOTween.Init(false, true, DG.Tweening.LogBehaviour.Default);
    // Preallocates room for 50 tweens and 50 sequences.
    DG.Tweening.DOTween.SetTweensCapacity(50, 50);

    SetLoading(0.02f);

    yield return null;

    float startLoad = Time.realtimeSinceStartup;
    string toLoad = "skybox";
    Material loadRenderSettingsSkybox = Resources.Load<Material>("Materials/_Skybox/Skybox 2");
    if (loadRenderSettingsSkybox != null) {
      RenderSettings.skybox = loadRenderSettingsSkybox;
    }
    // Each stage stores its wall-clock duration under a label such as "skybox" for the closing
    // log.
    loadingTimes[toLoad] = Time.realtimeSinceStartup - startLoad;


    SetLoading(0.1f);
    yield return null;

    startLoad = Time.realtimeSinceStartup;
    toLoad = "audio";
    GameObject loadAudio = Resources.Load<GameObject>("Audio");
    if (loadAudio != null) {
      GameObject musicObject = Instantiate(loadAudio);
      musicObject.name = "Audio";
    }
    loadingTimes[toLoad] = Time.realtimeSinceStartup - startLoad;

    SetLoading(0.2f);
    yield return null;

    startLoad = Time.realtimeSinceStartup;
    toLoad = "Economy";
    GameObject loadEconomy = Resources.Load<GameObject>("Economy");
    if (loadEconomy != null) {
      GameObject economyObject = Instantiate(loadEconomy);
      economyObject.name = "Economy";
    }
    loadingTimes[toLoad] = Time.realtimeSinceStartup - startLoad;

    SetLoading(0.3f);

    yield return null;

    startLoad = Time.realtimeSinceStartup;
    toLoad = "sprite manager";
    GameObject loadSpriteManager = Resources.Load<GameObject>("SpriteManager");
    if (loadSpriteManager != null) {
      GameObject spriteManagerObject = Instantiate(loadSpriteManager);
      spriteManagerObject.name = "SpriteManager";
    }
    loadingTimes[toLoad] = Time.realtimeSinceStartup - startLoad;
    yield return null;


    SetLoading(0.4f);

    startLoad = Time.realtimeSinceStartup;
    toLoad = "menu";

    GameObject loadUserInterface = Resources.Load<GameObject>("UI");
    if (loadUserInterface != null) {
      GameObject userInterfaceObject = Instantiate(loadUserInterface);
      userInterfaceObject.name = "UI";
    }

    UserInterface.GetInstance();
    UserInterface.touchActive = false;

    yield return null;
    yield return null;

    // Two frames pass between creating the UI and calling its Init.
    UserInterface.GetInstance().Init();

    loadingTimes[toLoad] = Time.realtimeSinceStartup - startLoad;
    yield return null;

    SetLoading(0.7f);

    startLoad = Time.realtimeSinceStartup;
    toLoad = "_game_";

    GameObject loadGAME = Resources.Load<GameObject>("_GAME_");
    if (loadGAME != null) {
      GameObject gameRootObject = Instantiate(loadGAME);
      gameRootObject.name = "_GAME_";

      // Two frames pass after the game root is created before the ball is stopped and the orbit
      // camera disabled; this whole block is skipped when the prefab is not found.
      yield return null;
      yield return null;

      BallBehaviour.GetInstance().StopMovement();
      BallBehaviour.GetInstance().SetToNeutralPosition();
      OrbitCamera.GetInstance().Enable(false);
    }

    loadingTimes[toLoad] = Time.realtimeSinceStartup - startLoad;


    SetLoading(0.8f);
    yield return null;

    startLoad = Time.realtimeSinceStartup;
    toLoad = "screenshot";

    GameObject loadScreenShotUI = Resources.Load<GameObject>("ScreenshotUI");
    if (loadScreenShotUI != null) {
      GameObject sharebuttonsObject = Instantiate(loadScreenShotUI);
      sharebuttonsObject.name = "ScreenshotUI";
    }

    yield return null;
    loadingTimes[toLoad] = Time.realtimeSinceStartup - startLoad;
    yield return null;

    SetLoading(0.9f);

    yield return null;

    loading.gameObject.SetActive(false);
    loadingBG.gameObject.SetActive(false);
    Audio.StartMusic(MusicMode.menu, 2f);
    SetLoading(1f);

    yield return null;

    //fade out splash
    float alpha = 1;
    // Alpha drops by 3 per second, so the fade lasts about a third of a second at any frame rate.
    float speed = 3;
    while (alpha > 0) {
      splash.color = new Color(splash.color.r, splash.color.g, splash.color.b, alpha);
      splashGreyLeft.color = new Color(splashGreyLeft.color.r, splashGreyLeft.color.g, splashGreyLeft.color.b, alpha);
      splashGreyRight.color = new Color(splashGreyRight.color.r, splashGreyRight.color.g, splashGreyRight.color.b, alpha);
      alpha -= Time.deltaTime * speed;
      yield return null;
    }
    // The loop can end with a last alpha above zero, so every sprite is set to 0 explicitly.
    splash.color = new Color(splash.color.r, splash.color.g, splash.color.b, 0);
    splashGreyLeft.color = new Color(splashGreyLeft.color.r, splashGreyLeft.color.g, splashGreyLeft.color.b, 0);
    splashGreyRight.color = new Color(splashGreyRight.color.r, splashGreyRight.color.g, splashGreyRight.color.b, 0);

    yield return null;
    splash.sprite = null;
    // The sprite reference is cleared before the object is destroyed, and the asset itself is
    // unloaded a frame later.
    DestroyImmediate(splash.gameObject);

    yield return null;
    Resources.UnloadAsset(splashSprite);
    splashSprite = null;

    // Destroy takes effect at the end of the frame, so the rest of this coroutine still runs now.
    Destroy(gameObject);

    string logTimes = "";
    foreach (string key in loadingTimes.Keys) {
      // One line per stage, giving its time in seconds to five decimals.
      logTimes += key + " : loadtime = " + loadingTimes[key].ToString("f5") + "\n";
    }
    Debug.Log(logTimes);

    Globals.appState = AppState.menu;
    UserInterface.GetInstance().DoAfterLoadingFinished();
    Globals.initialResourceLoading = false;
    // Releases assets that nothing references any more, once loading has finished.
    Resources.UnloadUnusedAssets();
  }

  private void SetLoading(float value) {
    Vector3 scale = loading.transform.localScale;
    Vector3 position = loading.transform.position;

    // The bar width becomes 200× the fraction, and its x moves linearly from a fixed left offset
    // to 0; e.g. 0.5 gives scale 100 and an x halfway between.
    scale.x = value * 200;
    position.x = Mathf.Lerp(-0.26041666f, 0, value);

    loading.transform.position = position;
    loading.transform.localScale = scale;
  }
}
