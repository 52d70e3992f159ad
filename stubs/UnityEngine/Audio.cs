// Stand-in for UnityEngine's audio (Unity is not here): sources keep their settings and play nothing; a clip "plays" for its length of game time.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public AudioClip(string name = "", float length = 1f) { this.name = name; this.length = length; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip(name, (float)lengthSamples / frequency);
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip, lastOneShot;
		public float volume = 1f, pitch = 1f, spatialBlend, spread, maxDistance = 500f, minDistance = 1f, dopplerLevel = 1f, panStereo;
		public bool loop, mute, playOnAwake = true;
		public AudioRolloffMode rolloffMode;
		public int oneShots;
		bool playing;
		float start;

		public float time { get => playing ? Time.unscaledTime - start : 0f; set => start = Time.unscaledTime - value; }
		public bool isPlaying
		{
			get
			{
				if (playing && !loop && clip != null && time >= clip.length) playing = false;
				return playing;
			}
		}
		public void Play() { playing = true; start = Time.unscaledTime; }
		public void Stop() => playing = false;
		public void Pause() => playing = false;
		public void UnPause() => playing = true;
		/// <summary>
		/// Only records the clip and counts the call, ignoring volumeScale; Unity plays the clip
		/// once at the source volume times volumeScale.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { lastOneShot = clip; oneShots++; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
