/*
 * A boss cover that stays still until the camera reaches it, then blows away. From then on it
 * drifts and spins each step, sheds explosion effects, and destroys itself after 180 steps.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BossCover: MonoBehaviour {
	Vector3 pos;
	Vector3 euler;
	Vector3 vel;

	int state  = 0;
	int stateFrame = 0;
	// Start is called before the first frame update
	void Start() {
		if (GameUI.state == GameUI.ST_CHARSELECT) {
			Destroy (gameObject);
			return;
		}

		// The stored angles are added to each step and written back, so the spin builds on the
		// placed rotation.
		euler = transform.eulerAngles;
	}

	void FixedUpdate() {
		pos = transform.position;
		// The cover triggers only once the active camera bound ID is 10 or more and the target
		// camera x is within 40 units behind the cover.
		if (state == 0 && GameUI.camBound && GameUI.camBound.camBoundID >= 10 && MapManager.targetCamPos.x > pos.x - 40) {
			state = 1;
			print ("blow cover " + GameUI.camBound.camBoundID);
		}

		if (state == 1) {
			stateFrame++;

			vel.y = -0.17f;
			vel.x = -0.1f;
			vel.z = -0.2f;

			pos += vel;

			euler.z += 0.1f;
			euler.y += 0.5f;

			Vector3 v3 = pos;
			v3.x += -20 + Common.Rnd(40);
			v3.y += -10 + Common.Rnd (20);

			// One effect spawns every step, at a random offset of up to ±20 in x and ±10 in y.
			GameObject go = Instantiate (MapManager.GetInstance ().fxList[0], v3, Quaternion.identity);
			go.transform.position = v3;
			go.transform.localScale = Vector3.one * (2 + Common.Rnd (2f));

			// Sounds play on steps 1, 7, …, 37, seven in all.
			if (stateFrame %6 == 1 && stateFrame < 40)
				Common.PlayDieSound ("explode" + (1 + Common.Rnd(2)));

			if (stateFrame > 180)
				Destroy (gameObject);
		}

		transform.position = pos;
		transform.eulerAngles = euler;
	}
}
