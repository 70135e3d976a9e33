// MapManager's prefab lists, as the scene assigns them: blank placeholder prefabs named as the code expects,
// each with the script its name implies, a Rigidbody, a collider and blank parts for the arrays its script indexes.
using System;
using UnityEngine;

public static class Prefabs {
	static string[] spawnNames = { "itemcoin10", "hpbar", "levelup", "explosion", "itemrespawn", "itemcoin25", "itemcoin100", "itemcoin250" };
	static string[] charNames = { "otis", "ben", "angelica", "bigted", "yolo", "paul" };
	// Weapon.Start takes a pet's type from the end of its name, in petType order
	static string[] petNames = { "petfree", "petlaser", "petbomber", "pethoming", "petregen", "petspinning", "pettrail", "petrapid", "pet8", "pet9" };

	public static void fill(MapManager map) {
		map.weaponList = new GameObject[82];
		for (int i = 0; i < map.weaponList.Length; i++) {
			map.weaponList[i] = Host.MakePrefab(weapon(i == Weapon.weaponClear ? "weaponclear" : "weapon" + i));
		}
		map.spawnList = new GameObject[spawnNames.Length];
		for (int i = 0; i < spawnNames.Length; i++) {
			string n = spawnNames[i];
			map.spawnList[i] = Host.MakePrefab(n.StartsWith("item") ? pickup(n) : n == "hpbar" ? hpBar() : new GameObject(n));
		}
		map.fxList = new GameObject[4];
		for (int i = 0; i < map.fxList.Length; i++) {
			GameObject fx = new GameObject("fx" + i);
			fx.AddComponent<Expire>();
			map.fxList[i] = Host.MakePrefab(fx);
		}
		map.charList = new GameObject[charNames.Length];
		for (int i = 0; i < charNames.Length; i++) map.charList[i] = Host.MakePrefab(ship("char" + charNames[i]));
		map.petList = new GameObject[petNames.Length];
		for (int i = 0; i < petNames.Length; i++) map.petList[i] = Host.MakePrefab(weapon(petNames[i]));
	}

	// a body: the script, a Rigidbody moved by the script (no gravity) and a collider
	public static GameObject body(string name, Type script, bool trigger) {
		GameObject obj = new GameObject(name);
		obj.AddComponent<Rigidbody>().useGravity = false;
		obj.AddComponent<SphereCollider>().isTrigger = trigger;
		obj.AddComponent(script);
		return obj;
	}

	public static GameObject part(string name, GameObject parent, Type component) {
		GameObject obj = new GameObject(name);
		obj.transform.parent = parent.transform;
		obj.transform.localPosition = Vector3.zero;
		if (component != null) obj.AddComponent(component);
		return obj;
	}

	// a shot, a super or a pet: its sprite and model are objLink 0 and 1
	static GameObject weapon(string name) {
		GameObject obj = body(name, typeof(Weapon), true);
		obj.GetComponent<Weapon>().objLink = new GameObject[] { part("sprite", obj, typeof(SpriteRenderer)), part("model", obj, typeof(MeshRenderer)) };
		return obj;
	}

	public static GameObject pickup(string name) {
		GameObject obj = body(name, typeof(Pickup), true);
		if (name.EndsWith("respawn")) part("txtName", obj, typeof(TextMesh));
		return obj;
	}

	static GameObject hpBar() {
		GameObject obj = new GameObject("hpbar");
		obj.AddComponent<HPBar>();
		part("txtname", obj, typeof(TextMesh));
		part("fill", obj, typeof(SpriteRenderer));
		return obj;
	}

	static GameObject ship(string name) {
		GameObject obj = body(name, typeof(Player), false);
		obj.AddComponent<Animation>();
		part("model", obj, typeof(MeshRenderer));
		return obj;
	}
}

// an effect's particles play out and the effect goes, as the effect prefabs' particle systems do
public class Expire : MonoBehaviour {
	public int frames = 60;

	void FixedUpdate() {
		if (--frames <= 0) Destroy(gameObject);
	}
}
