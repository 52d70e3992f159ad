/*
 * Shows how many wildcards an arena unlock grants, worded as singular or plural, and adds them
 * through Economy. This happens on each enable, so enabling the dialog again grants the wildcards
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogWildcardAwarded : GenericDialog
{
    public Text textQuantity;
    public Text infoLine2;
    public void OnEnable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown)
            return;

        // The count is read before AddWildcardsForArenaUnlock runs, so the label shows the amount
        // being granted now.
        int awardCount = Economy.GetWildcardsForArenaUnlock();
        if (awardCount == 1)
            infoLine2.text = "free play card.";
        else
            infoLine2.text = "free play cards.";

        textQuantity.text = awardCount.ToString();

        Economy.AddWildcardsForArenaUnlock();

        GenericDialog.FireDialogEnabledEvent();
    }

    public void OnButtonOk()
    {
        UserInterface.GetInstance().CloseModalDialog();
    }
}
