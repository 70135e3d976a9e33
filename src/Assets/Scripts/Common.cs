using UnityEngine;
using System;

public class Common : MonoBehaviour {
	static Common instance;
	static int frameCount;
	static string lastSound;
	static int lastSoundFrame;

	public static int rndID;
	public static int mapRndID;
	public static int layerMask = 1 << 8;	// the terrain layer (walls)
	public static AudioSource audio;
	public static AudioSource music;
	public static float targetMusicVolume = 1;
	public static int blockSendFrame;
	public static bool hasGameStatus;

	public const byte E_ACTION = 1, E_POS = 2, E_HP = 3, E_SUPER = 4, E_CHARGE = 5, E_WEAPON = 6, E_SPAWNPLAYER = 7, E_REMOVE = 8,
		E_RESPAWN = 9, E_CHECKPOINT = 10, E_STAGECLEAR = 11, E_GAMEOVER = 12, E_SCORE = 13, E_GAMESTATUS = 14;

	void Awake() {
		instance = this;
		audio = gameObject.AddComponent<AudioSource>();
		music = gameObject.AddComponent<AudioSource>();
		music.loop = true;
		PhotonNetwork.OnEventCall -= OnEvent;
		PhotonNetwork.OnEventCall += OnEvent;
	}

	public static Common GetInstance() {
		return instance;
	}

	void FixedUpdate() {
		frameCount++;
	}

	void Update() {
		if (music.volume != targetMusicVolume) {
			music.volume = Mathf.Abs(targetMusicVolume - music.volume) < 0.01f ? targetMusicVolume : music.volume + Mathf.Sign(targetMusicVolume - music.volume) * 0.01f;
		}
		if (!GameUI.hasMusic && music.isPlaying) {
			music.Stop();
		}
	}

	public static int FrameCount() {
		return frameCount;
	}

	// random numbers: a linear congruential stream on a seed (the global rndID, or an object's own rndID)
	static int next(ref int seed) {
		uint x = unchecked((uint)seed * 1103515245u + 12345u);
		seed = unchecked((int)x);
		return (int)((x >> 16) & 0x7fff);
	}

	public static int Rnd(int n) {
		return n <= 0 ? 0 : (int)((long)next(ref rndID) * n / 32768);
	}

	public static float Rnd(float f) {
		return next(ref rndID) / 32768f * f;
	}

	public static int Rnd(int n, GameObj obj) {
		return n <= 0 ? 0 : (int)((long)next(ref obj.rndID) * n / 32768);
	}

	public static float Rnd(float f, GameObj obj) {
		return next(ref obj.rndID) / 32768f * f;
	}

	public static int RndReal(int n) {
		return n <= 0 ? 0 : UnityEngine.Random.Range(0, n);
	}

	public static float getDist3(Vector3 v) {
		return v.magnitude;
	}

	public static float getDist3(Vector3 a, Vector3 b) {
		return (a - b).magnitude;
	}

	// signed shortest difference from a to b, in degrees (-180..180]
	public static float eulerDiff(float a, float b) {
		float d = (b - a) % 360;
		if (d > 180) {
			d -= 360;
		}
		if (d <= -180) {
			d += 360;
		}
		return d;
	}

	public static float eulerDiffABS(float a, float b) {
		return Mathf.Abs(eulerDiff(a, b));
	}

	// turns angle (radians) toward target by at most speed, the short way round
	public static float turnTo(float angle, float target, float speed) {
		float d = eulerDiff(angle * Mathf.Rad2Deg, target * Mathf.Rad2Deg) * Mathf.Deg2Rad;
		if (Mathf.Abs(d) <= speed) {
			return angle + d;
		}
		return angle + Mathf.Sign(d) * speed;
	}

	public static float Abs(float v) {
		return Mathf.Abs(v);
	}

	public static float getWallDist(Vector3 pos, Vector3 dir) {
		RaycastHit hit;
		if (Physics.Raycast(new Ray(pos, dir), out hit, 1000, layerMask)) {
			return hit.distance;
		}
		return 9999;
	}

	// sounds
	public static void PlaySound(string name) {
		if (name == lastSound && frameCount == lastSoundFrame) {
			return;
		}
		lastSound = name;
		lastSoundFrame = frameCount;
		PlayForcedSound(name);
	}

