using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown in the menu when the player has no wildcards; leads to the shop's wildcard tab.
/// </summary>
public class DialogNoWildcards : GenericDialog {

    void OnEnable() 
	{
		//don't execute when the application is starting or quitting
		if(Globals.appState == AppState.unknown || Globals.appState == AppState.startup) return;

        CustomAnalytics.LogUIEvent("Menu", "Zero Wildcards");
    }

    void OnDisable()
    {
		//don't execute when the application is starting or quitting
		if(Globals.appState == AppState.unknown || Globals.appState == AppState.startup) return;

		//sync displays
		UserInterface.GetInstance().SyncDisplays(true); //update wildcard quantity
    }

    
    public void OnButtonShop()
    {
        Audio.PlaySoundButton();
        CustomAnalytics.LogUIEvent("Menu", "Zero Wildcards to Shop");
        UserInterface.GetInstance().CloseModalDialog();
        UserInterface.GetInstance().DoOpenShopWithSelectedTab(DialogShopWithTabs.ShopTabTypes.Wildcards, true);
    }
}
