/*
 * Reports the bonus points from a data update, then applies the new Economy settings and resyncs
 * the displays and the level scroll.
 */
using UnityEngine;

using UnityEngine.UI;




public class DialogDataUpdated : GenericDialog

{

	public Text textQuantity;

	public Text infoLine2;



	public void OnEnable()

	{

		if (Globals.appState == AppState.indexTest || Globals.appState == AppState.unknown)

			return;



		int bonus = Economy.totalBonusPoints;

		textQuantity.text = bonus.ToString();

		// Only exactly 1 uses the singular, so 0 reads as "0 bonus points."
		if (bonus == 1)

		{

			infoLine2.text = "bonus point.";

		}

		else

		{

			infoLine2.text = "bonus points.";

		}



		// The bonus is read before the settings are applied.
		Economy.ApplyNewSettings();

		UserInterface.GetInstance().SyncDisplaysOnce();

		UserInterface.GetInstance().scrollLevels.UpdateAspect();



		// Fire the event after everything else is done

		FireDialogEnabledEvent();

	}



	public void OnButtonOk()

	{

		UserInterface.GetInstance().CloseModalDialog(true);

	}

}
