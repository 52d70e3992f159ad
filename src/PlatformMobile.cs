/*
 * Moves a platform back and forth between two points, each offset from where it stood when its
 * level became ready, and carries a list of other rigidbodies along at fixed offsets. OnLevelReady
 * records the points and switches the platform on. FixedUpdate then runs a small timed cycle of
 * delay, move and pause, one physics step at a time. A world reset puts the transform back and
 * sets init, so the next step rebuilds the cycle from the beginning.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlatformMobile : MonoBehaviour {
  public float speed = 1.0f;
  public Vector3 startPositionOffset;
  public Vector3 finishPositionOffset;
  private Vector3 startPosition;
  private Vector3 finishPosition;
  public float delay;
  public float pause;
  /// <summary>
  /// dependencies and dependenciesOffsets are read as parallel lists: offset i places dependency i
  /// relative to the platform, so the offsets list needs at least as many entries.
  /// </summary>
  public List<Rigidbody> dependencies;
  public List<Vector3> dependenciesOffsets;

  private enum ActionType {
    none,
    delay,
    move,
    pause,
  }

  private ActionType actionCurrent;
  private float actionCurrentStartTime;
  private float actionCurrentDuration;
  private float moveDuration;
  private Vector3 initialPosition;
  private Vector3 currentPosition;
  private Vector3 targetPosition;
  private bool isActive = false;
  private Rigidbody rigidbody;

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
    // Only the level whose root holds this platform activates it; from here on the points are
    // fixed world positions.
    if (transform.root==levelTransform) {
      initialPosition = transform.position;
      startPosition = transform.position + startPositionOffset;
      finishPosition = transform.position + finishPositionOffset;
      isActive = true;
    }
  }

  void OnWorldReset() {
    transform.position = initialPosition;
    init = true;
  }

  private bool init = true;

  void FixedUpdate() {
    if (Time.fixedDeltaTime < 0.001f) {
      return;
    }

    if (!isActive) {
      return;
    }

    if (init) {
      currentPosition = transform.position;
      targetPosition = startPosition;
      // Time for one full leg; e.g. points 4 units apart at speed 2 give 2 s. At speed 0 this is
      // infinite, and the platform never moves.
      moveDuration = Vector3.Distance(startPosition, finishPosition) / speed;
      if (delay>0) {
        actionCurrent = ActionType.delay;
        actionCurrentDuration = delay;
      }
      else {
        actionCurrent = ActionType.move;
        // This is exact vector equality; from anywhere else the platform first travels back to
        // startPosition, timed by that shorter distance.
        if (currentPosition==startPosition) {
          targetPosition = finishPosition;
          actionCurrentDuration = moveDuration;
        }
        else {
          targetPosition = startPosition;
          actionCurrentDuration = Vector3.Distance(currentPosition, startPosition) / speed;
        }
      }
      actionCurrentStartTime = Time.time;
      init = false;
    }

    if (init) {
      return;
    }

    if (actionCurrent==ActionType.move) {
      // MoveTowards moves at most speed × step and stops exactly on the target instead of
      // overshooting.
      float delta = Time.fixedDeltaTime * speed;
      currentPosition = Vector3.MoveTowards(currentPosition, targetPosition, delta);
      rigidbody.MovePosition(currentPosition);

      if (dependencies!=null) {
        for (int i=0; i<dependencies.Count; i++) {
          dependencies[i].MovePosition(currentPosition + dependenciesOffsets[i]);
        }
      }
    }

    // An action ends once the elapsed time reaches its duration less half a fixed step, so float
    // rounding cannot push the switch one step late; e.g. with 0.02 s steps, a 2 s move ends at
    // 1.99 s or later.
    if (Time.time- actionCurrentStartTime - actionCurrentDuration >= -Time.fixedDeltaTime / 2) {
      if (actionCurrent==ActionType.delay) {
        actionCurrent = ActionType.move;
        if (currentPosition==startPosition) {
          targetPosition = finishPosition;
          actionCurrentDuration = moveDuration;
        }
        else {
          targetPosition = startPosition;
          actionCurrentDuration = Vector3.Distance(currentPosition, startPosition) / speed;
        }
      }
      else if (actionCurrent==ActionType.move) {
        // Snaps onto the target so the next leg starts from the exact point and the equality
        // checks on targetPosition hold.
        currentPosition = targetPosition;
        rigidbody.MovePosition(currentPosition);
        if (pause>0) {
          actionCurrent = ActionType.pause;
          actionCurrentDuration = pause;
        }
        else {
          actionCurrent = ActionType.move;
          actionCurrentDuration = moveDuration;
          // With no pause the platform reverses at once, swapping which end is the target.
          if (targetPosition==startPosition) {
            targetPosition = finishPosition;
          }
          else {
            targetPosition = startPosition;
          }
        }
      }
      else if (actionCurrent==ActionType.pause) {
        actionCurrent = ActionType.move;
        actionCurrentDuration = moveDuration;
        if (targetPosition==startPosition) {
          targetPosition = finishPosition;
        }
        else {
          targetPosition = startPosition;
        }
      }

      actionCurrentStartTime = Time.time;
    }

  }
}
