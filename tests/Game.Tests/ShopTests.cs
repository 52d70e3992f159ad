/*
 * Opens the shop from the no-lives and no-wildcards dialogs and checks its tabs, packs, purchases
 * completed through StoreStandIn, purchase tracking in a comma-decimal language, and level
 * settings fetched from the settings server. Device quits a fresh device, writes lives, wildcards
 * and any other edit into its save, and hands over to Start. Start rebuilds the scene from the
 * folder and, when given json, serves it at the Economy prefab's settings address before the
 * 3-second wait, so the start can fetch it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The shop (issue 10 job 7) and new economy settings from the settings server (job 10), through
// the scene that play/ builds.
public class ShopTests
{
	/// <summary>
	/// Looked up on every access, so it follows the interface rebuilt by each start.
	/// </summary>
	static DialogShopWithTabs Shop => UserInterface.GetInstance().dialogShopWithTabs;

	// The next start of a device after its first one, with saved lives and wildcards set under
	// Economy's own keys, edit run on its saved data, and the settings server answering json.
	static string Device(int lives, int wildcards, Action edit = null, string json = null)
	{
		string folder = Player.NewDevice();
		Player.Do("quit");
		// Written after the quit and before the next start, so the next start reads these values.
		PlayerPrefs.SetInt("kLives", lives);
		PlayerPrefs.SetInt("kWildcards", wildcards);
		edit?.Invoke();
		return Start(folder, json);
	}

	internal static string Start(string folder, string json = null)
	{
		World.Restart(folder);
		Play.Scene.Build(folder);
		if (json != null)
		{
			File.WriteAllText(Path.Combine(folder, "settings.json"), json);
			// The address is read from the Economy prefab's private newLevelTimesURL field, and
			// the file in the device folder is served in its place.
			string url = World.Private<string>(Resources.Load<GameObject>("Economy").GetComponent<Economy>(), "newLevelTimesURL");
			Player.Do("serve " + url + " " + Path.Combine(folder, "settings.json"));
		}
		Player.Do("wait 3");
		return folder;
	}

	static string ShopFromNoLives()
	{
		// With no lives, the play button opens the no-lives dialog, whose shop button leads here.
		return Player.Do("click \"button level 1\" OnButton", "wait 1", "click dialogPlayPoints OnButtonPlay", "wait 1", "click dialogNoLivesNew OnShop", "wait 1", "show");
	}

	// The tab panels that show (after the tab button, with tab).
	static string Tabs(int tab = -1)
	{
		if (tab >= 0) Player.Do("click dialogShopWithTabs OnTabButton " + tab);
		// Lists the active tab panels in a fixed order, joined by spaces; the result is empty when
		// none is active.
		return string.Join(" ", new[] { Shop.TabLives, Shop.TabWildcards, Shop.TabUnlock, Shop.TabSpecial }.Where(t => t.activeInHierarchy).Select(t => t.name));
	}

	[Fact]
	public void TheShopShowsOneTabAtATimeAndOffersOnlyPacksThatFit()
	{
		// 9950 lives and no wildcards: playing with a wildcard opens the no-wildcards dialog,
		// whose shop button opens the wildcards tab.
		Device(9950, 0);
		Player.Do("click \"button level 1\" OnButton", "wait 1", "click dialogPlayPoints OnButtonPlayWildcard", "wait 1");
		string shop = Player.Do("click dialogNoWildcardsNew OnButtonShop", "wait 1", "show");
		Assert.Contains("dialog DialogShopWithTabs (dialogShopWithTabs) | textBonusLivesUnlockArenas: 300 | textBonusLivesRemoveAds: 50 | textBonusLivesUnlockPlusRemove: 350 | textBonusLivesUnlockAndRemove: 400 | textQuantityBuyLives1: 100 | textQuantityBuyLives2: 335 | textQuantityBuyLives3: 600 | textQuantityBuyWildcards1: 5 | textQuantityBuyWildcards2: 17 | textQuantityBuyWildcards3: 30", shop);
		Assert.DoesNotContain("DialogNoWildcards", shop);
		Assert.Equal("TabWildcards", Tabs());

		// 9950 lives have no room for a lives pack under the 9999 cap; the wildcard packs fit.
		Assert.False(Shop.buttonBuyLives1.interactable);
		Assert.False(Shop.buttonBuyLives3.interactable);
		Assert.True(Shop.buttonBuyWildcards3.interactable);
		Assert.True(Shop.buttonUnlockArenas.interactable);

		Assert.Equal("TabLives", Tabs(0));
		Assert.Equal("TabUnlock", Tabs(2));
		Assert.True(Shop.TabUnlockToggle.isOn);
		// The Special tab has no panel of its own: every panel hides, as the code has it.
		Assert.Equal("", Tabs(3));

		Assert.DoesNotContain("DialogShopWithTabs", Player.Do("click dialogShopWithTabs CloseDialog", "wait 1", "show"));
	}

	/// <summary>
	/// A purchase the store never completes changes no counts, leaves the shop open and hides the
	/// loading image. A restore with nothing bought leaves everything as it was.
	/// </summary>
	[Fact]
	public void APurchaseAnswersUnpaidAndARestoreRestoresNothing()
	{
		Device(0, 0);
		Assert.Contains("dialog DialogShopWithTabs", ShopFromNoLives());

		string unpaid = Player.Do("click dialogShopWithTabs OnButtonLives1", "wait 1", "show");
		Assert.Contains("lives 0, points 0, wildcards 0", unpaid);
		Assert.Contains("dialog DialogShopWithTabs", unpaid);
		Assert.False(UserInterface.GetInstance().loadingImage.gameObject.activeSelf);

		// A finished unlock purchase closes the shop, paid or not; the arenas stay locked.
		Assert.DoesNotContain("DialogShopWithTabs", Player.Do("click dialogShopWithTabs OnTabButton 2", "click dialogShopWithTabs OnButtonUnlock", "wait 1", "show"));
		Assert.False(Economy.arenasPurchased);
		// Level 13 lies in a still-locked arena, so it opens no play dialog.
		Assert.DoesNotContain("dialog DialogPlayPoints", Player.Do("click \"button level 13\" OnButton", "wait 1", "show"));

		string restored = Player.Do("click UI OnButtonRestorePurchases", "wait 1", "show");
		Assert.Contains("app menu, game NoGame, level -1, time 0.00, lives 0, points 0, wildcards 0", restored);
		Assert.False(Economy.arenasPurchased);
		Assert.False(UserInterface.GetInstance().loadingImage.gameObject.activeSelf);
	}

	[Fact]
	public void ACompletedPurchaseLandsItsPackAndTheUnlockOpensEveryArenaForGood()
	{
		// A 335-life pack and a 5-wildcard pack land. The unlock then adds its 300 bonus lives,
		// giving 335 + 300 = 635, and cannot be bought again. Both survive a restart, after which
		// level 13 opens.
		string folder = Device(0, 0);
		ShopFromNoLives();
		Player.Do("click dialogShopWithTabs OnButtonLives2", "wait 1");
		Assert.Equal(PurchaseProcessingResult.Complete, StoreStandIn.CompletePurchase("LivesPack2"));
		StoreStandIn.CompletePurchase("WildcardsPack1");
		Assert.Contains("lives 335, points 0, wildcards 5", Player.Do("wait 1", "show"));

		Player.Do("click dialogShopWithTabs OnTabButton 2", "click dialogShopWithTabs OnButtonUnlock", "wait 1");
		StoreStandIn.CompletePurchase("Unlock");
		Assert.Contains("lives 635, points 0, wildcards 5", Player.Do("wait 3", "show"));
		Assert.False(Economy.CanPurchase(IAPManager.ProductIdsInternal.Unlock));

		Player.Restart(folder);
		Assert.Contains("lives 635, points 0, wildcards 5", Player.Show());
		Assert.Contains("dialog DialogPlayPoints (dialogPlayPoints) stars 0 | titleLabel: 关卡 13", Player.Do("click \"button level 13\" OnButton", "wait 1", "show"));
	}

	[Fact]
	public void AShopPackThatLandsInALevelClosesTheShopAndTheLevelGoesOn()
	{
		// The single life is spent when the level resets, which opens the no-lives dialog. The
		// 100-life pack lands during the level, so the shop and that dialog close and the level
		// stands ready to start.
		Device(1, 0);
		Player.Enter(1);
		Player.Do("swipe 540 400 540 1400", "wait 2", "click UI OnResetGame", "wait 3");
		Assert.Contains("dialog DialogShopWithTabs", Player.Do("click dialogNoLivesNew OnShop", "wait 1", "show"));

		StoreStandIn.CompletePurchase("LivesPack1");
		string on = Player.Do("wait 2", "show");
		Assert.Contains("app game, game ReadyToStart, level 1, time 0.00, lives 100", on);
		Assert.DoesNotContain("DialogShopWithTabs", on);
		Assert.DoesNotContain("DialogNoLives", on);
	}

	[Fact]
	public void APurchasesPriceGoesToTrackingWithADecimalPointUnderACommaLanguage()
	{
		// Under de-DE, numbers normally take a comma, so the tracked price must still read 1.99.
		World.InLanguage("de-DE", () =>
		{
			TrackingManager.SendPurchaseCompleted("Lives", "LivesPack1", 1.99m, "EUR");
			Assert.Equal("trackRichEvent af_purchase {af_price=1.99, af_revenue=1.99, af_currency=EUR, af_quantity=1, af_content_id=LivesPack1}", AppsFlyer.sent.Last());
		});
	}

	// Level 1 saved with a 20-second record at 2 points, which 25 seconds or less would make 5.
	const string NewTimes = "{\"date_\":\"2030-01-01 00:00:00\",\"levelTimes_\":{\"1\":[60,50,40,30,25],\"2\":[100,80,60,40,30]},\"adLocations_\":[],\"notifications_\":[],\"livesForRecord\":5}";

	/// <summary>
	/// Works only on a fresh save whose first six characters are level 1's empty entry. The assert
	/// guards that, and the replacement keeps everything after those six characters.
	/// </summary>
	static void Record20s()
	{
		string data = PlayerPrefs.GetString("kLevelData_");
		Assert.StartsWith("0;0;0;", data);
		PlayerPrefs.SetString("kLevelData_", "0;20;2;" + data.Substring(6));
	}

	[Fact]
	public void NewSettingsFromTheServerShowTheirBonusPointsAndTheirStarTimesApply()
	{
		// Level 2's first time in the served settings is 100 seconds, shown as 01:40. Level 1's
		// saved 2 points become 5, and the notice reports the 3-point difference.
		string folder = Device(100, 5, Record20s, NewTimes);
		// The notice opens on the new settings applied: the 2 points saved are 5 now.
		string updated = Player.Show();
		Assert.Contains("lives 100, points 5", updated);
		Assert.Contains("dialog DialogDataUpdated (dialogDataUpdated) | textQuantity: 3 | infoLine2: bonus points.", updated);

		string level2 = Player.Do("click dialogDataUpdated OnButtonOk", "wait 1", "click \"button level 2\" OnButton", "wait 1", "show");
		Assert.DoesNotContain("DialogDataUpdated", level2);
		Assert.Contains("nextTimeMinSec: 01:40.", level2);

		// Kept for the next start, with no notice again.
		Player.Do("quit");
		// No json this time, so the settings applied earlier come from the save.
		Start(folder);
		string next = Player.Do("click \"button level 2\" OnButton", "wait 1", "show");
		Assert.Contains("points 5", next);
		Assert.DoesNotContain("DialogDataUpdated", next);
		Assert.Contains("nextTimeMinSec: 01:40.", next);
	}

	[Fact]
	public void SettingsWithoutBonusApplyAtOnceAndOlderOrIncompleteOnesChangeNothing()
	{
		// Without the bonus field, the settings apply on this start with no notice. The same
		// settings served again change nothing visible. A set with an older date and a first time
		// of 90 for level 1 is not applied, so 01:00 stays.
		string folder = Device(100, 5, null, NewTimes.Replace(",\"livesForRecord\":5", ""));
		Assert.Contains("nextTimeMinSec: 00:31.", Player.Do("click \"button level 1\" OnButton", "wait 1", "show"));

		Player.Do("quit");
		Start(folder, NewTimes);
		string applied = Player.Do("click \"button level 1\" OnButton", "wait 1", "show");
		Assert.DoesNotContain("DialogDataUpdated", applied);
		Assert.Contains("nextTimeMinSec: 01:00.", applied);

		Player.Do("quit");
		Start(folder, NewTimes.Replace("2030", "2029").Replace("60,50", "90,50"));
		Assert.Contains("nextTimeMinSec: 01:00.", Player.Do("click \"button level 1\" OnButton", "wait 1", "show"));
	}
}
