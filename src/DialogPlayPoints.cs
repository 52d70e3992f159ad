/*
 * Pre-level dialog for one level. It shows the points earned, the best time and the time needed
 * for the next point, and routes the two play buttons. UpdateDialogData runs on enable and reads
 * the level data and point time table from Economy for levelNumber, so the opener must set
 * levelNumber before enabling it. Normal play needs at least one life; with zero lives the dialog
 * is swapped for a no-lives dialog, the wildcard variant when wildcards remain. The free-play
 * button passes the level number to the wildcard confirmation dialog instead of starting play
 * here.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogPlayPoints : GenericDialog
{
    public int levelNumber;
    public Text titleLabel;
    public Image[] titlePoints;
    public Text currentTimeMinSec;
    public Text currentTimeHundreds;
    public Text nextTimeLabel;
    public Text nextTimeMinSec;
    public Text nextTimeHundreds;
    public Text nextTimeMinSecDif;
    public Text nextTimeHundredsDif;
    public Button buttonPlay;
    public Button buttonPlayWildcard;

    #region Init and deinit  ================================================================

    void OnEnable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown)
            return;

        UpdateDialogData();

        // Subscribed here and removed in OnDisable, so the static event keeps no reference to a
        // disabled dialog.
        Economy.LivesChangedEvent += OnLivesChangedEvent;

        GenericDialog.FireDialogEnabledEvent();
    }

    void OnDisable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown)
            return;

        Economy.LivesChangedEvent -= OnLivesChangedEvent;
    }
    #endregion

    #region Data update =====================================================================

    private void UpdateDialogData()
    {
        Economy.LevelData levelData = Economy.GetLevelData(levelNumber);
        titleLabel.text = "关卡 " + levelNumber.ToString();
        // Icons with an index below currentPoints are lit white and the rest are dark grey. For
        // example, 3 icons with currentPoints 1 give icon 0 white and icons 1 and 2 grey.
        for (int i = 0; i < titlePoints.Length; i++)
        {
            if (i < levelData.currentPoints)
                titlePoints[i].color = Color.white;
            else
                titlePoints[i].color = new Color(0.118f, 0.118f, 0.118f, 1f);
        }

		// Numbers the next point from one: currentPoints 2 shows "3".
		nextTimeLabel.text = (levelData.currentPoints + 1).ToString();

        float record = levelData.record;
		// The table is indexed by currentPoints, so the entry read is the target time for the next
		// point, not for a point already held.
		float nextTime = Economy.GetPointTimesForLevel(levelNumber)[levelData.currentPoints];

        int min, sec, hun;

        // A record of 0 stands for no completed run: placeholder dashes are shown and both
        // difference labels are hidden.
        if (record == 0)
        {
            currentTimeMinSec.text = "- - : - -";
            currentTimeHundreds.text = "";

            nextTimeMinSecDif.gameObject.SetActive(false);
            nextTimeHundredsDif.gameObject.SetActive(false);
        }
        else
        {
            Teltavex.Utils.GetSplitedTime(record, out min, out sec, out hun);
            currentTimeMinSec.text = min.ToString("00") + ":" + sec.ToString("00") + ".";
            currentTimeHundreds.text = hun.ToString("00");

            // Mathf.Abs drops the sign of record minus nextTime and the minus sign is added as
            // text, so the label reads the same whichever time is larger.
            Teltavex.Utils.GetSplitedTime(Mathf.Abs(record - nextTime), out min, out sec, out hun);
            nextTimeMinSecDif.gameObject.SetActive(true);
            nextTimeHundredsDif.gameObject.SetActive(true);
            nextTimeMinSecDif.text = "-" + min.ToString("00") + ":" + sec.ToString("00") + ".";
            nextTimeHundredsDif.text = hun.ToString("00");
        }

        // The next-point target is formatted and shown whether or not a record exists.
        Teltavex.Utils.GetSplitedTime(nextTime, out min, out sec, out hun);
        nextTimeMinSec.text = min.ToString("00") + ":" + sec.ToString("00") + ".";
        nextTimeHundreds.text = hun.ToString("00");
    }

    void UpdateButtonPlay()
    {
        if (Economy.hasInstance)
            buttonPlay.interactable = (Economy.lives > 0);
    }

    #endregion
    #region Events listeners ================================================================

    void OnLivesChangedEvent(int delta)
    {
    }

    #endregion

    #region Callback methods ================================================================

    public void OnButtonPlay()
    {
        Audio.PlaySoundButton();
        CustomAnalytics.LogUIEvent("Menu", "Play");

        // With zero lives this dialog is closed and replaced. If wildcards remain, the no-lives
        // wildcard dialog receives levelNumber so it can start this level; otherwise the plain
        // no-lives dialog opens.
        if (Economy.lives == 0)
        {
            if (Economy.wildcards > 0)
            {
				CustomAnalytics.LogUIEvent("Menu", "Play - Zero Lives");

                UserInterface.GetInstance().CloseModalDialog();
                UserInterface.GetInstance().dialogNoLivesWildcard.levelNumber = levelNumber;
                UserInterface.GetInstance().OpenModalDialog(UserInterface.GetInstance().dialogNoLivesWildcard);
            }
            else
            {
                UserInterface.GetInstance().CloseModalDialog();
			    UserInterface.GetInstance().OpenModalDialog(UserInterface.GetInstance().dialogNoLivesNew);
            }
        }
        else
        {
            // With at least one life the dialog closes and the level starts straight away in
            // Normal mode.
            UserInterface.GetInstance().CloseModalDialog(false);
            UserInterface.GetInstance().StartLevel(levelNumber, GameMode.Normal);
        }
    }

    public void OnButtonPlayWildcard()
    {
        Audio.PlaySoundButton();
        CustomAnalytics.LogUIEvent("Menu", "Free Play");

        // With wildcards the confirmation dialog receives levelNumber, and the wildcard is spent
        // only when the player confirms there. With none, the no-wildcards dialog opens without
        // this dialog being closed first.
        if (Economy.wildcards > 0)
        {
			UserInterface.GetInstance().CloseModalDialog();
			UserInterface.GetInstance().dialogPlayWildcardActivate.levelNumber = levelNumber;
			UserInterface.GetInstance().OpenModalDialog(UserInterface.GetInstance().dialogPlayWildcardActivate, true);

        }
        else
        {
            UserInterface.GetInstance().OpenModalDialog(UserInterface.GetInstance().dialogNoWildcardsNew, true);
        }
    }
    #endregion

}
