/*
 * Each physics step, moves this object by the map's shared scroll velocity.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AttachCamera: MonoBehaviour {
	void FixedUpdate() {
		transform.position += MapManager.scrollVel;
	}
}
