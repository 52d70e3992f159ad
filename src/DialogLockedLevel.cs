/*
 * Logs an analytics event and fires the dialog-enabled event when shown, unless the app is booting
 * or in an unknown state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DialogLockedLevel : GenericDialog
{
	public int levelNumber;

	private void OnEnable()
	{
		if (Globals.appState != AppState.boot && Globals.appState != AppState.unknown)
		{
			CustomAnalytics.LogUIEvent("Menu", "Locked Level");
			GenericDialog.FireDialogEnabledEvent();
		}
	}

	private void OnDisable()
	{
	}
}
