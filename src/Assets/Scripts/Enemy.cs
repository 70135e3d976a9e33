/*
 * Extends GameObj with enemy type lookup, startup setup, camera-driven waking, death rewards and
 * shot timing. Type codes are public static int fields, and a reflection-built table maps their
 * lowercase names to codes so Start can derive a type from the object's name when enemyType is
 * negative. Start derives intro and die states from the type, scales hp and damage by GameUI
 * ratios, and registers a unique objectID with MapManager. FixedUpdate holds each enemy until the
 * camera nears it, then wakes it, advances stateFrame, runs doAI and, on S_DIE, pays out coins and
 * XP before removing the object.
 */
using UnityEngine;

public partial class Enemy : GameObj {
	
	public float attackRange;
	public float attackPercent;
	/// <summary>
	/// When positive and no intro state exists, wake starts the enemy in AI_IDLE instead of its
	/// default state.
	/// </summary>
	public float wakeRange;
	public float sleepRange;
	public float shootAngle;
	/// <summary>
	/// Multiplies coins and XP on death; zero or less falls back to 50 for bosses and 1 for others.
	/// </summary>
	public float rewardRatio;

	private int coinCount = 10;
	private float xp = 10f;
	
	/// <summary>
	/// Start adds AI_DIE and AI_INTRO to a type code to form that type's own die and intro states;
	/// getTypes skips every AI_ field so these never enter the type table.
	/// </summary>
	public static int AI_DIE = 1;
	public static int AI_INTRO = 2;
	public static int AI_IDLE= 3;
	public static int AI_ATTACK0 = 5;
	public static int AI_ATTACK1 = 6;
	public static int AI_ATTACK2 = 7;
	public static int AI_ATTACK3 = 8;
	public static int AI_ATTACK4 = 9;
	
	/// <summary>
	/// Codes step by at least 10, so a code plus any offset up to AI_ATTACK4 (9) stays below the
	/// next type's code.
	/// </summary>
	public static int ENEMYPLANE1 = 2000;
	public static int ENEMYPLANE2 = 2010;
	public static int ENEMYTROOPER = 2020;
	
	public static int ENEMYTRAILER = 2030;
	public static int ENEMYCHOPPER = 2040;
	public static int ENEMYTURRETBULLET = 2050;
	public static int ENEMYTURRET3WAY = 2060;
	public static int ENEMYTURRETLASER = 2070;
	public static int ENEMYTURRETRING = 2080;
	public static int ENEMYRING1 = 2090;
	public static int ENEMYRING2 = 2100;
	
	public static int BOSSCRUSHINATOR = 2110;
	public static int TURRETCRUSHINATOR = 2120;
	
	public static int ENEMYROCK1 = 2130;
	public static int ENEMYROCK2 = 2140;
	public static int ENEMYROCK3 = 2150;
	
	public static int ENEMYSPAWNER1 = 2160;
	public static int ENEMYMINERROBOT1 = 2170;
	public static int ENEMYMINERSHIP1 = 2180;
	
	public static int BOSSTERRIVORE = 2190;
	public static int BOSSTERRIVOREPART = 2210;

	public static int ENEMYTANK1 = 2220;
	public static int ENEMYBOMBER1 = 2230;
	public static int ENEMYTOWER1 = 2240;
	public static int ENEMYTURRETTOWER = 2250;
	

	public static int BOSSBLACKBIRD = 2260;
	public static int ENEMYBRAIN = 2280;

	public static int BOSSKOJORIUS = 2290;
	public static int BOSSKOJORIUSPART = 2300;

	public static int ENEMYSKYBREAKER = 2310;
	public static int ENEMYSKYBREAKERSUPER = 2320;
	public static int ENEMYCRUISER1 = 2330;
	public static int ENEMYHUNTER1 = 2340;
	public static int ENEMYHUNTERBLACK = 2350;
	public static int ENEMYPLANE3 = 2360;
	public static int ENEMYSKYBREAKERSPAWNER = 2370;
	public static int ENEMYSKYBREAKERBEAM = 2380;
	
	public static int BOSSHALCYON = 2390;
	public static int BOSSHALCYONSQUID = 2400;
	public static int BOSSHALCYONTURRET = 2410;
	public static int ENEMYSUPERSPAWNER = 2420;
	public static int ENEMYBIGWORM = 2450;
	public static int ENEMYSMALLWORM = 2470;
	public static int ENEMYINSECT1 = 2490;
	
