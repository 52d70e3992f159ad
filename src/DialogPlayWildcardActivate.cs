/*
 * Confirmation step for free play on levelNumber, which the opener sets before showing it.
 * Confirming spends one wildcard and starts the level in NormalWildcard mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogPlayWildcardActivate : GenericDialog
{
    public int levelNumber;
    
    #region Init and deinit  ================================================================

    void OnEnable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown)
            return;

        GenericDialog.FireDialogEnabledEvent();
    }

    void OnDisable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown)
            return;
    }
    #endregion


    #region Callback methods ================================================================

    public void OnButtonYes()
    {
        Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Menu", "Free Play - Confirm");

		// Without an Economy instance no wildcard is spent, but the level below still starts in
		// wildcard mode.
		if (Economy.hasInstance)
			Economy.ConsumeWildcard();

        UserInterface.GetInstance().CloseModalDialog(false);
        UserInterface.GetInstance().StartLevel(levelNumber, GameMode.NormalWildcard);

    }

    #endregion

}
