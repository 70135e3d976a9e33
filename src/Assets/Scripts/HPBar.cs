using UnityEngine;

public class HPBar : MonoBehaviour {
	public GameObj targetObj;
	Transform fill;
	Vector3 fillScale;

	void Start() {
		fill = transform.Find("fill");
		if (fill) {
			fillScale = fill.localScale;
		}
	}

	void LateUpdate() {
		if (!targetObj) {
			Destroy(gameObject);
			return;
		}
		transform.position = targetObj.transform.position + Vector3.up * 3;
		if (fill) {
			float ratio = targetObj.maxHP > 0 ? Mathf.Clamp01(targetObj.hp / targetObj.maxHP) : 0;
			fill.localScale = new Vector3(fillScale.x * ratio, fillScale.y, fillScale.z);
		}
	}
}