	public static int BOSSPROTOHYDRA = 2510;
	
	public static int ENEMYSNAKE1 = 2530;
	public static int ENEMYSNAKE1PART = 2540;
	public static int ENEMYSNAKE1SPIN = 2550;
	
	public static int ENEMYBOULDER1 = 2560;
	public static int ENEMYBOULDER2 = 2570;
	public static int ENEMYWATCHER1 = 2580;
	
	public static int BOSSMALICE = 2600;
	public static int BOSSMALICEHELPER1 = 2620;
	public static int BOSSMALICEHELPER2 = 2630;
	
	public static int BOSSRECYCLER = 2650;
	public static int BOSSRECYCLERBOT = 2660;
	public static int BOSSRECYCLERTRASH = 2670;
	public static int BOSSRECYCLERTRAIN = 2680;
	
	public static int ENEMYBUBBLE1 = 2700;
	public static int ENEMYBUBBLE2 = 2710;
	public static int ENEMYBUBBLE3 = 2720;
	public static int ENEMYBUBBLE4 = 2730;
	public static int ENEMYBABY = 2740;
	public static int ENEMYVULPRAWN = 2760;
	public static int ENEMYGUKI = 2780;
	
	public static int BOSSGREATONE = 2800;
	public static int BOSSGREATWORM = 2810;
	public static int BOSSGREATHELPER = 2820;
	public static int ENEMYWORMPURPLE = 2830;
	public static int ENEMYWORMPURPLEPART = 2840;
	public static int ENEMYWORMPURPLESPIN = 2850;
	
	public static int ENEMYSWARMBIG = 2860;
	public static int ENEMYSWARMSMALL = 2870;
	
	public static int BOSSBEHEMOTH = 2890;
	public static int BOSSBEHEMOTHPART = 2900;
	public static int BOSSBEHEMOTHSPAWNER = 2910;
	public static int BOSSBEHEMOTHTURRETSMALL = 2920;
	public static int BOSSBEHEMOTHTURRETLARGE = 2930;
	public static int BOSSBEHEMOTHTURRETMISSILE = 2940;
	public static int BOSSBEHEMOTHTHRUSTER = 2950;
	public static int BOSSBEHEMOTHMONSTER = 2960;

	bool isAwake;
	/// <summary>
	/// Built on first use by getTypes and reused afterwards.
	/// </summary>
	static System.Collections.Generic.Dictionary<string, int> types;

