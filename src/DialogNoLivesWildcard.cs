/*
 * Out-of-lives dialog that offers to spend a wildcard. Accepting consumes a wildcard when an
 * Economy instance exists; in game it switches to wildcard mode and respawns, and in menu it
 * starts levelNumber in that mode. Declining in game swaps this dialog for dialogNoLivesNew and
 * keeps the darken up, because it clears the flag that OnDisable checks.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogNoLivesWildcard : GenericDialog
{
    public int levelNumber;     //used to start the level from the menu
    /// <summary>
    /// Cleared only when handing over to the next dialog, so the darken stays visible between the
    /// two.
    /// </summary>
    private bool hideInGameDarkenOnDisable = true;

    void OnEnable() 
    {
		//don't execute when the application is starting or quitting
		if(Globals.appState == AppState.unknown || Globals.appState == AppState.startup) return;

		hideInGameDarkenOnDisable = true;
        if(Globals.appState == AppState.game) 
        {
            // Tapping the darken acts like declining.
            UserInterface.GetInstance().ShowInGameDarken(CloseDialog, 0);
            CustomAnalytics.LogUIEvent("Game", "Zero Lives Wildcard");
        }        
		FireDialogEnabledEvent();
    }
    void OnDisable() 
	{
		//don't execute when the application is starting or quitting
		if(Globals.appState == AppState.unknown || Globals.appState == AppState.startup) return;
        if (hideInGameDarkenOnDisable) UserInterface.GetInstance().HideInGameDarken();
    }
    public void CloseDialog()
    {
        // In game only Normal mode swaps dialogs; in any other game mode this does nothing.
        if (Globals.appState == AppState.game && Game.currentGameMode ==  GameMode.Normal) 
        {
            hideInGameDarkenOnDisable = false;
            CustomAnalytics.LogUIEvent("Game", "Zero Lives Wildcard - No");
            FadeOut(true, 0.05f);
            UserInterface.GetInstance().dialogNoLivesNew.FadeIn(true, 0.08f);
        }
        else if (Globals.appState == AppState.menu)
        {
            UserInterface.GetInstance().CloseModalDialog(true);
        }
    }
    public void OnButtonAccept()
    {
        Audio.PlaySoundButton();
        // Guarded so the accept flow still runs without an Economy instance.
        if (Economy.hasInstance) Economy.ConsumeWildcard();
        if (Globals.appState == AppState.game)
        {
            CustomAnalytics.LogUIEvent("Game", "Zero Lives Wildcard - Yes");
            // The mode is set and the wildcard display shown before the respawn is finished.
            Game.currentGameMode = GameMode.NormalWildcard;
            UserInterface.GetInstance().displayWildcardGame.gameObject.SetActive(true);
            UserInterface.GetInstance().FinishRespawn();
            FadeOut();
        }
        else if (Globals.appState == AppState.menu)
        {
            CustomAnalytics.LogUIEvent("Menu", "Play - Zero Lives Confirm");
            UserInterface.GetInstance().CloseModalDialog(false);
            UserInterface.GetInstance().StartLevel(levelNumber, GameMode.NormalWildcard);
        }
    }
}
