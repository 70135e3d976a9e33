/*
 * Marks a camera region. It hides its own mesh and takes its numeric ID from its name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraBound : MonoBehaviour {
	public bool isCheckPoint;
	public int camBoundID;
	public float offsetZ = 91.5f;
	public float scrollSpeed = 1.0f;

	// Use this for initialization
	void Start() {
		GetComponentInChildren<MeshRenderer> ().enabled = false;

		// Everything from the twelfth character on must be an integer, or int.Parse throws.
		camBoundID = int.Parse(name.Substring(11));
	}
}
