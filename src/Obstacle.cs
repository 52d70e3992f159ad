/*
 * Plays the hit clip on collisions, loud in proportion to how sharply the velocity changed. It can
 * also play the clip on large spin changes. FixedUpdate stores the previous velocities that both
 * checks compare against.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour {

	public AudioClip soundHit;

	AudioSource soundSource;

	public bool angularVelocitySound = false;

	new Rigidbody rigidbody;

	void Start() {
		rigidbody = GetComponent<Rigidbody>();
		soundSource = gameObject.GetComponent<AudioSource>();
		if (soundSource == null) {
			soundSource = gameObject.AddComponent<AudioSource>();
		}
		soundSource.clip = soundHit;
		soundSource.loop = false;
		soundSource.rolloffMode = AudioRolloffMode.Linear;
		soundSource.maxDistance = 30;
		soundSource.dopplerLevel = 0.1f;
	}
	
	void OnCollisionEnter() {
		// The velocity change since the last FixedUpdate is scaled by 0.02, so a change of 10
		// gives a strength of 0.2.
		float str = (rigidbody.velocity - prevVelocity).magnitude * 0.02f;
		Audio.PlayShotSound(soundHit, str, soundSource);
	}

	void FixedUpdate() {
		// sound from angular velocity
		if (angularVelocitySound) {
			float str = (rigidbody.angularVelocity - prevAngularVelocity).magnitude;
			// Only spin changes above 0.8 sound; a change of 2 gives a volume of 1.0.
			if (str > 0.8f) {
				float vol = str * 0.5f;
				Audio.PlayShotSound(soundHit, vol, soundSource);
			}
		}
		// required, as we check the velocity delta
		prevVelocity = rigidbody.velocity;
		prevAngularVelocity = rigidbody.angularVelocity;
	}

	Vector3 prevVelocity = Vector3.zero;
	Vector3 prevAngularVelocity = Vector3.zero;

}
