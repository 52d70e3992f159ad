/*
 * Pause menu shown over a running level. On enable it labels the level, updates the sound and
 * music button images, and dims the game with a darken overlay whose callback is CloseDialog; on
 * disable it removes that overlay. Each button plays a click and logs a "Game" analytics event,
 * then quits, resumes, restarts or switches the current level to wildcard mode. The dialog fades
 * itself out in each of those paths except the two wildcard refusals. Every lifecycle hook returns
 * early while the app state is none or unknown.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogPause : GenericDialog
{
    public Text title;
    public Button buttonMenu;
    public Button buttonPlay;
    public Button buttonPlayWildcard;
    public Button buttonRestart;
    public Button buttonSound;
    public Button buttonMusic;	

    #region Init and deinit =================================================================

    void OnEnable()
    {
        // Skips all setup while the app state is none or unknown, so nothing on UserInterface or
        // Game is touched then.
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown)
            return;

        title.text = "关卡 " + Game.currentLevelNumber;
        UserInterface.GetInstance().UpdateImageButtonSound(buttonSound);
        UserInterface.GetInstance().UpdateImageButtonMusic(buttonMusic);
        // Passing CloseDialog makes a tap on the darken overlay do the same as the resume button.
        UserInterface.GetInstance().ShowInGameDarken(CloseDialog);

		CustomAnalytics.LogUIEvent("Game", "Options");

		GenericDialog.FireDialogEnabledEvent();
		AndroidModel.AdShowFailed ();
    }

    void OnDisable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown)
            return;

        UserInterface.GetInstance().HideInGameDarken();
    }
    #endregion

    #region Button events ===================================================================

    public void OnButtonQuit()
    {
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Game", "Options - Menu");

        UserInterface.GetInstance().ExitLevel();
		FadeOut(true);
	}

	public void OnButtonPlay()
	{
		Audio.PlaySoundButton();
        CloseDialog();
	}

    /// <summary>
    /// Shared by OnButtonPlay and the overlay callback; the game is unpaused before the fade-out
    /// starts.
    /// </summary>
    public void CloseDialog()
    {
		CustomAnalytics.LogUIEvent("Game", "Options - Resume");
		Game.Unpause();
		FadeOut(true);
    }

	public void OnButtonPlayWildcard()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Game", "Options - Wildcard");

        // There are three outcomes. If the level is already in wildcard mode, an info dialog
        // opens. With at least one wildcard, one is spent, the running level becomes
        // NormalWildcard and play resumes. With none, the no-wildcards dialog opens and this
        // dialog stays up.
        if (Game.currentGameMode == GameMode.NormalWildcard)
        {
            UserInterface.GetInstance().OpenModalDialog(UserInterface.GetInstance().dialogGameAlreadyWildcard);
        }   else
            if (Economy.wildcards > 0)
            {
                // Without an Economy instance the mode still switches below; only the wildcard
                // consumption is skipped.
                if (Economy.hasInstance)
                    Economy.ConsumeWildcard();

                Game.currentGameMode = GameMode.NormalWildcard;
                UserInterface.GetInstance().displayWildcardGame.gameObject.SetActive(true);
                Game.Unpause();
                FadeOut(true);
		   }
		   else
               UserInterface.GetInstance().OpenModalDialog(UserInterface.GetInstance().dialogNoWildcards);
    }

	public void OnButtonRestart()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Game", "Options - Restart");

		UserInterface.GetInstance().OnRestartGame();
		FadeOut(true);
	}
    #endregion

}
