/*
 * Prompt asking the player to rate the app. Enabling it tells AskForRating that the prompt was
 * shown, and each button closes the dialog first, then either opens rating and reports it or
 * records the opt-out.
 */
using UnityEngine;

public class DialogRateOurApp : GenericDialog
{
    #region Init and deinit =================================================================

    void OnEnable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown)
            return;

        AskForRating.DidShowDialogNow();
        GenericDialog.FireDialogEnabledEvent();
    }

    void OnDisable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown)
            return;
    }
    #endregion

    #region Actions =========================================================================

    public void OnRateButtonClick()
    {
        // The dialog closes before RateApp runs, and the rating is reported to TrackingManager
        // afterwards.
        UserInterface.GetInstance().CloseModalDialog();
        AskForRating.RateApp();
        TrackingManager.sendRating();

    }

    public void OnDontAskMeAgain()
    {
        UserInterface.GetInstance().CloseModalDialog();
        AskForRating.SetDontAksMeAgain();
    }
    #endregion

}
