using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EnemyTests : IDisposable {
	List<string> log = new List<string>();

	public EnemyTests() {
		Host.Log = log.Add;
	}

	public void Dispose() {
		Host.Log = Console.WriteLine;
	}

	static string[] stage = { "frames 60", "ui btnStart", "frames 10", "ui btnSelectStage", "frames 10", "ui btnLaunch", "frames 400" };

	// the example's `spawn NAME X Y HP` at (dx, dy) from the camera; the player flies at about (-24.6, 0.5) from it
	static Enemy spawn(string name, float dx, float dy, float hp) {
		Vector3 c = MapManager.targetCamPos;
		Game.Run(string.Format(CultureInfo.InvariantCulture, "spawn {0} {1} {2} {3}", name, c.x + dx, c.y + dy, hp));
		Enemy found = null;
		foreach (Enemy e in MapManager.rootRoom.GetComponentsInChildren<Enemy>()) {
			if (e.name == name) found = e;
		}
		return found;
	}

	static bool until(Func<bool> done, int frames) {
		for (int i = 0; i < frames && !done(); i++) Host.Frame();
		return done();
	}

	static int count(string name) {
		int n = 0;
		foreach (GameObject g in Host.All()) if (g.name.StartsWith(name)) n++;
		return n;
	}

	static int enemyShots() {
		int n = 0;
		foreach (Weapon w in Weapon.weaponList) if (w && w.teamID == 2) n++;
		return n;
	}

	static GameObject corpse(string name) {
		GameObject c = new GameObject(name + "corpse");
		c.AddComponent<Corpse>();
		return Host.MakePrefab(c);
	}

	[Fact]
	public void APlaneFliesAtThePlayerAndItsShotsKillItWithCorpseCoinsAndXP() {
		Game.NewRecord();
		Game.Start(stage);
		Enemy plane = spawn("enemyplane1", 10, 0.5f, 3);
		plane.objCorpse = corpse("enemyplane1");
		float xp = GameUI.charXP[GameUI.myCharID];
		Host.Frame();
		Assert.Equal(Enemy.ENEMYPLANE1, plane.state);
		Host.Frames(10);
		Assert.True(plane.transform.position.x - MapManager.targetCamPos.x < 9);
		Assert.Contains(Game.Run("status"), l => l.StartsWith("enemy eenemyplane1"));
		Assert.True(until(() => plane.hp < plane.maxHP, 120));
		Assert.True(until(() => !plane, 300));
		Assert.Equal(1, count("enemyplane1corpse"));
		Assert.Equal(1, count("itemcoin10"));
		Assert.Equal(10, GameUI.charXP[GameUI.myCharID] - xp);
		Assert.DoesNotContain(Game.Run("status"), l => l.StartsWith("enemy"));

		// a hit flash leaves each material of each renderer in its own colour
		Enemy tough = spawn("enemyplane1", 10, 0.5f, 1000);
		MeshRenderer two = new GameObject("hull").AddComponent<MeshRenderer>(), one = new GameObject("wing").AddComponent<MeshRenderer>();
		two.materials = new[] { new Material { color = Color.red }, new Material { color = Color.black } };
		one.materials = new[] { new Material { color = Color.green } };
		two.transform.parent = one.transform.parent = tough.transform;
		Assert.True(until(() => tough.flashFrame % 5 == 2, 300));
		Assert.True(until(() => tough.flashFrame % 5 == 0, 5));
		Assert.Equal(new[] { Color.red, Color.black, Color.green }, new[] { two.materials[0].color, two.materials[1].color, one.materials[0].color });
	}

	[Fact]
	public void ATurretShootsThePlayerAndEnemiesHurtItUntilItDies() {
		Game.NewRecord();
		Game.Start(stage);
		Player p = Player.GetMyPlayer();
		spawn("enemyturretbullet", 10, p.transform.position.y - MapManager.targetCamPos.y, 1000);
		Assert.True(until(() => enemyShots() > 0, 300));
		Weapon shot = null;
		foreach (Weapon w in Weapon.weaponList) if (w.teamID == 2) shot = w;
		Assert.True(shot.transform.forward.x < -0.9f);
		Assert.True(until(() => p.hp < p.maxHP, 300));
		Assert.True(p.flashFrame > 0);
		Assert.True(p.invFrame > Common.FrameCount());
		p.hp = 0.1f;
		Assert.True(until(() => p.state == GameObj.S_DIE, 600));
		Assert.Equal(0, p.hp);
	}

	[Fact]
	public void ATankDrivesOnTheGroundAndFiresMissilesAtThePlayer() {
		Game.NewRecord();
		Game.Start(stage);
		GameUI.aiShootPercent = 100;
		Enemy tank = spawn("enemytank1", 30, -10, 1000);
		GameObject ground = new GameObject("ground");
		ground.AddComponent<BoxCollider>().size = new Vector3(400, 1, 10);
		ground.transform.position = tank.transform.position + Vector3.down * 1.2f;
		ground.transform.parent = MapManager.rootRoom.transform;
		Host.Frames(30);
		Assert.True(tank.isGrounded());
		float y = tank.transform.position.y, x = tank.transform.position.x;
		Assert.True(until(() => enemyShots() > 0, 100));
		Assert.Equal(y, tank.transform.position.y, 3);
		Assert.True(tank.transform.position.x > x);
		foreach (Weapon w in Weapon.weaponList) if (w.teamID == 2) Assert.Equal(Weapon.crushinatorHoming, w.weaponType);
		Assert.True(until(() => tank.stateFrame == 150, 150));
		x = tank.transform.position.x;
		Host.Frames(20);
		Assert.True(tank.transform.position.x < x);
	}

	[Fact]
	public void ASnakeLaunchesItsSegmentsAndTheyScatterWhenItsFirstDies() {
		Game.NewRecord();
		Game.Start(stage);
		Enemy head = spawn("enemysnake1", 20, 5, 10);
		Host.Frames(12);
		Enemy first = head.objLink[0].GetComponent<Enemy>(), second = head.objLink[1].GetComponent<Enemy>();
		Assert.Equal(Enemy.ENEMYSNAKE1PART, first.state);
		Assert.Equal(head.maxHP, first.hp);
		Assert.Equal(0, second.state);
		Host.Frame();
		Assert.Equal(Enemy.ENEMYSNAKE1PART, second.state);
		Assert.Equal(head.maxHP * 0.6f, second.hp, 3);
		Vector3 at = second.transform.position;
		Host.Frames(10);
		Assert.NotEqual(at, second.transform.position);
		first.setState(first.dieState);
		Host.Frames(2);
		Assert.False(first);
		Assert.False(head);
		Assert.Equal(Enemy.ENEMYSNAKE1SPIN, second.state);

		// a purple worm's segment shot down before its turn is skipped
		Enemy worm = spawn("enemywormpurple", 20, -5, 10);
		Host.Frame();
		Enemy shot = worm.objLink[1].GetComponent<Enemy>();
		shot.setState(shot.dieState);
		Host.Frames(30);
		Assert.False(shot);
		Assert.Equal(Enemy.ENEMYWORMPURPLEPART, worm.objLink[2].GetComponent<Enemy>().state);
		Assert.DoesNotContain(log, l => l.Contains("Exception"));
	}

	[Fact]
	public void TwoBossesOpenWithTheirIntroThenAttack() {
		Game.NewRecord();
		Game.Start(stage);
		Enemy hydra = spawn("bossprotohydra", 15, 0, 1000);
		Host.Frame();
		Assert.Equal(Enemy.BOSSPROTOHYDRA + Enemy.AI_INTRO, hydra.state);
		Assert.True(hydra.isBoss);
		Assert.True(hydra.invFrame > Common.FrameCount());
		Assert.True(until(() => enemyShots() > 0, 600));
		Assert.Equal(Enemy.BOSSPROTOHYDRA, hydra.state);
		Assert.True(until(() => hydra.spawnID > 0, 400));

		Game.NewRecord();
		Game.Start(stage);
		Enemy crushinator = spawn("bosscrushinator", 15, 0, 1000);
		Host.Frame();
		Assert.Equal(Enemy.BOSSCRUSHINATOR + Enemy.AI_INTRO, crushinator.state);
		Assert.True(until(() => crushinator.state == Enemy.BOSSCRUSHINATOR, 200));
		Assert.Equal(0, enemyShots());
		Assert.True(until(() => enemyShots() >= 6, 600));
		Assert.Contains(Game.Run("status"), l => l.StartsWith("boss ebosscrushinator"));
	}

	[Fact]
	public void BossAttacksKeepToTheirShapeAndPlane() {
		Game.NewRecord();
		Game.Start(stage);
		Enemy malice = spawn("bossmalice", 15, 0, 100000);
		Assert.True(until(() => malice.state == Enemy.BOSSMALICE && malice.stateFrame % 400 == 360, 2000));
		Assert.InRange(malice.transform.Find("beam0").localScale.y, 0, 0.3f);

		Enemy turret = spawn("bosshalcyonturret", -10, 0.5f, 1000);
		turret.transform.position += Vector3.forward * 5;
		Func<Weapon> ball = () => { foreach (Weapon w in Weapon.weaponList) if (w && w.weaponType == Weapon.halcyonBall) return w; return null; };
		Assert.True(until(() => ball(), 250));
		Assert.InRange(ball().transform.position.z, MapManager.targetCamPos.z, MapManager.targetCamPos.z + 0.5f);

		List<Enemy> kojorius = new List<Enemy>();
		for (int i = 0; i < 5; i++) kojorius.Add(spawn("bosskojorius", 15, i * 4 - 8, 100000));
		Assert.True(until(() => kojorius.TrueForAll(k => k.state == Enemy.BOSSKOJORIUS), 2000));
		Player.GetMyPlayer().setState(GameObj.S_DIE);
		Host.Frames(200);
		Assert.DoesNotContain(log, l => l.Contains("Exception"));
	}

	[Fact]
	public void ABossKilledByTheShipsShotsClearsTheStageWithItsCoinsAndXP() {
		Game.NewRecord();
		Game.Start(stage);
		int coins = GameUI.myCoin;
		float xp = GameUI.charXP[GameUI.myCharID];
		Enemy boss = spawn("bosscrushinator", -5, 0.5f, 3);
		Assert.True(until(() => GameUI.state == GameUI.ST_STAGECLEAR, 400));
		Host.Frames(2);
		Assert.False(boss);
		Assert.Equal(500, GameUI.charXP[GameUI.myCharID] - xp);
		Assert.Equal(500, GameUI.bossCoinCount);
	}

	[Fact]
	public void ACrateBreaksUnderFireAndDropsItsItem() {
		Game.NewRecord();
		Game.Start(stage);
		Vector3 c = MapManager.targetCamPos;
		Game.Run(string.Format(CultureInfo.InvariantCulture, "spawn crate {0} {1}", c.x + 5, c.y + 0.5f));
		Breakable crate = MapManager.rootRoom.GetComponentInChildren<Breakable>();
		Assert.True(until(() => !crate, 200));
		Assert.Equal(1, count("itemcoin25"));
	}

	// the rules the fights rest on

	[Fact]
	public void TypeAndStatesComeFromTheName() {
		Game.NewRecord();
		Game.Start(stage);
		string[] names = { "enemyplane1", "enemywatcher1", "enemybubble1", "bosscrushinator", "bosskojorius", "terrivorep3", "enemyrock3" };
		int[] intro = { 0, Enemy.ENEMYWATCHER1 + Enemy.AI_INTRO, 0, Enemy.BOSSCRUSHINATOR + Enemy.AI_INTRO, Enemy.BOSSKOJORIUS + Enemy.AI_INTRO, 0, 0 };
		int[] die = { GameObj.S_DIE, GameObj.S_DIE, Enemy.ENEMYBUBBLE1 + Enemy.AI_DIE, GameObj.S_DIE, Enemy.BOSSKOJORIUS + Enemy.AI_DIE,
			Enemy.BOSSTERRIVOREPART + Enemy.AI_DIE, GameObj.S_DIE };
		List<Enemy> list = new List<Enemy>();
		for (int i = 0; i < names.Length; i++) list.Add(spawn(names[i], 40, 20 - i * 5, 100));
		Enemy sleeper = spawn("enemytank1", 40, -20, 100);
		sleeper.wakeRange = 5;
		Host.Frame();
		for (int i = 0; i < names.Length; i++) {
			Enemy e = list[i];
			int type = names[i] == "terrivorep3" ? Enemy.BOSSTERRIVOREPART : (int)typeof(Enemy).GetField(names[i].ToUpper()).GetValue(null);
			Assert.Equal(type, e.enemyType);
			Assert.Equal(type, e.defaultState);
			Assert.Equal(intro[i], e.introState);
			Assert.Equal(die[i], e.dieState);
			Assert.Equal(2, e.teamID);
			Assert.Equal(100 * (Enemy.getTypeName(type).StartsWith("boss") ? GameUI.bossHPRatio : GameUI.aiHPRatio), e.maxHP, 3);
		}
		Assert.Equal(Enemy.ENEMYPLANE1, list[0].state);
		Assert.Equal(Enemy.ENEMYWATCHER1 + Enemy.AI_INTRO, list[1].state);
		Assert.Equal(Enemy.AI_IDLE, sleeper.state);
		Assert.Contains("spawn: unknown", Game.Run("spawn enemynothing 0 0 5")[0]);
	}

	[Fact]
	public void AnEnemyAheadOfTheScreenWaitsForTheCamera() {
		Game.NewRecord();
		Game.Start(stage);
		Enemy e = spawn("enemyplane1", MapManager.camRangeX + 10, 0, 5);
		Vector3 at = e.transform.position;
		Host.Frames(20);
		Assert.Equal(0, e.state);
		Assert.Equal(at, e.transform.position);
		Assert.True(until(() => e.state == Enemy.ENEMYPLANE1, 100));
		Assert.True(e.transform.position.x - MapManager.targetCamPos.x <= MapManager.camRangeX + 0.5f);
		Assert.InRange(e.spawnPosScreen.x, MapManager.camRangeX - 0.5f, MapManager.camRangeX + 0.5f);
	}

	[Fact]
	public void AnEnemyShootsOnlyAtATargetInItsRhythm() {
		Game.NewRecord();
		Game.Start(stage);
		Enemy e = spawn("enemytower1", 0, 10, 5);
		Host.Frame();
		MethodInfo isAIShoot = typeof(Enemy).GetMethod("isAIShoot", BindingFlags.NonPublic | BindingFlags.Instance);
		Func<int, float, bool> shootsAt = (frame, percent) => {
			e.stateFrame = frame;
			return (bool)isAIShoot.Invoke(e, new object[] { 70, 200, percent });
		};
		e.shootFrame = 30;
		e.targetObj = null;
		Assert.False(shootsAt(30, 100));
		e.targetObj = Player.GetMyPlayer();
		List<int> frames = new List<int>();
		for (int f = 0; f < 500; f++) if (shootsAt(f, 100)) frames.Add(f);
		Assert.Equal(new int[] { 30, 100, 230, 300, 430 }, frames);
		for (int f = 0; f < 500; f++) Assert.False(shootsAt(f, 0));
	}

	[Fact]
	public void ADeathPaysCoinsAndXPByRewardRatioAndABossPaysAtTheClear() {
		Game.NewRecord();
		Game.Start(stage);
		Enemy e = spawn("enemyplane2", -5, 15, 100);
		e.rewardRatio = 2.5f;
		Host.Frame();
		float xp = GameUI.charXP[GameUI.myCharID];
		e.setState(GameObj.S_DIE);
		Host.Frame();
		Assert.False(e);
		Assert.Equal(1, count("itemcoin25"));
		Assert.Equal(0, count("itemcoin10"));
		Assert.Equal(25, GameUI.charXP[GameUI.myCharID] - xp, 3);

		Enemy boss = spawn("bossmalice", 30, 15, 100000);
		Host.Frame();
		Assert.True(boss.isBoss);
		boss.setState(GameObj.S_DIE);
		Host.Frame();
		Assert.False(boss);
		Assert.Equal(500, GameUI.bossCoinCount);
		Assert.Equal(0, count("itemcoin10") + count("itemcoin100") + count("itemcoin250"));
		Assert.Equal(525, GameUI.charXP[GameUI.myCharID] - xp, 3);
	}

	[Fact]
	public void TheMainBossesRegisterThemselvesWhenTheyComeIntoPlay() {
		Game.NewRecord();
		Game.Start(stage);
		string[] bosses = { "bosscrushinator", "bossterrivore", "bossblackbird", "bosskojorius", "bosshalcyon", "bossprotohydra", "bossmalice", "bossgreatone" };
		foreach (string b in bosses) {
			Enemy boss = spawn(b, 30, 15, 1000);
			Host.Frame();
			Assert.True(boss.isBoss, b);
			Assert.Contains(boss, GameUI.bossList.ToArray());
			Assert.Equal(b.Substring(4).ToUpper(), GameUI.bossName);
		}
		Enemy monster = spawn("bossbehemothmonster", 30, 15, 1000);
		Enemy part = spawn("bossterrivorepart", 30, 10, 1000);
		Enemy plane = spawn("enemyplane1", 30, 5, 1000);
		Enemy later = spawn("bossgreatone", MapManager.camRangeX + 30, 5, 1000);
		Host.Frame();
		Assert.False(monster.isBoss);
		Assert.False(part.isBoss);
		Assert.False(plane.isBoss);
		Assert.False(later.isBoss);
		Assert.Equal(bosses.Length, GameUI.bossList.Count);
	}
}
