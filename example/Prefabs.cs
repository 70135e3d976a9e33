// MapManager's prefab lists, as the scene assigns them: blank placeholder prefabs named as the code expects,
// each with the script its name implies, a Rigidbody, a collider and blank parts for the arrays its script indexes.
using System;
using UnityEngine;

public static class Prefabs {
	static string[] spawnNames = { "itemcoin10", "hpbar", "levelup", "skybreakerexplosion", "itemrespawn", "itemcoin25", "itemcoin100", "itemcoin250" };
	static string[] charNames = { "otis", "ben", "angelica", "bigted", "yolo", "paul" };

	public static void fill(MapManager map) {
		map.weaponList = new GameObject[82];
		for (int i = 0; i < map.weaponList.Length; i++) {
			map.weaponList[i] = prefab(i == 25 ? "weaponclear" : "weapon" + i, typeof(Weapon));
		}
		map.spawnList = new GameObject[spawnNames.Length];
		for (int i = 0; i < spawnNames.Length; i++) {
			Type script = spawnNames[i].StartsWith("item") ? typeof(Pickup) : spawnNames[i] == "hpbar" ? typeof(HPBar) : null;
			map.spawnList[i] = prefab(spawnNames[i], script);
		}
		map.fxList = new GameObject[4];
		for (int i = 0; i < map.fxList.Length; i++) map.fxList[i] = prefab("fx" + i, null);
		map.charList = new GameObject[charNames.Length];
		for (int i = 0; i < charNames.Length; i++) map.charList[i] = prefab("char" + charNames[i], typeof(Player));
		map.petList = new GameObject[GameUI.MAX_PET_ID];
		for (int i = 0; i < map.petList.Length; i++) map.petList[i] = prefab("pet" + i, typeof(Weapon));
	}

	public static GameObject prefab(string name, Type script) {
		GameObject obj = new GameObject(name);
		if (script != null) {
			obj.AddComponent<Rigidbody>();
			obj.AddComponent<SphereCollider>();
			obj.AddComponent(script);
		}
		return Host.MakePrefab(obj);
	}
}