	static System.Collections.Generic.Dictionary<string, int> getTypes() {
		if (types == null) {
			types = new System.Collections.Generic.Dictionary<string, int>();
			foreach (System.Reflection.FieldInfo f in typeof(Enemy).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)) {
				if (f.FieldType == typeof(int) && !f.Name.StartsWith("AI_")) {
					// Keys are lowercased field names, so ENEMYPLANE1 becomes "enemyplane1".
					types[f.Name.ToLower()] = (int)f.GetValue(null);
				}
			}
		}
		return types;
	}

	public static int getType(string n) {
		int t;
		// This prefix test runs before the name is lowercased, so it only matches lowercase names;
		// any such name maps to the single part code.
		if (n.StartsWith("terrivorep")) {
			return BOSSTERRIVOREPART;
		}
		return getTypes().TryGetValue(n.ToLower(), out t) ? t : -1;
	}

	public static string getTypeName(int t) {
		foreach (System.Collections.Generic.KeyValuePair<string, int> i in getTypes()) {
			if (i.Value == t) {
				return i.Key;
			}
		}
		// Unknown codes give an empty name, so the "boss" prefix test in Start fails for them.
		return "";
	}

	public new void Start() {
		base.Start();
		rigidbody = GetComponent<Rigidbody>();
		pos = transform.position;
		// A negative enemyType means none was set, so the type comes from the object's name.
		if (enemyType < 0) {
			enemyType = getType(name);
			// Untyped children of another Enemy are expected, so the warning only covers enemies
			// with no Enemy ancestor.
			if (enemyType < 0 && !(transform.parent && transform.parent.GetComponentInParent<Enemy>())) {
				Debug.LogWarning("Enemy: no type for " + name);
			}
		}
		defaultState = enemyType;
		// Only the listed types get an intro state, e.g. BOSSMALICE 2600 gives 2602; all others
		// get 0, which wake treats as no intro.
		introState = System.Array.IndexOf(new int[] {BOSSGREATONE, BOSSBEHEMOTHMONSTER, BOSSRECYCLERBOT, BOSSRECYCLER, BOSSMALICE, ENEMYWATCHER1,
			BOSSPROTOHYDRA, BOSSHALCYON, BOSSKOJORIUS, BOSSCRUSHINATOR, BOSSTERRIVORE, BOSSBLACKBIRD}, enemyType) >= 0 ? enemyType + AI_INTRO : 0;
		dieState = System.Array.IndexOf(new int[] {ENEMYBUBBLE1, ENEMYBUBBLE2, ENEMYBUBBLE3, BOSSMALICE, ENEMYBOULDER1, ENEMYSKYBREAKER,
			BOSSKOJORIUS, ENEMYROCK1, ENEMYROCK2, BOSSTERRIVOREPART}, enemyType) >= 0 ? enemyType + AI_DIE : S_DIE;
		hurtState = 0;
		teamID = 2;
		// maxHP is taken after this scaling, so health fractions use the scaled value.
		hp *= getTypeName(enemyType).StartsWith("boss") ? GameUI.bossHPRatio : GameUI.aiHPRatio;
		maxHP = hp;
		// Spawned enemies keep their damage and get no map ID.
		if (!isSpawn) {
			damage = baseDamage = baseDamage * GameUI.aiDamageRatio;
			// Position in tenths: (1.23, -3.4) gives x 12, y -34, rndID 22 and objectID "e" + name
			// + "_12_-34".
			int x = Mathf.RoundToInt(pos.x * 10), y = Mathf.RoundToInt(pos.y * 10);
			rndID = Mathf.Abs(x + y);
			if (string.IsNullOrEmpty(objectID)) {
				string id = objectID = "e" + name + "_" + x + "_" + y;
				// Appends _1, _2 and so on until objectMap holds nothing at that key.
				for (int i = 1; MapManager.objectMap[objectID] != null; i++) {
					objectID = id + "_" + i;
				}
				MapManager.addObjectID(objectID, this);
			}
		}
		euler = transform.eulerAngles;
		initFlash();
		if (enemyType == BOSSKOJORIUS) {
			for (int i = 0; i < objPet.Length; i++) {
				if (objPet[i]) {
					objPet[i].objParent = this;
				}
			}
		}
		if (enemyType == BOSSKOJORIUSPART) {
			if (!objParent && transform.parent) {
				objParent = transform.parent.GetComponentInParent<GameObj>();
			}
			// spawnPos is kept as an offset from the parent, not a world position.
			if (objParent) {
				spawnPos = transform.position - objParent.transform.position;
			}
		}
	}

	void wake() {
		isAwake = true;
		spawnFrame = Common.FrameCount() + 1;
		spawnPosScreen = transform.position - MapManager.targetCamPos;
		if (System.Array.IndexOf(new int[] {BOSSCRUSHINATOR, BOSSTERRIVORE, BOSSBLACKBIRD, BOSSKOJORIUS, BOSSHALCYON, BOSSPROTOHYDRA,
			BOSSMALICE, BOSSGREATONE}, enemyType) >= 0) {
			// The boss bar title drops the "boss" prefix, so BOSSMALICE shows "MALICE".
			GameUI.setBoss(this, getTypeName(enemyType).Substring(4).ToUpper());
		}
		// Only an enemy whose state is still 0 and whose type is known gets a starting state; worm
		// and snake parts keep state 0.
		if (state != 0 || enemyType < 0 || enemyType == ENEMYWORMPURPLEPART || enemyType == ENEMYSNAKE1PART) {
			return;
		}
		// Intro state wins, then AI_IDLE if wakeRange is set, else the type's default state.
		state = introState > 0 ? introState : wakeRange > 0 ? AI_IDLE : defaultState;
		stateFrame = 0;
	}

	public void FixedUpdate() {
		if (flashFrame > 0) {
			updateFlash();
		}
		pos = transform.position;
		if (!isAwake) {
			// ahead of the screen in the scroll's direction: wait for the camera
			float ahead = MapManager.scrollVel.x < 0 ? MapManager.targetCamPos.x - pos.x : pos.x - MapManager.targetCamPos.x;
			// With a rightward scroll, camera x 0, enemy x 20 and camRangeX 15, ahead is 20 and
			// the enemy waits; spawned enemies wake at once.
			if (!isSpawn && ahead > MapManager.camRangeX) {
				return;
			}
			wake();
		}
		stateFrame++;
		doAI();
		if (state == S_DIE) {
			doEnemyDie();
		}
		// Set after the AI step, so next frame oldPos holds the position this frame ended at.
		oldPos = pos;
	}

	void doEnemyDie() {
		float ratio = rewardRatio > 0 ? rewardRatio : isBoss ? 50 : 1;
		// A zero hurtPos means no hit was recorded, so corpses get no push direction.
		Vector3 dir = hurtPos == Vector3.zero ? Vector3.zero : Vector3.Normalize(pos - hurtPos);
		if (fxDie) {
			GameObject fx = Instantiate(fxDie, transform.position, Quaternion.identity);
			fx.transform.parent = MapManager.rootRoom.transform;
		}
		if (objCorpse) {
			GameObject c = Instantiate(objCorpse, transform.position, transform.rotation);
			if (c.GetComponent<Corpse>()) {
				c.GetComponent<Corpse>().hurtDir = dir;
			}
			if (c.GetComponent<CorpseBoss>()) {
				c.GetComponent<CorpseBoss>().hurtDir = dir;
			}
			if (c.GetComponent<CorpseSkyBreaker>()) {
				c.GetComponent<CorpseSkyBreaker>().hurtDir = dir;
			}
		}
		int coins = Mathf.RoundToInt(coinCount * ratio);
		if (isBoss) {
			// Boss coins are banked in GameUI rather than dropped.
			GameUI.bossCoinCount += coins;
		} else {
			while (coins > 0) {
				// Coinage: 30 coins give a 25-coin drop (spawnList[5]), then the remaining 5 still
				// yield one 10-value drop from spawnList[0].
				int k = coins >= 250 ? 7 : coins >= 100 ? 6 : coins >= 25 ? 5 : 0;
				coins -= k == 7 ? 250 : k == 6 ? 100 : k == 5 ? 25 : 10;
				Vector3 p = pos + new Vector3(-1 + Common.Rnd(2f, this), -1 + Common.Rnd(2f, this), 0);
				// Coins never land more than 4 units left of the camera target.
				p.x = Mathf.Max(p.x, MapManager.targetCamPos.x - 4);
				GameObject coin = Instantiate(MapManager.GetInstance().spawnList[k], p, Quaternion.identity);
				coin.transform.parent = MapManager.rootRoom.transform;
			}
		}
		if (Player.GetMyPlayer()) {
			// XP uses the same ratio as coins and is only given when a local player exists.
			GameUI.addXPChar(GameUI.myCharID, xp * ratio);
		}
		MapManager.removeObject(this);
	}

	void createSkeleton() {
		GameObj obj = doSpawn(0);
		obj.transform.position = pos + transform.up * 2;
		obj.transform.LookAt(MyCamera.getInstance().transform.position);
		// Slides the spawn along its forward axis onto the camera target's z plane; a zero
		// forward.z would divide by zero, so that case is skipped.
		if (obj.transform.forward.z != 0) {
			obj.transform.position += obj.transform.forward * ((MapManager.targetCamPos.z - obj.transform.position.z) / obj.transform.forward.z);
		}
		obj.pos = obj.transform.position;
		obj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		obj.transform.LookAt(obj.pos + transform.up, Vector3.back);
		obj.vel = transform.up * 0.15f;
		obj.euler = obj.transform.eulerAngles;
	}

	bool isAIShoot(int a, int b, float percent) {
		if (!targetObj) {
			return false;
		}
		// Shoots on frames where (stateFrame - shootFrame) mod b is 0 or a; with a 5 and b 30 that
		// is d = 0, 5, 30, 35 and so on, each still gated by the percent roll.
		int d = stateFrame - shootFrame;
		if (d < 0 || (d % b != 0 && d % b != a)) {
			return false;
		}
		return Common.Rnd(100, this) < percent;
	}
}
