/*
 * Shows the total points counter using the same target-value scheme as the other resource
 * displays: Update rewrites the label with a pulse whenever `value` differs from `displayedValue`.
 * Nothing subscribes to an economy event here, so after Start the count follows
 * Economy.totalPoints only when SetSyncWithEconomy(true) or SyncWithEconomyOnce is called.
 * AddAnimated optionally flies point icons from a source transform, then tweens `value` to the new
 * total. There is no color styling.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DisplayAllPoints : GenericDialog
{
	public Button button;
	public Image background;
	public Text label;

	[Space(10)]
	public Image icon;

	[Space(10)]
	public int value = 888;
	private int displayedValue = -1;
	/// <summary>
	/// Read only in Start here, since no change handler exists to consult it.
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
			value = Economy.totalPoints;
		}

		displayedValue = value;
		label.text = displayedValue.ToString ();
	}
	
	void Update ()
	{
		TryUpdateDisplayValue ();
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



	/// <summary>
	/// Turning sync on copies Economy.totalPoints into value immediately; turning it off leaves
	/// value as it is.
	/// </summary>
	public void SetSyncWithEconomy (bool state)
	{
		syncWithEconomy = state;

		if (syncWithEconomy)
		{
			value = Economy.totalPoints;
		}
	}

	public void SyncWithEconomyOnce ()
	{
		value = Economy.totalPoints;
	}

	
	public void Add (int howMany)
	{
		value += howMany;
	}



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
				clip = Audio.GetInstance ().soundPoint;
			}

			// Icons fly from the source to this display's icon; the clip stays null when no Audio
			// instance exists.
			animationFlow.Show (SpriteManager.GetInstance ().spriteIconPoint, from, icon.rectTransform, howMany, flowSize, clip, 1f);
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
		if (delay > 0)
		{
			sequence.AppendInterval (delay);
		}
		
		// The starting point of the count is captured now, so the tween always ends at this value
		// plus howMany.
		int initialDisplayValue = value;
		// Counting time is the clamped count times the interval minus one interval, e.g. howMany 3
		// gives 0.21 − 0.07 = 0.14 s.
		float duration = (Mathf.Clamp (howMany, 0, 10) * animationInterval) - animationInterval;
		sequence.Append (DOTween
		                 .To(x => UpdateValue (x), initialDisplayValue, initialDisplayValue + howMany, duration)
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


		// The returned time adds the same delays as the sequence but not the 0.05 s sync pause.
		// This version fires no finished-updating event.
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
		// Rounds each tween step and refreshes the label within the same frame.
		value = Mathf.RoundToInt (newValue);
		TryUpdateDisplayValue ();
	}
}