	public static void PlayForcedSound(string name) {
		if (!GameUI.hasSound || string.IsNullOrEmpty(name) || audio == null) {
			return;
		}
		AudioClip clip = Resources.Load<AudioClip>(name);
		if (clip) {
			audio.PlayOneShot(clip);
		}
	}

	public static void PlayDieSound(string name) {
		PlaySound(name);
	}

	public static void PlayExplodeSound(string name) {
		PlaySound(name);
	}

	public static void PlayMusic(string name) {
		if (music == null || string.IsNullOrEmpty(name)) {
			return;
		}
		music.Stop();
		music.clip = Resources.Load<AudioClip>(name);
		music.volume = targetMusicVolume = 1;
		if (GameUI.hasMusic) {
			music.Play();
		}
	}

	public static string getMyPlayerID() {
		if (GameUI.isMulti && PhotonNetwork.player != null) {
			return "p" + PhotonNetwork.player.ID;
		}
		return "p1";
	}

	// co-op messages: sent to the others in my room, as plain values
	static bool send(byte code, params object[] content) {
		if (!GameUI.isMulti || PhotonNetwork.room == null || frameCount < blockSendFrame) {
			return false;
		}
		return PhotonNetwork.RaiseEvent(code, content, true, null);
	}

	public void sendAction(GameObj obj, int state) {
		if (obj && !string.IsNullOrEmpty(obj.objectID)) {
			Vector3 p = obj.transform.position;
			send(E_ACTION, obj.objectID, state, p.x, p.y, p.z, obj.vel.x, obj.vel.y, obj.vel.z);
		}
	}

	public void sendPos(GameObj obj) {
		if (obj && !string.IsNullOrEmpty(obj.objectID)) {
			Vector3 p = obj.transform.position;
			send(E_POS, obj.objectID, p.x, p.y, p.z, obj.vel.x, obj.vel.y, obj.vel.z);
		}
	}

	public void sendHP(GameObj obj) {
		if (obj && !string.IsNullOrEmpty(obj.objectID)) {
			send(E_HP, obj.objectID, obj.hp);
		}
	}

	public void sendSuper(string objectID) {
		send(E_SUPER, objectID);
	}

	public void sendCharge(int weaponType) {
		send(E_CHARGE, weaponType);
	}

	public void sendWeapon(string objectID, int weaponType) {
		send(E_WEAPON, objectID, weaponType);
	}

	public void sendSpawnPlayer(string objectID, string nickName) {
		send(E_SPAWNPLAYER, objectID, nickName, GameUI.mySkinID, GameUI.charLevel[GameUI.mySkinID]);
	}

	public void sendRemove(string objectID) {
		send(E_REMOVE, objectID);
	}

	public void sendRespawn(string objectID) {
		send(E_RESPAWN, objectID);
	}

	public void sendCheckPoint() {
		send(E_CHECKPOINT, GameUI.checkPointID);
	}

	public void sendStageClear() {
		send(E_STAGECLEAR);
	}

	// GameUI leaves the game-over to this call in co-op: all players are down here too
	public void sendGameOver() {
		if (GameUI.isMulti && GameUI.state == GameUI.ST_GAME) {
			GameUI.setState(GameUI.ST_GAMEOVER);
		}
		send(E_GAMEOVER);
	}

	public void sendScore() {
		send(E_SCORE, GameUI.myDeath, Mathf.RoundToInt(GameUI.myDamage));
	}

	public void sendGameStatus() {
		send(E_GAMESTATUS, GameUI.mapID, GameUI.difficulty, GameUI.state, GameUI.checkPointID, mapRndID);
	}

	static Vector3 vec(object[] c, int i) {
		return new Vector3(Convert.ToSingle(c[i]), Convert.ToSingle(c[i + 1]), Convert.ToSingle(c[i + 2]));
	}

	static GameObj find(object id) {
		string s = id as string;
		return s == null ? null : MapManager.objectMap[s] as GameObj;
	}

