using System;
using System.Globalization;
using UnityEngine;
using Xunit;

public class EndTests {
	static string[] launch = { "frames 60", "ui btnStart", "frames 10", "ui btnSelectStage", "frames 10", "ui btnLaunch", "frames 400" };

	// a saved record with these "key=value" entries (a value with a dot is a float), then the game started on it
	static void start(string keys, params string[] commands) {
		Game.NewRecord();
		PlayerPrefs.SetInt("myLevel", 1);
		foreach (string kv in keys.Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
			string[] p = kv.Split('=');
			if (p[1].Contains(".")) PlayerPrefs.SetFloat(p[0], float.Parse(p[1], CultureInfo.InvariantCulture));
			else PlayerPrefs.SetInt(p[0], int.Parse(p[1]));
		}
		PlayerPrefs.Save();
		Game.Start(commands);
	}

	// a hit through the game's own damage path, from a shot of the other team
	static void hit(GameObj target, int teamID) {
		GameObj shot = Host.MakePrefab(new GameObject("shot")).AddComponent<GameObj>();
		shot.damage = 100000;
		shot.teamID = teamID;
		target.onHurt(shot);
	}

	static void killBoss() {
		Assert.StartsWith("spawned", Game.Run("spawn bosscrushinator 70 0 1000", "frames 5")[0]);
		hit((GameObj)GameUI.bossList[0], 1);
	}

	static bool shown(string name) {
		return Host.All().Exists(g => g.name == name && g.activeInHierarchy);
	}

	[Fact]
	public void PauseStopsTimeAndQuitLeavesTheStageWithTheRecordSaved() {
		start("powerLv=3", launch);
		Assert.Equal(3, GameUI.powerLv);
		int frame = GameUI.stateFrame;
		Game.Run("ui btnPause", "frames 30");
		Assert.True(GameUI.isPaused && shown("objPause(Clone)"));
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(frame, GameUI.stateFrame);
		Game.Run("ui btnResume", "frames 30");
		Assert.False(GameUI.isPaused || shown("objPause(Clone)"));
		Assert.Equal(frame + 30, GameUI.stateFrame);
		Game.Run("ui btnPause", "ui btnQuit", "frames 5");
		Assert.Equal(GameUI.ST_STAGESELECT, GameUI.state);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(0, GameUI.powerLv);
		Assert.Equal(0, PlayerPrefs.GetInt("powerLv", -1));
		Assert.True(!MapManager.rootRoom);
	}

	[Fact]
	public void ATryStartedAfterAQuitDuringTheFlyInHasItsShip() {
		start("", "frames 60", "ui btnStart", "frames 10", "ui btnSelectStage", "frames 10", "ui btnLaunch", "frames 160",
			"ui btnPause", "frames 5", "ui btnQuit", "frames 30", "ui btnSelectStage", "frames 10", "ui btnLaunch", "frames 400");
		Assert.Contains(Game.Run("status"), l => l.StartsWith("player p1 "));
	}

	[Fact]
	public void ThePadsPauseActionPausesAndItsButtonsQuit() {
		start("", launch);
		Game.Run("pad connect", "frames 70", "button PAUSE down", "frames 1", "button PAUSE up", "frames 5");
		Assert.True(GameUI.isPaused);
		Game.Run("button DOWN down", "frames 1", "button DOWN up", "button BtnA down", "frames 1", "button BtnA up", "frames 5");
		Assert.False(GameUI.isPaused);
		Assert.Equal(GameUI.ST_STAGESELECT, GameUI.state);
	}

	[Fact]
	public void AContinueBringsTheShipBackWhereTheCameraIsAndIsOfferedOncePerTry() {
		start("mapID=2 unlockedStage0=2 myContinue=2", launch);
		hit(Player.GetMyPlayer(), 2);
		Game.Run("frames 100");
		Assert.Equal(GameUI.ST_GAMEOVER, GameUI.state);
		Assert.Equal("txt: CONTINUE x 2", Game.Run("text txt")[0]);
		Assert.Equal(0, Time.timeScale);
		Game.Run("ui btnContinue", "frames 5");
		Assert.Equal(GameUI.ST_GAME, GameUI.state);
		Assert.Equal(1, PlayerPrefs.GetInt("myContinue"));
		Player p = Player.GetMyPlayer();
		Assert.Equal(100, p.hp);
		Assert.InRange(p.transform.position.x, MapManager.targetCamPos.x - MapManager.camRangeX, MapManager.targetCamPos.x + MapManager.camRangeX);
		// a second fall in the same try: no offer, the stage restarts by itself
		hit(p, 2);
		Game.Run("frames 250");
		Assert.Equal(GameUI.ST_GAMEOVER, GameUI.state);
		Assert.False(shown("objContinue(Clone)"));
		Game.Run("frames 200");
		Assert.Equal(GameUI.ST_READY, GameUI.state);
		Assert.Equal(1, GameUI.myContinue);
	}

