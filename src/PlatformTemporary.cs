/*
 * Makes a platform fade out and vanish after the ball touches it, and brings it back on a ball or
 * world reset. The first ball collision calls Activate, which stamps the start time from a private
 * step clock. While running, FixedUpdate lowers each material's saturation and blends its colour
 * toward a fixed grey until fadeTime has passed, then disables the collider and renderer. Reset
 * restores both, together with the colours captured in Start.
 */
using UnityEngine;

public class PlatformTemporary : MonoBehaviour {
  public float fadeTime = 2;
  private bool init = true;

  private BoxCollider theCollider;
  private Renderer theRenderer;
  private Color finalColor;
  private Color[] originalColors;
  private bool running;
  private float startTime;
  /// <summary>
  /// The private clock gains one fixed step per FixedUpdate. -9999 marks it as not started, and the
  /// first step turns it into 0.
  /// </summary>
  private float myTime = -9999;

  void Start() {
    theCollider = gameObject.GetComponent<BoxCollider>();
    theRenderer = gameObject.GetComponent<MeshRenderer>();
    if (Application.isPlaying) {
      BallBehaviour.BallResetEvent += OnBallReset;
      EventManager.WorldResetEvent += OnWorldReset;
    }

    finalColor = new Color(0.28f,0.28f,0.28f);
    originalColors = new Color[theRenderer.materials.Length];
    for (int i=0; i<theRenderer.materials.Length; i++) {
      originalColors[i] = theRenderer.materials[i].GetColor("_Color");
    }
  }

  void OnDestroy() {
    if (Application.isPlaying) {
      BallBehaviour.BallResetEvent -= OnBallReset;
      EventManager.WorldResetEvent -= OnWorldReset;
    }
  }

  void OnBallReset() {
    Reset();
  }

  void OnWorldReset() {
    Reset();
  }

  public void SetFadeTime(float duration) {
    fadeTime = duration;
  }

  public void Activate() {
    running = true;
    startTime = myTime;
  }

  void OnCollisionEnter(Collision collision) {
    // Further hits while fading are ignored, so the fade is not restarted.
    if (running) {
      return;
    }

    BallBehaviour ball = BallBehaviour.GetInstance();
    if (ball != null && collision.gameObject == ball.gameObject) {
      Activate();
    }
  }

  public void Disappear() {
    theCollider.enabled = false;
    theRenderer.enabled = false;
  }

  public void Reset() {
    running = false;
    theCollider.enabled = true;
    theRenderer.enabled = true;
    for (int i=0; i<originalColors.Length; i++) {
      theRenderer.materials[i].SetFloat("_Saturation", 1);
      theRenderer.materials[i].SetColor("_Color", originalColors[i]);
    }
  }

  void FixedUpdate() {
    if (myTime == -9999) {
      myTime = -Time.fixedDeltaTime;
    }
    myTime += Time.fixedDeltaTime;
    if (Game.IsLevelLoading()) {
      return;
    }

    if (init) {
      init = false;
    }
    if (init) {
      return;
    }
 
    if (running) {
      float timeLapse = myTime - startTime;
      if (timeLapse<fadeTime) {
        // Saturation falls from 1 to 0.25; e.g. fadeTime 2 with 1 s elapsed gives 1 - 0.5 × 0.75 =
        // 0.625, and the colour sits 62.5% of the way from grey back to the original.
        float saturation = 1 - (timeLapse / fadeTime) * 0.75f;
        for (int i=0; i<originalColors.Length; i++) {
          theRenderer.materials[i].SetFloat("_Saturation", saturation);
          theRenderer.materials[i].SetColor("_Color", Color.Lerp(finalColor, originalColors[i], saturation));
        }
      }
      else {
        running = false;
        Disappear();
      }
    }
  }
}
