/*
 * Fills the reward label with the lives granted for a record and fires the dialog-enabled event,
 * unless the app is booting.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogFinish5Points : GenericDialog
{
	public Text textQuantityRecordReward;

	private void OnEnable()
	{
		if (Globals.appState != AppState.boot && Globals.appState != AppState.unknown)
		{
			textQuantityRecordReward.text = "+" + Economy.livesForRecord.ToString();
			GenericDialog.FireDialogEnabledEvent();
		}
	}
}
