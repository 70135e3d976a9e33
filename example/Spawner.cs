// The host's `spawn PREFAB X Y [HP]`: places a placeholder enemy, boss, pickup or crate in the running stage.
using System;
using System.Globalization;
using UnityEngine;

public static class Spawner {
	// enemies whose behaviour reads GameObj / Enemy parts from objLink
	static string[] linked = { "enemywormpurple", "enemysnake1", "bossrecycler", "bossmalice", "bosshalcyon" };

	public static void Run(string[] w, Action<string> output) {
		if (w.Length < 4) {
			output("usage: spawn PREFAB X Y [HP]");
			return;
		}
		if (!MapManager.rootRoom || !GameUI.camBound) {
			output("spawn: no stage");
			return;
		}
		string name = w[1].ToLower();
		Vector3 at = new Vector3(number(w[2]), number(w[3]), GameUI.camBound.transform.position.z);
		float hp = w.Length > 4 ? number(w[4]) : 0;
		GameObject obj;
		Quaternion rot = Quaternion.identity;
		if (name.StartsWith("item")) {
			obj = Prefabs.pickup(name);
		} else if (name == "crate") {
			obj = Prefabs.body(name, typeof(Breakable), false);
			obj.GetComponent<Breakable>().objSpawn = new GameObject[] { Host.MakePrefab(Prefabs.pickup("itemcoin25")) };
		} else if (Enemy.getType(name) >= 0) {
			obj = enemy(name, hp > 0 ? hp : 10);
			rot = Quaternion.Euler(0, -90, 0);
		} else {
			output("spawn: unknown " + name);
			return;
		}
		obj.transform.position = at;
		obj.transform.rotation = rot;
		obj.transform.parent = MapManager.rootRoom.transform;
		output(string.Format(CultureInfo.InvariantCulture, "spawned {0} at ({1:0.0}, {2:0.0}){3}", name, at.x, at.y, hp > 0 ? " hp " + hp : ""));
	}

	static float number(string s) {
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	// an enemy placeholder: facing left, renderers, Animation and blank parts for objLink, objSpawn and valList
	static GameObject enemy(string name, float hp) {
		GameObject obj = Prefabs.body(name, typeof(Enemy), false);
		obj.AddComponent<MeshRenderer>();
		obj.AddComponent<Animation>();
		Enemy e = obj.GetComponent<Enemy>();
		e.hp = hp;
		e.walkSpeed = 0.1f;
		e.objLink = new GameObject[10];
		for (int i = 0; i < e.objLink.Length; i++) {
			GameObject part = Prefabs.part("link" + i, obj, typeof(MeshRenderer));
			part.AddComponent<SpriteRenderer>();
			part.AddComponent<Animation>();
			if (Array.IndexOf(linked, name) >= 0) {
				part.name = name + "part";
				part.AddComponent<Rigidbody>().useGravity = false;
				part.AddComponent<SphereCollider>();
				GameObj g = (GameObj)part.AddComponent(name == "bossmalice" ? typeof(GameObj) : typeof(Enemy));
				g.hp = hp;
				g.valList = new float[] { -90 };
				g.walkSpeed = e.walkSpeed;
			}
			e.objLink[i] = part;
		}
		for (int i = 0; name == "bossterrivore" && i < 10; i++) {
			GameObject part = Prefabs.part("terrivorep" + i, obj, typeof(MeshRenderer));
			part.AddComponent<Rigidbody>().useGravity = false;
			part.AddComponent<SphereCollider>();
			part.AddComponent<Animation>();
			part.AddComponent<Enemy>().hp = hp;
		}
		e.valList = new float[10];
		if (name != "enemyplane1") {
			GameObject minion = Host.MakePrefab(enemy("enemyplane1", 1));
			e.objSpawn = new GameObject[] { minion, minion, minion, minion, minion };
		}
		return obj;
	}
}
