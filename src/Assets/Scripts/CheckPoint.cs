/*
 * Shows and claims a checkpoint for the parent camera bound. Once the saved ID reaches this
 * bound's ID, the saved marker is shown. When the local player passes it during play, it raises
 * the saved ID, plays a sound and sends the checkpoint.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CheckPoint : MonoBehaviour {
	CameraBound camBound;
	bool isTriggered;
	// Start is called before the first frame update

	void Start() {
		camBound = GetComponentInParent<CameraBound> ();
	}

	void FixedUpdate() {
		// This covers an ID already reached by other means. The flag keeps the sound and marker
		// swap to one time.
		if (isTriggered == false && GameUI.checkPointID >= camBound.camBoundID) {
			isTriggered = true;
			Common.PlayForcedSound ("checkpoint");
			transform.Find ("checkpointSaved").gameObject.SetActive (true);
			transform.Find ("checkpointNotSaved").gameObject.SetActive (false);
		}

		Player pl = Player.GetMyPlayer ();
		if (pl) {
			// A match needs the player within 2 units of the marker's x or past it. The ID check
			// stops the claim from repeating after the saved ID is set.
			if (pl.pos.x  > transform.position.x - 2 && camBound && GameUI.checkPointID < camBound.camBoundID && GameUI.state == GameUI.ST_GAME) {
				isTriggered = true;
				GameUI.checkPointID = camBound.camBoundID;
				Common.PlayForcedSound ("checkpoint");
				transform.Find ("checkpointSaved").gameObject.SetActive (true);
				transform.Find ("checkpointNotSaved").gameObject.SetActive (false);
				Common.GetInstance ().sendCheckPoint ();
			}
		}
	}
}
