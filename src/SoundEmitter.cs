/*
 * Plays impact sounds and a looped rolling sound for a rigidbody through two 3D AudioSources it
 * adds to itself. FixedUpdate compares velocities with the previous physics step to trigger
 * impacts, and sets target roll volume and pitch while contacts is positive. Update eases the
 * playing loop toward those targets. A freeze silences the roll at once and stops both update
 * methods from working until the unfreeze.
 */
using UnityEngine;

public class SoundEmitter : MonoBehaviour {
	public AudioClip sound;
	public AudioClip soundRoll;
	public bool playOnCollision = true;
	public bool playOnAngularVelocityChange = false;
	public bool playRollSound = false;
	public float soundScale = 1F;

	private AudioSource soundSource;
	private AudioSource soundSourceRoll;
	private float soundRollVolume;
	private float soundRollPitch = 1F;

	private Vector3 prevVelocity = Vector3.zero;
	private Vector3 prevAngularVelocity = Vector3.zero;

	private new Rigidbody rigidbody;

	private bool freezed = false;

	private int contacts = 0;

	void Awake() {
		rigidbody = GetComponent<Rigidbody>();

		// Two separate sources let a one-shot impact play without cutting off the looping roll.
		soundSource = this.gameObject.AddComponent<AudioSource>();
		soundSourceRoll = this.gameObject.AddComponent<AudioSource>();

		soundSource.clip = sound;
		soundSource.loop = false;
		soundSource.rolloffMode = AudioRolloffMode.Linear;
		soundSource.spatialBlend = 1F;
		soundSource.spread = 360F;
		soundSource.maxDistance = 30F;
		soundSource.dopplerLevel = 0.1F;

		soundSourceRoll.rolloffMode = AudioRolloffMode.Linear;
		soundSourceRoll.spatialBlend = 1F;
		soundSourceRoll.spread = 360F;
		soundSourceRoll.maxDistance = 30F;
		soundSourceRoll.dopplerLevel = 0.1F;

		soundSourceRoll.clip = soundRoll;
		soundSourceRoll.volume = 0F;
		soundSourceRoll.loop = true;

		if (playRollSound) {
			Audio.SetRollingSoundMode(RollingMode.previousMode, soundSourceRoll);
		}

		EventManager.GameFreezeEvent += OnGameFreeze;
		EventManager.GameUnfreezeEvent += OnGameUnfreeze;
	}

	void OnDestroy() {
		EventManager.GameFreezeEvent -= OnGameFreeze;
		EventManager.GameUnfreezeEvent -= OnGameUnfreeze;
	}

	void Update() {
		if (freezed) {
			return;
		}

		if (playRollSound) {
			if (Audio.isEnabledSound) {
				if (!soundSourceRoll.isPlaying) {
					soundSourceRoll.Play();
				}

				// Volume eases at rate 10 and pitch at rate 1 per second, so at 60 fps volume
				// closes about a sixth of the gap each frame. The next frame starts from the
				// source's own values, so whatever SetRollingSoundValues applies feeds the next
				// step.
				float volume = Mathf.Lerp(soundSourceRoll.volume, soundRollVolume, Time.deltaTime * 10F);
				float pitch = Mathf.Lerp(soundSourceRoll.pitch, soundRollPitch, Time.deltaTime * 1F);

				Audio.SetRollingSoundValues(volume, pitch, soundSourceRoll);

			} else {
				if (soundSourceRoll.isPlaying) {
					soundSourceRoll.Stop();
				}
			}
		}
	}

	private void OnGameFreeze() {
		freezed = true;

		if (playRollSound) {
			soundRollVolume = 0F;
			soundSourceRoll.volume = 0F;
		}
	}

	private void OnGameUnfreeze() {
		freezed = false;
	}

	void OnCollisionEnter() {
		// contacts counts collisions currently touching; SetRollSound gives the roll a volume only
		// while it is above zero.
		contacts++;

		if (playOnCollision) {
			// Impact loudness grows with the change in velocity since the last FixedUpdate; a
			// change of 10 gives 0.2 before soundScale.
			float scale = (rigidbody.velocity - prevVelocity).magnitude * 0.02F;
			scale *= soundScale;

			if (soundSource == null) {
				Debug.Log("WTF: SoundEmitter soundSource = null");
				return;
			}

			Audio.PlayShotSound(sound, scale, soundSource);
		}
	}

	void OnCollisionExit() {
		contacts--;
	}

	void FixedUpdate() {
		if (freezed) {
			return;
		}

		if (rigidbody == null) {
			return;
		}
		
		if (playOnAngularVelocityChange) {
			// Fires when spin changes by more than 0.8 radians per second between steps; the
			// loudness still uses the linear velocity change, multiplied by π.
			if ((rigidbody.angularVelocity - prevAngularVelocity).magnitude > 0.8F) {
				float scale = (rigidbody.velocity - prevVelocity).magnitude * 0.02F * Mathf.PI;
				scale *= soundScale;
				
				Audio.PlayShotSound(sound, scale, soundSource);
			}
		}

		if (playRollSound) {
			SetRollSound();
		}

		// Stored after the checks so the next step compares against this one.
		prevVelocity = rigidbody.velocity;
		prevAngularVelocity = rigidbody.angularVelocity;
	}

	private void SetRollSound() {
		float multiToSpeedLimit = 1F;

		if (contacts > 0) {
			// A speed of 10 gives 100 / 400 = 0.25, and any speed of 20 or more clamps to 1.
			soundRollVolume = rigidbody.velocity.sqrMagnitude / (20F * 20F);

			soundRollVolume = Mathf.Clamp(soundRollVolume, 0F, 1F);

			// Pitch runs from 0.8 to 1.0 as speed goes from 0 to 10; Lerp clamps, so a speed of 5
			// gives 0.9 and anything faster stays at 1.0.
			soundRollPitch = Mathf.Lerp(0.8F, 1.0F, (rigidbody.velocity.magnitude) / 10F);
		} else {
			// Without contacts, Update's easing fades the roll out.
			soundRollVolume = 0F;
		}
		
		soundRollVolume = soundRollVolume * multiToSpeedLimit;
	}
}
