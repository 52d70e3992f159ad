/*
 * Rotates a body about the negative of its own up axis, read when the level became ready, either
 * turning continuously or rocking within ±angleLimit degrees. On the first active physics step,
 * Initialize records the starting rotation and start time and makes the body kinematic. Once
 * startDelay has elapsed on the private step clock, each step adds rotationSpeed × step ×
 * direction to the angle and applies it on top of the recorded rotation. A world reset restores
 * that rotation and repeats the setup.
 */
using UnityEngine;

public class Roller : MonoBehaviour {
  public bool yoyoLoop;
  public float startDelay;
  public float angleLimit = 15;
  public float rotationSpeed = 10;
  private float currentAngle;
  private Quaternion inititalRotation;
  Vector3 rotateDirection = Vector3.zero;
  private Rigidbody rigidbody;
  private bool isActive = false;
  private bool init = true;
  private float direction = 1;
  private float startTime;
  private float myTime = -9999;

  void Awake() {
    rigidbody = GetComponent<Rigidbody>();
    LevelController.LevelReadyEvent += OnLevelReady;
    EventManager.WorldResetEvent += OnWorldReset;
  }

  void OnDestroy() {
    LevelController.LevelReadyEvent -= OnLevelReady;
    EventManager.WorldResetEvent -= OnWorldReset;
  }

  void OnLevelReady(Transform levelTransform) {
    if (transform.root==levelTransform) {
      isActive = true;
      rotateDirection = -transform.up;
    }
  }

  void OnWorldReset() {
    // Before the first Initialize there is no rotation taken yet, and nothing has turned.
    if (!init) {
      transform.rotation = inititalRotation;
    }
    currentAngle = 0;
    direction = 1;
    init = true;
  }

  void FixedUpdate() {
    if (Time.fixedDeltaTime < 0.001f) {
      return;
    }

    if (myTime == -9999) {
      myTime = -Time.fixedDeltaTime;
    }
    myTime += Time.fixedDeltaTime;

    if (!isActive) {
      return;
    }

    if (init) {
      Initialize();
      init = false;
    }
    if (init) {
      return;
    }

    if (myTime-startTime>=startDelay) {
      float delta = Time.fixedDeltaTime * rotationSpeed * direction;
      currentAngle += delta;
      if (yoyoLoop) {
        // The flip happens only once the angle is past the limit, so the swing can exceed it by
        // one step's angle, e.g. 0.2° at speed 10 with 0.02 s steps.
        if (currentAngle>angleLimit && direction>0) {
          direction *= -1;
        }
        if (currentAngle<-angleLimit && direction<0) {
          direction *= -1;
        }
      }

      rigidbody.MoveRotation(Quaternion.AngleAxis(currentAngle, rotateDirection) * inititalRotation);
    }
  }

  private void Initialize() {
    inititalRotation = transform.rotation;
    currentAngle = 0;
    startTime = myTime;
    rigidbody.isKinematic = true;
  }
}
