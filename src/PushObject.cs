/*
 * Drives a pushable physics object that is removed once it falls more than fallDistance below the
 * height it had when its level became ready. Level ready records its starting pose and makes it
 * dynamic. A world reset restores that pose, zeroes its motion and shows it again. Freeze events
 * store and zero its velocities and turn off collisions, unfreeze events restore them, and both
 * are skipped while the body is kinematic.
 */
using UnityEngine;

public class PushObject : MonoBehaviour {
  public float fallDistance = 50;
  private float initialHeight;
  private Vector3 initialPosition;
  private Quaternion initialRotation;
  private bool dead = false;

  Rigidbody rigidbody;
  MeshRenderer renderer;
  Collider collider;

  // to pause keep a record of the velocity and stop
  Vector3 freezedVelocity;
  // and the angularVelocity
  Vector3 freezedAngularVelocity;

  void Awake() {
    renderer = GetComponent<MeshRenderer>();
    collider = GetComponent<Collider>();
    rigidbody = GetComponent<Rigidbody>();
    LevelController.LevelReadyEvent += OnLevelReady;
    EventManager.WorldResetEvent += OnWorldReset;
    EventManager.GameFreezeEvent += OnGameFreeze;
    EventManager.GameUnfreezeEvent += OnGameUnfreeze;
  }

  void OnDestroy() {
    LevelController.LevelReadyEvent -= OnLevelReady;
    EventManager.WorldResetEvent -= OnWorldReset;
    EventManager.GameFreezeEvent -= OnGameFreeze;
    EventManager.GameUnfreezeEvent -= OnGameUnfreeze;
  }

  void OnLevelReady(Transform levelTransform) {
    if (transform.root==levelTransform) {
      initialPosition = transform.position;
      initialRotation = transform.rotation;
      initialHeight = transform.position.y;
      rigidbody.isKinematic = false;
      dead = false;
    }
  }

  void OnWorldReset() {
    transform.position = initialPosition;
    transform.rotation = initialRotation;
    renderer.enabled = true;
    collider.enabled = true;
    rigidbody.isKinematic = false;
    rigidbody.velocity = Vector3.zero;
    rigidbody.angularVelocity = Vector3.zero;
    dead = false;
  }

  void OnGameFreeze() {
    // A kinematic body has no motion to keep, and skipping it leaves the stored velocities
    // untouched.
    if (rigidbody.isKinematic) {
      return;
    }

    freezedVelocity = rigidbody.velocity;
    freezedAngularVelocity = rigidbody.angularVelocity;
    rigidbody.velocity = Vector3.zero;
    rigidbody.angularVelocity = Vector3.zero;
    rigidbody.detectCollisions = false;
  }

  void OnGameUnfreeze() {
    if (rigidbody.isKinematic) {
      return;
    }

    // The body is woken first so the restored velocities act on it.
    rigidbody.WakeUp();
    rigidbody.velocity = freezedVelocity;
    rigidbody.angularVelocity = freezedAngularVelocity;
    rigidbody.detectCollisions = true;
  }

  void LateUpdate() {
    // Only downward travel counts; e.g. with fallDistance 50 and a start height of 10, the object
    // dies once y goes below -40.
    if (!dead && initialHeight - transform.position.y > fallDistance) {
      Die();
    }
  }

  void FixedUpdate() {
    if (Time.fixedDeltaTime < 0.001f) {
      return;
    }
  }

  private void Die() {
    dead = true;
    rigidbody.velocity = Vector3.zero;
    rigidbody.angularVelocity = Vector3.zero;
    // Made kinematic after its motion is zeroed, so it stays where it died, hidden and not
    // colliding, until a world reset.
    rigidbody.isKinematic = true;
    renderer.enabled = false;
    collider.enabled = false;
  }
}