	[Fact]
	public void WithNoContinueLeftTheStoreRefusesAndTheAdStillContinues() {
		start("mapID=2 unlockedStage0=2 myContinue=0", launch);
		hit(Player.GetMyPlayer(), 2);
		Game.Run("frames 100", "ui btnContinue", "frames 5");
		Assert.True(shown("popupwhoops"));
		Game.Run("ui btnContinueWhoopsCancel", "frames 5");
		Assert.False(shown("popupwhoops"));
		Game.Run("ui btnContinue", "ui btnPurchaseContinue", "frames 5");
		Assert.False(shown("popupwhoops") || shown("popupConnecting"));
		Assert.Equal("btnDontContinue", GameUI.selectedButton.name);
		Assert.Equal(GameUI.ST_GAMEOVER, GameUI.state);
		Game.Run("ui btnEarn", "frames 5");
		Assert.Equal(GameUI.ST_GAME, GameUI.state);
		Assert.Equal(0, GameUI.myContinue);
		Assert.Equal(100, Player.GetMyPlayer().hp);
	}

	// the continue screen by pad: each press, then the overlay and selection that status shows
	[Fact]
	public void ThePadMovesOverTheContinueScreenAndItsWhoopsPopupAndClicks() {
		start("mapID=2 unlockedStage0=2 myContinue=0", launch);
		hit(Player.GetMyPlayer(), 2);
		Game.Run("pad connect", "frames 100");
		Assert.Contains("overlay objContinue(Clone) selected btnContinue", Game.Run("status"));
		string[] presses = { "DOWN", "UP", "UP", "DOWN", "BtnA", "RIGHT", "LEFT", "BtnA" };
		string[] shown = { "btnDontContinue", "btnContinue", "btnEarn", "btnContinue", "popupwhoops selected btnYes",
			"popupwhoops selected btnNo", "popupwhoops selected btnYes", "selected btnDontContinue" };
		for (int i = 0; i < presses.Length; i++) {
			Game.Run("button " + presses[i] + " down", "frames 1", "button " + presses[i] + " up", "frames 40");
			Assert.Contains(Game.Run("status"), l => l.StartsWith("overlay objContinue(Clone) ") && l.EndsWith(" " + shown[i]));
		}
		Assert.Equal(GameUI.ST_GAMEOVER, GameUI.state);
	}

	[Fact]
	public void DontContinueRestartsTheStageFromTheLastCheckpoint() {
		start("mapID=2 unlockedStage0=2", launch);
		Game.Run("frames 800");
		Assert.Equal(4, GameUI.checkPointID);
		hit(Player.GetMyPlayer(), 2);
		Game.Run("frames 100", "ui btnDontContinue", "frames 20");
		Assert.Equal(GameUI.ST_READY, GameUI.state);
		Assert.Equal("camerabound04", GameUI.camBound.name);
		Game.Run("frames 200");
		Assert.Equal(GameUI.ST_GAME, GameUI.state);
		Assert.Equal(100, Player.GetMyPlayer().hp);
	}

	[Theory]
	[InlineData(1, "0.0", false)]
	[InlineData(1, "0.5", true)]
	[InlineData(2, "0.0", true)]
	[InlineData(2, "1.0", false)]
	public void AContinueIsOfferedExceptOnTheFirstNormalStageAndInGamerMode(int mapID, string difficulty, bool offered) {
		start("difficulty=" + difficulty + " mapID=" + mapID + " unlockedStage0=2 unlockedStage1=2 unlockedStage2=2", launch);
		hit(Player.GetMyPlayer(), 2);
		Game.Run("frames 100");
		Assert.Equal(GameUI.ST_GAMEOVER, GameUI.state);
		Assert.Equal(offered, shown("objContinue(Clone)"));
	}

	[Fact]
	public void GamerModeOffersNoContinueAfterATryOnNormal() {
		start("mapID=2 unlockedStage0=11 unlockedStage1=11 unlockedStage2=2", launch);
		Game.Run("ui btnPause", "ui btnQuit", "frames 30", "ui btnBackStageSelect", "frames 60", "ui btnGamer");
		Game.Run(launch);
		Assert.Equal(1f, GameUI.difficulty);
		hit(Player.GetMyPlayer(), 2);
		Game.Run("frames 100");
		Assert.Equal(GameUI.ST_GAMEOVER, GameUI.state);
		Assert.False(shown("objContinue(Clone)"));
	}

