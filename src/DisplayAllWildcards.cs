/*
 * Shows the wildcard counter. Its target `value` follows Economy.wildcards through
 * WildcardsChangedEvent while syncing is on, and changes directly through Add and AddAnimated.
 * Each frame, Update rewrites the label with a scale pulse when `value` differs from
 * `displayedValue`. It then tints the label red when fewer than three wildcards are shown.
 * AddAnimated optionally flies wildcard icons from a source transform before tweening `value` to
 * the new total.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DisplayAllWildcards : GenericDialog
{
	public Button button;
	public Image background;
	public Text label;

	[Space(10)]
	public Image icon;

	private enum DisplayStyle
	{
		normal,
		lowValue
	}
	/// <summary>
	/// Starts as normal, so the normal colors are written only after a switch back from low.
	/// </summary>
	private DisplayStyle currentDisplayStyle = DisplayStyle.normal;
	
	[Space(10)]
	public int value = 888;
	private int displayedValue = -1;
	/// <summary>
	/// When true, Start, the change handler and SetSyncWithEconomy overwrite value from
	/// Economy.wildcards.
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
			value = Economy.wildcards;
		}
		
		displayedValue = value;
		label.text = displayedValue.ToString ();

		// The event is static, so OnDestroy unsubscribes to keep a destroyed display from being
		// called.
		Economy.WildcardsChangedEvent += OnWildcardsChanged;
	}

	private void OnDestroy ()
	{
		Economy.WildcardsChangedEvent -= OnWildcardsChanged;
	}

	private void OnWildcardsChanged (int deltaWildcards)
	{
		// The delta is ignored; the full count is reread from Economy.
		if (syncWithEconomy)
		{
			value = Economy.wildcards;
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
			displayedValue = value;
			label.text = displayedValue.ToString ();

			DoAnimationPulseScale (label, 1.5f, 1f, animationValueDuration);
		}
	}

	private void TryUpdateDisplayStyle ()
	{
		DisplayStyle tryStyle = DisplayStyle.normal;
		
		// A fixed threshold: 2 shows the red-tinted label, 3 shows white.
		if (displayedValue < 3)
		{
			tryStyle = DisplayStyle.lowValue;
		}
		
		
		// Colors change only on a style switch, not every frame.
		if (currentDisplayStyle != tryStyle)
		{
			currentDisplayStyle = tryStyle;
			
			switch (currentDisplayStyle)
			{
			case DisplayStyle.normal:
				background.color = Color.white;
				label.color = Color.white;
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
			value = Economy.wildcards;
		}
	}

	/// <summary>
	/// Reads Economy.wildcards whatever the sync flag is set to.
	/// </summary>
	public void SyncWithEconomyOnce ()
	{
		value = Economy.wildcards;
	}


	public void Add (int howMany)
	{
		value += howMany;
	}



	/// <summary>
	/// Defaults to a smaller flow size (50) than the lives and points displays. Returns the seconds
	/// until the final value, e.g. howMany 2 with a source: 0.6 + 0.07 = 0.67.
	/// </summary>
	public float AddAnimated (int howMany, RectTransform from = null, float flowSize = 50f, bool syncAfter = false)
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
				clip = Audio.GetInstance ().soundWildcard;
			}

			animationFlow.Show (SpriteManager.GetInstance ().spriteIconWildcard, from, icon.rectTransform, howMany, flowSize, clip, 1f);
		}


		//setup value change
		Sequence sequence = DOTween.Sequence ();
		
		float delay = 0f;
		if (includeInitialDelay)
		{
			delay += animationInitialDelay;
		}
		if (includeMoveDuration)
		{
			delay += animationMoveDuration;
		}
		// The counter waits for the flying icons only when a source was given.
		if (delay > 0)
		{
			sequence.AppendInterval (delay);
		}
		
		int initialDisplayValue = value;
		// Counting is clamped at ten steps, so 10 or more wildcards count for 0.63 s.
		float duration = (Mathf.Clamp (howMany, 0, 10) * animationInterval) - animationInterval;
		sequence.Append (DOTween
		                 .To (x => UpdateValue (x), initialDisplayValue, initialDisplayValue + howMany, duration)
		                 );
		sequence.AppendCallback (() => {
			UpdateValue (initialDisplayValue + howMany);
		});



		//optionally sync
		if (syncAfter)
		{
			sequence.AppendInterval (0.05f);
			sequence.AppendCallback (() => {
				UserInterface.GetInstance ().SyncDisplays ();
			});
		}



		sequence.Play ();

		
		// Matches the sequence's delay and counting time; the optional 0.05 s sync pause is not
		// included.
		float output = duration;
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
		// Rounds the tweened float and refreshes the label immediately.
		value = Mathf.RoundToInt (newValue);
		TryUpdateDisplayValue ();
	}
}
