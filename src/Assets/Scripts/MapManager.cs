using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapManager : MonoBehaviour {
	static MapManager instance;
	static List<CameraBound> bounds = new List<CameraBound>();
	const float SCROLL_STEP = 0.2f;	// camera travel per fixed step at a bound's scrollSpeed 1

	public GameObject[] weaponList = new GameObject[0];
	public GameObject[] spawnList = new GameObject[0];
	public GameObject[] fxList = new GameObject[0];
	public GameObject[] charList = new GameObject[0];
	public GameObject[] petList = new GameObject[0];

	public static Hashtable objectMap = new Hashtable();
	public static GameObject rootRoom;
	public static GameObject objMap;
	public static Vector3 targetCamPos;
	public static Vector3 scrollVel;
	public static float camRangeX;
	public static float camRangeY;
	public static float offsetZ = 91.5f;

	void Awake() {
		instance = this;
	}

	public static MapManager GetInstance() {
		return instance;
	}

	public static void addObjectID(string objectID, GameObj obj) {
		if (objectID != null) {
			objectMap[objectID] = obj;
		}
	}

	public static void removeObject(GameObj obj) {
		if ((object)obj == null) {
			return;
		}
		if (obj.objectID != null && objectMap[obj.objectID] == (object)obj) {
			objectMap.Remove(obj.objectID);
		}
		if (obj) {
			Destroy(obj.gameObject);
		}
	}

	public static void removeObject(string objectID) {
		if (objectID == null) {
			return;
		}
		GameObj obj = objectMap[objectID] as GameObj;
		objectMap.Remove(objectID);
		if (obj) {
			Destroy(obj.gameObject);
		}
	}

	// the stage: map<mapID> under a new rootRoom, the camera at its first bound (or the checkpoint's)
	public void spawnMap() {
		removeRooms();
		rootRoom = new GameObject("rootRoom");
		GameObject prefab = Resources.Load("map" + GameUI.mapID) as GameObject;
		objMap = prefab ? Instantiate(prefab, Vector3.zero, Quaternion.identity) : new GameObject("map" + GameUI.mapID);
		objMap.transform.parent = rootRoom.transform;
		bounds.Clear();
		bounds.AddRange(objMap.GetComponentsInChildren<CameraBound>());
		bounds.Sort((a, b) => boundID(a).CompareTo(boundID(b)));
		int start = 0;
		for (int i = 0; i < bounds.Count; i++) {
			if (GameUI.checkPointID > 0 && boundID(bounds[i]) == GameUI.checkPointID) {
				start = i;
			}
		}
		scrollVel = Vector3.zero;
		GameUI.camBound = bounds.Count > 0 ? bounds[start] : null;
		GameUI.nextBound = start + 1 < bounds.Count ? bounds[start + 1] : null;
		targetCamPos = GameUI.camBound ? GameUI.camBound.transform.position : Vector3.zero;
		offsetZ = GameUI.camBound ? GameUI.camBound.offsetZ : 91.5f;
		updateRange();
		MyCamera.getInstance().transform.position = targetCamPos + Vector3.back * offsetZ;
		MyCamera.getInstance().transform.eulerAngles = Vector3.zero;
	}

	static int boundID(CameraBound b) {
		int id;
		return b.name.Length > 11 && int.TryParse(b.name.Substring(11), out id) ? id : 0;
	}

	// the stage and every registered object go at the end of this frame (objects still running this frame may use them)
	public static void removeRooms() {
		if (rootRoom) {
			Destroy(rootRoom);
		}
		foreach (object o in objectMap.Values) {
			GameObj g = o as GameObj;
			if (g) {
				Destroy(g.gameObject);
			}
		}
		objectMap.Clear();
		bounds.Clear();
		scrollVel = Vector3.zero;
	}

	// half width and height of the view on the play plane, offsetZ in front of the camera
	static void updateRange() {
		Camera cam = MyCamera.getInstance() ? MyCamera.getInstance().GetComponentInChildren<Camera>() : null;
		float fov = cam ? cam.fieldOfView : 60;
		camRangeY = offsetZ * (float)System.Math.Tan(fov * 0.5f * Mathf.Deg2Rad);
		camRangeX = camRangeY * Screen.width / Screen.height;
	}

	// the scroll: from the current bound toward the next at the current bound's speed; the last bound holds
	void FixedUpdate() {
		CameraBound a = GameUI.camBound;
		CameraBound b = GameUI.nextBound;
		if (!objMap || !a) {
			return;
		}
		if (b) {
			Vector3 d = b.transform.position - a.transform.position;
			scrollVel = d.normalized * a.scrollSpeed * SCROLL_STEP;
			float t = d.sqrMagnitude > 0 ? Vector3.Dot(targetCamPos + scrollVel - a.transform.position, d) / d.sqrMagnitude : 1;
			if (t >= 1) {
				t = 1;
				scrollVel = b.transform.position - targetCamPos;
				int i = bounds.IndexOf(b);
				GameUI.camBound = b;
				GameUI.nextBound = i >= 0 && i + 1 < bounds.Count ? bounds[i + 1] : null;
			}
			offsetZ = Mathf.Lerp(a.offsetZ, b.offsetZ, t);
		} else {
			scrollVel = Vector3.zero;
			offsetZ = a.offsetZ;
		}
		targetCamPos += scrollVel;
		updateRange();
	}

	public static GameObj spawnPlayer(string objectID, string nickName, int skinID) {
		Quaternion rot = Quaternion.LookRotation(scrollVel.x < 0 ? Vector3.left : Vector3.right);
		GameObject go = Instantiate(GetInstance().charList[skinID], targetCamPos, rot);
		if (rootRoom) {
			go.transform.parent = rootRoom.transform;
		}
		Player p = go.GetComponent<Player>();
		p.objectID = objectID;
		p.nickName = nickName;
		p.charID = p.skinID = skinID;
		p.colorID = Mathf.Max(0, PhotonMenu.getInstance().getSeatID(objectID));
		p.level = GameUI.charLevel[skinID];
		p.isOtherPlayer = objectID != Common.getMyPlayerID();
		if (!p.isOtherPlayer) {
			p.setMyPlayer();
		}
		addObjectID(objectID, p);
		return p;
	}

	// never registered: Weapon calls this while walking objectMap
	public static GameObj spawnWeapon(GameObj owner, Vector3 pos, int weaponType) {
		GameObject go = Instantiate(GetInstance().weaponList[weaponType], pos, owner ? owner.transform.rotation : Quaternion.identity);
		if (rootRoom) {
			go.transform.parent = rootRoom.transform;
		}
		GameObj w = go.GetComponent<GameObj>();
		w.weaponType = weaponType;
		w.pos = pos;
		if (owner) {
			w.objParent = owner;
			w.teamID = owner.teamID;
			w.charID = owner.charID;
			w.weaponLV = owner.weaponLV;
			w.powLv = owner.powLv;
			w.isOtherPlayer = owner.isOtherPlayer;
			if (w.baseDamage == 0) {
				w.baseDamage = owner.baseDamage;
				w.damage = owner.damage;
			}
		}
		return w;
	}

	// the nearest live, targetable object of the other side (players for team 2, enemies for the rest)
	public static GameObj getClosestEnemy(GameObj from) {
		int team = from.teamID == 2 ? 1 : 2;
		GameObj best = null;
		float bestDist = float.MaxValue;
		foreach (DictionaryEntry e in objectMap) {
			GameObj g = e.Value as GameObj;
			if (g && g != from && g.teamID == team && g.isTargetable && g.hp > 0) {
				float d = Common.getDist3(g.transform.position, from.transform.position);
				if (d < bestDist) {
					bestDist = d;
					best = g;
				}
			}
		}
		return best;
	}

	// living players of that seat
	public static int getMemberCount(int seatID) {
		int count = 0;
		foreach (DictionaryEntry e in objectMap) {
			Player p = e.Value as Player;
			if (p && p.hp > 0 && PhotonMenu.getInstance().getSeatID((string)e.Key) == seatID) {
				count++;
			}
		}
		return count;
	}

	// at stage clear: enemy shots vanish and enemies die within range of the screen edge
	public static void nuke(int range) {
		foreach (object o in Weapon.weaponList.ToArray()) {
			Weapon w = o as Weapon;
			if (w && w.teamID == 2) {
				removeObject(w);
			}
		}
		foreach (object o in new ArrayList(objectMap.Values)) {
			GameObj g = o as GameObj;
			if (g && g.teamID == 2 && g.hp > 0 && Mathf.Abs(g.transform.position.x - targetCamPos.x) < camRangeX + range
				&& Mathf.Abs(g.transform.position.y - targetCamPos.y) < camRangeY + range) {
				if (g.dieState > 0) {
					g.setState(g.dieState);
				} else {
					removeObject(g);
				}
			}
		}
	}
}
