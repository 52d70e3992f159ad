/*
 * Shows the end-of-level result and plays its reward animations. OnEnable resets the share
 * buttons, blocks touch input and calls UpdateDialogData. UpdateDialogData compares the level's
 * points and record from level start with this run's time, and picks one of three layouts: already
 * at maximum points, maximum reached this run, or still short of it. It then runs one DOTween
 * sequence that animates newly earned points, may open the five-point dialog, and may grant record
 * lives. OnAnimationFinish, at the end of that sequence, gives touch input back. Share buttons run
 * a coroutine that captures a screenshot once per showing before sharing.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DialogFinish : GenericDialog
{
	public int levelNumber;

	public int oldPoints;

	public float oldTime;

	public float newTime;

	public int newPoints;

	public Text titleLabel;

	public Image[] titlePoints;

	public Text leftTimeMinSec;

	public Text leftTimeHundreds;

	public Text leftTimeMinSecDif;

	public Text leftTimeHundredsDif;

	public Image rightTimeImageBg;

	public Text rightTimeLabel;

	public Text rightTimeLabelPoint;

	public Image rightTimeImagePoint;

	public Text rightTimeMinSec;

	public Text rightTimeHundreds;

	public Text rightTimeMinSecDif;

	public Text rightTimeHundredsDif;

	public RectTransform parentTimeDisplay;

	public GameObject parentFreePlayDescription;

	public GameObject parentNewRecord;

	public Text textQuantityRecordReward1;

	public Text textNewRecord;

	public RectTransform recordAnimationOrigin;

	public Button buttonReplay;

	public Button buttonMenu;

	public Button buttonShareFacebook;

	public Button buttonShareTwitter;

	public Button buttonShareOther;

	private Sequence sequenceNewRecord;

	private bool shareScreenShotReady;

	/// <summary>
	/// Skipped entirely while the app is booting or in an unknown state, and OnDisable applies the
	/// same check, so the event subscription stays paired.
	/// </summary>
	private void OnEnable()
	{
		if (Globals.appState == AppState.boot || Globals.appState == AppState.unknown)
		{
			return;
		}
		parentTimeDisplay.anchoredPosition = Vector2.up * 520f;
		buttonShareFacebook.gameObject.SetActive(false);
		buttonShareTwitter.gameObject.SetActive(false);
		buttonShareOther.gameObject.SetActive(false);
		// Removed again in OnDisable; the handler only hides the loading overlay that the share
		// buttons show.
		Economy.SharingFinishedEvent += OnSharingFinishedEvent;
		// Touch stays blocked until OnAnimationFinish runs at the very end of the reward sequence
		// built in UpdateDialogData.
		UserInterface.touchActive = false;
		// Cleared on every showing, so StartShare captures a fresh screenshot for this result.
		shareScreenShotReady = false;
		UpdateDialogData();
		UserInterface.GetInstance().ShowInGameDarken(null, 0.5f);
		CustomAnalytics.LogUIEvent("Game", "Finish");
		GenericDialog.FireDialogEnabledEvent();
		AndroidModel.AdShowFailedDead();
	}

	private void OnDisable()
	{
		if (Globals.appState == AppState.boot || Globals.appState == AppState.unknown)
		{
			return;
		}
		Economy.SharingFinishedEvent -= OnSharingFinishedEvent;
		if (sequenceNewRecord != null)
		{
			sequenceNewRecord.Kill();
		}
		sequenceNewRecord = null;
		UserInterface.GetInstance().HideInGameDarken();
	}

	/// <summary>
	/// Reads the level snapshot taken at level start and the run's time, sets the layout flags,
	/// fills the labels, saves the economy, and then builds the reward animation sequence.
	/// </summary>
	private void UpdateDialogData()
	{
		Economy.LevelData levelDataOnStart = UserInterface.GetInstance().levelDataOnLevelStart;
		levelNumber = Game.currentLevelNumber;
		oldPoints = levelDataOnStart.currentPoints;
		oldTime = levelDataOnStart.record;
		newTime = Game.levelTime;
		newPoints = Economy.GetNumberOfPointsForTime(levelNumber, newTime);
		int targetPoint = 0;
		float displayedTime = newTime;
		int minutes = 0;
		int seconds = 0;
		int hundreds = 0;
		float leftTimeDifference = 0f;
		float rightTime = 0f;
		float rightTimeDifference = 0f;
		bool showLeftDifference = false;
		bool showRightTime = false;
		bool showRightDifference = false;
		bool showBestLabel = false;
		bool showTargetPoint = false;
		bool isNewRecord = false;
		bool showFreePlay = false;
		// Level was already at maximum points. A faster time becomes the new record. Otherwise the
		// old best is shown with a signed gap; for example, old 40.00 and new 42.50 give -2.50,
		// shown with a "-" sign.
		if (oldPoints == EconomySettings.maxPointsForLevel)
		{
			showFreePlay = true;
			showRightTime = true;
			showBestLabel = true;
			if (newTime < oldTime)
			{
				rightTime = newTime;
				showFreePlay = false;
				isNewRecord = true;
				showRightDifference = false;
			}
			else
			{
				rightTime = oldTime;
				// An equal time shows the best with no difference line.
				if (oldTime != newTime)
				{
					rightTimeDifference = oldTime - newTime;
					showRightDifference = true;
				}
			}
		}
		else if (newPoints == EconomySettings.maxPointsForLevel)
		{
			// Maximum points were reached for the first time in this run. The new time is shown as
			// the best, but isNewRecord stays false, so no record lives are given.
			showFreePlay = true;
			showRightTime = true;
			showBestLabel = true;
			rightTime = newTime;
			showRightDifference = false;
		}
		else
		{
			// Both counts are below the maximum here. The target is one point above the better of
			// the two; for example, old 2 and new 3 give a target of 4.
			if (newPoints > oldPoints)
			{
				targetPoint = newPoints + 1;
			}
			else
			{
				targetPoint = oldPoints + 1;
			}
			// rightTime is the threshold time for the target point, looked up at index targetPoint
			// - 1. The difference is that threshold minus the run time; for example, 30.00 - 33.20
			// = -3.20, shown with a "-" sign.
			rightTimeDifference = (rightTime = Economy.GetPointTimesForLevel(levelNumber)[targetPoint - 1]) - newTime;
			showRightTime = true;
			showRightDifference = true;
			showTargetPoint = true;
		}
		// Free play and new record never both hold, so the height ends as 920 or 1040.
		float dialogHeight = 1100f;
		if (showFreePlay)
		{
			dialogHeight = 1220f;
		}
		if (isNewRecord)
		{
			dialogHeight = 1220f;
		}
		dialogHeight -= 180f;
		rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, dialogHeight);
		// Title points show only what was held at level start. Points earned in this run light up
		// later through the sequence.
		int startPoints = levelDataOnStart.currentPoints;
		titleLabel.text = "关卡 " + levelNumber;
		for (int i = 0; i < titlePoints.Length; i++)
		{
			titlePoints[i].rectTransform.localScale = Vector3.one;
			if (i < startPoints)
			{
				titlePoints[i].color = Color.white;
			}
			else
			{
				titlePoints[i].color = new Color(0.118f, 0.118f, 0.118f, 1f);
			}
		}
		textQuantityRecordReward1.text = "+" + Economy.livesForRecord.ToString();
		// The left side always shows this run's own time.
		Teltavex.Utils.GetSplitedTime(displayedTime, out minutes, out seconds, out hundreds);
		leftTimeMinSec.text = minutes.ToString("00") + ":" + seconds.ToString("00") + ".";
		leftTimeHundreds.text = hundreds.ToString("00");
		leftTimeMinSecDif.gameObject.SetActive(showLeftDifference);
		leftTimeHundredsDif.gameObject.SetActive(showLeftDifference);
		if (showLeftDifference)
		{
			Teltavex.Utils.GetSplitedTime(Mathf.Abs(leftTimeDifference), out minutes, out seconds, out hundreds);
			leftTimeMinSecDif.text = ((leftTimeDifference > 0f) ? "+" : "-");
			leftTimeMinSecDif.text += minutes.ToString("00") + ":" + seconds.ToString("00") + ".";
			leftTimeHundredsDif.text = hundreds.ToString("00");
		}
		rightTimeLabel.gameObject.SetActive(true);
		rightTimeLabel.text = "时间为";
		rightTimeLabel.rectTransform.anchoredPosition = new Vector2(240f, 80f);
		if (showBestLabel)
		{
			rightTimeLabel.text = "最佳";
			rightTimeLabel.rectTransform.anchoredPosition = new Vector2(290f, 80f);
		}
		rightTimeLabelPoint.gameObject.SetActive(showTargetPoint);
		rightTimeImagePoint.gameObject.SetActive(showTargetPoint);
		if (showTargetPoint)
		{
			rightTimeLabelPoint.text = targetPoint.ToString();
		}
		rightTimeImageBg.gameObject.SetActive(showRightTime);
		rightTimeMinSec.gameObject.SetActive(showRightTime);
		rightTimeHundreds.gameObject.SetActive(showRightTime);
		if (showRightTime)
		{
			Teltavex.Utils.GetSplitedTime(rightTime, out minutes, out seconds, out hundreds);
			rightTimeMinSec.text = minutes.ToString("00") + ":" + seconds.ToString("00") + ".";
			rightTimeHundreds.text = hundreds.ToString("00");
		}
		rightTimeMinSecDif.gameObject.SetActive(showRightDifference);
		rightTimeHundredsDif.gameObject.SetActive(showRightDifference);
		if (showRightDifference)
		{
			Teltavex.Utils.GetSplitedTime(Mathf.Abs(rightTimeDifference), out minutes, out seconds, out hundreds);
			rightTimeMinSecDif.text = ((rightTimeDifference > 0f) ? "+" : "-");
			rightTimeMinSecDif.text += minutes.ToString("00") + ":" + seconds.ToString("00") + ".";
			rightTimeHundredsDif.text = hundreds.ToString("00");
		}
		parentFreePlayDescription.SetActive(showFreePlay);
		parentNewRecord.SetActive(isNewRecord);
		Economy.Save();
		// The sequence starts with a 0.4 s wait. Each point earned in this run then jumps to scale
		// 1.5 and eases back to 1 over 0.2 s. When that tween starts, it plays a sound, adds one
		// to the points display and turns the point white. For example, going from 2 to 4 points
		// animates indices 2 and 3 and takes about 0.8 s.
		Sequence act = DOTween.Sequence();
		if (levelDataOnStart.currentPoints < newPoints)
		{
			float initialDelay = 0.4f;
			float pointDelay = 0f;
			float pointScaleDuration = 0.2f;
			act.AppendInterval(initialDelay);
			for (int j = levelDataOnStart.currentPoints; j < newPoints; j++)
			{
				Image target = titlePoints[j];
				act.AppendCallback(delegate
				{
					target.rectTransform.localScale = Vector3.one * 1.5f;
				});
				act.Append(target.rectTransform.DOScale(Vector3.one, pointScaleDuration).SetRelative(false).SetEase(Ease.OutCubic)
					.OnStart(delegate
					{
						Audio.PlaySoundPoint();
						UserInterface.GetInstance().displayAllPoints.Add(1);
						target.color = new Color(1f, 1f, 1f, 1f);
					})
					.OnComplete(delegate
					{
						target.rectTransform.localScale = Vector3.one;
					}));
				act.AppendInterval(pointDelay);
			}
			// The five-point dialog is positioned now but opened only after every point animation
			// has played.
			if (newPoints == EconomySettings.maxPointsForLevel)
			{
				UserInterface.GetInstance().dialogFinish5Points.rectTransform.anchoredPosition = Vector2.up * 23f;
				act.AppendCallback(delegate
				{
					UserInterface.GetInstance().OpenModalDialog(UserInterface.GetInstance().dialogFinish5Points, false, true);
				});
			}
		}
		if (isNewRecord)
		{
			// The sequence waits for the whole lives animation before it continues.
			float addAnimationDuration = UserInterface.GetInstance().displayAllLives.GetAddAnimationDuration(Economy.livesForRecord, true, true);
			act.AppendCallback(delegate
			{
				UserInterface.GetInstance().displayAllLives.AddAnimated(Economy.livesForRecord, recordAnimationOrigin, 60f, false);
			});
			act.AppendInterval(addAnimationDuration);
			// A separate blink loop starts right away: fade out over 0.2 s, hold 0.2 s, fade in
			// over 0.2 s, hold 0.2 s, for a 0.8 s cycle. It repeats without end until OnDisable
			// kills it.
			textNewRecord.color = Teltavex.Utils.SetAlpha(textNewRecord.color, 1f);
			sequenceNewRecord = DOTween.Sequence();
			sequenceNewRecord.Append(textNewRecord.DOColor(Teltavex.Utils.SetAlpha(textNewRecord.color, 0f), 0.2f));
			sequenceNewRecord.AppendInterval(0.2f);
			sequenceNewRecord.Append(textNewRecord.DOColor(Teltavex.Utils.SetAlpha(textNewRecord.color, 1f), 0.2f));
			sequenceNewRecord.AppendInterval(0.2f);
			sequenceNewRecord.SetLoops(-1);
			sequenceNewRecord.Play();
		}
		// After a final 0.25 s pause, OnAnimationFinish re-enables touch.
		act.AppendInterval(0.25f);
		act.AppendCallback(OnAnimationFinish);
		act.Play();
	}

	private void OnAnimationFinish()
	{
		UserInterface.touchActive = true;
	}

	/// <summary>
	/// Hides the loading overlay whether or not sharing succeeded.
	/// </summary>
	private void OnSharingFinishedEvent(bool succes)
	{
		UserInterface.GetInstance().HideLoading(0.2f);
	}

	public void OnButtonShareFacebook()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Game", "Finish - Facebook");
		UserInterface.GetInstance().ShowLoading(0f, 0.8f);
		StartCoroutine(StartShare(SocialManager.SharePlatform.Facebook));
	}

	public void OnButtonShareTwitter()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Game", "Finish - Twitter");
		UserInterface.GetInstance().ShowLoading(0f, 0.8f);
		StartCoroutine(StartShare(SocialManager.SharePlatform.Twitter));
	}

	public void OnButtonShareOther()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Game", "Finish - Other");
		UserInterface.GetInstance().ShowLoading(0f, 0.8f);
		StartCoroutine(StartShare(SocialManager.SharePlatform.Other));
	}

	/// <summary>
	/// Waits one frame, then captures the screenshot only once per showing. It waits two more
	/// frames before calling Economy.Share. The five-star record test repeats the new-record rule:
	/// the level was at maximum points and its old record is slower than this run.
	/// </summary>
	private IEnumerator StartShare(SocialManager.SharePlatform sharePlatform)
	{
		yield return null;
		if (!shareScreenShotReady)
		{
			bool isNewFiveStarsRecord = false;
			if (UserInterface.GetInstance().levelDataOnLevelStart.currentPoints == EconomySettings.maxPointsForLevel && UserInterface.GetInstance().levelDataOnLevelStart.record > Game.levelTime)
			{
				isNewFiveStarsRecord = true;
			}
			ShareScreenshot.TakeScreenshotInstant(Game.currentLevelNumber, Game.levelTime, isNewFiveStarsRecord);
			shareScreenShotReady = true;
			yield return null;
			yield return null;
		}
		Economy.Share(sharePlatform, false, "");
	}

	public void OnButtonReplay()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Game", "Finish - Replay");
		FadeOut(true, 0.05f);
		UserInterface.GetInstance().dialogsTouchCatcher.gameObject.SetActive(false);
		// A run that finished at maximum points restarts in NormalWildcard mode.
		if (newPoints == EconomySettings.maxPointsForLevel)
		{
			Game.currentGameMode = GameMode.NormalWildcard;
		}
		UserInterface.GetInstance().OnRestartGame();
	}

	/// <summary>
	/// Analytics logs this button as "Next" even though it leaves the level.
	/// </summary>
	public void OnButtonMenu()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Game", "Finish - Next");
		FadeOut(true, 0.05f);
		UserInterface.GetInstance().dialogsTouchCatcher.gameObject.SetActive(false);
		UserInterface.GetInstance().ExitLevel(0f, null);
	}
}
