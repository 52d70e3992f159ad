/*
 * Places a ball at a start point, glides it a short tweened distance forward while kinematic, then
 * releases it to physics with a forward push, and shrinks and destroys it once it falls far enough
 * below its start. Shot starts the sequence, ShotNextFrame starts the tween later, and
 * OnMoveTweenComplete hands the ball to the rigidbody. The tween and Update share currentPosition,
 * startPosition and startScale. A world reset destroys the ball, while level teardown only stops
 * its tween.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class RollingBall : MonoBehaviour {
	public float speed = 10f;
	public float destroyYLimit = -100f;
	[HideInInspector] public Vector3 startPosition;
	private Vector3 startScale;

	private bool isAlive;
	private Tweener moveTween;

	private MeshRenderer renderer;
	private Rigidbody rigidbody;
	private Collider collider;

	void Awake() {
		renderer = GetComponent<MeshRenderer>();
		rigidbody = GetComponent<Rigidbody>();
		collider = GetComponent<Collider>();
	}

	void Start() {
		EventManager.WorldResetEvent += OnWorldReset;
		LevelController.LevelDestroyEvent += OnLevelDestroy;
	}

	void OnDestroy() {
		EventManager.WorldResetEvent -= OnWorldReset;
		LevelController.LevelDestroyEvent -= OnLevelDestroy;
	}

	private void OnWorldReset() {
		isAlive = false;
		renderer.enabled = false;
		
		if (moveTween != null) {
			moveTween.Kill();
			moveTween = null;
		}
		
		Destroy(gameObject);
	}
	
	private void OnLevelDestroy(Transform levelTransform) {
		if (moveTween != null) {
			moveTween.Kill();
			moveTween = null;
		}
	}
	
	/// <summary>
	/// Ignored while isAlive is true; nothing sets it true, so only OnWorldReset
	/// changes it.
	/// </summary>
	public void Shot(Vector3 startPos) {
		if (isAlive) {
			return;
		}
		startScale = this.transform.localScale;
		this.startPosition = startPos;
		// The end point is 1.1 units along the ball's own forward axis, converted to world space.
		Vector3 endPosition = startPos + this.transform.TransformDirection(Vector3.forward * 1.1f);
		
		currentPosition = startPosition;
		this.transform.position = startPosition;
		
		// Kinematic during the tween so physics does not fight the positions OnMoveTweenUpdate
		// writes; OnMoveTweenComplete turns physics back on.
		rigidbody.isKinematic = true;
		rigidbody.MovePosition(startPosition);
		rigidbody.maxAngularVelocity = 20;
		renderer.enabled = true;
		
		StartCoroutine(ShotNextFrame(endPosition));
	}
	
	private void OnMoveTweenUpdate() {
		this.transform.position = currentPosition;
	}

	private Vector3 currentPosition;
	private IEnumerator ShotNextFrame(Vector3 endPosition) {
		// Waits one frame and then until the end of the next one before the tween is created.
		yield return null;
		yield return new WaitForEndOfFrame();
		
		if (transform != null) {
			// Tweens the private currentPosition rather than the transform; each tween update
			// copies it onto transform.position.
			moveTween = DOTween
				.To(() => currentPosition, x => currentPosition = x, endPosition, 0.3f)
				.SetEase(Ease.InSine)
				.OnUpdate(OnMoveTweenUpdate)
				.OnComplete(OnMoveTweenComplete);
		}
	}

	private void OnMoveTweenComplete() {
		renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
		rigidbody.isKinematic = false;
		
		rigidbody.AddForce(this.transform.TransformDirection(Vector3.forward) * 2F, ForceMode.VelocityChange);
	}
	
	void Update() {
		if (this.transform.position.y - startPosition.y < destroyYLimit) {
			Destroy(this.gameObject);
		}
		
		// With destroyYLimit -100, once the drop passes 75 the collider is off and t = (-100 -
		// (-75)) / -25 = 1. At a drop of 90, t = 0.4. At 100 the scale reaches 0 just as the check
		// above destroys the ball.
		if (this.transform.position.y - startPosition.y < destroyYLimit * 0.75F) {
			collider.enabled = false;
			float t = ((destroyYLimit - (this.transform.position.y - startPosition.y)) / (destroyYLimit * 0.25F));
			this.transform.localScale = startScale * t;
		}
	}
}
