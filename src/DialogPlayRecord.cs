/*
 * Pre-level dialog that shows a level's current record time and the Economy.livesForRecord count
 * with a plus sign. Its play button starts the level in NormalWildcard mode. UpdateDialogData runs
 * on enable and reads levelNumber, so the opener must set it first.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogPlayRecord : GenericDialog
{
    public int levelNumber;
    public Text titleLabel;
    public Text currentTimeMinSec;
    public Text currentTimeHundreds;

	public Text textQuantityRecordReward;

    #region Init and deinit  ================================================================

	void OnEnable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown)
            return;

        UpdateDialogData();

		GenericDialog.FireDialogEnabledEvent();
    }

    #endregion

    #region Data update =====================================================================

    void UpdateDialogData()
    {
        Economy.LevelData levelData = Economy.GetLevelData(levelNumber);
        titleLabel.text = "关卡 " + levelNumber.ToString();

		textQuantityRecordReward.text = "+" + Economy.livesForRecord.ToString();
        
        float record = levelData.record;        

        int min, sec, hun;

        // Unlike DialogPlayPoints there is no branch for a zero record here, so a record of 0 is
        // formatted like any other time.
        Teltavex.Utils.GetSplitedTime(record, out min, out sec, out hun);
        currentTimeMinSec.text = min.ToString("00") + ":" + sec.ToString("00") + ".";
        currentTimeHundreds.text = hun.ToString("00");
    }
    #endregion

    #region Callback methods ================================================================

    public void OnButtonPlay()
    {
        Audio.PlaySoundButton();

        UserInterface.GetInstance().CloseModalDialog(false);
        // Starts straight in NormalWildcard mode; no wildcard is consumed in this dialog.
        UserInterface.GetInstance().StartLevel(levelNumber, GameMode.NormalWildcard);
    }

    #endregion

}
