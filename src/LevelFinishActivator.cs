/*
 * A button that an object on interactionLayer must touch before its level's end opens. LevelReady
 * for its own root arms it and records the button body's scale. A qualifying trigger entry marks
 * it activated, disables its collider, plays a sound and scales the body over 0.2 seconds, raising
 * LevelFinishActivatorOnEvent only when that tween completes. LevelFinishedBefore forces it
 * pressed at once, while WorldReset returns it to the unpressed state without a level check.
 */
using UnityEngine;
using DG.Tweening;

public class LevelFinishActivator : MonoBehaviour {

	public delegate void LevelFinishActivatorEventHandler(Transform levelTransform);
	public static event LevelFinishActivatorEventHandler LevelFinishActivatorOnEvent;

	public static void LevelFinishActivatorOn(Transform levelTransform) {
		if (LevelFinishActivatorOnEvent != null) {
			LevelFinishActivatorOnEvent(levelTransform);
		}
	}

	public LayerMask interactionLayer;
	public GameObject buttonBody;
	public Material materialActivated;
	public Material materialDeactivated;
	public bool isActivated = false;
	/// <summary>
	/// Arms the trigger; it is set only by LevelReady and never cleared here, so it stays armed
	/// across world resets.
	/// </summary>
	bool isActive = false;
	new Collider collider;

	Vector3 initialMovingPartScale;
	/// <summary>
	/// Absolute pressed scale, not relative to the recorded scale: x and y 1.4, z 0.75.
	/// </summary>
	Vector3 activatedScale = new Vector3(1.4f, 1.4f, 0.75f);


	void Awake() {
		collider = GetComponent<Collider>();

		LevelController.LevelReadyEvent += OnLevelReady;
		LevelController.LevelFinishedBeforeEvent += OnLevelFinishedBefore;
		EventManager.WorldResetEvent += OnWorldReset;
	}

	void OnDestroy() {
		LevelController.LevelReadyEvent -= OnLevelReady;
		LevelController.LevelFinishedBeforeEvent -= OnLevelFinishedBefore;
		EventManager.WorldResetEvent -= OnWorldReset;
	}

	void OnLevelReady(Transform levelTransform) {
		if (this.transform.root == levelTransform) {
			Activate();
			// The scale is recorded here, and DeactivateInstant restores it later.
			RecordInitialState();
		}
	}

	void OnLevelFinishedBefore(Transform levelTransform) {
		if (this.transform.root == levelTransform) {
			SetActivated();
			ActivateInstant();
		}
	}

	void OnWorldReset() {
		SetDeactivated();
		DeactivateInstant();
	}

	void RecordInitialState() {
		initialMovingPartScale = buttonBody.transform.localScale;
	}

	void Activate() {
		isActive = true;
	}

	void OnTriggerEnter(Collider other) {
		// Before LevelReady for this level, contacts are ignored.
		if (!isActive) {
			return;
		}
		if (isActivated) {
			return;
		}
		// Check if the trigger object is in the interactionLayer
		if (Teltavex.Utils.IsInLayerMask(other.gameObject, interactionLayer)) {
			SetActivated();
			ActivateAnimated();
			PlayActivationSound();
		}
	}

	void SetActivated() {
		isActivated = true;
		// With the collider off, no further trigger calls arrive until SetDeactivated enables it
		// again.
		collider.enabled = false;
	}

	void SetDeactivated() {
		isActivated = false;
		collider.enabled = true;
	}

	void ActivateAnimated() {
		// The event fires only after the 0.2 second tween, so LevelEnd rechecks once the press
		// looks finished; the material property gives the renderer its own material instance.
		buttonBody.transform.DOScale(activatedScale, 0.2f).SetEase(Ease.Linear).OnComplete(() => {
			buttonBody.GetComponent<MeshRenderer>().material = materialActivated;
			LevelFinishActivatorOn(this.transform.root);
		});
	}

	public void ActivateInstant() {
		// No tween and no event here, so callers must recheck the end themselves, as
		// ActivateAllActivators does.
		SetActivated();
		buttonBody.transform.localScale = activatedScale;
		buttonBody.GetComponent<MeshRenderer>().material = materialActivated;
	}

	void DeactivateInstant() {
		// A zero scale means RecordInitialState has not run yet, so the current scale is left
		// unchanged.
		if (initialMovingPartScale != Vector3.zero) {
			buttonBody.transform.localScale = initialMovingPartScale;
		}
		buttonBody.GetComponent<MeshRenderer>().material = materialDeactivated;
	}

	void PlayActivationSound() {
		AudioSource source = this.gameObject.GetComponent<AudioSource>();
		if (source == null) {
			source = this.gameObject.AddComponent<AudioSource>();
		}
		// A spatialBlend of 1 makes the sound fully 3D, and a spread of 360 sends it in all
		// directions.
		source.spatialBlend = 1;
		source.spread = 360;
		Audio.PlaySoundGameButton(source);
	}
}
