/*
 * A timed boss death effect. It plays explosion sounds in bursts and spawns scaled effect objects
 * around itself that face the camera. It destroys itself after a set number of physics steps.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BossBubbling : MonoBehaviour {
	/// <summary>
	/// Counts physics steps since start. It drives the sound rhythm, the spawn rate and the
	/// lifetime.
	/// </summary>
	int stateFrame = 0;
	public float duration = 20;
	// Start is called before the first frame update
	void Start() {
		if (GameUI.state == GameUI.ST_CHARSELECT) {
			Destroy (gameObject);
			return;
		}

		// Parenting to the root room makes the effect follow the room rather than stay in world
		// space.
		transform.parent = MapManager.rootRoom.transform;
	}

	void FixedUpdate() {
		stateFrame++;

		// In each 24-step cycle, sounds play at steps 1, 7 and 13 (19 fails the <18 test), then
		// there is a gap.
		if (stateFrame %6 == 1 && stateFrame%24 < 18)
			Common.PlayDieSound ("explode" + (1 + Common.Rnd(2)));

		if (stateFrame % 3 == 1) {
			Vector3 v3 = Vector3.zero;	
			v3.x += (Common.Rnd (1f) - 0.5f);
			v3.y += (Common.Rnd (1f) - 0.5f);
			v3.z += (Common.Rnd (1f) - 0.5f);

			GameObject go = Instantiate (MapManager.GetInstance ().fxList[0], transform.position, Quaternion.identity);
			go.transform.parent = transform;
			go.transform.localPosition = v3;

			go.transform.LookAt (MyCamera.getInstance().transform.position );
			// After facing the camera, the effect is pushed 20 units toward it, so it draws in
			// front of the boss.
			go.transform.position += go.transform.forward * 20;
			go.transform.parent = MapManager.rootRoom.transform;

			// Size follows the current camera bound's y scale times 1.5 plus a random amount.
			go.transform.localScale = Vector3.one * GameUI.camBound.transform.localScale.y * (1.5f + Common.Rnd (1.5f));
		}

		// The lifetime is counted as duration×50 steps; the default of 20 gives 1000 steps.
		if (stateFrame > duration*50) {
			Destroy( gameObject );
		}
	}
}
