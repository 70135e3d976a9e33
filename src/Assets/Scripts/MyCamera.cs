using UnityEngine;

public class MyCamera : MonoBehaviour {
	static MyCamera instance;
	public GameObject[] wallPaper = new GameObject[0];

	void Awake() {
		instance = this;
	}

	public static MyCamera getInstance() {
		return instance;
	}

	// during a stage the camera looks along +z at targetCamPos from offsetZ away
	void LateUpdate() {
		if (!MapManager.objMap) {
			return;
		}
		transform.position = MapManager.targetCamPos + Vector3.back * MapManager.offsetZ;
		transform.eulerAngles = Vector3.zero;
	}
}
