/*
 * Marks a level's exit and opens it only once every LevelFinishActivator found under its parent is
 * activated, or at once if there are none. Level and activator events only set a flag, and the
 * check runs in the next Update, where it swaps materials and starts or stops the particles. Child
 * triggers send OnLevelEndTriggerEnter and OnLevelEndTriggerStay, and these raise
 * LevelEndEnterEvent only while the game is Playing and the end is active.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class LevelEnd : MonoBehaviour {

	public delegate void LevelEndEventHandler(GameObject levelEnd);
	public static event LevelEndEventHandler LevelEndEnterEvent;

	/// <summary>
	/// Raises LevelEndEnterEvent; the null check makes this do nothing when there are no
	/// subscribers.
	/// </summary>
	public static void FireLevelEndEnter(GameObject levelEnd) {
		if (LevelEndEnterEvent != null) {
			LevelEndEnterEvent(levelEnd);
		}
	}

	/// <summary>
	/// Result of the last UpdateActiveState; both trigger handlers return early while it is false.
	/// </summary>
	bool isActive = false;
	List<LevelFinishActivator> activators = new List<LevelFinishActivator>();
	public GameObject particles;
	public GameObject partInner;
	public GameObject partDiamond;
	public Material materialActive;
	public Material materialInactive;

	void Awake() {
		LevelController.LevelReadyEvent += OnLevelReady;
		LevelController.LevelFinishResetEvent += OnLevelFinishReset;
		LevelFinishActivator.LevelFinishActivatorOnEvent += OnLevelFinishActivatorOn;
	}

	void OnDestroy() {
		LevelController.LevelReadyEvent -= OnLevelReady;
		LevelController.LevelFinishResetEvent -= OnLevelFinishReset;
		LevelFinishActivator.LevelFinishActivatorOnEvent -= OnLevelFinishActivatorOn;
	}

	void OnLevelReady(Transform levelTransform) {
		// LevelReadyEvent is static and reaches every LevelEnd, so comparing roots keeps only the
		// end inside the level that is ready.
		if (this.transform.root == levelTransform) {
			// Searching from the parent rather than this object picks up activators placed beside
			// the end, not only below it.
			LevelFinishActivator[] allActivators = this.transform.parent.GetComponentsInChildren<LevelFinishActivator>();
			foreach (LevelFinishActivator a in allActivators) {
				activators.Add(a);
			}

			updateActiveState = true;
		}
	}

	void OnLevelFinishActivatorOn(Transform levelTransform) {
		// The levelTransform argument is ignored, so a press in any level makes every LevelEnd
		// recheck.
		updateActiveState = true;
	}

	void OnLevelFinishReset(Transform levelTransform) {
		updateActiveState = true;
	}

	/// <summary>
	/// Defers the check to Update so that several events in one frame cause a single recheck.
	/// </summary>
	bool updateActiveState = false;

	void Update() {
		if (updateActiveState) {
			UpdateActiveState();
		}

		if (partDiamond) {
			// Spins the diamond about its local z axis at 50 degrees per second.
			partDiamond.transform.Rotate(Vector3.forward * Time.deltaTime * 50);
		}
	}

	void UpdateActiveState() {
		updateActiveState = false;
		isActive = true;
		// One unpressed activator is enough: with three, two pressed and one not, isActive ends
		// false; with none, it stays true.
		if (activators.Count > 0) {
			foreach (LevelFinishActivator f in activators) {
				if (!f.isActivated) {
					isActive = false;
				}
			}
		}

		if (isActive) {
			if (particles != null) {
				ParticleSystem partSys = particles.GetComponent<ParticleSystem>();
				partSys.Play();
			}
			if (partInner != null && materialActive != null) {
				MeshRenderer meshRenderer = partInner.GetComponent<MeshRenderer>();
				// Assigning sharedMaterial swaps the renderer's material without creating a
				// per-renderer copy.
				meshRenderer.sharedMaterial = materialActive;
			}
			if (partDiamond != null && materialActive != null) {
				MeshRenderer meshRenderer = partDiamond.GetComponent<MeshRenderer>();
				meshRenderer.sharedMaterial = materialActive;
			}
		} else {
			if (particles != null) {
				ParticleSystem partSys = particles.GetComponent<ParticleSystem>();
				partSys.Stop();
				// Clear removes particles already emitted so they vanish at once instead of living
				// out their lifetime.
				partSys.Clear();
			}
			if (partInner != null && materialInactive != null) {
				MeshRenderer meshRenderer = partInner.GetComponent<MeshRenderer>();
				meshRenderer.sharedMaterial = materialInactive;
			}
			if (partDiamond != null && materialInactive != null) {
				MeshRenderer meshRenderer = partDiamond.GetComponent<MeshRenderer>();
				meshRenderer.sharedMaterial = materialInactive;
			}
		}
	}

	public void OnLevelEndTriggerEnter() {
		// Entries outside the Playing state are ignored.
		if (Game.gameState != GameState.Playing) {
			return;
		}

		if (!isActive) {
			Debug.Log("LevelEnd -> isActive = " + isActive);
			return;
		}

		Audio.PlaySoundLevelFinish();
		FireLevelEndEnter(this.gameObject);
	}

	/// <summary>
	/// Repeats the enter logic on every physics step the ball stays inside, so a ball already
	/// inside when the end turns active still finishes the level.
	/// </summary>
	public void OnLevelEndTriggerStay() {
		if (Game.gameState != GameState.Playing) {
			return;
		}

		if (!isActive) {
			return;
		}

		Audio.PlaySoundLevelFinish();
		FireLevelEndEnter(this.gameObject);
	}

	public void ActivateAllActivators() {
		foreach (LevelFinishActivator f in activators) {
			f.ActivateInstant();
		}
		// Called directly rather than through the flag so the visuals change in the same frame.
		UpdateActiveState();
	}

}
