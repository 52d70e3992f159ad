using System;


using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;



/// <summary>
/// Cross-promotion pop-up shown on a schedule, with show counts and state kept in UserPrefs.
/// </summary>
public class DialogCrossPromo : GenericDialog

{

	// Keys for UserPrefs

	const string ppKeyShownCountBeforeAction = "CrossPromoShownCountBeforeAction";

	const string ppKeyShownCountAfterAction = "CrossPromoShownCountAfterAction";

	const string ppKeyLastShown = "CrossPromoLastShown";

	const string ppKeyActionTaken = "CrossPromoActionTaken";



	const string crossPromoCampaignID = "Trials To Evo";



	const string appsFlyerEvoAppId = "YOUR_PROMOTED_APP_ID";



	RectTransform buttonGoRT;

	public Button buttonGo;

	public Text buttonGoLabel;



	/// <summary>

	/// How ofthe the cross promo was shown WITHOUT taking the action

	/// </summary>

	public static int GetShownCountBeforeAction()

	{

		return UserPrefs.getInt(ppKeyShownCountBeforeAction, 0);

	}



	/// <summary>

	/// How many times the cross promo was shown after taking the action

	/// (as the last action is supposed to be removable)

	/// </summary>

	public static int GetShownCountAfterAction()

	{

		return UserPrefs.getInt(ppKeyShownCountAfterAction, 0);

	}



	public static DateTime GetLastShown()

	{

		// With no stored date the default is one year ago, so the first check always passes the
		// interval.
		return UserPrefs.getDate(ppKeyLastShown, DateTime.UtcNow.AddYears(-1));

	}



	public static bool WasActionTaken()

	{

		return UserPrefs.getBool(ppKeyActionTaken, false);

	}



	public static void TakeAction()

	{

		// The flag is saved before the store opens, so the scheduling counts it even if the app is
		// left straight away.
		UserPrefs.setBool(ppKeyActionTaken, true);

		Economy.Save();



		Dictionary<string, string> customParams = new Dictionary<string, string>();



		AppsFlyer.trackAndOpenStore(appsFlyerEvoAppId, crossPromoCampaignID, customParams);

		Application.OpenURL(RemoteVariables.crossPromoURL_android);

	}



	public static void TrackCrossPromoWasShown()

	{

		AppsFlyer.trackCrossPromoteImpression(appsFlyerEvoAppId, crossPromoCampaignID);

	}



	/// <summary>

	/// Return true if this should be shown.

	/// </summary>

	public static bool WillShow()

	{

		DateTime now = DateTime.UtcNow;



		DateTime lastShown = GetLastShown();
        int shownCountBeforeAction = GetShownCountBeforeAction();

		int shownCountAfterAction = GetShownCountAfterAction();
        bool actionTaken = WasActionTaken();



		// Do not show if the user has taken the action and it was shown since

		if (actionTaken && shownCountAfterAction > 0)

		{

			return false;

		}



		// 86400 seconds; the interval is 1 day, or 3 days (259200 s) once the action is taken or
		// after more than three shows.
		int secondsInADay = 24 * 60 * 60;



		int secondsInBetween = secondsInADay;



		// Show less often if the user has taken the action

		if (actionTaken)

		{

			secondsInBetween = secondsInADay * 3;

		}

		// Show less often once it was shown more than three times

		else if (shownCountBeforeAction > 3)

		{

			secondsInBetween = secondsInADay * 3;

		}



		// The comparison is strict: shown at 10:00 with a one-day interval, it appears again only
		// after 10:00 the next day.
		return now.CompareTo(lastShown.AddSeconds(secondsInBetween)) > 0;

	}



	void OnEnable()

	{

		// The RectTransform is cached before the state check so it is set whatever the state.
		if (buttonGoRT == null)

		{

			buttonGoRT = buttonGo.GetComponent<RectTransform>();

		}



		if (Globals.appState == AppState.indexTest || Globals.appState == AppState.unknown)

			return;



		buttonGo.interactable = true;



		buttonGoLabel.text = RemoteVariables.crossPromoButtonLabel;

		// The button is sized to the remote label text plus 130 units of padding.
		this.buttonGoRT.sizeDelta = new Vector2(this.buttonGoLabel.preferredWidth + 130, this.buttonGoRT.sizeDelta.y);



		// The date of the last show is always this one

		UserPrefs.setDate(ppKeyLastShown, DateTime.UtcNow);



		// Only one of the two counters is increased per show, depending on whether the action was
		// taken.
		if (WasActionTaken())

		{

			UserPrefs.setInt(ppKeyShownCountAfterAction, GetShownCountAfterAction() + 1);

		}

		else

		{

			UserPrefs.setInt(ppKeyShownCountBeforeAction, GetShownCountBeforeAction() + 1);

		}



		CustomAnalytics.LogUIEvent("Cross Promotion", "Window View");



		TrackCrossPromoWasShown();

	}



	void OnDisable()

	{

		if (Globals.appState == AppState.indexTest || Globals.appState == AppState.unknown)

			return;



		buttonGo.interactable = false;

	}



	public void OnButtonGo()

	{		

		CustomAnalytics.LogUIEvent("Cross Promotion", "Window Click");



		// The dialog is closed before TakeAction opens the store.
		UserInterface.GetInstance().CloseModalDialog(true);

		TakeAction();

	}

}
