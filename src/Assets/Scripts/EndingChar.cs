/*
 * Animates an ending-scene character as a small state machine on GameObj fields, and EndingCamera
 * calls setState to switch states. Each step shifts targetPos and spawnPos by
 * MapManager.scrollVel, then moves by a velocity that depends on the state.
 */
using UnityEngine;

public class EndingChar : GameObj {
	public static int END_FLY = 1;
	public static int END_ESCAPE = 2;
	public static int END_DIE = 3;
	public static int END_COMEBACK = 4;

	void Start () {
		spawnPos = transform.position;
		euler = transform.eulerAngles;
		startEulerZ = euler.z;
		
		setState( END_FLY );
		transform.parent = MapManager.rootRoom.transform;
	}
	
	void FixedUpdate () {
		stateFrame ++;
		targetPos += MapManager.scrollVel;
		spawnPos += MapManager.scrollVel;
		pos = transform.position;
		if( state == END_FLY ) {
			// While hovering, picks a new random target height every 60 steps and x every 110
			// steps. It steers with a small acceleration damped by 0.9 and banks on z according to
			// vertical speed.
			if( (stateFrame%60) == 1 ) {
				targetPos.y = spawnPos.y + (-3.0f+Common.Rnd(6.0f));
			}
			if( (stateFrame%110) == 1 ) {
				targetPos.x = spawnPos.x + (-1.0f + Common.Rnd(2.0f) );
			}
			if( Common.getDist3(pos-targetPos) > 0.2f ) {
				if( pos.x < targetPos.x ) {
					vel.x += 0.004f;
				}
				if( pos.x > targetPos.x ) {
					vel.x -= 0.004f;
				}
				if( pos.y < targetPos.y ) {
					vel.y += 0.006f;
				}
				if( pos.y > targetPos.y ) {
					vel.y -= 0.006f;
				}
			}
			
			euler.z = startEulerZ + vel.y * -120.0f;
			pos += vel + MapManager.scrollVel;
			vel *= 0.9f;
			
			// A random jump on the first step offsets the retarget timers between characters.
			if( stateFrame == 1 ) {
				stateFrame += Common.Rnd(110);
			}
		}
		if( state == END_ESCAPE ) {
			vel.y += 0.001f;
			vel.x -= 0.001f;
			transform.LookAt( transform.position + vel*3.0f+MapManager.scrollVel );
			pos += vel + MapManager.scrollVel;
		}
		if( state == END_DIE ) {
			vel.y -= 0.001f;
			vel.x += 0.001f;
			pos += vel + MapManager.scrollVel;
			if( stateFrame > 110 ) {
				vel.x = vel.y = 0.0f;
			}
		}
		if( state == END_COMEBACK ) {
			// Drifts back up for 110 steps, then returns to hovering.
			if( stateFrame < 110 ) {
				vel.y += 0.001f;
				vel.x -= 0.001f;
			} else {
				setState( END_FLY );
			}
			pos += vel + MapManager.scrollVel;
		}
		
		
		transform.eulerAngles = euler;
		transform.position = pos;
	}
}
