using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StageTests {
	static string[] launch = { "frames 60", "ui btnStart", "frames 10", "ui btnSelectStage", "frames 10", "ui btnLaunch", "frames 400" };

	// a new user launches the first character into stage 1; the ship has flown in
	static Player play() {
		Game.NewRecord();
		Game.Start(launch);
		return Player.GetMyPlayer();
	}

	// the ship flies right for a while, then the key is let go
	static void flyRight(int frames) {
		Game.Run("key RightArrow down", "frames " + frames, "key RightArrow up");
	}

	static List<Weapon> shots(int type) {
		List<Weapon> r = new List<Weapon>();
		foreach (Weapon w in Weapon.weaponList) if (w && w.weaponType == type) r.Add(w);
		return r;
	}

	static List<Enemy> enemies() {
		List<Enemy> r = new List<Enemy>();
		foreach (GameObject g in Host.All()) if (g && g.GetComponent<Enemy>()) r.Add(g.GetComponent<Enemy>());
		r.Sort((a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
		return r;
	}

	static string spawn(string what, float x, float y) {
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "spawn {0} {1} {2}", what, x, y);
	}

	// places the item just ahead of the ship, then lets the ship take it
	static void pickUp(Player p, string item) {
		Game.Run(spawn(item, p.pos.x + 3, p.pos.y), "frames 10");
	}

	[Fact]
	public void TheStageScrollsAndTheShipFliesInAndMovesWithTheArrowKeys() {
		Player p = play();
		Assert.Equal(GameUI.ST_GAME, GameUI.state);
		Assert.Equal(GameObj.S_FLY, p.state);
		Vector3 cam = MapManager.targetCamPos, ship = p.transform.position;
		Assert.True(cam.x > 0 && ship.x < cam.x);
		flyRight(30);
		Assert.Equal(cam.x + 6, MapManager.targetCamPos.x, 3);
		Assert.True(p.transform.position.x > ship.x + 20);
		Assert.Equal(MapManager.targetCamPos - Vector3.forward * MapManager.offsetZ, MyCamera.getInstance().transform.position);
		Assert.Equal(p.transform.position + Vector3.up * 3, p.objHPBar.transform.position);
		List<string> status = Game.Run("status");
		Assert.Contains("camera (60.0, 0.0) bound camerabound02", status);
		Assert.Contains(status, l => l.StartsWith("player p1 charotis hp 100/100"));
	}

	[Fact]
	public void TheShipFiresOnItsOwnAndItsShotsBreakACrate() {
		Player p = play();
		List<Weapon> mine = shots(0);
		Assert.NotEmpty(mine);
		Weapon w = mine[0];
		Assert.True(w.objParent == p && w.teamID == 1 && w.transform.position.x > p.transform.position.x);
		float x = w.transform.position.x;
		Game.Run("frames 1");
		Assert.True(w.transform.position.x > x + 1);
		int coins = GameUI.myCoin;
		flyRight(30);
		Game.Run(spawn("crate", p.pos.x + 15, p.pos.y), "frames 20");
		Assert.DoesNotContain(Host.All(), g => g.GetComponent<Breakable>());
		flyRight(30);
		Assert.Equal(coins + 25, GameUI.myCoin);
	}

	[Fact]
	public void HoldingNChargesAShotReleasedOnKeyUp() {
		Player p = play();
		Game.Run("key N down", "frames 60");
		Assert.Single(shots(Weapon.fxCharge));
		Assert.Empty(shots(0));
		Game.Run("key N up", "frames 2");
		Assert.Empty(shots(Weapon.fxCharge));
		Assert.Single(shots(Weapon.weaponCharge));
		Assert.Equal("release1", Common.audio.lastPlayed);
	}

	[Fact]
	public void ATapOfNFiresTheSuperAndSpendsAmmoUntilNoneIsLeft() {
		Player p = play();
		int ammo = GameUI.myAmmo;
		Assert.True(ammo > 0);
		Game.Run("key N down", "frames 3", "key N up", "frames 2");
		Assert.Equal(ammo - 1, GameUI.myAmmo);
		Assert.Equal(4 + p.weaponLV - 1, shots(Weapon.weaponHomingShot).Count);
		GameUI.myAmmo = 0;
		Game.Run("frames 40", "key N down", "frames 3", "key N up", "frames 2");
		Assert.Equal("noammo", Common.audio.lastPlayed);
		Assert.Equal(0, GameUI.myAmmo);
		Assert.DoesNotContain(shots(Weapon.weaponHomingShot), w => w.spawnFrame > Common.FrameCount() - 3);
	}

	[Fact]
	public void APadsBtnAChargesWhenHeldAndFiresTheSuperWhenTapped() {
		play();
		int ammo = GameUI.myAmmo;
		Game.Run("pad connect", "frames 5", "button BtnA down", "frames 60");
		Assert.Single(shots(Weapon.fxCharge));
		Game.Run("button BtnA up", "frames 2");
		Assert.Single(shots(Weapon.weaponCharge));
		Game.Run("frames 40", "button BtnA down", "frames 3", "button BtnA up", "frames 2");
		Assert.Equal(ammo - 1, GameUI.myAmmo);
		Game.Run("pad connect", "frames 100", "button BtnA down", "frames 3", "button BtnA up", "frames 2");
		Assert.Equal(ammo - 2, GameUI.myAmmo);
		Game.Run("pad connect", "pad connect", "pad connect", "frames 100", "button BtnA down", "frames 3", "button BtnA up", "frames 2");
		Assert.Equal(ammo - 3, GameUI.myAmmo);
	}

	[Fact]
	public void CoinsAddToMyCoinAndHeartsHealUpToMaxHP() {
		Player p = play();
		flyRight(30);
		int coins = GameUI.myCoin;
		pickUp(p, "itemcoin10");
		pickUp(p, "itemcoin100");
		Assert.Equal(coins + 110, GameUI.myCoin);
		GameUI.camBound.transform.localScale = Vector3.one * 2;
		Game.Run(spawn("itemcoin25", p.pos.x + 20, p.pos.y), "frames 1");
		foreach (GameObject g in Host.All()) if (g.name.StartsWith("itemcoin25")) Assert.InRange(g.transform.localScale.y, 1.8f, 2.2f);
		GameUI.camBound.transform.localScale = Vector3.one;
		p.hp = 40;
		Game.Run("frames 1");
		Assert.Equal(0.4f, p.objHPBar.transform.Find("fill").localScale.x, 3);
		pickUp(p, "itemheartsmall");
		Assert.Equal(60, p.hp);
		pickUp(p, "itemheart");
		Assert.Equal(100, p.hp);
		pickUp(p, "itemheart");
		Assert.Equal(p.maxHP, p.hp);
		Assert.Contains(Game.Run("status"), line => line.StartsWith("objects 1 "));
	}

	[Fact]
	public void PowerUpsRaiseThePowerLevelAndBringPetsAtTwoAndFive() {
		Player p = play();
		flyRight(30);
		pickUp(p, "itempowup");
		Assert.Equal(1, GameUI.powerLv);
		Assert.Null(p.objPet[0]);
		pickUp(p, "itempowup");
		Assert.Equal(2, GameUI.powerLv);
		Assert.Equal(Weapon.petFree, p.objPet[0].weaponType);
		for (int i = 0; i < 3; i++) pickUp(p, "itempowup");
		Assert.Equal(5, p.powLv);
		Assert.NotNull(p.objPet[1]);
		Assert.Contains(shots(Weapon.petFreeShot), w => w.teamID == 1);
		int coins = GameUI.myCoin;
		pickUp(p, "itempowup");
		Assert.Equal(5, GameUI.powerLv);
		Assert.Equal(coins + 50, GameUI.myCoin);
	}

	[Fact]
	public void TheClearPickupClearsTheEnemyShots() {
		Player p = play();
		flyRight(30);
		Game.Run(spawn("enemyplane1", p.pos.x + 30, 10), "frames 1");
		GameObj enemy = enemies()[0];
		GameObj bullet = MapManager.spawnWeapon(enemy, enemy.transform.position, Weapon.weaponBullet);
		pickUp(p, "itemclear");
		Assert.True(bullet == null);
		Assert.Single(shots(Weapon.weaponClear));
		Assert.NotEmpty(shots(0));
	}

	[Fact]
	public void PassingACheckpointSavesItAndARestartBeginsThere() {
		Player p = play();
		flyRight(420);
		Assert.Equal(4, GameUI.checkPointID);
		Assert.Contains("checkpoint 4", Game.Run("status")[0]);
		p.setState(p.dieState);
		for (int i = 0; i < 600 && !(GameUI.state == GameUI.ST_READY && GameUI.stateFrame == 9); i++) Game.Run("frames 1");
		Assert.Equal(GameUI.ST_READY, GameUI.state);
		Assert.Equal("camerabound04", GameUI.camBound.name);
		Assert.Equal(new Vector3(180, 0, 0), MapManager.targetCamPos);
		Assert.Equal(Vector3.zero, MapManager.scrollVel);
		Game.Run("frames 250");
		Assert.Equal(GameUI.ST_GAME, GameUI.state);
		Assert.True(Player.GetMyPlayer() && Player.GetMyPlayer() != p);
		Assert.True(Player.GetMyPlayer().transform.position.x > 140);
	}

	[Fact]
	public void TheShipIsHeldInsideTheScreenWhileTheStageScrolls() {
		Player p = play();
		Game.Run("key RightArrow down", "key UpArrow down", "frames 150");
		Assert.Equal(MapManager.targetCamPos.x + MapManager.camRangeX - 3, p.transform.position.x, 3);
		Assert.Equal(MapManager.targetCamPos.y + MapManager.camRangeY - 2, p.transform.position.y, 3);
		Game.Run("frames 30");
		Assert.Equal(MapManager.targetCamPos.x + MapManager.camRangeX - 3, p.transform.position.x, 3);
		Game.Run("key RightArrow up", "key UpArrow up", "key LeftArrow down", "key DownArrow down", "frames 200");
		Assert.Equal(MapManager.targetCamPos.x - MapManager.camRangeX + 3, p.transform.position.x, 3);
		Assert.Equal(MapManager.targetCamPos.y - MapManager.camRangeY + 2, p.transform.position.y, 3);
	}

	[Fact]
	public void TheObjectMapRegistersAndRemovesSafely() {
		Player p = play();
		GameObj a = new GameObject("a").AddComponent<GameObj>(), b = new GameObject("b").AddComponent<GameObj>();
		a.objectID = b.objectID = "x";
		MapManager.addObjectID("x", a);
		MapManager.addObjectID("x", b);
		Assert.Same(b, MapManager.objectMap["x"]);
		MapManager.removeObject(a);
		Assert.Same(b, MapManager.objectMap["x"]);
		MapManager.removeObject((GameObj)null);
		MapManager.removeObject((string)null);
		MapManager.removeObject("unknown");
		MapManager.addObjectID(null, a);
		Game.Run("frames 1");
		Assert.True(a == null);
		MapManager.removeObject(a);
		MapManager.removeObject("x");
		Assert.False(MapManager.objectMap.ContainsKey("x"));
		Game.Run("frames 1");
		Assert.True(b == null);
		Assert.Same(p, MapManager.objectMap["p1"]);
		MapManager.removeRooms();
		MapManager.removeRooms();
		Assert.Empty(MapManager.objectMap);
		Game.Run("frames 1");
		Assert.True(p == null && MapManager.rootRoom == null);
	}

	[Fact]
	public void SpawnWeaponTakesItsFieldsFromTheOwnerAndIsNotRegistered() {
		Player p = play();
		p.weaponLV = 3;
		p.charID = 2;
		int count = MapManager.objectMap.Count;
		GameObj w = MapManager.spawnWeapon(p, new Vector3(1, 2, 0), Weapon.weaponRing);
		Assert.Equal(Weapon.weaponRing, w.weaponType);
		Assert.True(w.objParent == p && w.teamID == 1 && w.charID == 2 && w.weaponLV == 3 && !w.isOtherPlayer);
		Assert.Equal(new Vector3(1, 2, 0), w.transform.position);
		Assert.Equal(p.transform.rotation, w.transform.rotation);
		Assert.Same(MapManager.rootRoom.transform, w.transform.parent);
		Assert.Equal(count, MapManager.objectMap.Count);
		p.isOtherPlayer = true;
		Assert.True(MapManager.spawnWeapon(p, p.pos, 0).isOtherPlayer);
	}

	[Fact]
	public void GetClosestEnemyPicksTheNearestLiveTargetOfTheOtherSide() {
		Player p = play();
		flyRight(30);
		float x = p.pos.x, y = p.pos.y;
		Game.Run(spawn("enemyplane1", x + 20, y), spawn("enemyplane1", x + 10, y), spawn("enemyplane1", x + 5, y),
			spawn("crate", x + 2, y), spawn("itemcoin10", x + 1, y + 10), "frames 1");
		List<Enemy> e = enemies();
		Enemy near = e[0], mid = e[1], far = e[2];
		GameObj shot = MapManager.spawnWeapon(p, p.pos, 0);
		near.hp = 0;
		mid.isTargetable = false;
		Assert.Same(far, MapManager.getClosestEnemy(shot));
		Assert.Same(far, MapManager.getClosestEnemy(p));
		Assert.Same(p, MapManager.getClosestEnemy(far));
		p.hp = 0;
		Assert.Null(MapManager.getClosestEnemy(far));
	}
}
