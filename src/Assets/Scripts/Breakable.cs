/*
 * A scene object with no health that dies on its first hurt. Crates, found by name, sink each step
 * and, on their die state, drop a spawned object and leave the map registry.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Breakable : GameObj {
	// Use this for initialization
	void Start() {
		base.Start();

		hp = 0;
		teamID = 20;
		hurtState = S_DIE;
		dieState = S_DIE;
		damage = baseDamage = 0;

		// Trims the name at the first '(', '_' and space, so "crate (3)" becomes "crate".
		name = name.Split('(')[0];
		name = name.Split('_')[0];
		name = name.Split(' ')[0];

		state = 0;
		if (name == "crate") {
			state = S_CRATE;
			dieState = S_CRATEDIE;
		}

		if (objectID == string.Empty) {
			// Builds an ID from the whole-number x and z, e.g. x 12.7 and z −3.2 give "br12_-3".
			objectID = ("br" + (int)transform.position.x + "_" + (int)transform.position.z);
			MapManager.addObjectID(objectID, this);
		}
	}

	void doCrate() {
		vel.y =-0.03f;
	}

	void doCrateDie() {
		Common.PlaySound("breakwood");
		GameObject go = Instantiate (objSpawn[0], transform.position, objSpawn[0].transform.rotation);
		go.transform.parent = transform.parent;

		// Leaving S_CRATEDIE in the same step keeps the spawn from repeating on the next step.
		setState (S_DIE);
		MapManager.removeObject(this);
	}

	void FixedUpdate() {
		if (state == S_CRATE)
			doCrate ();
		if (state == S_CRATEDIE)
			doCrateDie ();
	}
}
