using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class MenuTests : IDisposable {
	List<string> log = new List<string>();

	public MenuTests() {
		Host.Log = log.Add;
	}

	public void Dispose() {
		Host.Log = Console.WriteLine;
	}

	// a saved record past the first run (no debug defaults), with these keys
	static void record(params object[] keyValues) {
		Game.NewRecord();
		PlayerPrefs.SetInt("myLevel", 1);
		for (int i = 0; i < keyValues.Length; i += 2) PlayerPrefs.SetInt((string)keyValues[i], (int)keyValues[i + 1]);
		PlayerPrefs.Save();
	}

	static string file() {
		return File.ReadAllText(Environment.GetEnvironmentVariable("PLAYERPREFS_PATH"));
	}

	static GameObject ui(string path) {
		return GameUI.objUI.transform.Find(path).gameObject;
	}

	static string text(string name) {
		string line = Game.Run("text " + name)[0];
		return line.Substring(name.Length + 2);
	}

	void noErrors() {
		Assert.DoesNotContain(log, l => l.Contains("Exception"));
	}

	[Fact]
	public void TitleStartsSoloOrCoopOpensOptionsAndRates() {
		record("unlockedStage0", 11);
		Game.Start("frames 60", "ui btnHard", "ui btnStart", "frames 30");
		Assert.Equal(GameUI.ST_STAGESELECT, GameUI.state);
		Assert.False(GameUI.isMulti);
		Assert.Equal(1, GameUI.saveRecordID);
		Game.Run("ui btnBackStageSelect", "frames 30", "ui btnMulti", "frames 30");
		Assert.Equal(GameUI.ST_CHARSELECT, GameUI.state);
		Assert.True(GameUI.isMulti);
		Assert.Equal(3, GameUI.saveRecordID);
		Game.Run("ui btnBackCharSelect", "frames 30", "ui btnOptions", "frames 30");
		Assert.Equal(GameUI.ST_OPTIONS, GameUI.state);
		Game.Run("ui btnBackOptions", "frames 30", "ui btnYesPopup");
		Assert.Equal(GameUI.ST_TITLE, GameUI.state);
		Assert.Equal(1, PlayerPrefs.GetInt("hasRated"));
		Assert.Contains(log, l => l.StartsWith("OpenURL: https://itunes.apple.com/"));
		noErrors();
	}

	[Theory]
	[InlineData(10, 10, false, false)]
	[InlineData(10, 11, false, true)]
	[InlineData(11, 10, true, false)]
	[InlineData(11, 11, true, true)]
	public void DifficultyButtonsShowOnlyWhenUnlocked(int normalCleared, int hardCleared, bool normalHard, bool gamer) {
		record("unlockedStage0", normalCleared, "unlockedStage1", hardCleared);
		Game.Start("frames 60");
		Assert.Equal(normalHard, ui("uiTitle/btnNormal").activeSelf);
		Assert.Equal(normalHard, ui("uiTitle/btnHard").activeSelf);
		Assert.Equal(gamer, ui("uiTitle/btnGamer").activeSelf);
	}

	[Fact]
	public void OptionsAreSavedAndShownAgainAndPadBGoesBack() {
		record();
		Game.Start("pad connect", "frames 60", "ui btnOptions", "frames 30",
			"ui btnLeft", "ui btnSensitivity3", "ui btnBest", "ui btnSFXOff", "ui btnMusicOff",
			"button BtnB down", "frames 1", "button BtnB up", "frames 5");
		Assert.Equal(GameUI.ST_TITLE, GameUI.state);
		Assert.Equal(-1f, PlayerPrefs.GetFloat("controlDirX"));
		Assert.Equal(2f, PlayerPrefs.GetFloat("sensitivity"));
		Assert.Equal(2, PlayerPrefs.GetInt("qualityLevel"));
		Assert.Equal(0, PlayerPrefs.GetInt("hasSound"));
		Assert.Equal(0, PlayerPrefs.GetInt("hasMusic"));
		// back on the options, the saved choices are the ones lit
		Game.Run("frames 30", "ui btnOptions", "frames 5");
		foreach (string lit in new[] { "btnLeft", "btnSensitivity3", "btnQuality2", "btnSFXoff", "btnMusicOff" }) {
			Assert.Equal("btnyellowsquare", ui(lit).GetComponent<Image>().sprite.name);
		}
		Assert.Equal("btnbeige", ui("btnRight").GetComponent<Image>().sprite.name);
		Assert.Equal(2, QualitySettings.GetQualityLevel() - 6);
		noErrors();
	}

	[Fact]
	public void StageSelectPicksLaunchesAndGoesBack() {
		record("unlockedStage0", 3);
		Game.Start("frames 60", "ui btnStart", "frames 30", "ui btnStage 2", "frames 2");
		Assert.Equal("Space Mine", text("txtStageName"));
		Game.Run("ui btnSelectStage", "frames 30");
		Assert.Equal(GameUI.ST_CHARSELECT, GameUI.state);
		Assert.Equal(2, GameUI.mapID);
		Game.Run("ui btnBackCharSelect", "frames 30");
		Assert.Equal(GameUI.ST_STAGESELECT, GameUI.state);
		Game.Run("ui btnBackStageSelect", "frames 30");
		Assert.Equal(GameUI.ST_TITLE, GameUI.state);
		Assert.Equal(2, PlayerPrefs.GetInt("mapID"));
		noErrors();
	}

	[Theory]
	[InlineData(3, 3, true)]
	[InlineData(3, 4, false)]
	public void OnlyUnlockedStagesLaunch(int unlocked, int stage, bool launches) {
		record("unlockedStage0", unlocked);
		Game.Start("frames 60", "ui btnStart", "frames 30", "ui btnStage " + stage, "ui btnSelectStage", "frames 2");
		Assert.Equal(launches ? GameUI.ST_CHARSELECT : GameUI.ST_STAGESELECT, GameUI.state);
		if (!launches) {
			GameObject popup = ui("tsuistageselect/popupStageLocked");
			Assert.True(popup.activeSelf);
			Assert.Same(popup, GameUI.objOverlay);
			Assert.Equal(unlocked, GameUI.mapID);
			Game.Run("ui btnPopupFinish");
			Assert.False(popup.activeSelf);
			Assert.Null(GameUI.objOverlay);
		}
	}

	[Theory]
	[InlineData(10, false)]
	[InlineData(11, true)]
	public void TheEndingOpensOnlyAfterStageTen(int unlocked, bool opens) {
		record("unlockedStage0", unlocked);
		Game.Start("frames 60", "ui btnStart", "frames 30", "ui btnEnd", "frames 2");
		Assert.Equal(opens ? GameUI.ST_END : GameUI.ST_STAGESELECT, GameUI.state);
		Assert.Equal(!opens, GameUI.objOverlay == ui("tsuistageselect/popupEndingLocked"));
	}

	[Fact]
	public void CharSelectBuysShipPetAndUpgradeThenLaunches() {
		record("myCoin", 11000);
		Game.Start("frames 60", "ui btnStart", "frames 30", "ui btnSelectStage", "frames 30", "ui btnChar 1", "frames 2");
		Assert.True(ui("tsuicharselect/charUnlock").activeSelf);
		Assert.Equal("8000", text("txtCharPrice"));
		Game.Run("ui btnCharBuy", "ui btnCharBuyFinish true", "frames 2");
		Assert.True(GameUI.unlockedChar[1]);
		Assert.Equal(1, GameUI.myCharID);
		Assert.False(ui("tsuicharselect/charUnlock").activeSelf);
		Game.Run("ui btnPetSlot 1", "ui btnPet 1");
		Assert.Equal("Unlock " + GameUI.getPetName(1) + "?", text("txtUnlockChar"));
		Game.Run("ui btnCharBuyFinish true", "ui btnBuy 0");
		Assert.Equal(1, GameUI.myPetID[1]);
		Assert.Equal("1000", text("txtUpgradeCost"));
		Game.Run("ui btnBuyFinish true", "frames 2");
		Assert.Equal(2, GameUI.stat[1, 0]);
		Assert.Equal("0000", text("txtCoins"));
		Assert.Equal("2500", ui("btnBuyHealth/txtCost").GetComponent<Text>().text);
		Assert.Equal(0, PlayerPrefs.GetInt("myCoin"));
		Assert.Equal(1, PlayerPrefs.GetInt("unlockedChar1"));
		Assert.Equal(1, PlayerPrefs.GetInt("unlockedPet1"));
		Assert.Equal(1, PlayerPrefs.GetInt("myPetID1"));
		Assert.Equal(2, PlayerPrefs.GetInt("stat1_0"));
		Game.Run("ui btnLaunch", "frames 60");
		Assert.Equal(GameUI.ST_FLYOUT, GameUI.state);
		Assert.Equal("tschardooranim", GameObject.Find("tscharselect").GetComponent<Animation>().lastPlayed);
		Game.Run("frames 250");
		Assert.Equal(GameUI.ST_GAME, GameUI.state);
		Assert.Contains(Game.Run("status"), l => l.StartsWith("player p1 charben hp 110/110"));
		noErrors();
	}

	[Theory]
	[InlineData(1, 1000)]
	[InlineData(2, 2500)]
	[InlineData(3, 4000)]
	[InlineData(4, 6000)]
	public void UpgradesCostByLevelAndNeedTheCoins(int level, int price) {
		record("myCoin", price - 1, "stat0_1", level);
		Game.Start("frames 60", "ui btnStart", "frames 30", "ui btnSelectStage", "frames 30", "ui btnBuy 1");
		Assert.Same(ui("tsuicharselect/popupNoMoney"), GameUI.objOverlay);
		Game.Run("ui btnNoMoneyFinish false");
		Assert.Null(GameUI.objOverlay);
		Assert.Equal(GameUI.ST_CHARSELECT, GameUI.state);
		GameUI.myCoin++;
		Game.Run("ui btnBuy 1");
		Assert.Same(ui("tsuicharselect/popupUpgradeWeapon"), GameUI.objOverlay);
		Assert.Equal("" + price, ui("tsuicharselect/popupUpgradeWeapon/txtUpgradeCost").GetComponent<Text>().text);
		Game.Run("ui btnBuyFinish true");
		Assert.Equal(level + 1, PlayerPrefs.GetInt("stat0_1"));
		Assert.Equal(0, PlayerPrefs.GetInt("myCoin"));
	}

	[Fact]
	public void UpgradesStopAtLevelFive() {
		record("myCoin", 6000, "stat0_2", 4);
		Game.Start("frames 60", "ui btnStart", "frames 30", "ui btnSelectStage", "frames 30", "ui btnBuy 2", "ui btnBuyFinish true");
		Assert.Equal(5, GameUI.stat[0, 2]);
		Button buy = ui("btnBuyAmmo").GetComponent<Button>();
		Assert.False(buy.interactable);
		Assert.Equal("MAX", ui("btnBuyAmmo/txtCost").GetComponent<Text>().text);
		Assert.True(ui("btnBuyHealth").GetComponent<Button>().interactable);
		Assert.Equal("no button for btnBuy 2 on show", Game.Run("ui btnBuy 2")[0]);
		Assert.Null(GameUI.objOverlay);
	}

	[Fact]
	public void NoMoneyForAShipOffersTheShop() {
		record("myCoin", 7999);
		Game.Start("frames 60", "ui btnStart", "frames 30", "ui btnSelectStage", "frames 30", "ui btnChar 1", "ui btnCharBuy");
		Assert.Same(ui("tsuicharselect/popupNoMoney"), GameUI.objOverlay);
		Game.Run("ui btnNoMoneyFinish true", "frames 30");
		Assert.Equal(GameUI.ST_SHOP, GameUI.state);
		Assert.False(GameUI.unlockedChar[1]);
		Assert.Equal(7999, GameUI.myCoin);
	}

	// UICanvases:629 mended: a declined pet stayed pending, and the next ship purchase bought the pet instead
	[Fact]
	public void ADeclinedPetDoesNotTakeTheNextShipPurchase() {
		record("myCoin", 20000);
		Game.Start("frames 60", "ui btnStart", "frames 30", "ui btnSelectStage", "frames 30",
			"ui btnPet 3", "ui btnCharBuyFinish false", "ui btnChar 2", "ui btnCharBuy", "ui btnCharBuyFinish true");
		Assert.True(GameUI.unlockedChar[2]);
		Assert.False(GameUI.unlockedPet[3]);
		Assert.Equal(8000, PlayerPrefs.GetInt("myCoin"));
	}

	[Fact]
	public void ShopUnpaidGrantsNothingAndAdsReward() {
		record("myCoin", 500, "myContinue", 2);
		Game.Start("frames 60", "ui btnShop", "frames 30");
		Assert.Equal(GameUI.ST_SHOP, GameUI.state);
		Assert.Equal("0500", text("txtCoins"));
		Assert.Equal("002", text("txtHearts"));
		string saved = file();
		foreach (string buy in new[] { "btnPurchaseCoin 1", "btnPurchaseContinueInStore", "btnPurchaseUpgradePack", "btnPurchaseRestore" }) {
			Game.Run("ui " + buy);
			Assert.Null(GameUI.objOverlay);
			Assert.False(ui("tsuistore/popupConnecting").activeSelf);
		}
		Assert.Equal(saved, file());
		Assert.Equal(500, GameUI.myCoin);
		Assert.Equal(2, GameUI.myContinue);
		Assert.False(GameUI.isFullUnlock);
		Game.Run("ui btnWatchVideoForCoin", "ui btnWatchVideoForContinue", "frames 2");
		Assert.Equal(800, PlayerPrefs.GetInt("myCoin"));
		Assert.Equal(3, PlayerPrefs.GetInt("myContinue"));
		Assert.Equal("003", text("txtHearts"));
		Game.Run("ui btnShopBack", "frames 30");
		Assert.Equal(GameUI.ST_CHARSELECT, GameUI.state);
		noErrors();
	}

	[Fact]
	public void PaidProductsGrantWhatTheCodeNames() {
		record("myCoin", 500, "myContinue", 2);
		Game.Start("frames 60", "ui btnShop", "frames 30");
		foreach (string id in new[] { "toonshooters2coinpack1", "toonshooters2continue", "toonshooters2upgradepack" }) AppStore.MarkPaid(id);
		Game.Run("ui btnPurchaseCoin 1", "ui btnPurchaseContinueInStore", "ui btnPurchaseUpgradePack");
		Assert.Equal(500, PlayerPrefs.GetInt("myCoin"));
		Assert.Equal(3, PlayerPrefs.GetInt("myContinue"));
		Assert.Equal(1, PlayerPrefs.GetInt("isFullUnlock"));
		// a restore gives back the upgrade pack only, never a consumable again
		Game.Run("ui btnPurchaseRestore");
		Assert.Equal(3, PlayerPrefs.GetInt("myContinue"));
		Assert.Null(GameUI.objOverlay);
		Game.Run("ui btnShopBack", "frames 30", "ui btnBackCharSelect", "frames 30", "ui btnBackStageSelect", "frames 30");
		Assert.False(ui("btnGetCoins").activeSelf);
	}

	[Fact]
	public void HelpScrollsAndGoesBack() {
		record();
		Game.Start("frames 60", "ui btnStart", "frames 30", "ui btnSelectStage", "frames 30", "ui btnHelp", "frames 30",
			"key RightArrow", "frames 40");
		Assert.Equal(GameUI.ST_HELP, GameUI.state);
		Assert.Equal(-20f, ui("scroll").transform.position.x, 2);
		Game.Run("frames 400", "key RightArrow up", "frames 1");
		Assert.Equal(-110f, ui("scroll").transform.position.x);
		Game.Run("ui btnHelpBack", "frames 30");
		Assert.Equal(GameUI.ST_CHARSELECT, GameUI.state);
	}

	[Fact]
	public void EverythingSavedComesBackAfterARestart() {
		record();
		Game.Start("frames 60");
		GameUI.qualityLevel = 2; GameUI.hasRated = true; GameUI.hasSound = false; GameUI.hasMusic = false;
		GameUI.myCoin = 4321; GameUI.myLevel = 3; GameUI.myXP = 12.5f; PhotonNetwork.playerName = "Ann";
		GameUI.myCharID = 2; GameUI.myContinue = 7; GameUI.myPetID[0] = 1; GameUI.myPetID[1] = 3; GameUI.powerLv = 2;
		GameUI.difficulty = .5f; GameUI.sensitivity = 1.5f; GameUI.controlDirX = -1; GameUI.mapID = 4; GameUI.regionID = 2;
		GameUI.unlockedPet[3] = true; GameUI.stat[2, 1] = 4; GameUI.charLevel[2] = 3; GameUI.unlockedChar[2] = true;
		GameUI.charXP[2] = 100; GameUI.unlockedStage = new int[] { 5, 2, 1, 3 }; GameUI.isFullUnlock = true;
		Game.Run("ui btnOptions", "frames 5", "ui btnBackOptions");
		Game.Start("frames 60");
		Assert.Equal(GameUI.ST_TITLE, GameUI.state);
		Assert.Equal(2, GameUI.qualityLevel);
		Assert.True(GameUI.hasRated);
		Assert.False(GameUI.hasSound);
		Assert.False(GameUI.hasMusic);
		Assert.Equal(4321, GameUI.myCoin);
		Assert.Equal(3, GameUI.myLevel);
		Assert.Equal(12.5f, GameUI.myXP);
		Assert.Equal("Ann", PhotonNetwork.playerName);
		Assert.Equal(2, GameUI.myCharID);
		Assert.Equal(2, GameUI.mySkinID);
		Assert.Equal(7, GameUI.myContinue);
		Assert.Equal(new[] { 1, 3 }, GameUI.myPetID);
		Assert.Equal(2, GameUI.powerLv);
		Assert.Equal(.5f, GameUI.difficulty);
		Assert.Equal(1.5f, GameUI.sensitivity);
		Assert.Equal(-1f, GameUI.controlDirX);
		Assert.Equal(4, GameUI.mapID);
		Assert.Equal(2, GameUI.regionID);
		Assert.True(GameUI.unlockedPet[3]);
		Assert.Equal(4, GameUI.stat[2, 1]);
		Assert.Equal(3, GameUI.charLevel[2]);
		Assert.True(GameUI.unlockedChar[2]);
		Assert.Equal(100f, GameUI.charXP[2]);
		Assert.Equal(new[] { 5, 2, 1, 3 }, GameUI.unlockedStage);
		Assert.True(GameUI.isFullUnlock);
	}

	[Fact]
	public void TheFirstRunStartsWithTheCodesDefaults() {
		Game.NewRecord();
		Game.Start("frames 60");
		Assert.Equal(999999888, GameUI.myCoin);
		Assert.Equal(999, GameUI.myContinue);
		Assert.True(GameUI.isFullUnlock);
		Assert.True(GameUI.hasSound && GameUI.hasMusic);
		Assert.Equal(1f, GameUI.sensitivity);
		Assert.Equal(1f, GameUI.controlDirX);
		Assert.Equal(1, GameUI.myLevel);
		Assert.All(GameUI.charLevel, l => Assert.Equal(1, l));
		Assert.True(GameUI.unlockedChar[0] && GameUI.unlockedPet[0]);
		Assert.False(GameUI.unlockedChar[1]);
		Assert.False(ui("btnGetCoins").activeSelf);
	}

	[Fact]
	public void LoadingClampsTheRecord() {
		record("stat2_1", 0, "charLevel3", 2, "unlockedChar0", 0, "unlockedPet0", 0);
		PlayerPrefs.SetFloat("charXP3", 99999);
		PlayerPrefs.SetFloat("sensitivity", 0);
		PlayerPrefs.SetFloat("controlDirX", 0);
		Game.Start("frames 60");
		Assert.Equal(1, GameUI.stat[2, 1]);
		Assert.Equal(12000f, GameUI.charXP[3]);
		Assert.Equal(1f, GameUI.sensitivity);
		Assert.Equal(1f, GameUI.controlDirX);
		Assert.True(GameUI.unlockedChar[0] && GameUI.unlockedPet[0]);
		Assert.True(ui("btnGetCoins").activeSelf);
		Assert.Equal(0, GameUI.myCoin);
	}
}
