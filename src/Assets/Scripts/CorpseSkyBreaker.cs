/*
 * On the first LateUpdate, sets every child rigidbody drifting down and slightly forward without
 * Unity gravity. It then adds a small fixed torque every frame so the pieces keep tumbling. The
 * object is destroyed once Common.FrameCount passes the deadline, which is 360 frames ahead for
 * the default lifeSpan of 6.
 */
using UnityEngine;

public class CorpseSkyBreaker : MonoBehaviour {

	public Vector3 hurtDir;
	public Vector3 hurtPos;
	public Vector3 vel;
	Rigidbody[] list;
	public float lifeSpan = 6.0f;
	
	int endFrame;
	int frameCount;

	void Start () {
		transform.parent = MapManager.rootRoom.transform;
	}
	
	void LateUpdate () {
		frameCount ++;
		if( frameCount == 1 ) {
			endFrame = Common.FrameCount() + (int)(lifeSpan*60.0f);
			
			list = GetComponentsInChildren<Rigidbody>();
			for(int i=0; i<list.Length; i++) {
				Vector3 tmpVel = vel;
				list[i].useGravity = false;
				list[i].drag = 0.1f;
				list[i].velocity = Vector3.down*3.0f + Vector3.forward*1.0f;
			}
		}
		for(int i=0; i<list.Length; i++) {
			list[i].AddTorque( new Vector3(0.016f,0.0f,0.03f) );
		}
		
		if( Common.FrameCount() > endFrame ) {
			Destroy( gameObject );
		}
	}
}
