/*
 * Shows a paged help tutorial. Start first moves the rect's pivot onto pivotRect. Each enable
 * resets the dialog to page one. Next cross-fades to the following page, and after the last page
 * it closes the dialog. OnDisable logs where the user left and sets a viewed flag in user prefs.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DialogHelp : GenericDialog
{
	public RectTransform pivotRect;

	public Image[] helpImages;

	public Text[] helpLabels;

	public Image[] pageImages;

	private int currentIndex;

	public Button buttonNext;

	private const string wasViewedPPKey = "HelpDialogWasViewed";

	/// <summary>
	/// The flag becomes true on any close outside boot, not only when every page was seen.
	/// </summary>
	public static bool WasViewed()
	{
		return UserPrefs.getBool(wasViewedPPKey, false);
	}

	public override void Start()
	{
		UpdatePivot();
		base.Start();
	}

	private void OnEnable()
	{
		if (Globals.appState != AppState.boot && Globals.appState != AppState.unknown)
		{
			SetFirstPage();
			GenericDialog.FireDialogEnabledEvent();
		}
	}

	/// <summary>
	/// With four pages, finishing through Next leaves currentIndex at 4, which logs "Next" and
	/// reports the tutorial complete. Closing earlier logs the page shown, for example "Step 3" at
	/// index 2.
	/// </summary>
	private void OnDisable()
	{
		if (Globals.appState != AppState.boot && Globals.appState != AppState.unknown)
		{
			string text = "Next";
			if (currentIndex < 4)
			{
				text = "Step " + (currentIndex + 1);
			}
			CustomAnalytics.LogUIEvent("Help", "Close - " + text);
			if (currentIndex == 4)
			{
				TrackingManager.sendTutorialComplete();
			}
			UserPrefs.setBool(wasViewedPPKey, true);
		}
	}

	/// <summary>
	/// Moves the pivot onto pivotRect and shifts localPosition so the rect does not move. Example:
	/// size 400x200 and pivotRect at local (100, -50) give an offset of (0.25, -0.25). The pivot
	/// goes from 0.5,0.5 to 0.75,0.25, and localPosition moves by (+100, -50).
	/// </summary>
	private void UpdatePivot()
	{
		if (!(rectTransform == null))
		{
			Vector2 size = rectTransform.rect.size;
			Vector3 localPivotPoint = rectTransform.InverseTransformPoint(pivotRect.position);
			Vector2 pivotOffset = new Vector2(localPivotPoint.x, localPivotPoint.y);
			pivotOffset.x /= size.x;
			pivotOffset.y /= size.y;
			Vector2 newPivot = rectTransform.pivot + pivotOffset;
			Vector2 pivotDelta = rectTransform.pivot - newPivot;
			Vector3 positionDelta = new Vector3(pivotDelta.x * size.x, pivotDelta.y * size.y);
			rectTransform.pivot = newPivot;
			rectTransform.localPosition -= positionDelta;
		}
	}

	/// <summary>
	/// Old tweens are killed first, so a fade left running by AdvancePage cannot override the alpha
	/// reset. helpImages and helpLabels need at least as many entries as pageImages.
	/// </summary>
	private void SetFirstPage()
	{
		for (int i = 0; i < pageImages.Length; i++)
		{
			helpImages[i].DOKill();
			helpLabels[i].DOKill();
			if (i == 0)
			{
				pageImages[i].color = Color.white;
				helpImages[i].gameObject.SetActive(true);
				helpLabels[i].gameObject.SetActive(true);
			}
			else
			{
				pageImages[i].color = Color.grey;
				helpImages[i].gameObject.SetActive(false);
				helpLabels[i].gameObject.SetActive(false);
			}
			helpImages[i].color = Teltavex.Utils.SetAlpha(helpImages[i].color, 1f);
			helpLabels[i].color = Teltavex.Utils.SetAlpha(helpLabels[i].color, 1f);
		}
		currentIndex = 0;
		CustomAnalytics.LogUIEvent("Help", "Step 1");
	}

	/// <summary>
	/// The image fades out over 0.15 s and then the next fades in over 0.15 s, while the labels
	/// switch at once. The caller must make sure a next page exists.
	/// </summary>
	private void AdvancePage()
	{
		pageImages[currentIndex].color = Color.grey;
		pageImages[currentIndex + 1].color = Color.white;
		Image currHelpImage = helpImages[currentIndex];
		Image nextHelpImage = helpImages[currentIndex + 1];
		nextHelpImage.gameObject.SetActive(true);
		nextHelpImage.color = Teltavex.Utils.SetAlpha(nextHelpImage.color, 0f);
		currHelpImage.DOColor(Teltavex.Utils.SetAlpha(currHelpImage.color, 0f), 0.15f).OnComplete(delegate
		{
			currHelpImage.gameObject.SetActive(false);
			nextHelpImage.DOColor(Teltavex.Utils.SetAlpha(nextHelpImage.color, 1f), 0.15f);
		});
		Text currentLabel = helpLabels[currentIndex];
		Text nextLabel = helpLabels[currentIndex + 1];
		currentLabel.gameObject.SetActive(false);
		nextLabel.gameObject.SetActive(true);
		currentIndex++;
		CustomAnalytics.LogUIEvent("Help", "Step " + (currentIndex + 1));
	}

	public void OnButtonNext()
	{
		if (currentIndex < pageImages.Length - 1)
		{
			AdvancePage();
		}
		else
		{
			// Moving one past the last index makes OnDisable count this close as a finished
			// tutorial.
			currentIndex++;
			UserInterface.GetInstance().CloseModalDialog(true);
		}
	}
}
