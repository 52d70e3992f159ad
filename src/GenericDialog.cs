/*
 * Base for UI panels. Visibility is an alpha applied to the CanvasGroup, optionally scaling the
 * panel with it, and the object is deactivated whenever alpha is effectively zero. Awake caches
 * the CanvasGroup and the full-size scale; Start applies the group's current alpha and active
 * state. FadeTo activates the object, tweens alpha, and on completion reapplies the active state.
 * Show and Hide jump instantly and cancel any fade. The class also offers scale and color pulses
 * and two static events shared by all dialogs.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GenericDialog : MonoBehaviour
{
	public delegate void GenericDialogEventHandler ();
	public static event GenericDialogEventHandler DialogEnabledEvent;

	/// <summary>
	/// Static, so every subscriber hears every dialog's call, without knowing which dialog fired.
	/// </summary>
	public static void FireDialogEnabledEvent ()
	{
		if (DialogEnabledEvent != null)
		{
			DialogEnabledEvent ();//Enabled
		}
	}



	public static event GenericDialogEventHandler DialogFinishedUpdatingEvent;

	public static void FireDialogFinishedUpdatingEvent ()
	{
		if (DialogFinishedUpdatingEvent != null)
		{
			DialogFinishedUpdatingEvent ();//Finished Updating
		}
	}



	public bool closeWithClickOutside = true;


	private RectTransform rectTransform_;

	/// <summary>
	/// Looked up once on first use, then cached.
	/// </summary>
	public RectTransform rectTransform
	{
		get {
			if (rectTransform_ == null)
			{
				rectTransform_ = GetComponent<RectTransform> ();
			}
			return rectTransform_;
		}
	}



		
	/// <summary>
	/// The full-alpha scale taken in Awake; SetAlpha scales from it, so alpha 0.5 draws the panel
	/// at half size.
	/// </summary>
	private Vector3 initialScale = Vector3.one;
	private CanvasGroup canvasGroup;

	[HideInInspector]
	public bool isBusy = false;

	[HideInInspector]
	public float alpha = 1f;
	[HideInInspector]
	public bool scaleWithAlpha = true;



	public virtual void Awake ()
	{
		canvasGroup = GetComponent<CanvasGroup> ();
		initialScale = rectTransform.localScale;
	}

	public virtual void Start ()
	{
		//initial transparent state
		if (canvasGroup == null) { canvasGroup = GetComponent <CanvasGroup> (); }
		// SetAlpha writes to canvasGroup directly, so any dialog that is shown, hidden or faded
		// needs a CanvasGroup component.
		if (canvasGroup != null) { SetAlpha (canvasGroup.alpha); }

		
		UpdateActiveState ();
	}



	#region simple animations

	private Tweener tweenAlpha;
	private Tweener tweenScale;
	private Tweener tweenColor;



	public void DoAnimationPulseScale (UnityEngine.UI.Graphic target, float fromScale = 1.5f, float toScale = 1f, float duration = 0.25f)
	{
		// A new pulse kills the previous one, then restarts from fromScale.
		StopTween (tweenScale);

		
		target.rectTransform.localScale = Vector3.one * fromScale;

		tweenScale = DOTween.To (() => target.rectTransform.localScale, x => target.rectTransform.localScale = x, Vector3.one * toScale, duration)
			.SetEase (Ease.OutCubic);
	}

	public void DoAnimationPulseColor (UnityEngine.UI.Graphic target, Color fromColor, Color toColor, float duration = 0.25f)
	{
		StopTween (tweenColor);


		target.color = fromColor;

		tweenColor = DOTween.To (() => target.color, x => target.color = x, toColor, duration)
			.SetEase (Ease.OutCubic);
	}

	private void StopTween (Tweener tween)
	{
		if (tween != null)
		{
			tween.Kill (false);
			tween = null;
		}
	}



	public void FadeTo (float targetAlpha, float duration)
	{
		// Activated first so a fade-in from zero is visible; on completion a target of zero
		// deactivates it again.
		this.gameObject.SetActive (true);

		KillTweenAlpha ();
		tweenAlpha = DOTween
			.To (x => SetAlpha (x), alpha, targetAlpha, duration)
			.SetEase (Ease.InSine)
			.SetDelay (0.03f)
			.OnComplete (() => UpdateActiveState ())
			;
	}

	private void KillTweenAlpha ()
	{
		if (tweenAlpha != null)
		{
			tweenAlpha.Kill (false);
			tweenAlpha = null;
		}
	}



	public void FadeIn (bool withSound = true, float duration = 0.08f)
	{
		FadeTo (1f, duration);

		if (withSound)
		{
			Audio.PlaySoundWindowOpen ();
		}
	}

	public void FadeOut (bool withSound = true, float duration = 0.05f)
	{
		FadeTo (0f, duration);

		if (withSound)
		{
			Audio.PlaySoundWindowClose ();
		}
	}

	public virtual void Show ()
	{
		// Cancels any running fade so it cannot later override the instant alpha.
		KillTweenAlpha ();
		SetAlpha (1f);
		UpdateActiveState ();
	}

	public virtual void Hide ()
	{
		KillTweenAlpha ();
		SetAlpha (0f);
		UpdateActiveState ();
	}

	public void SetAlpha (float targetAlpha)
	{
		alpha = targetAlpha;
		canvasGroup.alpha = alpha;

		if (scaleWithAlpha)
		{
			rectTransform.localScale = initialScale * alpha;
		}
	}

	private void UpdateActiveState ()
	{
		// Any alpha above 0.0001 keeps the object active.
		this.gameObject.SetActive (alpha > 0.0001f);
	}

	#endregion simple animations
}
