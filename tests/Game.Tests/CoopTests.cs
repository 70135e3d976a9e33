using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class CoopTests {
	// from the title: co-op, pick the ship, launch: the lobby, connected
	static void Lobby(params string[] then) {
		Game.NewRecord();
		Game.Start("frames 60", "ui btnMulti", "frames 30", "ui btnLaunch", "frames 130");
		Game.Run(then);
	}

	// my room ("new game"), its first stage running
	static void MyStage(params string[] then) {
		Lobby("click 1000 600", "frames 30", "ui btnSelectStage", "frames 200");
		Game.Run(then);
	}

	// my room with bob in it and his ship in the stage
	static void WithBob(params string[] then) {
		MyStage("peer join bob", "peer send bob spawnplayer p2 bob 1 2", "frames 1");
		Game.Run(then);
	}

	static GameObj Ship(string id) { return MapManager.objectMap[id] as GameObj; }
	static List<string> Sent() { return PhotonHost.Sent.Select(s => s.code + ":" + string.Join(" ", (object[])s.content)).ToList(); }

	[Fact]
	public void TheLobbyConnectsListsRoomsTakesATypedNameAndAFlagReconnects() {
		Lobby("peer room alice 2", "frames 1");
		PhotonHost.AddRoom("dave", new Hashtable { { "map", "choosing" }, { "rating", 1 }, { "maxPlayer", 2 }, { "gameMode", 0 } });
		List<string> lobby = Game.Run("type Zed", "frames 1", "status");
		Assert.Equal(GameUI.ST_LOBBY, GameUI.state);
		Assert.Contains(lobby, l => l.StartsWith("lobby Label \"alice Space Mine 1p\""));
		Assert.DoesNotContain(lobby, l => l.Contains("dave"));
		Assert.Equal("Zed", PhotonNetwork.playerName);
		Assert.Equal("Zed", PlayerPrefs.GetString("playerName"));
		Game.Run("click 960 380", "frames 3");
		Assert.Equal(GameUI.ST_LOBBY, GameUI.state);
		Assert.Equal(1, GameUI.regionID);
		Assert.True(PhotonNetwork.connected);
		Assert.Contains("(asia)", PhotonNetwork.ServerAddress);
		Game.Run("click 1000 600", "frames 30", "ui btnBackStageSelect", "frames 3");
		Assert.Equal(GameUI.ST_LOBBY, GameUI.state);
		Assert.True(PhotonNetwork.connected);
	}

	[Fact]
	public void NewGameMakesMyRoomAndTheMasterPicksTheStageThatListsIt() {
		Lobby("type Zed", "frames 1", "click 1000 600", "frames 1");
		Assert.Equal(GameUI.ST_STAGESELECT, GameUI.state);
		Assert.Equal("Zed", PhotonNetwork.room.name);
		Assert.True(PhotonNetwork.player.isMasterClient);
		Assert.Equal("choosing", PhotonNetwork.room.customProperties["map"]);
		Game.Run("frames 30", "ui btnSelectStage", "frames 20");
		Assert.Equal("map1", PhotonNetwork.room.customProperties["map"]);
		Assert.Equal("p1", Player.GetMyPlayer().objectID);
	}

	[Fact]
	public void AListedRoomIsJoinedAndTheMastersStatusStartsItsStageWithBothShips() {
		Lobby("peer room alice 2", "frames 1", "click 400 140", "frames 1");
		Assert.Equal("alice", PhotonNetwork.room.name);
		Assert.Equal(GameUI.ST_LOBBY, GameUI.state);
		Game.Run("peer send alice gamestatus 2 0.5 3 4 77", "frames 200", "peer send alice spawnplayer p1 alice 1 1");
		Assert.Equal(2, GameUI.mapID);
		Assert.Equal(0.5f, GameUI.difficulty);
		Assert.Equal(4, GameUI.checkPointID);
		Assert.Equal("p2", Player.GetMyPlayer().objectID);
		Assert.True(Ship("p1").isOtherPlayer);
		Assert.Equal("p1 alice", Ship("p1").objectID + " " + Ship("p1").nickName);
		Assert.Equal(Common.E_SPAWNPLAYER + ":p2 " + PhotonNetwork.playerName + " 0 1", Sent().Last());
	}

	[Fact]
	public void APlayerWhoJoinsGetsTheStatusAndHisShipMovesAsHisMessagesSay() {
		WithBob();
		Assert.Contains(Common.E_GAMESTATUS + ":1 0 3 0 " + Common.mapRndID, Sent());
		GameObj bob = Ship("p2");
		Assert.True(bob.isOtherPlayer);
		Assert.Equal(1, bob.charID);
		Game.Run("frames 80");
		List<string> status = Game.Run("peer send bob action p2 17 " + (MapManager.targetCamPos.x + 5) + " 3 0 0 0 0", "frames 5", "status");
		Assert.Equal(5, bob.transform.position.x - MapManager.targetCamPos.x, 1);
		Assert.Equal(3, bob.transform.position.y, 1);
		Assert.Contains(status, l => l.StartsWith("player p1 "));
		Assert.Contains(status, l => l.StartsWith("player p2 charben"));
	}

	[Fact]
	public void APlayerWhoLeavesIsRemoved() {
		WithBob("peer leave bob", "frames 1");
		Assert.False(Ship("p2"));
		Assert.Single(PhotonMenu.getInstance().playerList);
	}

	[Fact]
	public void ACheckpointOrStageClearReachedByOnePlayerReachesTheOthers() {
		WithBob("frames 900");
		Assert.Equal(4, GameUI.checkPointID);
		Assert.Contains(Common.E_CHECKPOINT + ":4", Sent());
		Game.Run("peer send bob checkpoint 8", "peer send bob checkpoint 1", "frames 1");
		Assert.Equal(8, GameUI.checkPointID);
		Game.Run("peer send bob stageclear", "frames 1");
		Assert.Equal(GameUI.ST_STAGECLEAR, GameUI.state);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AGameOverIsSharedWhenAllShipsAreDown(bool bobSendsIt) {
		WithBob("frames 300");
		if (bobSendsIt) Game.Run("peer send bob gameover");
		else {
			Player.GetMyPlayer().setState(GameObj.S_DIE);
			Game.Run("frames 2");
			Assert.Equal(GameUI.ST_GAME, GameUI.state);
			Game.Run("peer send bob action p2 11 0 0 0 0 0 0", "frames 2");
			Assert.Contains(Common.E_GAMEOVER + ":", Sent());
		}
		Assert.Equal(GameUI.ST_GAMEOVER, GameUI.state);
		Game.Run("peer send bob stageclear", "frames 1");
		Assert.Equal(GameUI.ST_GAMEOVER, GameUI.state);
	}

	[Fact]
	public void ADeadPlayersRevivePickupBringsHimBack() {
		WithBob("frames 100");
		Player.GetMyPlayer().setState(GameObj.S_DIE);
		Game.Run("frames 2");
		Assert.True(Ship("respawnp1"));
		Assert.Equal("p1", Ship("respawnp1").targetID);
		Game.Run("peer send bob respawn p1", "frames 1");
		Assert.False(Ship("respawnp1"));
		Assert.True(Player.GetMyPlayer().hp > 0);
		Assert.Equal(Player.GetMyPlayer(), Ship("p1"));

		Game.Run("peer send bob action p2 11 0 0 0 0 0 0", "frames 2");
		GameObj pickup = Ship("respawnp2");
		pickup.transform.position = Player.GetMyPlayer().transform.position;
		Game.Run("frames 6");
		Assert.Contains(Common.E_RESPAWN + ":p2", Sent());
		Assert.Contains(Common.E_REMOVE + ":respawnp2", Sent());
		Game.Run("peer send bob spawnplayer p2 bob 1 2", "frames 1");
		Assert.True(Ship("p2").hp > 0);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ALostConnectionEndsAtTheTitle(bool inGame) {
		if (inGame) MyStage();
		else Lobby();
		int coins = GameUI.myCoin += 10;
		Game.Run("peer drop", "frames 2");
		Assert.Equal(inGame ? GameUI.ST_DISCONNECT : GameUI.ST_DISCONNECTLOBBY, GameUI.state);
		Game.Run(inGame ? "frames 600" : "ui btnOKPopup", "frames 2");
		Assert.Equal(GameUI.ST_TITLE, GameUI.state);
		Assert.False(PhotonNetwork.connected);
		Assert.Equal(coins, GameUI.myCoin);
	}

	[Fact]
	public void MessagesAreSentOnlyInCoopInARoomAndFromBlockSendFrame() {
		Game.NewRecord();
		Game.Start("frames 60", "ui btnStart", "frames 30", "ui btnSelectStage", "frames 30", "ui btnLaunch", "frames 400");
		Assert.Equal(GameUI.ST_GAME, GameUI.state);
		Common.GetInstance().sendCheckPoint();
		Assert.Empty(PhotonHost.Sent);

		Lobby();
		Common.GetInstance().sendScore();
		Assert.Empty(PhotonHost.Sent);

		MyStage();
		Common.blockSendFrame = Common.FrameCount() + 1;
		Common.GetInstance().sendScore();
		Assert.DoesNotContain(PhotonHost.Sent, s => s.code == Common.E_SCORE);
		Game.Run("frames 1");
		Common.GetInstance().sendScore();
		Assert.Contains(PhotonHost.Sent, s => s.code == Common.E_SCORE);
	}

	[Theory]
	[InlineData("closed")]
	[InlineData("full")]
	public void AFailedJoinStaysInTheLobbyWithItsError(string why) {
		Lobby("peer room alice 2", "frames 1");
		Room alice = PhotonNetwork.GetRoomList().OfType<Room>().First();
		if (why == "closed") alice.open = false;
		if (why == "full") alice.maxPlayers = 1;
		List<string> status = Game.Run("click 400 140", "frames 1", "frames 1", "status");
		Assert.Null(PhotonNetwork.room);
		Assert.Equal(GameUI.ST_LOBBY, GameUI.state);
		Assert.True(PhotonMenu.getInstance().enabled);
		Assert.Contains(status, l => l.Contains("Error: Can't join room"));
	}

	[Fact]
	public void SeatsFollowPlayerIdsAndScoresGoToTheSendersSeat() {
		Lobby("peer room alice 2", "frames 1", "click 400 140", "frames 1", "peer join carol");
		Assert.Equal(new[] { "alice", PhotonNetwork.playerName, "carol" }, PhotonMenu.getInstance().playerList.Cast<PhotonPlayer>().Select(p => p.name));
		Assert.Equal(1, PhotonMenu.getInstance().mySeatID());
		Game.Run("peer send carol score 3 40");
		Assert.Equal(3, GameUI.playerDeath[2]);
		Assert.Equal(40, GameUI.playerDamage[2]);
		Game.Run("peer leave alice");
		Assert.Equal(0, PhotonMenu.getInstance().mySeatID());
		Assert.Equal(1, PhotonMenu.getInstance().getSeatID("p3"));
		Assert.True(PhotonNetwork.player.isMasterClient);
	}

	[Fact]
	public void ShipMessagesApplyToTheSendersShipsNeverToMine() {
		WithBob();
		Player me = Player.GetMyPlayer();
		Vector3 mine = me.transform.position;
		Game.Run("peer send bob pos p1 50 50 0 0 0 0", "peer send bob hp p1 1", "peer send bob action p1 11 0 0 0 0 0 0");
		Assert.Equal(mine, me.transform.position);
		Assert.Equal(me.maxHP, me.hp);
		Assert.NotEqual(GameObj.S_DIE, me.state);

		GameObj bob = Ship("p2");
		Game.Run("peer send bob pos p2 " + MapManager.targetCamPos.x + " 2 0 0 0 0", "peer send bob hp p2 30");
		Assert.Equal(2, bob.transform.position.y, 1);
		Assert.Equal(30, bob.hp);
		GameObject wall = new GameObject("wall1");
		wall.AddComponent<BoxCollider>().isTrigger = true;
		wall.transform.position = bob.transform.position;
		Game.Run("frames 1");
		Assert.Equal(30, bob.hp);
		UnityEngine.Object.Destroy(wall);
		bob.lockStateFrame = Common.FrameCount() + 10;
		Game.Run("peer send bob action p2 17 0 0 0 0 0 0");
		Assert.NotEqual(GameObj.S_FLYTO, bob.state);
		Game.Run("peer send bob action p2 11 0 0 0 0 0 0");
		Assert.Equal(GameObj.S_DIE, bob.state);
	}

	[Fact]
	public void ChargesShotsAndSupersAreSpawnedForTheSendersShip() {
		WithBob("frames 60");
		Player bob = (Player)Ship("p2");
		Game.Run("peer send bob charge " + Weapon.fxCharge);
		Assert.Equal(Weapon.fxCharge, bob.objCharge.weaponType);
		Game.Run("peer send bob weapon p2 " + Weapon.weaponCharge, "peer send bob super p2", "frames 1");
		Assert.False(bob.objCharge);
		List<int> shots = Weapon.weaponList.Cast<Weapon>().Where(w => w.objParent == bob).Select(w => w.weaponType).ToList();
		Assert.Contains(Weapon.weaponCharge, shots);
		Assert.Contains(Weapon.weaponRing, shots);
	}

	[Fact]
	public void AShipIsSpawnedOnlyWhenMissingOrDeadAndMineIsAnnouncedBackOnce() {
		WithBob();
		GameObj first = Ship("p2");
		int announced = PhotonHost.Sent.Count(s => s.code == Common.E_SPAWNPLAYER);
		Game.Run("peer send bob spawnplayer p2 bob 1 2", "peer send bob spawnplayer p1 bob 1 2", "frames 1");
		Assert.Equal(first, Ship("p2"));
		Assert.Equal("p1", Player.GetMyPlayer().objectID);
		Assert.Equal(announced, PhotonHost.Sent.Count(s => s.code == Common.E_SPAWNPLAYER));
		first.hp = 0;
		Game.Run("peer send bob spawnplayer p2 bob 1 2");
		Assert.NotEqual(first, Ship("p2"));
		Assert.Equal(announced + 1, PhotonHost.Sent.Count(s => s.code == Common.E_SPAWNPLAYER));
	}

	[Fact]
	public void OnlyTheFirstGameStatusCounts() {
		Lobby("peer room alice 2", "frames 1", "click 400 140", "frames 1", "peer send alice gamestatus 2 0 3 0 5", "frames 200");
		Game.Run("peer send alice gamestatus 5 1 3 8 9", "frames 1");
		Assert.Equal(GameUI.ST_GAME, GameUI.state);
		Assert.Equal(2, GameUI.mapID);
		Assert.Equal(0, GameUI.checkPointID);
	}
}
