/*
 * On its first LateUpdate, each child rigidbody gets hurtDir*40 plus random scatter, no Unity
 * gravity, and a torque proportional to that velocity. After that, gravY is added every frame
 * until the lifeSpan deadline destroys the object. gravY is drawn at random for each instance and
 * scaled by gravRatio in Start.
 */
using UnityEngine;

public class CorpseBoss : MonoBehaviour {
	public float gravRatio = 1.0f;

	public Vector3 hurtDir;
	public Vector3 hurtPos;
	public Vector3 vel;
	Rigidbody[] list;
	public float lifeSpan = 10.0f;
	public float torqueRatio = 40.0f;
	
	float gravY = -0.05f-Common.Rnd(0.05f);
	int endFrame;
	int frameCount;

	void Start () {
		transform.parent = MapManager.rootRoom.transform;
		gravY *= gravRatio;
	}
	
	void LateUpdate () {
		frameCount ++;
		if( frameCount == 1 ) {
			vel = hurtDir*40.0f;
			// The default lifeSpan of 10 puts the deadline 600 frames ahead.
			endFrame = Common.FrameCount() + (int)(lifeSpan*60.0f);
			
			list = GetComponentsInChildren<Rigidbody>();
			for(int i=0; i<list.Length; i++) {
				Vector3 tmpVel = vel;
				tmpVel.x += -6.0f + Common.Rnd(12);
				tmpVel.y += Common.Rnd(3.0f);
				tmpVel.z += -6.0f + Common.Rnd(12.0f);
				list[i].useGravity = false;
				list[i].drag = 0.1f;
				list[i].velocity = tmpVel;
				list[i].AddTorque( tmpVel*torqueRatio );
			}
		}
		for(int i=0; i<list.Length; i++) {
			list[i].velocity += Vector3.up*gravY;
		}
		
		if( Common.FrameCount() > endFrame ) {
			Destroy( gameObject );
		}
	}
}
