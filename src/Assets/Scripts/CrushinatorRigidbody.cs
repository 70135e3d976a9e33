/*
 * Each physics step, zeroes any upward velocity of this object's rigidbody and leaves downward and
 * horizontal motion unchanged.
 */
using UnityEngine;

public class CrushinatorRigidbody : MonoBehaviour {
	Rigidbody rigidbody;
	
	void Start () {
		rigidbody = gameObject.GetComponent<Rigidbody>();
	}
	
	void FixedUpdate () {
		Vector3 vel = rigidbody.velocity;
		if( vel.y > 0 ) {
			vel.y = 0.0f;
		}
		rigidbody.velocity = vel;
	}
}
