/*
 * Shows a lives counter whose target `value` follows Economy.lives through LivesChangedEvent while
 * syncing is on, or changes directly through Add and AddAnimated. Each frame, Update compares
 * `value` with `displayedValue`. When they differ it rewrites the label with a scale pulse, then
 * recolors the background and label by game mode and a low-lives threshold. AddAnimated can first
 * send life icons flying from a source transform through AnimationResourceFlow, then tweens
 * `value` up to the new total, which the per-frame check picks up. A drop of exactly one plays a
 * small minus-one image that rises and fades.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Teltavex;

public class DisplayAllLives : GenericDialog
{
	public Button button;
	public Image background;
	public Text label;
	public Image infinity;

	[Space(10)]
	public Image icon;

	public Image imageMinusOne;
	private Sequence sequenceMinusOne;

	private enum DisplayStyle
	{
		normal,
		wildcard,
		lowValue
	}
	private DisplayStyle currentDisplayStyle = DisplayStyle.normal;

	[Space(10)]
	public int value = 888;
	/// <summary>
	/// What the label currently shows; starting at -1 makes the first comparison differ from any
	/// real count.
	/// </summary>
	private int displayedValue = -1;
	/// <summary>
	/// When true, Start, OnLivesChanged and SetSyncWithEconomy overwrite value from Economy.lives;
	/// Add and AddAnimated still write value directly either way.
	/// </summary>
	private bool syncWithEconomy = true;

	[Space(10)]
	public AnimationResourceFlow animationFlow;
	public Ease animationEase = Ease.Linear;
	public float animationInitialDelay = 0.4f;
	public float animationMoveDuration = 0.2f;
	public float animationInterval = 0.07f;
	public float animationValueDuration = 0.25f;



	public override void Start ()
	{
		base.Start ();

		if (syncWithEconomy && Economy.hasInstance)
		{
			value = Economy.lives;
		}

		displayedValue = value;
		label.text = displayedValue.ToString ();

		// The event is static, so OnDestroy must unsubscribe or the handler would stay registered
		// after this object is gone.
		Economy.LivesChangedEvent += OnLivesChanged;
	}

	private void OnDestroy ()
	{
		Economy.LivesChangedEvent -= OnLivesChanged;
	}

	private void OnLivesChanged (int deltaLives)
	{
		if (syncWithEconomy)
		{
			value = Economy.lives;
		}
	}
	
	void Update ()
	{
		TryUpdateDisplayValue ();
		TryUpdateDisplayStyle ();
	}
	
	private void TryUpdateDisplayValue ()
	{
		if (displayedValue != value)
		{
			// Only a drop of exactly one shows the minus-one image: 5 to 4 shows it, while 5 to 3
			// or any increase does not.
			if (value == displayedValue - 1)
			{
				ShowMinusOne ();
			}

			displayedValue = value;
			label.text = displayedValue.ToString ();

			DoAnimationPulseScale (label, 1.5f, 1f, animationValueDuration);
		}
	}

	private void TryUpdateDisplayStyle ()
	{
		DisplayStyle tryStyle = DisplayStyle.normal;

		// Wildcard mode wins over the low-lives color whatever the count is.
		if (Game.currentGameMode == GameMode.NormalWildcard)
		{
			tryStyle = DisplayStyle.wildcard;
		}
		else if (displayedValue <= EconomySettings.lowLivesAmount)
		{
			tryStyle = DisplayStyle.lowValue;
		}

		
		// Colors are written only when the chosen style changes; since currentDisplayStyle starts
		// as normal, the normal colors are only applied after a switch back from another style.
		if (currentDisplayStyle != tryStyle)
		{
			currentDisplayStyle = tryStyle;

			switch (currentDisplayStyle)
			{
				case DisplayStyle.normal:
					background.color = Color.white;
					label.color = Color.white;
					break;
					
				case DisplayStyle.wildcard:
					background.color = Globals.colorWildcard;
					label.color = new Color (96f / 255f, 208f / 255f, 125f / 255f, 1f);
					break;
					
				case DisplayStyle.lowValue:
					background.color = Color.white;
					label.color = new Color (1f, 71f / 255f, 71f / 255f, 1f);
					break;
			}
		}
	}



	public void SetSyncWithEconomy (bool state)
	{
		syncWithEconomy = state;

		if (syncWithEconomy)
		{
			value = Economy.lives;
		}
	}

	/// <summary>
	/// Reads Economy.lives even while syncing is off, for a one-time refresh without re-enabling
	/// sync.
	/// </summary>
	public void SyncWithEconomyOnce ()
	{
		value = Economy.lives;
	}

	
	/// <summary>
	/// Takes effect on the next Update, which rewrites the label with a pulse.
	/// </summary>
	public void Add (int howMany)
	{
		value += howMany;
	}



	/// <summary>
	/// Returns the total seconds until the counter reaches its final value. For example, howMany 5
	/// with a source: 0.4 + 0.2 delay plus 5 × 0.07 − 0.07 = 0.28, giving 0.88. The count is
	/// clamped to ten, so 25 lives still take 0.63 seconds of counting.
	/// </summary>
	public float AddAnimated (int howMany, RectTransform from = null, float flowSize = 60f, bool syncAfter = false)
	{
		bool includeInitialDelay = false;
		bool includeMoveDuration = false;


		//setup animation flow
		if (from != null)
		{
			includeInitialDelay = true;
			includeMoveDuration = true;

			animationFlow.animationEase = animationEase;
			animationFlow.animationInitialDelay = animationInitialDelay;
			animationFlow.animationMoveDuration = animationMoveDuration;
			animationFlow.animationInterval = animationInterval;

			AudioClip clip = null;
			if (Audio.GetInstance ())
			{
				clip = Audio.GetInstance ().soundLife;
			}

			animationFlow.Show (SpriteManager.GetInstance ().spriteIconLife, from, icon.rectTransform, howMany, flowSize, clip, 0.5f);
		}


		//setup value change
		Sequence sequence = DOTween.Sequence ();

		// With a source, the counter waits for the flying icons to arrive; without one it starts
		// counting at once.
		float delay = 0f;
		if (includeInitialDelay)
		{
			delay += animationInitialDelay;
		}
		if (includeMoveDuration)
		{
			delay += animationMoveDuration;
		}
		if (delay > 0)
		{
			sequence.AppendInterval (delay);
		}
		
		// The tween runs from the value captured now to that value plus howMany, writing each
		// rounded step back through UpdateValue.
		int initialDisplayValue = value;
		float duration = (Mathf.Clamp (howMany, 0, 10) * animationInterval) - animationInterval;
		sequence.Append (DOTween
		                 .To (x => UpdateValue (x), initialDisplayValue, initialDisplayValue + howMany, duration)
		                 );
		// Sets the exact end total once the tween has finished.
		sequence.AppendCallback (() => {
			UpdateValue (initialDisplayValue + howMany);
		});



		//optionally sync
		if (syncAfter)
		{
			// A short pause, then UserInterface.SyncDisplays, which is not part of the returned
			// duration.
			sequence.AppendInterval (0.05f);
			sequence.AppendCallback (() => {
				UserInterface.GetInstance ().SyncDisplays ();
			});
		}
		
		
		//fire dialog finished update event
		sequence.AppendCallback (() => {
			FireDialogFinishedUpdatingEvent ();
		});
		
		
		sequence.Play ();


		// Uses the same flags as the sequence so the reported time matches the delay and counting
		// phases.
		return GetAddAnimationDuration (howMany, includeInitialDelay, includeMoveDuration);
	}

	/// <summary>
	/// Defaults include both delays, which gives the timing of an animation that has a source
	/// transform.
	/// </summary>
	public float GetAddAnimationDuration (int howMany, bool includeInitialDelay = true, bool includeMoveDuration = true)
	{
		float output = (Mathf.Clamp (howMany, 0, 10) * animationInterval) - animationInterval;
		
		if (includeInitialDelay)
		{
			output += animationInitialDelay;
		}
		if (includeMoveDuration)
		{
			output += animationMoveDuration;
		}
		
		return output;
	}

	private void UpdateValue (float newValue)
	{
		// Rounds each tween step, e.g. 3.6 becomes 4. It then refreshes the label immediately
		// instead of waiting for Update.
		value = Mathf.RoundToInt (newValue);
		TryUpdateDisplayValue ();
	}



	private void ShowMinusOne ()
	{
		// Killing any running sequence lets a new drop restart the image from its start pose.
		if (sequenceMinusOne != null)
		{
			sequenceMinusOne.Kill ();
		}


		// The image starts at zero scale and grows in 0.05 s. Over 0.6 s it then moves from y −90
		// to −240 while fading, and is finally deactivated.
		imageMinusOne.rectTransform.anchoredPosition = new Vector3 (-15f, -90f);
		imageMinusOne.rectTransform.localScale = Vector3.zero;
		imageMinusOne.color = imageMinusOne.color.SetAlpha (0.7f);
		imageMinusOne.gameObject.SetActive (true);
		
		sequenceMinusOne = DOTween.Sequence ();
		
		sequenceMinusOne.Append (imageMinusOne.rectTransform.DOScale (Vector3.one, 0.05f).SetEase (Ease.OutQuad));
		sequenceMinusOne.Append (DOTween.To (x => UpdateMinusOne (x), 0f, 1f, 0.6f).SetEase (Ease.Linear));
		sequenceMinusOne.AppendCallback (() => {
			imageMinusOne.gameObject.SetActive (false);
		});

		sequenceMinusOne.Play ();
	}

	/// <summary>
	/// Cancels the minus-one animation and hides the image at once, wherever it was in its motion.
	/// </summary>
	public void StopMinusOne ()
	{
		if (sequenceMinusOne != null)
		{
			sequenceMinusOne.Kill ();
		}

		imageMinusOne.gameObject.SetActive (false);
	}



	private void UpdateMinusOne (float lerpValue)
	{
		// At progress 0.5 the image sits at y −165 with alpha 0.5.
		imageMinusOne.rectTransform.anchoredPosition = Vector2.Lerp (new Vector2 (-15f, -90f), new Vector2 (-15f, -240f), lerpValue);
		imageMinusOne.color = imageMinusOne.color.SetAlpha (1f - lerpValue);
	}
}