	// the receiving side: applied to the sender's objects
	static void OnEvent(byte code, object content, int senderId) {
		object[] c = content as object[];
		if (c == null) {
			return;
		}
		string senderID = "p" + senderId;
		GameObj obj = c.Length > 0 ? find(c[0]) : null;
		if (obj && obj == Player.GetMyPlayer()) {
			obj = null;
		}
		if (code == E_ACTION && obj) {
			int s = Convert.ToInt32(c[1]);
			if (obj.lockStateFrame > frameCount && s != obj.dieState) {
				return;
			}
			obj.setState(s);
			obj.targetPos = vec(c, 2);
			obj.vel = vec(c, 5);
			if (s != GameObj.S_FLYTO) {
				obj.transform.position = obj.pos = obj.targetPos;
			}
		}
		if (code == E_POS && obj) {
			obj.transform.position = obj.pos = vec(c, 1);
			obj.vel = vec(c, 4);
		}
		if (code == E_HP && obj) {
			obj.hp = Convert.ToSingle(c[1]);
		}
		if (code == E_SUPER) {
			Player p = (obj ? obj : find(senderID)) as Player;
			if (p && p != Player.GetMyPlayer()) {
				p.doSuper();
			}
		}
		if (code == E_CHARGE) {
			Player p = find(senderID) as Player;
			if (p) {
				MapManager.removeObject(p.objCharge);
				p.objCharge = MapManager.spawnWeapon(p, p.pos, Convert.ToInt32(c[0]));
			}
		}
		if (code == E_WEAPON && obj) {
			Player p = obj as Player;
			if (p && p.objCharge) {
				MapManager.removeObject(p.objCharge);
			}
			MapManager.spawnWeapon(obj, obj.pos + MapManager.scrollVel, Convert.ToInt32(c[1]));
		}
		if (code == E_SPAWNPLAYER) {
			string id = (string)c[0];
			GameObj old = find(id);
			bool inStage = GameUI.state == GameUI.ST_GAME || GameUI.state == GameUI.ST_READY;
			if (id != getMyPlayerID() && inStage && Player.GetMyPlayer() && MapManager.rootRoom && !(old && old.hp > 0)) {
				MapManager.removeObject(id);
				GameObj g = MapManager.spawnPlayer(id, (string)c[1], Convert.ToInt32(c[2]));
				g.level = Convert.ToInt32(c[3]);
				// a new ship there: mine is announced back, so one who joins a running stage sees it too
				if (Player.GetMyPlayer().hp > 0) {
					instance.sendSpawnPlayer(getMyPlayerID(), PhotonNetwork.playerName);
				}
			}
		}
		if (code == E_REMOVE) {
			MapManager.removeObject((string)c[0]);
		}
		if (code == E_RESPAWN) {
			string id = (string)c[0];
			MapManager.removeObject("respawn" + id);
			if (id == getMyPlayerID() && MapManager.rootRoom) {
				MapManager.removeObject(id);
				if (GameUI.objUI) {
					GameUI.objUI.transform.Find("txtLarge").gameObject.SetActive(false);
				}
				GameObj g = MapManager.spawnPlayer(id, PhotonNetwork.playerName, GameUI.mySkinID);
				g.transform.position = g.pos = MapManager.targetCamPos;
				g.invFrame = frameCount + 60;
				GameUI.sendSpawnFrame = 361;
			}
		}
		if (code == E_CHECKPOINT) {
			int id = Convert.ToInt32(c[0]);
			if (id > GameUI.checkPointID) {
				GameUI.checkPointID = id;
			}
		}
		if (code == E_STAGECLEAR && GameUI.state == GameUI.ST_GAME) {
			GameUI.setState(GameUI.ST_STAGECLEAR);
		}
		if (code == E_GAMEOVER && GameUI.state == GameUI.ST_GAME) {
			GameUI.setState(GameUI.ST_GAMEOVER);
		}
		if (code == E_SCORE) {
			int seat = PhotonMenu.getInstance().getSeatID(senderID);
			if (seat >= 0 && seat < GameUI.playerDeath.Length) {
				GameUI.playerDeath[seat] = Convert.ToInt32(c[0]);
				GameUI.playerDamage[seat] = Convert.ToInt32(c[1]);
			}
		}
		if (code == E_GAMESTATUS && !hasGameStatus) {
			GameUI.mapID = Convert.ToInt32(c[0]);
			GameUI.difficulty = Convert.ToSingle(c[1]);
			GameUI.checkPointID = Convert.ToInt32(c[3]);
			rndID = mapRndID = Convert.ToInt32(c[4]);
			hasGameStatus = true;
			if (GameUI.state == GameUI.ST_LOBBY && Convert.ToInt32(c[2]) != GameUI.ST_STAGESELECT) {
				GameUI.setState(GameUI.ST_READY);
			}
		}
	}
}
