using UnityEngine;

// Sound effects and music of the game (MonoBehaviour on the "Audio" prefab, static API). The sound
// and music switches are kept in PlayerPrefs, so the player's choice holds on the next start.
public class Audio : MonoBehaviour
{
	private static Audio instance = null;
	private static GameObject parentObject = null;

	private const string soundPPKey = "audioSoundEnabled";
	private const string musicPPKey = "audioMusicEnabled";

	public AudioClip soundButton;
	public AudioClip soundWindowOpen;
	public AudioClip soundWindowClose;
	public AudioClip soundPoint;
	public AudioClip soundLife;
	public AudioClip soundWildcard;
	public AudioClip soundLevelFinish;
	public AudioClip soundGameButton;
	public AudioClip soundTrampoline;
	public AudioClip musicMenu;
	public AudioClip musicGame;
	public float musicVolume = 1f;

	private AudioSource soundSource;
	private AudioSource musicSource;

	private static MusicMode musicMode = MusicMode.unknown;
	private static RollingMode rollingMode = RollingMode.floor;

	// Music fades run on real time, so they go on while the game is paused.
	private float fadeFrom;
	private float fadeTo;
	private float fadeStart;
	private float fadeDuration;
	private bool fading = false;

	public static Audio GetInstance()
	{
		if (!instance)
		{
			parentObject = GameObject.Find("Audio");
			if (parentObject != null)
				instance = parentObject.GetComponent<Audio>();
		}
		return instance;
	}

	void Awake()
	{
		instance = this;
		soundSource = gameObject.AddComponent<AudioSource>();
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.loop = true;
		musicSource.volume = 0f;
	}

	void Update()
	{
		if (!fading)
			return;
		float t = fadeDuration > 0f ? Mathf.Clamp01((Time.realtimeSinceStartup - fadeStart) / fadeDuration) : 1f;
		musicSource.volume = Mathf.Lerp(fadeFrom, fadeTo, t);
		if (t >= 1f)
		{
			fading = false;
			if (fadeTo <= 0f)
				musicSource.Stop();
		}
	}

	#region switches ========================================================================

	public static bool isEnabledSound
	{
		get { return UserPrefs.getBool(soundPPKey, true); }
	}

	public static bool isEnabledMusic
	{
		get { return UserPrefs.getBool(musicPPKey, true); }
	}

	public static void ToggleSound()
	{
		UserPrefs.setBool(soundPPKey, !isEnabledSound);
		UserPrefs.Save();
	}

	// Turning music off fades it out; turning it on starts the current mode's music again.
	public static void ToggleMusic()
	{
		UserPrefs.setBool(musicPPKey, !isEnabledMusic);
		UserPrefs.Save();
		if (isEnabledMusic)
			StartMusic(MusicMode.unknown, 1f);
		else
			StopMusic(0.5f);
	}
	#endregion

	#region sounds ==========================================================================

	// Plays the clip once on the given source (3D sounds of level parts) or on the manager's own
	// source; nothing plays while sound is off.
	public static void PlayShotSound(AudioClip clip, float volumeScale, AudioSource source = null)
	{
		if (!isEnabledSound || clip == null)
			return;
		if (source == null)
		{
			if (GetInstance() == null)
				return;
			source = instance.soundSource;
		}
		source.PlayOneShot(clip, volumeScale);
	}

	private static void PlayOwnSound(System.Func<Audio, AudioClip> clip, AudioSource source = null)
	{
		if (GetInstance() != null)
			PlayShotSound(clip(instance), 1f, source);
	}

	public static void PlaySoundButton() { PlayOwnSound(a => a.soundButton); }
	public static void PlaySoundWindowOpen() { PlayOwnSound(a => a.soundWindowOpen); }
	public static void PlaySoundWindowClose() { PlayOwnSound(a => a.soundWindowClose); }
	public static void PlaySoundPoint() { PlayOwnSound(a => a.soundPoint); }
	public static void PlaySoundLevelFinish() { PlayOwnSound(a => a.soundLevelFinish); }
	public static void PlaySoundGameButton(AudioSource source) { PlayOwnSound(a => a.soundGameButton, source); }
	public static void PlaySoundTrampoline(AudioSource source) { PlayOwnSound(a => a.soundTrampoline, source); }
	#endregion

	#region rolling =========================================================================

	// previousMode keeps the mode already set; floor and pipe pick the volume factor of Globals.
	public static void SetRollingSoundMode(RollingMode mode, AudioSource source)
	{
		if (mode != RollingMode.previousMode)
			rollingMode = mode;
	}

	public static void SetRollingSoundValues(float volume, float pitch, AudioSource source)
	{
		if (source == null)
			return;
		float factor = rollingMode == RollingMode.pipe ? Globals.soundFactorRollBallPipe : Globals.soundFactorRollBallFloor;
		source.volume = volume * factor;
		source.pitch = pitch;
	}
	#endregion

	#region music ===========================================================================

	// MusicMode.unknown starts the music of the mode last asked for again (after an ad, say).
	public static void StartMusic(MusicMode mode, float fadeTime)
	{
		if (mode != MusicMode.unknown)
			musicMode = mode;
		if (GetInstance() == null || !isEnabledMusic)
			return;
		AudioClip clip = musicMode == MusicMode.game ? instance.musicGame : instance.musicMenu;
		AudioSource music = instance.musicSource;
		if (music.clip != clip || !music.isPlaying)
		{
			music.clip = clip;
			music.volume = 0f;
			if (clip == null)
				return;
			music.Play();
		}
		instance.Fade(instance.musicVolume, fadeTime);
	}

	public static void StopMusic(float fadeTime)
	{
		if (GetInstance() == null || !instance.musicSource.isPlaying)
			return;
		instance.Fade(0f, fadeTime);
	}

	private void Fade(float to, float duration)
	{
		fadeFrom = musicSource.volume;
		fadeTo = to;
		fadeStart = Time.realtimeSinceStartup;
		fadeDuration = duration;
		fading = true;
		Update();
	}
	#endregion
}
