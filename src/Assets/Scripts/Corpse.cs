/*
 * Throws every rigidbody under this object on the first LateUpdate, using hurtDir plus velZ
 * forward and velY up, with random jitter and spin for each body. Unity gravity is switched off,
 * and gravY is added to each body every frame instead. The object is destroyed once
 * Common.FrameCount passes endFrame.
 */
using UnityEngine;

public class Corpse : MonoBehaviour {

	public Vector3 hurtDir;
	public Vector3 hurtPos;
	public Vector3 vel;
	Rigidbody[] list;
	public float lifeSpan = 10.0f;
	
	public float velZ = 30.0f;
	public float velY;
	public float gravY = -0.8f;
	public float rndVel = 5.0f;
	public float torque = 100.0f;
	public float hurtVelRatio = 1.0f;
	int endFrame;
	int frameCount;

	void Start () {
		transform.parent = MapManager.rootRoom.transform;
	}
	
	void LateUpdate () {
		frameCount ++;
		if( frameCount == 1 ) {
			// For example, hurtDir (1,0,0) with a ratio of 1, velZ 30 and velY 0 gives (40,0,30)
			// before jitter.
			vel = hurtDir*40.0f*hurtVelRatio;
			vel += Vector3.forward*velZ;
			vel += Vector3.up*velY;
			endFrame = Common.FrameCount() + (int)(lifeSpan*60.0f);
			
			list = GetComponentsInChildren<Rigidbody>();
			if( list.Length == 0 ) {
				list = GetComponents<Rigidbody>();
			}
			for(int i=0; i<list.Length; i++) {
				Vector3 tmpVel = vel;
				if( rndVel > 0.0f ) {
					tmpVel.x += -rndVel + Common.Rnd(rndVel*2.0f);
					tmpVel.y += -rndVel + Common.Rnd(rndVel*2.0f);
					tmpVel.z += -rndVel + Common.Rnd(rndVel*2.0f);
				}
				if( torque > 0.0f ) {
					list[i].AddTorque( tmpVel*torque );
				}
				list[i].velocity = tmpVel;
				list[i].useGravity = false;
				list[i].drag = 0.1f;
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