	[Fact]
	public void TheBossesDeathClearsTheStagePaysItsCoinsAndUnlocksTheNext() {
		start("mapID=2 unlockedStage0=2", launch);
		killBoss();
		Game.Run("frames 5");
		Assert.Equal(GameUI.ST_STAGECLEAR, GameUI.state);
		Assert.True(GameUI.bossCoinCount > 0);
		Game.Run("frames 20", "key RightArrow down", "frames 28", "key RightArrow up", "frames 100");
		Assert.True(GameUI.myCoin > 0);
		Game.Run("frames 450");
		Assert.Equal(GameUI.ST_STAGESELECT, GameUI.state);
		Assert.Equal(3, GameUI.mapID);
		Assert.Equal(3, PlayerPrefs.GetInt("unlockedStage0"));
		Assert.Equal(GameUI.myCoin, PlayerPrefs.GetInt("myCoin"));
	}

	[Theory]
	[InlineData(5, 5)]
	[InlineData(3, 4)]
	public void AClearUnlocksTheNextStageInTheSlotOfTheDifficultyPlayedOnly(int mapID, int unlocked) {
		start("difficulty=0.5 mapID=" + mapID + " unlockedStage0=9 unlockedStage1=" + unlocked, launch);
		killBoss();
		Game.Run("frames 600");
		Assert.Equal(GameUI.ST_STAGESELECT, GameUI.state);
		Assert.Equal(Math.Max(unlocked, mapID + 1), PlayerPrefs.GetInt("unlockedStage1"));
		Assert.Equal(9, PlayerPrefs.GetInt("unlockedStage0"));
	}

	[Fact]
	public void ClearingStageTenPlaysTheEndingAndFinishRaisesTheDifficulty() {
		start("mapID=10 unlockedStage0=10", launch);
		killBoss();
		Game.Run("frames 600");
		Assert.Equal(GameUI.ST_END, GameUI.state);
		Assert.Equal(11, PlayerPrefs.GetInt("unlockedStage0"));
		Assert.Equal("txtDialog1: ANGELICA: Out of the way you fat bug!", Game.Run("frames 400", "text txtDialog1")[0]);
		Game.Run("ui btnFinish", "frames 5");
		Assert.Equal(GameUI.ST_STAGESELECT, GameUI.state);
		Assert.Equal(0.5f, GameUI.difficulty);
		Assert.False(shown("objEnd(Clone)"));
	}

	// each cut: the screen fades to black (50 frames), then the unlock line is typed
	[Theory]
	[InlineData("0.0", 1560, "You unlocked HARD MODE!!", "ANGELICA: NOOO! OTIS~")]
	[InlineData("0.5", 3180, "You unlocked GAMER MODE!!", "ROBOT 2187: NOOoooOOOooo!!")]
	[InlineData("1.0", 4020, "You unlocked WANKER MODE!!", "ANGELICA: Just a job man")]
	public void TheEndingReplayedFromStageSelectStopsWhereTheDifficultySays(string difficulty, int frames, string last, string lastLine) {
		start("difficulty=" + difficulty + " unlockedStage0=11 unlockedStage1=11 unlockedStage2=11", "frames 60", "ui btnStart", "frames 10", "ui btnEnd", "frames " + frames);
		Assert.Equal(GameUI.ST_END, GameUI.state);
		Assert.StartsWith("txtDialog3: " + last, Game.Run("text txtDialog3")[0]);
		Assert.Contains(lastLine, Game.Run("text txtDialog1")[0] + Game.Run("text txtDialog2")[0]);
	}

	[Fact]
	public void AfterTheEndingTheRecordSlotFollowsTheRaisedDifficulty() {
		start("unlockedStage0=11", "frames 60", "ui btnStart", "frames 10", "ui btnEnd", "frames 60", "ui btnFinish", "frames 10");
		Assert.Equal(GameUI.ST_STAGESELECT, GameUI.state);
		Assert.Equal(1, GameUI.unlockedStage[GameUI.saveRecordID]);
		// hard is not cleared yet: the ending can't be replayed to climb to gamer mode
		Game.Run("ui btnEnd", "frames 5");
		Assert.Equal(GameUI.ST_STAGESELECT, GameUI.state);
		Assert.True(shown("popupEndingLocked"));
		Assert.Equal(0.5f, GameUI.difficulty);
	}
}
