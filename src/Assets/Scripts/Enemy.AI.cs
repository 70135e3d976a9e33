/*
 * Runs the per-frame behaviour of every enemy and boss kind as one long chain of independent
 * if-blocks keyed on the shared state value. Each block reads stateFrame to schedule its movement,
 * animation, spawning and firing. All blocks share the inherited fields pos, vel, targetPos,
 * angle, euler, objLink and the rest, and most position updates add MapManager.scrollVel so
 * enemies travel with the scrolling camera. Because each block tests state again, a setState early
 * in the chain can let a later block run in the same call, while a return ends the whole frame.
 * Networked phase changes are followed by sendAction, usually only on the Photon master client or
 * the owning player.
 */
using UnityEngine;
using System;

public partial class Enemy : GameObj {
	/// <summary>
	/// Called once per frame for this enemy. The shared preamble retargets every 30 frames. After
	/// it, only the blocks whose state test matches do any work. The early returns, used after
	/// removal, death or a state restart, skip every block below them for the rest of this frame.
	/// </summary>
	void doAI(){
		// Scratch reference to whatever the current block has just spawned; it is not kept between
		// frames.
		GameObj obj;
		
		// Retargeting is keyed to the global frame counter rather than stateFrame, so every enemy
		// refreshes its target on the same frame, once every 30 frames. When no enemy is found,
		// targetObj becomes empty but targetID keeps its previous value.
		if (Common.FrameCount()%30 == 0){
			targetObj = MapManager.getClosestEnemy(this);
			if (targetObj){
				targetID = targetObj.objectID;
			}
			
			// When the local player is the chosen target, this client takes over ownership. Blocks
			// below that compare ownerID with getMyPlayerID then send their periodic sync from
			// this machine.
			if (targetID == Common.getMyPlayerID()){
				ownerID = targetID;
			}
			
		}
		
		
		
		// Intro: alpha is reset on the first frame so the fade-in in the main state starts from
		// zero. After 600 frames the boss switches to its default state, and the master client
		// broadcasts the change.
		if (state == BOSSGREATONE + AI_INTRO){
			if (stateFrame == 1){
				alpha = 0;
			}
			if (stateFrame > 600){
				setState(defaultState);
				if (PhotonNetwork.player.isMasterClient){
					sendAction();
				}
			}
		}
		
		
		// The intro waits for the camera bound index to reach 12 while isBoss is false. It then
		// sets endFrame 240 frames ahead and registers the boss with the UI. endFrame stays 0
		// until then, so the endFrame > 0 test keeps the intro from ending early.
		if (state == BOSSBEHEMOTHMONSTER + AI_INTRO){
			if (GameUI.camBound.camBoundID >= 12 && !isBoss){
				endFrame = Common.FrameCount() + 240;
				GameUI.setBoss(this, "BEHEMOTH");
			}
			// invFrame is renewed to two frames ahead on every frame of the intro, so it never
			// lapses while this state lasts.
			invFrame = Common.FrameCount() + 2;
			if (endFrame > 0 && Common.FrameCount() > endFrame){
				setState(defaultState);
			}
		}
		
		// Fires two balls in each 300-frame cycle, at cycle frames 1 and 100. Both start 4 units
		// along -right and 2 toward Vector3.back. The first aims left and upward, the second left
		// and downward, each tilted by an extra random amount.
		if (state == BOSSBEHEMOTHMONSTER){
			if (stateFrame%300 == 1){
				obj = MapManager.spawnWeapon(this, pos + base.transform.right * -4 + Vector3.back * 2, Weapon.behemothBall3);
				obj.transform.LookAt(obj.transform.position + Vector3.left + Vector3.up * (0.2f + Common.Rnd(1, this)), Vector3.up);
				// The ball inherits this enemy's first link as its second link, and it is
				// reparented under this enemy's parent so both move in the same hierarchy.
				obj.objLink[1] = objLink[0];
				obj.transform.parent = base.transform.parent;
			}
			if (stateFrame%300 == 100){
				obj = MapManager.spawnWeapon(this, pos + base.transform.right * -4 + Vector3.back * 2, Weapon.behemothBall3);
				obj.transform.LookAt(obj.transform.position + Vector3.left + Vector3.down * (0.2f + Common.Rnd(1, this)), Vector3.up);
				obj.objLink[1] = objLink[0];
				obj.transform.parent = base.transform.parent;
			}
		}
		
		
		// Spawner: renews invFrame for its first 80 frames. In each 400-frame cycle it plays its
		// animation at frame 180 and creates a skeleton at frame 210, but only while it is left of
		// the camera's right edge and spawnID is under 5.
		if (state == BOSSBEHEMOTHSPAWNER){
			
			if (stateFrame < 80){
				invFrame = Common.FrameCount() + 2;
			}
			// The animation step also needs pos.y above the camera target, while the spawn step
			// instead needs the camera bound index to be between 7 and 10. Either step can
			// therefore happen without the other.
			if (pos.y > MapManager.targetCamPos.y && pos.x < MapManager.targetCamPos.x + MapManager.camRangeX && 
				stateFrame%400 == 180 && spawnID < 5){
				doAnim("behemothspawneranim");
			}
			if (GameUI.camBound.camBoundID <= 10 && GameUI.camBound.camBoundID >= 7 && pos.x < MapManager.targetCamPos.x + MapManager.camRangeX && 
				stateFrame%400 == 210 && spawnID < 5){
				createSkeleton();
			}
		}
		
		// endFrame is reused here as a random phase offset, drawn while it is still 0, so that
		// separate thrusters do not flicker in step. With endFrame 20, link 0 turns on at cycle
		// frame 20, link 1 joins at 70, and both turn off at 170 of the 300-frame cycle.
		if (state == BOSSBEHEMOTHTHRUSTER){
			if (endFrame == 0){
				endFrame = Common.Rnd(60, this);
			}
			if (stateFrame%300 == endFrame){
				objLink[0].SetActive(true);
				objLink[1].SetActive(false);
			}
			if (stateFrame%300 == 50 + endFrame){
				objLink[1].SetActive(true);
			}
			if (stateFrame%300 == 150 + endFrame){
				objLink[0].SetActive(false);
				objLink[1].SetActive(false);
			}
			// Link 0 spins 50 degrees per frame. Link 1's y scale flips sign every two frames and
			// gets a random stretch of up to 0.5, which gives a flickering flame.
			objLink[0].transform.eulerAngles = new Vector3(0, 0, stateFrame*50);
			if (stateFrame%4 < 2){
				objLink[1].transform.localScale = new Vector3(startScale.x, startScale.y + Common.Rnd(0.5f), startScale.z);
			}else{
				objLink[1].transform.localScale = new Vector3(startScale.x, -startScale.y - Common.Rnd(0.5f), startScale.z);
			}
		}
		
		// Main body: invFrame is pushed 10000 frames ahead on every frame. vel.y follows a cosine
		// of stateFrame/(pi*20), so the bob repeats about every 2*pi*pi*20 ≈ 395 frames with a
		// peak of 0.05 units per frame. vel.x is left as it was.
		if (state == BOSSBEHEMOTH){
			invFrame = Common.FrameCount() + 10000;
			
			vel.y = Mathf.Cos(stateFrame/3.1415926f/20)*0.05f;
			
			
			base.transform.position = pos = pos + vel;
		}
		
		// Drifts left 0.01 per frame until it is 8 units left of its spawn x. alpha rises by 0.005
		// per frame, so it goes from the intro's 0 to 1 in 200 frames.
		if (state == BOSSGREATONE){
			if (pos.x > spawnPos.x - 8){
				pos.x -= 0.01f;
			}
			
			base.transform.position = pos;
			
			if (alpha < 1){
				alpha += 0.005f;
			}
			// Links 2 to 4 share the fade. Links 3 and 4 are tinted and held at 30% and 40% of the
			// current alpha.
			objLink[2].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
			objLink[3].GetComponent<SpriteRenderer>().color = new Color(0, 0.4f, 0.5f, alpha*0.3f);
			objLink[4].GetComponent<SpriteRenderer>().color = new Color(0, 0.4f, 0.5f, alpha*0.4f);
			
				
			// The head animation runs on a 900-frame cycle: the idle clip plays at cycle frames 1
			// and 400, and the mouth clip at 200.
			if (stateFrame%900 == 1){
				objLink[0].GetComponent<Animation>().Play("bossgreatoneanim");
			}
			if (stateFrame%900 == 200){
				objLink[0].GetComponent<Animation>().Play("bossgreatonemouth");
			}
			if (stateFrame%900 == 400){
				objLink[0].GetComponent<Animation>().Play("bossgreatoneanim");
			}
			
			// The worm runs on a 450-frame cycle: link 5, the ball emitter, is hidden with the
			// idle clip at cycle frame 1, and it is shown with the attack clip at 280, twenty
			// frames before the ball is fired.
			if (stateFrame%450 == 1){
				objLink[5].SetActive(false);
				objLink[1].GetComponent<Animation>().Play("enemygreatwormanim");
			}
			
			if (stateFrame%450 == 280){
				objLink[5].SetActive(true);
				objLink[1].GetComponent<Animation>().Play("enemygreatwormattack");
			}
			
			if (stateFrame%450 == 300){
				// The ball starts at link 5 and is turned toward the camera. It is pushed 25 units
				// along that sight line and then turned to face left. It therefore appears nearer
				// the viewer while its launch point stays in line with the emitter.
				Vector3 ballPos = objLink[5].transform.position;
				obj = MapManager.spawnWeapon(this, ballPos, Weapon.greatOneBall);
				obj.transform.LookAt(MyCamera.getInstance().transform.position);
				Vector3 ballDir = obj.transform.forward;
				obj.transform.position += ballDir * 25;
				obj.transform.LookAt(obj.transform.position + Vector3.left);
			}
			
			if (stateFrame%450 == 480){
				objLink[5].SetActive(false);
				objLink[1].GetComponent<Animation>().Play("enemygreatwormanim");
			}
			
			// Every 60 frames a minion from spawn slot 0 appears 8 units lower in z than the
			// camera target and 3 units beyond the top or bottom of the camera range. It uses the
			// top when the draw out of 100 is under 60, so about three in five appear above.
			if (stateFrame%60 == 1){
				Enemy foePart = doSpawn(0) as Enemy;
				Vector3 partPos = MapManager.targetCamPos;
				partPos.z -= 8;
				if (Common.Rnd(100, this) < 60){
					partPos.y += MapManager.camRangeY + 3;
				}else{
					partPos.y -= MapManager.camRangeY + 3;
				}
				
				foePart.transform.position = partPos;
			}
			
			// Once per 1800-frame cycle, at cycle frame 1090, spawn slot 1 is placed 40 units left
			// of and 30 units above the camera target with a fixed rotation.
			if (stateFrame%1800 == 1090){
				obj = doSpawn(1);
				obj.transform.position = MapManager.targetCamPos + Vector3.left * 40 + Vector3.up * 30;
				obj.transform.eulerAngles = new Vector3(87, 150, -25);
			}
		}
		
		// Hovers around spawnPos. Every 30 frames it picks a new point within x ±2 and y ±5 of
		// spawn. It eases its heading toward that point with Common.turnTo using a 0.1 step, and
		// it turns its yaw to 230 or 140 degrees depending on which side the target is.
		if (state == ENEMYGUKI){
			if (stateFrame%30 == 1){
				targetPos.x = spawnPos.x - 2 + Common.Rnd(4, this);
				targetPos.y = spawnPos.y - 5 + Common.Rnd(10, this);
			}
			
			// Angles here and in the rest of the method come from Atan2(dx, dy), so 0 points along
			// +y. That is why vel.x uses Sin and vel.y uses Cos.
			targetAngle = Mathf.Atan2(targetPos.x - pos.x, targetPos.y - pos.y);
			angle = Common.turnTo(angle, targetAngle, 0.1f);
			vel.x = Mathf.Sin(angle)*walkSpeed;
			vel.y = Mathf.Cos(angle)*walkSpeed;
			
			if (targetObj && targetObj.pos.x < pos.x){
				base.transform.eulerAngles = new Vector3(0, 230, 0);
			}
			if (targetObj && targetObj.pos.x > pos.x){
				base.transform.eulerAngles = new Vector3(0, 140, 0);
			}
			
			// walkSpeed is updated after vel has been computed, so the new speed only applies on
			// the next frame. It swings between 0.15 and 0.45 with a period of about 314 frames
			// (2*pi/0.02).
			walkSpeed = 0.3f + Mathf.Sin(stateFrame*0.02f)*0.15f;
			
			base.transform.position = pos = pos + vel;
			
			// The firing cycle shortens with difficulty: difficulty 0 gives 70 frames and
			// difficulty 1 gives 40. The offsets 10, 22 and 29 below can only all occur while the
			// interval stays above 29.
			int fireFrameInterval = 70 - Mathf.RoundToInt(GameUI.difficulty*30);
			
			// Within each cycle, the fireball clip starts at offset 10, the ball spawns 2 units
			// ahead at 22, and the normal clip returns at 29.
			if (stateFrame%fireFrameInterval == 10){
				doAnim(name + "fireball");
			}
			if (stateFrame%fireFrameInterval == 22){
				obj = MapManager.spawnWeapon(this, pos + base.transform.forward * 2, Weapon.gukiBall);
				// The ball faces +x or -x according to the sign of the current horizontal
				// velocity, not according to which side the target is on.
				if (vel.x > 0){
					obj.transform.eulerAngles = new Vector3(0, 90, 0);
				}else{
					obj.transform.eulerAngles = new Vector3(0, -90, 0);
				}
			}
			if (stateFrame%fireFrameInterval == 29){
				doAnim(name + "anim");
			}
			
		}
		
		
		
		// Swarm flyers pick a new target every 70 frames, anywhere within ±40 in x and ±25 in y of
		// the camera target and 4 units further in z. When the flyer is right of centre, a draw
		// under 25 out of 100 sends it to 40 units left of centre instead.
		if (state == ENEMYSWARMBIG || state == ENEMYSWARMSMALL){
			if (stateFrame%70 == 1){
				targetPos.z = MapManager.targetCamPos.z + 4;
				targetPos.x = MapManager.targetCamPos.x - 40 + Common.Rnd(80, this);
				targetPos.y = MapManager.targetCamPos.y - 25 + Common.Rnd(50, this);
				if (pos.x > MapManager.targetCamPos.x && Common.Rnd(100, this) < 25){
					targetPos.x = MapManager.targetCamPos.x - 40;
				}
			}
			
			// Each axis is pushed by 0.013 toward the target outside a 3-unit dead zone, and vel
			// is damped by 0.96 after the move. The speed therefore levels off where v =
			// 0.96*(v+0.013), which is about 0.31, so the flyer moves at about 0.33 per frame.
			if (pos.x + 3 < targetPos.x){
				vel.x += 0.013f;
			}
			if (pos.x - 3 > targetPos.x){
				vel.x -= 0.013f;
			}
			if (pos.y + 3 < targetPos.y){
				vel.y += 0.013f;
			}
			if (pos.y - 3 > targetPos.y){
				vel.y -= 0.013f;
			}
			
			pos.z = targetPos.z;
			
			// Yaw and roll follow velocity: euler.y = 75 - 40*vel.x and euler.z = -40 + 40*vel.y.
			// Roll is capped at -30, so any climb with vel.y of 0.25 or more reaches the cap.
			euler.y = 75 - vel.x * 40;
			euler.z = -40 + vel.y*40;
			
			if (euler.z > -30){
				euler.z = -30;
			}
			
			// The state restarts itself every 780 frames, and the master client broadcasts the
			// restart.
			if (stateFrame >= 780){
				setState(state);
				if (PhotonNetwork.player.isMasterClient){
					sendAction();
				}
			}
			
			// Forward shots happen only while the target is to the right: one ball every 5 frames
			// in the last part of each 180-frame cycle, at cycle frames 121, 126 … 176, which is
			// 12 shots. Big swarms spawn the ball 7 units ahead and small ones 4.
			if (targetObj && stateFrame%180 > 120 && stateFrame%5 == 1 && targetObj.pos.x > pos.x){
				if (state == ENEMYSWARMBIG){
					obj = MapManager.spawnWeapon(this, pos + base.transform.forward * 7, Weapon.swarmBall);
				}else{
					obj = MapManager.spawnWeapon(this, pos + base.transform.forward * 4, Weapon.swarmBall);
				}
			}
			
			// Smoke puffs happen while the target is to the left: every fourth frame during cycle
			// frames 111 to 149 of a 150-frame cycle. Each puff is spawned behind the body with up
			// to one unit of random x and y jitter, and it faces backward.
			if (targetObj && stateFrame%150 > 110 && stateFrame%4 == 1 && targetObj.pos.x < pos.x){
				if (state == ENEMYSWARMBIG){
					obj = MapManager.spawnWeapon(this, pos + base.transform.forward * -5f, Weapon.swarmSmoke);
					obj.transform.position += Vector3.right * (-1 + Common.Rnd(2, this));
					obj.transform.position += Vector3.up * (-1 + Common.Rnd(2, this));
					obj.transform.LookAt(obj.transform.position - base.transform.forward);
				}else{
					obj = MapManager.spawnWeapon(this, pos + base.transform.forward * -4f, Weapon.swarmSmoke);
					obj.transform.position += Vector3.right * (-1 + Common.Rnd(2, this));
					obj.transform.position += Vector3.up * (-1 + Common.Rnd(2, this));
					obj.transform.LookAt(obj.transform.position - base.transform.forward);
				}
			}
			
			base.transform.eulerAngles = euler;
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			// Damping is applied after the move, so the velocity gained this frame is used at full
			// strength once before it decays.
			vel = vel * 0.96f;
			
			targetPos = targetPos + MapManager.scrollVel;
			
			base.transform.position = pos = pos + MapManager.scrollVel;
		}
		
		
		// Purple worm controller: it rides with the scroll and releases one body segment from
		// objLink every 12 frames. Frame 1 releases index 0, frame 13 index 1, frame 25 index 2,
		// and so on. Each released segment gets 80% of the controller's maxHP as both maxHP and
		// hp, a fresh rndID, the part state and the controller's position. It is then reparented
		// to the room root so it stops following the controller.
		if (state == ENEMYWORMPURPLE){
			
			base.transform.position = pos = pos + MapManager.scrollVel;
			if (stateFrame%12 == 1){
				int index = stateFrame/12;
				// Segments that are already spinning, destroyed (null) or past the end of the
				// array are skipped.
				if (index < objLink.Length && objLink[index] && objLink[index].GetComponent<GameObj>().state != ENEMYWORMPURPLESPIN){
					objLink[index].GetComponent<GameObj>().maxHP = (float) (this.maxHP * 0.8);
					objLink[index].GetComponent<GameObj>().hp = (float) (this.maxHP * 0.8);
					objLink[index].GetComponent<GameObj>().rndID = ++rndID;
					objLink[index].GetComponent<GameObj>().setState(ENEMYWORMPURPLEPART);
					objLink[index].transform.position = base.transform.position;
					objLink[index].transform.parent = MapManager.rootRoom.transform;
				}
			}
			// Once segment 0 is gone, every surviving segment within camRangeX+5 of the camera
			// target switches to the spin state, and the controller removes itself. Segments
			// further away keep flying in their current state.
			if (objLink[0] == null){
				for (int i = 1; i < objLink.Length; i++){
					if (objLink[i] != null && Common.getDist3(objLink[i].transform.position, MapManager.targetCamPos) < MapManager.camRangeX + 5){
						objLink[i].GetComponent<GameObj>().setState(ENEMYWORMPURPLESPIN);
					}
				}
				MapManager.removeObject(this);
			}
			
			
		}

		// Spinning debris: on its first frame it takes its forward direction as velocity at 0.4
		// plus 0.2 times aiBulletSpeedRatio. Its spin about x is 20 times vel.x per frame. It is
		// removed once it falls below the bottom of the camera range.
		if (state == ENEMYWORMPURPLESPIN){
			if (stateFrame == 1){
				vel = base.transform.forward * (0.4f + 0.2f * GameUI.aiBulletSpeedRatio);
				spin = new Vector3(vel.x*20, -1, 0);
			}
			euler = euler + spin;
			base.transform.eulerAngles = euler;
			
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			
			if (pos.y < MapManager.targetCamPos.y - MapManager.camRangeY){
				MapManager.removeObject(this);
			}
		}
		
		
		// Segment flight: the heading starts from the initial forward direction. When the segment
		// is more than 10 below the camera target while heading down (cos < 0), or more than 10
		// above it while heading up, the target heading mirrors vel.y. This turns the segment back
		// toward the middle band.
		if (state == ENEMYWORMPURPLEPART){
			if (stateFrame == 1){
				vel = base.transform.forward * walkSpeed;
				targetAngle = angle = Mathf.Atan2(vel.x, vel.y);
			}
			if (pos.y < MapManager.targetCamPos.y - 10 && Mathf.Cos(targetAngle) < 0){
				targetAngle = Mathf.Atan2(vel.x, -vel.y);
			}
			if (pos.y > MapManager.targetCamPos.y + 10 && Mathf.Cos(targetAngle) > 0){
				targetAngle = Mathf.Atan2(vel.x, -vel.y);
			}
			
			// turnTo eases the current heading toward the mirrored one with a 0.14 step, so the
			// reversal is a curve rather than a snap.
			angle = Common.turnTo(angle, targetAngle, 0.14f);
			
			// Speed oscillates between 5/15 and 9/15 (about 0.33 to 0.6) with a period of about
			// 157 frames (2*pi/0.04).
			walkSpeed = (7 + 2* Mathf.Sin(stateFrame*0.04f))/15f;
			// The forward vector is blended 10% toward the heading each frame, which spreads turns
			// over many frames. Roll is then forced to 3 degrees per stateFrame, and velocity is
			// read back from the rotated forward vector.
			Vector3 targetVec = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0);
			Vector3 forwardVec = base.transform.forward;
			Vector3 lastForwardVec = Vector3.Lerp(forwardVec, targetVec, 0.1f);
			base.transform.LookAt(pos + lastForwardVec);
			euler = base.transform.eulerAngles;
			euler.z = stateFrame*3;
			base.transform.eulerAngles = euler;
			vel = base.transform.forward * walkSpeed;
			pos = pos + vel;
			pos = pos + MapManager.scrollVel;
			base.transform.position = pos;
			
			// Segments get 180 frames to enter view before the off-screen test, which allows a
			// margin of 40 units beyond the camera range.
			if (stateFrame > 180){
				if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 40 ||
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 40){
					
					MapManager.removeObject(this);
				}
			}
		}
		
		// Side-crossing shooter: on its first frame it heads horizontally toward the camera centre
		// at walkSpeed. Lasers fire when stateFrame%16 is 1 and stateFrame%60 is under 40, which
		// gives frames 1, 17, 33, 65, 81, 97 and so on. Each laser starts at a random height
		// within ±2.3 and 2 units ahead.
		if (state == ENEMYVULPRAWN){
			
			if (stateFrame == 1){
				vel = pos.x > MapManager.targetCamPos.x ? Vector3.left * walkSpeed : Vector3.right * walkSpeed; 
			}
			
			if (stateFrame == 1 || stateFrame == 21){
				Common.PlaySound("lasershot");
			}
			if (stateFrame%16 == 1 && stateFrame%60 < 40){
				GameObj weapon = MapManager.spawnWeapon(this, pos 
					+ Vector3.up * (-2.3f + Common.Rnd(4.6f, this)) + base.transform.forward * 2, Weapon.weaponLaserGreen);
				
				// Each laser faces along +x or -x scaled by this enemy's forward x component, so
				// it travels the way the body points.
				weapon.transform.LookAt(weapon.transform.position + 
					Vector3.right * base.transform.forward.x);
			}
			pos = pos + vel;
			// Only the x part of scrollVel is applied here, so vertical scrolling does not carry
			// this enemy along.
			pos.x = pos.x + MapManager.scrollVel.x;
			base.transform.position = pos;
			// After 60 frames it is removed once it is more than 2 units outside the horizontal
			// camera range. The return stops the rest of doAI for this frame.
			if (stateFrame > 60 && Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 2){
				MapManager.removeObject(this);
				return;
			}
		}
		
		
		// On its first frame it rerolls x across the camera: ±20 when below the camera target and
		// ±40 otherwise. It aims at the closest enemy, or at a random x when there is none. The
		// heading is snapped to a multiple of 22.5 degrees: 0.5 rad / 0.3927 ≈ 1.27 rounds to 1,
		// which gives 22.5 degrees.
		if (state == ENEMYBABY){
			if (stateFrame == 1){
				if (pos.y < MapManager.targetCamPos.y){
					pos.x = MapManager.targetCamPos.x - 20 + Common.Rnd(40);
				}else{
					pos.x = MapManager.targetCamPos.x - 40 + Common.Rnd(80);
				}
				targetObj = MapManager.getClosestEnemy(this);
				if (targetObj){
					angle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				}else{
					// Without a target only x is rerolled, so targetPos.y keeps whatever value it
					// already had.
					targetPos.x = MapManager.targetCamPos.x - 30 + Common.Rnd(60, this);
					angle = Mathf.Atan2(targetPos.x - pos.x, targetPos.y - pos.y);
				}
				
				float angleDelta = 22.5f * Mathf.Deg2Rad;
				
				angle = Mathf.RoundToInt(angle / angleDelta ) * angleDelta;
				
				vel.x = Mathf.Sin(angle)*walkSpeed;
				vel.y = Mathf.Cos(angle)*walkSpeed;
				base.transform.position = pos;
				base.transform.LookAt(pos + vel);
				euler = base.transform.eulerAngles;
			}
			// Roll turns 4 degrees per frame on top of the heading captured on frame 1.
			euler.z = stateFrame*4;
			base.transform.eulerAngles = euler;

			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			
			if (stateFrame > 180){
				if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 2 ||
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 2){

					MapManager.removeObject(this);
				}
			}
		}
		
		
		// Large bubble split on death: it renews its own invFrame and spawns three children from
		// slot 0. They sit at radius 5 around this position, at angles 0, 2 and 4 radians. Each
		// child gets a short invFrame and a random rndID, and then this bubble switches to S_DIE
		// and broadcasts.
		if (state == ENEMYBUBBLE1 + AI_DIE){
			invFrame = Common.FrameCount() + 10;			
			
			for (float i = 0; i < 3; i++){
				float n = i*2;
				obj = doSpawn(0);
				obj.pos.x += Mathf.Sin(n)*5;
				obj.pos.y += Mathf.Cos(n)*5;
				obj.invFrame = Common.FrameCount() + 2;
				obj.transform.position = obj.pos;
				obj.rndID = Common.Rnd(100, this);
			}
			
			setState(GameObj.S_DIE);
			sendAction();
		}
		
		
		// Medium bubble split: four children at radius 4, at angles 0, 1.5, 3 and 4.5 radians.
		if (state == ENEMYBUBBLE2 + AI_DIE){
			invFrame = Common.FrameCount() + 10;			
			
			for (float i = 0; i < 4; i++){
				float n = i*1.5f;
				obj = doSpawn(0);
				obj.invFrame = Common.FrameCount() + 2;
				obj.pos.x += Mathf.Sin(n)*4;
				obj.pos.y += Mathf.Cos(n)*4;
				obj.transform.position = obj.pos;
				obj.rndID = Common.Rnd(100, this);
			}
			
			setState(GameObj.S_DIE);
			sendAction();
		}
		
		
		// Small bubble split: four children at the same angles with a radius of 3.
		if (state == ENEMYBUBBLE3 + AI_DIE){
			invFrame = Common.FrameCount() + 10;			
			
			for (float i = 0; i < 4; i++){
				float n = i*1.5f;
				obj = doSpawn(0);
				obj.invFrame = Common.FrameCount() + 2;
				obj.pos.x += Mathf.Sin(n)*3;
				obj.pos.y += Mathf.Cos(n)*3;
				obj.transform.position = obj.pos;
				obj.rndID = Common.Rnd(100, this);
			}
			
			setState(GameObj.S_DIE);
			sendAction();
		}
		
		
		// Bubbles float at an offset from the camera held in spawnPosScreen. On the first frame
		// the rigidbody becomes kinematic and a y offset outside the camera range is reset to 6.
		// The offset is then jittered by ±30 in x and ±10 in y, and x is clamped to 5 units inside
		// camRangeX.
		if (state == ENEMYBUBBLE1 || state == ENEMYBUBBLE2 || state == ENEMYBUBBLE3 || state == ENEMYBUBBLE4){
			if (stateFrame == 1){
				GetComponent<Rigidbody>().isKinematic = true;
				
				if (spawnPosScreen.y > MapManager.camRangeY){
					spawnPosScreen.y = 6;
				}
				
				if (spawnPosScreen.y < -MapManager.camRangeY){
					spawnPosScreen.y = 6;
				}
				
				spawnPosScreen.x += -30 + Common.Rnd(60, this);
				spawnPosScreen.y += -10 + Common.Rnd(20, this);
				if (spawnPosScreen.x > MapManager.camRangeX-5){
					spawnPosScreen.x = MapManager.camRangeX-5;
				}
				if (spawnPosScreen.x < -(MapManager.camRangeX-5)){
					spawnPosScreen.x = -(MapManager.camRangeX-5);
				}
			}
			pos.z = MapManager.targetCamPos.z;
			
			base.transform.localScale = Vector3.one * (1 + Mathf.Sin(stateFrame*0.1f)*0.05f);
			
			// The orbit phase comes from spawnPos.x plus a quarter of the camera's x+y, so the
			// bubble circles as the camera moves rather than as time passes. The orbit is 9 units
			// wide and 7 units high around the screen anchor.
			angle = spawnPos.x + (MapManager.targetCamPos.x + MapManager.targetCamPos.y)*0.25f;
			targetPos.x = MapManager.targetCamPos.x + spawnPosScreen.x + Mathf.Sin(angle)*9;
			targetPos.y = MapManager.targetCamPos.y + spawnPosScreen.y + Mathf.Cos(angle)*7;
			
			// The distance test includes this frame's scroll. When the bubble is within 1 unit it
			// snaps onto the target with zero velocity; otherwise it heads straight at the target
			// at walkSpeed.
			if (Common.getDist3(pos + MapManager.scrollVel - targetPos) < 1){
				pos = targetPos;
				vel = Vector3.zero;
			}else{
				vel = Vector3.Normalize(targetPos - pos) * walkSpeed;
			}
			
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			vel = vel * 0.9f;
		
		}
		
		// Recycler bot on a 900-frame cycle: at cycle frame 1 it targets its own x at the camera's
		// y. At 200 it sets its target 24 units past centre on the far side, and at 430 it heads
		// back to its spawn y.
		if (state == BOSSRECYCLERBOT){
			if (stateFrame%900 == 1){
				targetPos = pos;
				targetPos.y = MapManager.targetCamPos.y;
			}
			
			// From cycle frame 200, once it is aligned in x, it turns gradually (5% per frame) to
			// face the side of the screen centre, tilted toward the camera.
			if (stateFrame%900 >= 200 && Mathf.Abs(pos.x - targetPos.x) < walkSpeed){
				Vector3 aimVec = pos.x < MapManager.targetCamPos.x ? Vector3.right + Vector3.back * 0.8f : Vector3.left + Vector3.back * 0.8f;
				base.transform.LookAt(pos + Vector3.Lerp(base.transform.forward, aimVec, 0.05f));
			}
			
			if (stateFrame%900 == 200){
				targetPos.x = pos.x < MapManager.targetCamPos.x ? MapManager.targetCamPos.x + 24 : MapManager.targetCamPos.x - 24;
			}
			
			if (stateFrame%900 == 430){
				targetPos.y = spawnPos.y;
			}
			
			// It moves on one axis at a time, x first, at walkSpeed. An axis counts as reached
			// once it is within walkSpeed of the target, which avoids jitter around the target
			// point.
			vel = Vector3.zero;
			if (pos.x + walkSpeed < targetPos.x){
				vel.x = walkSpeed;
			}else if (pos.x - walkSpeed > targetPos.x){
				vel.x = -walkSpeed;
			}else if (pos.y + walkSpeed < targetPos.y){
				vel.y = walkSpeed;
			}else if (pos.y - walkSpeed > targetPos.y){
				vel.y = -walkSpeed;
			}
			
			base.transform.position = pos + vel + MapManager.scrollVel;
			
			// Fires a pink laser every 10 frames during cycle frames 201 to 229, which is three
			// shots at 201, 211 and 221. Each laser is horizontal along the side the body faces
			// and starts 4 units ahead, raised by twice a random draw.
			if (stateFrame%900 > 200 && stateFrame%900 < 230 && stateFrame%10 == 1){
				Vector3 vec = Vector3.Normalize(new Vector3(base.transform.forward.x, 0, 0));
				
				
				GameObj weapon = MapManager.spawnWeapon(this, pos + vec * 4 + Vector3.up * Common.Rnd(2, this) * 2, Weapon.weaponLaserPink);
				weapon.transform.eulerAngles = new Vector3(0, vec.x * 90, 0);
				Common.PlaySound("lasershot");
			}
		}
		
		// Train segment: its heading is taken from its forward direction on frame 1. The owner
		// syncs every 180 frames. A wander point inside the camera view is rerolled every 100
		// frames, and every 5 frames the heading turns toward either that point or the target with
		// a 0.15 turnTo step.
		if (state == BOSSRECYCLERTRAIN){
			if (stateFrame == 1){
				angle = Mathf.Atan2(base.transform.forward.x, base.transform.forward.y);
			}
			if (stateFrame%180 == 1 && ownerID == Common.getMyPlayerID()){
				sendAction();
			}
			
			if (stateFrame%100 == 1){
				targetPos.x = MapManager.targetCamPos.x - 30 + Common.Rnd(60f, this);
				targetPos.y = MapManager.targetCamPos.y - 25 + Common.Rnd(40f, this);
			}
			if (stateFrame%5 == 1 && targetObj){
				// It homes on the target only in the first 60 frames of each 100-frame window, and
				// only within the first 180 frames of each 400. The rest of the time it heads for
				// the wander point.
				if (stateFrame%100 > 60 || stateFrame%400 > 180){
					targetAngle = Mathf.Atan2(targetPos.x - pos.x, targetPos.y - pos.y);
				}else{
					targetAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				}
				angle = Common.turnTo(angle, targetAngle, 0.15f);
				Vector3 targetVec = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0);
				// Turning only happens while targetObj exists. Without a target the segment keeps
				// flying straight along its last heading.
				base.transform.LookAt(pos + targetVec, base.transform.up);
			
			}
			pos.z = MapManager.targetCamPos.z;
			
			vel = base.transform.forward * walkSpeed;
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			
			// After 180 frames the segment is removed once it is more than 20 units outside the
			// camera range on either axis.
			if (stateFrame > 180){
				if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 20 ||
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 20){
					
					MapManager.removeObject(this);
				}
			}
		}
		
		// Falling debris: it drops at walkSpeed each frame and tumbles 1.6 degrees per frame
		// around x at a fixed yaw and roll.
		if (state == BOSSRECYCLERTRASH){
		
			vel = Vector3.down * walkSpeed;

			angle += 1.6f;
			base.transform.eulerAngles = new Vector3(angle, 110, 30);


			base.transform.position = pos = pos + vel + MapManager.scrollVel;
		}
		
		// The bot's intro lasts 1020 frames before its default state, and the master client
		// broadcasts the change.
		if (state == BOSSRECYCLERBOT + AI_INTRO && stateFrame > 1020){
			setState(defaultState);
			if (PhotonNetwork.player.isMasterClient){
				sendAction();
			}
		}
		
		// Recycler intro: the boss bar appears at frame 240, and the main state begins after frame
		// 480.
		if (state == BOSSRECYCLER + AI_INTRO){
			if (stateFrame == 240){
				GameUI.setBoss(this, "RECYCLER");
			}
			if (stateFrame > 480){
				setState(defaultState);
				if (PhotonNetwork.player.isMasterClient){
					sendAction();
				}
			}
		}
		
		// Recycler main: its hp mirrors the hp of the component linked in slot 4. If that link is
		// gone, hp becomes 0, the die state is set and the frame ends at once.
		if (state == BOSSRECYCLER){
			if (stateFrame == 1){
				// shootFrame here holds an absolute frame count, not a stateFrame offset. The
				// first shot comes 20 to 40 frames into the state.
				shootFrame = Common.FrameCount() + 20 + Common.Rnd(20, this);
			}
			if (objLink[4]){
				hp = objLink[4].GetComponent<Enemy>().hp;
			}else{
				hp = 0;
				setState(dieState);
				return;
			}
			
			// Twelve frames before each shot, the launcher picked by spawnID mod 4 plays its clip.
			// At shootFrame a missile from one of spawn slots 0 to 3, chosen at random, appears at
			// that same launcher.
			if (Common.FrameCount() == shootFrame - 12){
				int i = spawnID % 4;
				objLink[i].GetComponent<Animation>().Play("bossrecycleranim");
			}
			
			if (Common.FrameCount() == shootFrame){
				int i = spawnID % 4;
				GameObj recyclerMissile = doSpawn(Common.Rnd(4, this));
				recyclerMissile.transform.position = objLink[i].transform.position;
				// The next shot comes 10 to 60 frames later, or 200 frames later once the cycle is
				// past frame 500 of 700. That pushes launcher fire past the bullet sweeps near the
				// end of the cycle.
				shootFrame = Common.FrameCount() + 10 + Common.Rnd(50, this);
				if (stateFrame%700 > 500){
					shootFrame = Common.FrameCount() + 200;
				}
			}
			
			
			// Bullet sweep from the right edge: every 15 frames during cycle frames 401 to 549,
			// slot 4 spawns at a random height from 16 below to 2 above the camera target. It aims
			// 30 units above centre, or 30 below on every second spawn, when stateFrame%30 is 1.
			if (stateFrame%700 > 400 && stateFrame%700 < 550 && stateFrame%15 == 1){
				GameObj bulletHell = doSpawn(4);
				bulletHell.rndID = ++rndID;
				bulletHell.transform.position = MapManager.targetCamPos + Vector3.right * (MapManager.camRangeX+2) + Vector3.up * (-16 + Common.Rnd(18, this));
				bulletHell.transform.LookAt(MapManager.targetCamPos + Vector3.up * 30);
				if (stateFrame%30 == 1){
					bulletHell.transform.LookAt(MapManager.targetCamPos + Vector3.up * -30);
				}
			}
			
			// A second sweep comes from the left edge during cycle frames 551 to 699, every 25
			// frames. Its up and down aim alternates by stateFrame%50.
			if (stateFrame%700 > 550 && stateFrame%700 < 700 && stateFrame%25 == 1){
				GameObj bulletHell = doSpawn(4);
				bulletHell.rndID = ++rndID;
				bulletHell.transform.position = MapManager.targetCamPos + Vector3.left * (MapManager.camRangeX+2) + Vector3.up * (-16 + Common.Rnd(18, this));
				bulletHell.transform.LookAt(MapManager.targetCamPos + Vector3.up * 30);
				if (stateFrame%50 == 1){
					bulletHell.transform.LookAt(MapManager.targetCamPos + Vector3.up * -30);
				}
			}
			
			// After 700 frames the state restarts, which begins a new cycle, and the master client
			// broadcasts it.
			if (stateFrame > 700){
				setState(state);
				if (PhotonNetwork.player.isMasterClient){
					sendAction();
				}
			}
		}
		
		// Homing helper: it shoots twice in each 90-frame cycle, at shootFrame and 10 frames
		// later. shootFrame is half of aiShootFrame plus a random share of half the range, so the
		// second shot only occurs while shootFrame+10 stays under 90.
		if (state == BOSSMALICEHELPER1){
			if (stateFrame == 1){
				shootFrame = Mathf.RoundToInt(GameUI.aiShootFrame*0.5f + Common.Rnd(GameUI.aiShootFrameRange*0.5f, this));
			}
			vel = base.transform.forward * walkSpeed;
			
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			
			if (stateFrame%90 == shootFrame || stateFrame%90 == shootFrame + 10){
				// Each homing shot is aimed forward and tilted 0.8 downward. removeRangeX is
				// zeroed and hitOwnWalls is set on the projectile.
				obj = MapManager.spawnWeapon(this, pos, Weapon.maliceHoming);
				obj.removeRangeX = 0;
				obj.transform.LookAt(obj.transform.position + obj.transform.forward + Vector3.down * 0.8f);
				obj.hitOwnWalls = true;
			}
			
			if (stateFrame > 60 && Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 2){
				MapManager.removeObject(this);
				return;
			}
		}
		
		// Beam helper: shootFrame is a random delay under 50 frames, and diff counts frames since
		// it. The emitter ball appears at diff 1. The beam grows from diff 10 by 0.005 per frame
		// toward 0.5. From diff 110 it shrinks from 0.4 by 0.01 per frame and reaches 0 at 150. At
		// 160 the ball is hidden, while the beam blocks below keep the beam enabled at zero
		// height.
		if (state == BOSSMALICEHELPER2){
			if (stateFrame == 1){
				shootFrame = Common.Rnd(50, this);
			}
			vel = base.transform.forward * walkSpeed;
			
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			
			// Child transforms are looked up by path on every frame instead of being cached.
			Transform beam = base.transform.Find("beam");
			Transform ball = base.transform.Find("ball");
			Transform w = base.transform.Find("beam/sprite");
			int diff = stateFrame - shootFrame;
			
			if (diff == 1 || diff == 160){
				beam.gameObject.SetActive(false);
				ball.gameObject.SetActive(false);
			}
			
			if (diff == 1){
				Common.PlayForcedSound(this.name + "laser");
				ball.gameObject.SetActive(true);
				beam.localScale = new Vector3(0.6f, 0.2f, 1);
			}
			
			if (diff >= 10){
				beam.gameObject.SetActive(true);
				float h = 0 + (diff - 10)*0.005f;
				if (h > 0.5f){
					h = 0.5f;
				}
				beam.localScale = new Vector3(0.4f, h, 1);
			}
			
			if (diff >= 110){
				beam.gameObject.SetActive(true);
				float h = 0.5f - (diff - 100)*0.01f;
				if (h < 0){
					h = 0;
				}
				beam.localScale = new Vector3(0.4f, h, 1);
			}
			
			// The ball spins 20 degrees per frame, and the beam sprite is flipped through mirrored
			// scales by frame number so that it flickers.
			ball.transform.eulerAngles = new Vector3(0, 0, stateFrame*20);
			if (stateFrame%12 < 3){
				w.transform.localScale = new Vector3(3, 2, 2);
			}else if (stateFrame%20 < 6){
				w.transform.localScale = new Vector3(-3, 2, 2);
			}else if (stateFrame%20 < 9){
				w.transform.localScale = new Vector3(-3, -2, 2);
			}else{
				w.transform.localScale = new Vector3(3, -2, 2);
			}
			
			if (stateFrame > 60 && Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 2){
				MapManager.removeObject(this);
				return;
			}
		}
		
		// Malice death: it destroys the two linked side pieces, renews invFrame and switches to
		// S_DIE.
		if (state == BOSSMALICE + AI_DIE){
			Destroy(objLink[0]);
			Destroy(objLink[1]);
			invFrame = Common.FrameCount() + 10;

			setState(S_DIE);
		}
		
		// Malice intro: on frame 1 the two side pieces are detached to the room root, and the body
		// is placed 25 units above the camera target and 3 toward the camera. The left piece is
		// pinned 1 unit inside the left edge and slides down 0.1 per frame to centre height. The
		// right piece is pinned inside the right edge and slides up the same way.
		if (state == BOSSMALICE + AI_INTRO){
			if (stateFrame == 1){
				objLink[0].transform.parent = MapManager.rootRoom.transform;
				objLink[1].transform.parent = MapManager.rootRoom.transform;
				base.transform.position = pos = MapManager.targetCamPos + Vector3.up * 25 + Vector3.back * 3;
			}
			GameObj tar = objLink[0].GetComponent<GameObj>();
			if (tar.pos.y > MapManager.targetCamPos.y){
				tar.pos.y -= 0.1f;
			}
			tar.pos.x = MapManager.targetCamPos.x - MapManager.camRangeX + 1;

			tar.transform.position = tar.pos;
			
			tar = objLink[1].GetComponent<GameObj>();
			tar.pos.x = MapManager.targetCamPos.x + MapManager.camRangeX - 1;
			if (tar.pos.y < MapManager.targetCamPos.y){
				tar.pos.y += 0.1f;
			}
			tar.transform.position = tar.pos;
			invFrame = Common.FrameCount() + 10;
			// After 60 frames the body descends 0.2 per frame toward its spawn y, held 5 units
			// right of centre, and the main state starts after frame 240.
			if (stateFrame > 60 && pos.y > spawnPos.y){
				pos.x = MapManager.targetCamPos.x + 5;
				pos.y -= 0.2f;
				base.transform.position = pos;
			}
			if (stateFrame > 240){
				setState(defaultState);
			}
		}
		
		// The side pieces stay pinned to the screen edges. They ease 0.3 per frame toward a target
		// y that is rerolled every 40 frames to 8 above centre plus five times a random draw.
		if (state == BOSSMALICE){
			
			GameObj tar = objLink[0].GetComponent<GameObj>();
			tar.pos.x = MapManager.targetCamPos.x - MapManager.camRangeX + 1;

			
			tar = objLink[1].GetComponent<GameObj>();
			tar.pos.x = MapManager.targetCamPos.x + MapManager.camRangeX - 1;
			
			for (int i = 0; i < 2; i++){
				tar = objLink[i].GetComponent<GameObj>();
				if (tar.pos.y + 0.3f < tar.targetPos.y){
					tar.pos.y += 0.3f;
				}
				if (tar.pos.y - 0.3f > tar.targetPos.y){
					tar.pos.y -= 0.3f;
				}
				tar.transform.position = tar.pos;
				if (stateFrame%40 == 1){
					objLink[i].GetComponent<GameObj>().targetPos.y = MapManager.targetCamPos.y + 8 + Common.Rnd(2, this)*5;
				}
			}
			
			// The body patrols horizontally between points 12 units inside each edge of the camera
			// range. It starts moving right whenever vel.x is 0.
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			if (pos.x > MapManager.targetCamPos.x + MapManager.camRangeX - 12){
				vel.x = -walkSpeed;
			}
			if (vel.x == 0 || pos.x < MapManager.targetCamPos.x - MapManager.camRangeX + 12){
				vel.x = walkSpeed;
			}
			
			// Three beam emitters: 0 and 1 run on a 400-frame cycle and 2 on a 500-frame cycle.
			// The ball appears at cycle frame 171. The beam grows from 201 by 0.005 per frame up
			// to 0.3. From 351 it shrinks from 0.29 by 0.01 per frame and reaches 0 at 380.
			for (int i = 0; i < 3; i++){
				Transform beam = base.transform.Find("beam" + i);
				Transform ball = base.transform.Find("ball" + i);
				Transform w = base.transform.Find("beam" + i + "/sprite");
				int diff = stateFrame%400;
				
				if (i == 2){
					diff = stateFrame%500;
				}
				
				if (diff == 1 || diff == 400){
					beam.gameObject.SetActive(false);
					ball.gameObject.SetActive(false);
				}
				
				if (diff == 171){
					Common.PlayForcedSound(this.name + "laser");
					ball.gameObject.SetActive(true);
					beam.localScale = new Vector3(0.6f, 0.2f, 1);
				}
				
				if (diff >= 201){
					beam.gameObject.SetActive(true);
					float h = 0 + (diff - 200)*0.005f;
					if (h > 0.3f){
						h = 0.3f;
					}
					beam.localScale = new Vector3(0.4f, h, 1);
				}
				
				if (diff >= 351){
					beam.gameObject.SetActive(true);
					float h = 0.3f - (diff - 350)*0.01f;
					if (h < 0){
						h = 0;
					}
					beam.localScale = new Vector3(0.4f, h, 1);
				}
				
				ball.transform.eulerAngles = new Vector3(0, 0, stateFrame*20);
				if (stateFrame%12 < 3){
					w.transform.localScale = new Vector3(3, 2, 2);
				}else if (stateFrame%20 < 6){
					w.transform.localScale = new Vector3(-3, 2, 2);
				}else if (stateFrame%20 < 9){
					w.transform.localScale = new Vector3(-3, -2, 2);
				}else{
					w.transform.localScale = new Vector3(3, -2, 2);
				}
			}
			
			// Every 50 frames, at cycle frames 51, 101 and 151 of each 200-frame window, an 80%
			// draw spawns one of slots 0 or 1. It appears at a randomly chosen side piece and
			// copies that piece's position and rotation.
			if (stateFrame%50 == 1 && Common.Rnd(100, this) < 80 && stateFrame%200 > 50){
				GameObj hiddenObj = doSpawn(Common.Rnd(2, this));
				int j = 0;
				if (Common.Rnd(100, this) < 50){
					j = 1;
				}
				hiddenObj.pos = objLink[j].transform.position;
				hiddenObj.transform.position = hiddenObj.pos;
				hiddenObj.transform.eulerAngles = objLink[j].transform.eulerAngles;
			}
		}
		
		
		// Kinematic boulder: on frame 1 it aims at the camera centre with up to one radian of
		// random spread and adds the scroll velocity. After that it keeps invFrame renewed, loses
		// 1% of its speed per frame and drifts left by 0.01 per frame. Its rotation is derived
		// from its position, and it is removed 20 units past the left edge.
		if (state == ENEMYBOULDER2){
			if (stateFrame == 1){
				GetComponent<Rigidbody>().isKinematic = true;
				angle = Mathf.Atan2(MapManager.targetCamPos.x - pos.x, MapManager.targetCamPos.y - pos.y);
				angle += -1f + Common.Rnd(2f, this);
				vel.x = MapManager.scrollVel.x + Mathf.Sin(angle)*walkSpeed;
				vel.y = MapManager.scrollVel.y + Mathf.Cos(angle)*walkSpeed;
			}
			invFrame = Common.FrameCount() + 2;
			vel.x = vel.x * 0.99f;
			vel.y = vel.y * 0.99f;
			vel.x = vel.x -0.01f;
			pos.z = MapManager.targetCamPos.z;
			
			base.transform.eulerAngles = new Vector3(pos.y*30, 0, pos.x*30);
			
			base.transform.position = pos = pos + vel;
			
			if (pos.x < MapManager.targetCamPos.x - (MapManager.camRangeX + 20)){
				MapManager.removeObject(this);
			}
		
		}
		// Physics boulder: it is launched the same way but with a non-kinematic rigidbody. It
		// moves with MovePosition, and the rigidbody velocity is cleared each frame so physics
		// forces do not accumulate. It is removed once it comes within 10 units of the left edge.
		if (state == ENEMYBOULDER1){
			if (stateFrame == 1){
				GetComponent<Rigidbody>().isKinematic = false;
				angle = Mathf.Atan2(MapManager.targetCamPos.x - pos.x, MapManager.targetCamPos.y - pos.y);
				angle += -1f + Common.Rnd(2f, this);
				vel.x = MapManager.scrollVel.x + Mathf.Sin(angle)*walkSpeed;
				vel.y = MapManager.scrollVel.y + Mathf.Cos(angle)*walkSpeed;
			}
			
			pos.z = MapManager.targetCamPos.z;
			
			base.transform.eulerAngles = new Vector3(pos.y*30, 0, pos.x*30);
			
			GetComponent<Rigidbody>().MovePosition(pos + vel);
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			
			if (pos.x < MapManager.targetCamPos.x - MapManager.camRangeX + 10){
				MapManager.removeObject(this);
			}
		}
		// Boulder death: it spawns four fragments from slot 0 at radius 2, at angles 0, 1.5, 3 and
		// 4.5 radians, then switches to S_DIE and broadcasts.
		if (state == ENEMYBOULDER1 + AI_DIE){
			for (int i = 0; i < 4; i++){
				float n = i*1.5f;
				obj = doSpawn(0);
				obj.pos.x += Mathf.Sin(n)*2;
				obj.pos.y += Mathf.Cos(n)*2;
				obj.transform.position = obj.pos;
				obj.rndID = Common.Rnd(100, this);
			}
			invFrame = Common.FrameCount() + 10;
			setState(S_DIE);
			sendAction();
		}
		
		
		// Watcher entry: it faces the camera and slides vertically 0.3 per frame toward the middle
		// band. From frame 41 it turns gradually toward the side of the screen centre. It slows by
		// a factor of 0.8 per frame over frames 60 to 69, and after frame 70 it moves to its
		// default state.
		if (state == ENEMYWATCHER1 + AI_INTRO){
			if (stateFrame == 1){
				base.transform.LookAt(pos + Vector3.back);
				if (pos.y < MapManager.targetCamPos.y){
					vel = Vector3.up * 0.3f;
				}else{
					vel = Vector3.down * 0.3f;
				}
			}
			invFrame = Common.FrameCount() + 2;
			
			if (stateFrame > 40){
				if (pos.x < MapManager.targetCamPos.x){
					targetPos = pos + Vector3.right; 
				}else{
					targetPos = pos + Vector3.left; 
				}
				Vector3 aimVec = Vector3.back * 0.4f + Vector3.Normalize(targetPos - pos);
				base.transform.LookAt(pos + Vector3.Lerp(base.transform.forward, aimVec, 0.05f));
			}
			
			if (stateFrame >= 60 && stateFrame < 70){
				vel = vel * 0.8f;
			}
			
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			
			if (stateFrame > 70){
				setState(defaultState);
			}
		}	
		
		// Watcher attack: a horizontal pass toward the centre. It fires a green laser every 20
		// frames at a random height within ±2, with a sound at frames 1 and 21. After 60 frames it
		// is removed once it is more than 2 units outside the horizontal range.
		if (state == ENEMYWATCHER1){
			if (stateFrame == 1){
				vel = pos.x > MapManager.targetCamPos.x ? Vector3.left * walkSpeed : Vector3.right * walkSpeed; 
			}
			
			if (stateFrame == 1 || stateFrame == 21){
				Common.PlaySound("lasershot");
			}
			if (stateFrame%20 == 1){
				GameObj weapon = MapManager.spawnWeapon(this, pos + Vector3.up * (-2 + Common.Rnd(4, this)) 
					+ base.transform.forward * 2, Weapon.weaponLaserGreen);
				weapon.transform.LookAt(weapon.transform.position + 
					Vector3.right * base.transform.forward.x);
			}
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			if (stateFrame > 60 && Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 2){
				MapManager.removeObject(this);
				return;
			}
		}
		
		// Snake controller: it works like the purple worm but releases segments with 60% of its
		// maxHP. Index 0, the head, gets the full maxHP instead.
		if (state == ENEMYSNAKE1){
			base.transform.position = pos = pos + MapManager.scrollVel;
			if (stateFrame%12 == 1){
				int index = stateFrame/12;
				if (index < objLink.Length && objLink[index] && objLink[index].GetComponent<GameObj>().state != ENEMYSNAKE1SPIN){
					objLink[index].GetComponent<GameObj>().maxHP = (float) (this.maxHP * 0.6);
					objLink[index].GetComponent<GameObj>().hp = (float) (this.maxHP * 0.6);
					if (index == 0){
						objLink[index].GetComponent<GameObj>().maxHP = maxHP;
						objLink[index].GetComponent<GameObj>().hp = maxHP;
					}
					objLink[index].GetComponent<GameObj>().rndID = ++rndID;
					objLink[index].GetComponent<GameObj>().setState(ENEMYSNAKE1PART);
					objLink[index].transform.position = base.transform.position;
					objLink[index].transform.parent = MapManager.rootRoom.transform;
					
				}
			}
			if (objLink[0] == null){
				// Only indices 1 to 8 are checked here, so objLink must hold at least 9 entries
				// when the head dies.
				for (int i = 1; i < 9; i++){
					if (objLink[i] && Common.getDist3(objLink[i].transform.position, MapManager.targetCamPos) < MapManager.camRangeX + 5){
						objLink[i].GetComponent<GameObj>().setState(ENEMYSNAKE1SPIN);
					}
				}
				MapManager.removeObject(this);
			}
			
			
		}
		
		// Snake spin: each segment's sideways speed depends on spawnID, -0.8 + 0.19*spawnID, so
		// spawnID 4 gives -0.04. It starts with 0.4 upward, loses 0.01 of vertical speed per frame
		// to gravity, and has 1% x damping per frame.
		if (state == ENEMYSNAKE1SPIN){
			
			if (stateFrame == 1){
				vel.x = -0.8f + spawnID * 0.19f;
				vel.y = 0.4f;
				spin = new Vector3(vel.x*20, -1, 0);
			}
			euler = euler + spin;
			base.transform.eulerAngles = euler;
			vel.y -= 0.01f;
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			vel.x = vel.x * 0.99f;
			if (pos.y < MapManager.targetCamPos.y - MapManager.camRangeY){
				MapManager.removeObject(this);
			}
		}
		
		// A snake segment follows a scripted turn list. Every 25 frames the entry
		// valList[stateFrame/25], in degrees, is added to the heading; for example frame 51
		// applies index 2. Once the list runs out the heading stays fixed.
		if (state == ENEMYSNAKE1PART){
			if (stateFrame%25 == 1){
				int index = stateFrame/25;
				if (index < 0){
					index = 0;
				}
				if (index < valList.Length){
					angle = angle + 0.01745329f*valList[index];
				}
			}
			
			// Speed oscillates between 2/15 and 6/15 (about 0.13 to 0.4) with a period of about
			// 157 frames.
			walkSpeed = (4 + 2* Mathf.Sin(stateFrame*0.04f))/15f;
			Vector3 targetVec = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0);
			Vector3 forwardVec = base.transform.forward;
			Vector3 lastForwardVec = Vector3.Lerp(forwardVec, targetVec, 0.1f);
			base.transform.LookAt(pos + lastForwardVec);
			euler = base.transform.eulerAngles;
			euler.z = stateFrame*3;
			base.transform.eulerAngles = euler;
			vel = base.transform.forward * walkSpeed;
			pos = pos + vel;
			pos = pos + MapManager.scrollVel;
			base.transform.position = pos;
			
			if (stateFrame > 180){
				if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 40 ||
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 40){
					
					MapManager.removeObject(this);
				}
			}
		}
		
		// The intro renews invFrame for 240 frames and then moves to the default state.
		if (state == BOSSPROTOHYDRA + AI_INTRO){
			
			
			
			invFrame = Common.FrameCount() + 10;
			if (stateFrame > 240){
				setState(defaultState);
			}
		}
		
		// Proto hydra runs on a 700-frame cycle, and a sync is sent at cycle start in
		// single-player or by the master. Mouths 5 and 6 open and spit at 20, heads 3 and 4 fire
		// during 201 to 399, a minion drops at 300, and heads 7 and 8 fire during 451 to 549. Each
		// pair returns to its rest pose when its window ends.
		if (state == BOSSPROTOHYDRA){
			if (stateFrame%700 == 0){
				if (!GameUI.isMulti || PhotonNetwork.player.isMasterClient){
					sendAction();
				}
			}
			
			int ball0Frame = stateFrame%700;
			if (ball0Frame < 60){
				
				objLink[5].transform.LookAt(objLink[5].transform.position + Vector3.back * 0.3f + Vector3.left + Vector3.up * (0.6f + Mathf.Sin(stateFrame)*0.1f));
				objLink[6].transform.LookAt(objLink[6].transform.position + Vector3.back * 0.3f + Vector3.left + Vector3.up * (-1f + Mathf.Sin(stateFrame)*0.1f));
			}
			
			if (ball0Frame == 20){
				Common.PlayForcedSound("bossprotohydraspit");
				GameObj protoHydraFireball = MapManager.spawnWeapon(this, objLink[5].transform.position + Vector3.back, Weapon.protoHydraBall);
				// spawnID is rounded up to the next multiple of 10 (23 becomes 30, 30 stays 30),
				// and the fireball receives the same value.
				spawnID = Mathf.CeilToInt(spawnID/10f)*10;
				protoHydraFireball.spawnID = spawnID;
			}
			if (ball0Frame == 60){
				objLink[5].transform.LookAt(objLink[5].transform.position + Vector3.back * 0.3f + Vector3.left);
				objLink[6].transform.LookAt(objLink[6].transform.position + Vector3.back * 0.3f + Vector3.left + Vector3.up * (-0.3f));
			}
			
			
			if (ball0Frame > 200 && ball0Frame < 400){
				
				objLink[3].transform.LookAt(objLink[3].transform.position + Vector3.back * 0.3f + Vector3.left + Vector3.up * (0.6f + Mathf.Sin(stateFrame)*0.1f));
				objLink[4].transform.LookAt(objLink[4].transform.position + Vector3.back * 0.3f + Vector3.left + Vector3.up * (-1f + Mathf.Sin(stateFrame)*0.1f));
				
				// Each head fires once per 60 frames within its window, from the head toward the
				// target. An Euler x of -90 plus the angle in degrees, with y at 90, lays the
				// projectile in the xy plane; the projectiles below use the same convention.
				if (ball0Frame%60 == 1 && targetObj){
					Vector3 shootPos = objLink[3].transform.position;
					shootAngle = Mathf.Atan2(targetObj.pos.x - shootPos.x, targetObj.pos.y - shootPos.y);
					obj = MapManager.spawnWeapon(this, shootPos, Weapon.terrivoreBall);
					obj.transform.eulerAngles = new Vector3(-90 + shootAngle*180/3.1415926f, 90, 0);
				}
			}
			
			if (ball0Frame == 400){
				objLink[3].transform.LookAt(objLink[3].transform.position + Vector3.back * 0.3f + Vector3.left);
				objLink[4].transform.LookAt(objLink[4].transform.position + Vector3.back * 0.3f + Vector3.left + Vector3.up * (-0.3f));
			}
			
			if (ball0Frame > 450 && ball0Frame < 550){
				
				objLink[7].transform.LookAt(objLink[7].transform.position + Vector3.back * 0.3f + Vector3.left + Vector3.up * (0.6f + Mathf.Sin(stateFrame)*0.1f));
				objLink[8].transform.LookAt(objLink[8].transform.position + Vector3.back * 0.3f + Vector3.left + Vector3.up * (-1f + Mathf.Sin(stateFrame)*0.1f));
				
				if (ball0Frame%60 == 1 && targetObj){
					Vector3 shootPos = objLink[7].transform.position;
					shootAngle = Mathf.Atan2(targetObj.pos.x - shootPos.x, targetObj.pos.y - shootPos.y);
					obj = MapManager.spawnWeapon(this, shootPos, Weapon.terrivoreBall);
					obj.transform.eulerAngles = new Vector3(-90 + shootAngle*180/3.1415926f, 90, 0);
				}
			}
			
			if (ball0Frame == 550){
				objLink[7].transform.LookAt(objLink[7].transform.position + Vector3.back * 0.3f + Vector3.left);
				objLink[8].transform.LookAt(objLink[8].transform.position + Vector3.back * 0.3f + Vector3.left + Vector3.up * (-0.3f));
			}
			if (ball0Frame == 300){
				// The minion drops in from the top edge at a random x within ±20 and faces the
				// camera target, using Vector3.back as up.
				obj = doSpawn(0);
				obj.transform.position = MapManager.targetCamPos + Vector3.up * MapManager.camRangeY + Vector3.right * (-20 + Common.Rnd(40, this));
				obj.transform.LookAt(MapManager.targetCamPos, Vector3.back);
			}
		}
		
		// Insect: on frame 1 shootFrame is set to 1 plus half of aiShootFrame, and the child model
		// is tilted with a random up vector.
		if (state == ENEMYINSECT1){
			if (stateFrame == 1){
				shootFrame = 1 + Mathf.RoundToInt(GameUI.aiShootFrame*0.5f);
				Vector3 aimVec = Vector3.back + Vector3.up * (1 + Common.Rnd(1));
				base.transform.Find("model").transform.LookAt(pos + base.transform.forward + Vector3.back * 0.5f, aimVec);
			
			}
			
			// Speed surges between 0.06 and 0.38 with a period of about 63 frames. Motion along z
			// is cut to 10% so the insect stays near the play plane.
			vel = base.transform.forward * (0.22f + Mathf.Sin(stateFrame*0.1f)*0.16f);
			vel.z *= 0.1f;
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			
			// It only shoots within 30 units of the target. The bullet heading is snapped to
			// 22.5-degree steps and the bullet is given a speed of 0.4 directly.
			if (isAIShoot(100, 200, 40 + GameUI.aiShootPercent) && Common.getDist3(targetObj.pos, pos) < 30){
				obj = MapManager.spawnWeapon(this, pos, Weapon.insectBullet);
				float angleDelta = 22.5f * Mathf.Deg2Rad;
				
				obj.angle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				obj.angle = Mathf.RoundToInt(obj.angle / angleDelta ) * angleDelta;
				float foeAngle = obj.angle*180/3.1415926f;
				obj.vel = new Vector3(Mathf.Sin(obj.angle)*0.4f, Mathf.Cos(obj.angle)*0.4f, 0);
				obj.transform.eulerAngles = obj.euler = new Vector3(-90 + foeAngle, 90, 0);
			}
			
			if (stateFrame > 180 && Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 40){
				MapManager.removeObject(this);
				return;
			}
		}
		
		// Small worm: the head angle in degrees is stored once as the reference for clamping its
		// aim.
		if (state == ENEMYSMALLWORM){
			if (stateFrame == 1){
				shootFrame = 135;
				startAngle = Mathf.Atan2(base.transform.forward.x, base.transform.forward.y);
				startEulerZ = startAngle * 180/3.1415926f;
			}
			
			// In each 300-frame cycle it hides 8 units behind its spawn point during cycle frames
			// 0 to 99 and 221 to 299, with invFrame renewed. It emerges at 0.3 per frame over 101
			// to 129 (about 8.7 units) and retracts over 201 to 229.
			if (stateFrame%300 < 100 || stateFrame%300 > 220){
				base.transform.position = pos = spawnPos + base.transform.forward * -8;
				invFrame = Common.FrameCount() + 15;
			}
			if (stateFrame%300 > 100 && stateFrame%300 < 130){
				base.transform.position = pos = pos + base.transform.forward * 0.3f;
			}
			if (stateFrame%300 > 200 && stateFrame%300 < 230){
				base.transform.position = pos = pos + base.transform.forward * -0.3f;
			}
				
			if (targetObj && stateFrame%20 <= 20){
				float angleDelta = 45f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;

				float eulerZ = shootAngle * 180/3.1415926f;
				
				// The aim is snapped to 45 degrees. When eulerDiff from the starting facing lies
				// beyond ±90, the aim is held at start ±90, so the head never turns more than a
				// quarter turn from how it was placed.
				float ang = Common.eulerDiff(startEulerZ, eulerZ);
				if (ang < -90){
					eulerZ = startEulerZ - 90;
				}
				if (ang > 90){
					eulerZ = startEulerZ + 90;
				}
				shootAngle = eulerZ/180*3.1415926f;
				
				Transform headModel = base.transform.Find("head");
				Vector3 targetVec = new Vector3(Mathf.Sin(shootAngle), Mathf.Cos(shootAngle), 0);
				Vector3 forwardVec = headModel.forward;
				Vector3 lastForwardVec = Vector3.Lerp(forwardVec, targetVec, 0.1f);
				// The head blends 10% per frame toward the clamped aim. The shot below uses the
				// clamped shootAngle even if the head has not caught up yet.
				headModel.LookAt(headModel.position + lastForwardVec, base.transform.up);
			}
			
			if (isAIShoot(400, 400, 40 + GameUI.aiShootPercent)){
				Transform headModel = base.transform.Find("head");
				Vector3 vec = new Vector3(Mathf.Sin(shootAngle), Mathf.Cos(shootAngle), 0);
				obj = MapManager.spawnWeapon(this, headModel.position + vec * 3, Weapon.insectBullet);
				obj.transform.eulerAngles = new Vector3(-90 + shootAngle*180/3.1415926f, 90, 0);
			}
			
			if (pos.x < MapManager.targetCamPos.x - (MapManager.camRangeX + 5)){
				MapManager.removeObject(this);
			}
		}
		
		// Big worm: it regenerates 0.08 hp per frame up to maxHP. The body is a chain of nested
		// "part" transforms whose spread is tied to the current hp fraction.
		if (state == ENEMYBIGWORM){
			hp += 0.08f;
			if (hp > maxHP){
				hp = maxHP;
			}
			if (targetObj){
				Transform part = base.transform.Find("part");
				part.LookAt(part.position + base.transform.forward + Vector3.right * Mathf.Sin(stateFrame*0.02f)*0.5f, part.up);
				Vector3 vec = Vector3.Normalize(targetObj.pos - base.transform.position);
				
				float adder = hp/maxHP;
				
				// For the first 50 frames the spread instead grows 0.02 per frame from 0 to 1, and
				// invFrame is renewed.
				if (stateFrame < 50){
					adder = stateFrame*0.02f;
					invFrame = Common.FrameCount() + 1;
				}
				
				// Each link after the first is placed 2.2*adder ahead of its parent. Each link
				// turns toward a point 8-i units along up from the target, turning faster further
				// down the chain (a blend of 0.002 + 0.002*i per frame).
				for (int i = 0; i < 8; i++){
					Vector3 gotoVec = targetObj.pos;
					if (i > 0){
						part.localPosition = Vector3.forward * adder * 2.2f;
					}
					gotoVec.z = part.position.z;
					gotoVec = gotoVec + base.transform.up * (8-i);
					vec = Vector3.Normalize(gotoVec - part.position);
					part.LookAt(part.position + Vector3.Lerp(part.forward, vec, 0.002f + i*0.002f), part.up);
					part = part.Find("part");
					
				}
			}
			if (pos.x < MapManager.targetCamPos.x - 80f){
				MapManager.removeObject(this);
			}
		}
		
		
		
		// Turret: every 200 frames, at cycle frame 50, it refreshes its target. It fires only if
		// the target is within 40 of a point 10 units ahead and within 30 in z.
		if (state == BOSSHALCYONTURRET){
			int fireFrame = 200;
			
			if (stateFrame%fireFrame == 50){
				targetObj = MapManager.getClosestEnemy(this);
				if (targetObj && Common.getDist3(targetObj.pos, pos + base.transform.forward * 10) < 40 && 
					Mathf.Abs(pos.z - targetObj.pos.z) < 30){
					
					GameObj ball = MapManager.spawnWeapon(this, pos + base.transform.forward * 6, Weapon.halcyonBall);
					ball.hitOwnWalls = true;
					ball.transform.LookAt(MyCamera.getInstance().transform.position);
					// The two loops march the ball along its sight line to the camera in steps of
					// 0.5, forward or back, until its z crosses the camera target's plane. The
					// ball ends within one step of that plane and then takes the turret's
					// rotation.
					while (ball.transform.position.z > MapManager.targetCamPos.z){
						ball.transform.position += ball.transform.forward * 0.5f;
						ball.pos = ball.transform.position;
					}
					while (ball.transform.position.z < MapManager.targetCamPos.z){
						ball.transform.position -= ball.transform.forward * 0.5f;
						ball.pos = ball.transform.position;
					}
					ball.transform.rotation = base.transform.rotation;
				}
			}
		}
		
		// Halcyon intro: at frame 250 it heads toward the camera target at 0.35 per frame, and at
		// 450 it drifts down and right. The wheels spin 2 degrees per frame, and the main state
		// starts at 720.
		if (state == BOSSHALCYON + AI_INTRO){
			
			if (stateFrame == 250){
				vel = Vector3.Normalize(MapManager.targetCamPos - pos) * 0.35f;
			}
			
			if (stateFrame == 450){
				vel= Vector3.down * 0.1f + Vector3.right * 0.15f;
			}
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			base.transform.Find("wheel0").localEulerAngles = new Vector3(0, 20, stateFrame*2);
			base.transform.Find("wheel1").localEulerAngles = new Vector3(100, 0, stateFrame*2);
			if (stateFrame >= 720){
				setState(defaultState);
			}
		}
		
		// Squid attack: the squid follows the waypoints p1, p2 and so on, which are children of
		// objLink[0]. When a waypoint is reached within 1 unit the next one is chosen. When the
		// next one is missing, animID becomes 0 so it heads for p0, and reaching p0 ends the
		// attack.
		if (state == BOSSHALCYONSQUID + AI_ATTACK0){
			if (stateFrame == 1){
				animID = 1;
				shootFrame = 30 + Mathf.RoundToInt(GameUI.aiShootFrame + 
					Common.Rnd(GameUI.aiShootFrameRange, this));
			}
			
			Transform t = objLink[0].transform.Find("p" + animID);
			
			if (t){
				Vector3 vec = Vector3.Normalize(t.position - pos);
				base.transform.LookAt(pos + Vector3.Lerp(base.transform.forward, vec, 0.2f));
			}
			vel = base.transform.forward * walkSpeed;
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			
			if (Common.getDist3(pos, t.position) < 1.0f){
				if (animID == 0){
					setState(defaultState);
					return;
				}
				animID++;
				t = objLink[0].transform.Find("p" + animID);
				if (!t){
					animID = 0;
				}
			}
			
			// It fires a green laser every 7 frames during a 21-frame window that starts at
			// shootFrame in each 150-frame cycle, while it has a target.
			if (targetObj && stateFrame%150 >= shootFrame && stateFrame%150 <= shootFrame + 20 && stateFrame%7 == 0){
				obj = MapManager.spawnWeapon(this, pos + base.transform.forward * 4, Weapon.weaponLaserGreen);
				Common.PlaySound("lasershot");
			}
		}
		
		
		// Halcyon main: every 100 frames the wander target moves by up to ±20 in x and ±15 in y.
		// Any coordinate outside ±27 or ±23 of the camera target is rerolled near centre, and the
		// speed is reset to 0.1.
		if (state == BOSSHALCYON){
			if (stateFrame%100 == 1){
				targetPos.x += -20 + Common.Rnd(40, this);
				targetPos.y += -15 + Common.Rnd(30, this);
				targetPos.z = MapManager.targetCamPos.z;
				if (targetPos.x < MapManager.targetCamPos.x - 27){
					targetPos.x = MapManager.targetCamPos.x - 20 + Common.Rnd(40, this);
				}
				if (targetPos.x > MapManager.targetCamPos.x + 27){
					targetPos.x = MapManager.targetCamPos.x - 20 + Common.Rnd(40, this);
				}
				if (targetPos.y < MapManager.targetCamPos.y - 23){
					targetPos.y = MapManager.targetCamPos.y - 15 + Common.Rnd(30, this);
				}
				if (targetPos.y > MapManager.targetCamPos.y + 23){
					targetPos.y = MapManager.targetCamPos.y - 15 + Common.Rnd(30, this);
				}
				walkSpeed = 0.1f;
			}
			
			// The boss's hp is the sum of the hp of its up to four squid links, so it dies only
			// when every squid is gone or at 0.
			hp = 0;
			for (int i = 0; i < 4; i++){
				if (objLink[i]){
					hp += objLink[i].GetComponent<Enemy>().hp;
				}
			}
			if (hp <= 0){
				setState(S_DIE);
				return;
			}
			
			
			// Squid attacks happen at frames 300, 400, 700, 750 and 800, rotating through the
			// slots by spawnID mod 4 and skipping one empty slot. For example, spawnID 5 with slot
			// 1 destroyed and slot 2 alive moves spawnID to 6, slot 2 attacks, and spawnID ends at
			// 7.
			if (stateFrame == 300 || stateFrame == 400 || stateFrame == 700 || stateFrame == 750 || stateFrame == 800){
				if (objLink[spawnID%4]){
					objLink[spawnID%4].GetComponent<Enemy>().setState(BOSSHALCYONSQUID + AI_ATTACK0);
				}else{
					spawnID++;
					if (objLink[spawnID%4]){
						objLink[spawnID%4].GetComponent<Enemy>().setState(BOSSHALCYONSQUID + AI_ATTACK0);
					}
				}
				spawnID++;
			}
			if (stateFrame%30 == 0 && PhotonNetwork.player.isMasterClient){
				sendPos();
			}
			// At 900 the state restarts itself and the frame ends, which skips the movement below
			// for that one frame.
			if (stateFrame == 900){
				setState(BOSSHALCYON);
				if (PhotonNetwork.player.isMasterClient){
					sendAction();
				}
				return;
			}
			
			base.transform.Find("wheel0").localEulerAngles = new Vector3(0, 20, stateFrame*0.8f);
			base.transform.Find("wheel1").localEulerAngles = new Vector3(100, 0, stateFrame*0.8f);
			// Movement is axis-aligned steps of walkSpeed toward the target. The target is then
			// shifted by the scroll so that it stays fixed on screen.
			vel.y = vel.x = 0;
			if (pos.x < targetPos.x - walkSpeed){
				vel.x = walkSpeed;
			}
			if (pos.x > targetPos.x + walkSpeed){
				vel.x = -walkSpeed;
			}
			
			if (pos.y < targetPos.y - walkSpeed){
				vel.y = walkSpeed;
			}
			if (pos.y > targetPos.y + walkSpeed){
				vel.y = -walkSpeed;
			}
			
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			targetPos = targetPos + MapManager.scrollVel;
			
		}
		
		// Plane type 3: every 10 frames after frame 10 it re-aims at the target with a 0.06 turn
		// step, except during frames 110 to 170 when it flies straight.
		if (state == ENEMYPLANE3){
			if (stateFrame == 1){
				shootFrame = Mathf.RoundToInt(GameUI.aiShootFrame + 
					Common.Rnd(GameUI.aiShootFrameRange, this));
			}
			
			
			if (stateFrame > 10 && stateFrame%10 == 1){
				if (stateFrame < 110 || stateFrame > 170){
					if (targetObj){
						targetAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
						angle = Common.turnTo(angle, targetAngle, 0.06f);
						Vector3 targetVec = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0);
						base.transform.LookAt(pos + targetVec, base.transform.up);
					}
				}
			}
			
			pos.z = MapManager.targetCamPos.z;
			vel = base.transform.forward * walkSpeed;
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			
			if (isAIShoot(70, 180, GameUI.aiShootPercent*0.5f)){
				float angleDelta = 22.5f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				
				GameObj weapon = null;
				// A draw under 20 out of 100 fires a homing shot that ignores the horizontal
				// removal range and can hit its own walls. Otherwise it fires a plain bullet.
				int r = Common.Rnd(100, this);
				if (r < 20){
					weapon = MapManager.spawnWeapon(this, pos, Weapon.blackBirdHoming);
					weapon.removeRangeX = 0;
					weapon.hitOwnWalls = true;
				}else{
					weapon = MapManager.spawnWeapon(this, pos, Weapon.weaponBullet);
				}
				weapon.transform.eulerAngles = new Vector3(-90 + (shootAngle*180/3.1415926f), 90, 0);
			}
			
			if (stateFrame > 180){
				if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 20 ||
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 20){
					
					MapManager.removeObject(this);
				}
			}
		
		}
		
		// Hunters: the owner syncs every 180 frames. The type-1 hunter uses a fixed shootFrame of
		// 2 plus 0.4 of aiShootFrame instead of a random one.
		if (state == ENEMYHUNTERBLACK || state == ENEMYHUNTER1){
			if (stateFrame%180 == 1 && ownerID == Common.getMyPlayerID()){
				sendAction();
			}
			
			if (stateFrame == 1){
				shootFrame = Mathf.RoundToInt(GameUI.aiShootFrame + 
					Common.Rnd(GameUI.aiShootFrameRange, this));
				if (state == ENEMYHUNTER1){
					shootFrame = 2 + Mathf.RoundToInt(GameUI.aiShootFrame*0.4f);
				}
			}
			
			// Every 5 frames the heading turns toward the target with a fairly sharp 0.25 step,
			// and the hunter then flies along its forward direction in the camera plane.
			if (stateFrame%5 == 1 && targetObj){
				targetAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				angle = Common.turnTo(angle, targetAngle, 0.25f);
				Vector3 targetVec = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0);
				base.transform.LookAt(pos + targetVec, base.transform.up);
			}
			pos.z = MapManager.targetCamPos.z;
			vel = base.transform.forward * walkSpeed;
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			
			if (isAIShoot(120, 170, 50 + GameUI.aiShootPercent)){
				float angleDelta = 22.5f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				GameObj weapon = null;
				// The type-1 hunter fires insect bullets and the black hunter fires plain bullets,
				// both snapped to 22.5-degree steps.
				if (state == ENEMYHUNTER1){
					weapon = MapManager.spawnWeapon(this, pos, Weapon.insectBullet);
				}else{
					weapon = MapManager.spawnWeapon(this, pos, Weapon.weaponBullet);
				}
				weapon.transform.eulerAngles = new Vector3(-90 + (shootAngle*180/3.1415926f), 90, 0);
			}
			
			if (stateFrame > 180){
				if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 20 ||
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 20){
					
					MapManager.removeObject(this);
				}
			}
		}
		
		// Skybreaker death: it spawns the effect prefab from spawn list entry 3, 20 units behind
		// and 1 unit up. It then pushes the body 15 units directly away from the camera, restores
		// its stored rotation and switches to S_DIE.
		if (state == ENEMYSKYBREAKER + AI_DIE){
			GameObject exGameObject = Instantiate(
							MapManager.GetInstance().spawnList[3], pos + base.transform.forward * -20 + 
							base.transform.up * 1, Quaternion.identity);
			base.transform.LookAt(MyCamera.getInstance().transform.position);
			base.transform.position = pos = pos + base.transform.forward * -15;
			base.transform.eulerAngles = euler;
			setState(S_DIE);
		}
		// Sky spawner: it renews invFrame for its first 80 frames. In each 400-frame cycle it
		// plays its clip at 180 and spawns at 210, only while it is left of the camera's right
		// edge and spawnID is under 1.
		if (state == ENEMYSKYBREAKERSPAWNER){
			if (stateFrame < 80){
				invFrame = Common.FrameCount() + 2;
			}
			if (pos.x < MapManager.targetCamPos.x + MapManager.camRangeX && 
				stateFrame%400 == 180 && spawnID < 1){
				doAnim("enemyskyspawneranim");
			}
			if (pos.x < MapManager.targetCamPos.x + MapManager.camRangeX && 
				stateFrame%400 == 210 && spawnID < 1){
				obj = doSpawn(0);
				obj.transform.position = pos + base.transform.up * 2;
				obj.transform.LookAt(MyCamera.getInstance().transform.position);
				// The child is walked along its sight line to the camera until it reaches the
				// camera target plane. It is then scaled to 0.8, turned to face along the
				// spawner's up axis and given a drift of 0.15 in that direction.
				while (obj.transform.position.z > MapManager.targetCamPos.z){
					obj.transform.position += obj.transform.forward * 0.5f;
					obj.pos = obj.transform.position;
				}
				while (obj.transform.position.z < MapManager.targetCamPos.z){
					obj.transform.position -= obj.transform.forward * 0.5f;
					obj.pos = obj.transform.position;
				}
				obj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
				obj.transform.LookAt(obj.pos + base.transform.up, Vector3.back);
				obj.vel = base.transform.up * 0.15f;
				obj.euler = obj.transform.eulerAngles;
			}
		}
		
		// Super spawner: the same routine on a 300-frame cycle, allowing up to 2 spawns while
		// spawnID is under 2.
		if (state == ENEMYSUPERSPAWNER){
			if (stateFrame < 80){
				invFrame = Common.FrameCount() + 2;
			}
			if (pos.x < MapManager.targetCamPos.x + MapManager.camRangeX && 
				stateFrame%300 == 180 && spawnID < 2){
				doAnim("enemysuperspawneranim");
			}
			if (pos.x < MapManager.targetCamPos.x + MapManager.camRangeX && 
				stateFrame%300 == 210 && spawnID < 2){
				obj = doSpawn(0);
				obj.transform.position = pos + base.transform.up * 2;
				obj.transform.LookAt(MyCamera.getInstance().transform.position);
				while (obj.transform.position.z > MapManager.targetCamPos.z){
					obj.transform.position += obj.transform.forward * 0.5f;
					obj.pos = obj.transform.position;
				}
				while (obj.transform.position.z < MapManager.targetCamPos.z){
					obj.transform.position -= obj.transform.forward * 0.5f;
					obj.pos = obj.transform.position;
				}
				obj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
				obj.transform.LookAt(obj.pos + base.transform.up, Vector3.back);
				obj.vel = base.transform.up * 0.15f;
				obj.euler = obj.transform.eulerAngles;
			}
		}
		
		// Skybreaker beam: if any of the three children is missing it does nothing. On a 450-frame
		// cycle both are hidden at 1 and the ball shows at 301. The beam appears at 361 at a
		// height of 0.27 and grows 0.07 per frame, hitting the 0.6 cap by 366.
		if (state == ENEMYSKYBREAKERBEAM){
			Transform beam = base.transform.Find("beam");
			Transform ball = base.transform.Find("ball");
			Transform w = base.transform.Find("beam/sprite");
			
			if (!ball || !beam || !w){
				return;
			}
			
			int diff = stateFrame%450;
			
			if (diff == 1){
				beam.gameObject.SetActive(false);
				ball.gameObject.SetActive(false);
			}
			
			if (diff == 301){
				Common.PlayForcedSound(this.name + "laser");
				ball.gameObject.SetActive(true);
				beam.localScale = new Vector3(0.6f, 0.2f, 1);
			}
			
			if (diff >= 361){
				beam.gameObject.SetActive(true);
				float h = 0.2f + (diff - 360)*0.07f;
				if (h > 0.6f){
					h = 0.6f;
				}
				beam.localScale = new Vector3(0.6f, h, 1);
			}
			
			ball.transform.eulerAngles = new Vector3(0, 0, stateFrame*20);
			if (stateFrame%20 < 5){
				w.transform.localScale = new Vector3(3, 2, 2);
			}else if (stateFrame%20 < 10){
				w.transform.localScale = new Vector3(-3, 2, 2);
			}else if (stateFrame%20 < 15){
				w.transform.localScale = new Vector3(-3, -2, 2);
			}else{
				w.transform.localScale = new Vector3(3, -2, 2);
			}
		}
		
		// Skybreaker: it cruises forward with z motion cut to 10%. A vertical bob of 0.025 repeats
		// about every 419 frames. It moves with the scroll only when walkSpeed is positive.
		if (state == ENEMYSKYBREAKER){
			
			vel = base.transform.forward * walkSpeed;
			vel.z *= 0.1f;
			vel.y += Mathf.Sin(stateFrame*0.015f)*0.025f;
			
			if (walkSpeed > 0){
				base.transform.position = pos = pos + vel + MapManager.scrollVel;
			}else{
				base.transform.position = pos = pos + vel;
			}
			
			if (stateFrame%30 == 1){
				// GetComponentsInChildren includes this object's own Enemy, so a count of 1 or
				// less means no child enemies remain, and the ship then dies.
				Enemy[] arr = GetComponentsInChildren<Enemy>();
				if (arr.Length <= 1){
					setState(ENEMYSKYBREAKER + AI_DIE);
					sendAction();
				}
			}
			
			// Every 400 frames, at cycle frame 120, it drops a bomb clamped into the horizontal
			// camera range. The bomb's velocity is the offset to the target divided by 40, so it
			// arrives in 40 frames. If that speed tops 0.4, for example 0.5 for a target 20 away,
			// it is replaced by 0.4 along the snapped 22.5-degree angle.
			if (stateFrame%400 == 120 && targetObj){
				GameObj bomb = MapManager.spawnWeapon(this, pos, Weapon.skybreakerBomb);
				bomb.pos = pos;
				if (bomb.pos.x > MapManager.targetCamPos.x + MapManager.camRangeX){
					bomb.pos.x = MapManager.targetCamPos.x + MapManager.camRangeX;
				}
				if (bomb.pos.x < MapManager.targetCamPos.x - MapManager.camRangeX){
					bomb.pos.x = MapManager.targetCamPos.x - MapManager.camRangeX;
				}
				bomb.transform.position = bomb.pos;
				
				
				float angleDelta = 22.5f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - bomb.pos.x, targetObj.pos.y - bomb.pos.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				
				bomb.vel = (targetObj.pos - bomb.pos) / 40;
				
				if (bomb.vel.magnitude > 0.4f){
					bomb.vel = new Vector3(Mathf.Sin(shootAngle)*0.4f, Mathf.Cos(shootAngle)*0.4f, 0);
				}
			}
			
			// The removal margin comes from removeRangeX, so each placed skybreaker can have its
			// own exit distance.
			if (stateFrame > 180 && Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + removeRangeX){
				MapManager.removeObject(this);
				return;
			}
		}
		
		// Cruiser: it flies straight with z motion cut to 10%. It fires snapped green lasers at
		// 0.4 when the target is within 30, and it is removed 40 units outside the horizontal
		// range after 180 frames.
		if (state == ENEMYCRUISER1){
			
			vel = base.transform.forward * walkSpeed;
			vel.z *= 0.1f;
			
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			
			if (isAIShoot(70, 240, GameUI.aiShootPercent*0.6f) && Common.getDist3(targetObj.pos, pos) < 30){
				
				GameObj bullet = MapManager.spawnWeapon(this, pos, Weapon.weaponLaserGreen);
				float angleDelta = 22.5f * Mathf.Deg2Rad;
				
				bullet.angle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				bullet.angle = Mathf.RoundToInt(bullet.angle / angleDelta ) * angleDelta;
				float foeAngle = bullet.angle*180/3.1415926f;
				bullet.vel = new Vector3(Mathf.Sin(bullet.angle)*0.4f, Mathf.Cos(bullet.angle)*0.4f, 0);
				bullet.transform.eulerAngles = bullet.euler = new Vector3(-90 + foeAngle, 90, 0);
			}
			
			if (stateFrame > 180 && Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 40){
				MapManager.removeObject(this);
				return;
			}
		}
		
		// Kojorius intro: at frame 260 it drops at 2 per frame. Over 280 to 289 it brakes by a
		// factor of 0.8 with 0.1 of lift, from 290 it eases by 0.95, and after 300 it enters the
		// main state. Its pets' invFrame is renewed alongside its own.
		if (state == BOSSKOJORIUS + AI_INTRO){
			if (stateFrame == 260){
				vel = Vector3.down * 2;
			}
			if (stateFrame >= 280 && stateFrame < 290){
				vel = vel * 0.8f;
				vel = vel + Vector3.up * 0.1f;
			}
			if (stateFrame >= 290){
				vel = vel * 0.95f;
			}
			if (stateFrame > 300){
				setState(defaultState);
			}
			for (int i = 0; i < objPet.Length; i++){
				if (objPet[i] != null){
					objPet[i].invFrame = Common.FrameCount() + 10;
				}
			}
			invFrame = Common.FrameCount() + 10;
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
		}
		
		
		// Kojorius death is passed on to every surviving pet through that pet's own dieState, and
		// then the boss dies and broadcasts.
		if (state == BOSSKOJORIUS + AI_DIE){
			for (int i = 0; i < objPet.Length; i++){
				if (objPet[i] != null){
					objPet[i].setState(objPet[i].dieState);
				}
			}
			setState(S_DIE);
			sendAction();
		}
		// Main wander: the same reroll-and-clamp as the halcyon with tighter limits of ±20 and
		// ±17. A 30% draw instead picks a point near the target, and the speed is rerolled to
		// between 0.1 and 0.2.
		if (state == BOSSKOJORIUS){
			if (stateFrame%100 == 1){
				targetPos.x += -20 + Common.Rnd(40, this);
				targetPos.y += -15 + Common.Rnd(30, this);
				targetPos.z = MapManager.targetCamPos.z;
				if (targetPos.x < MapManager.targetCamPos.x - 20){
					targetPos.x = MapManager.targetCamPos.x - 20 + Common.Rnd(40, this);
				}
				if (targetPos.x > MapManager.targetCamPos.x + 20){
					targetPos.x = MapManager.targetCamPos.x - 20 + Common.Rnd(40, this);
				}
				if (targetPos.y < MapManager.targetCamPos.y - 17){
					targetPos.y = MapManager.targetCamPos.y - 15 + Common.Rnd(30, this);
				}
				if (targetPos.y > MapManager.targetCamPos.y + 17){
					targetPos.y = MapManager.targetCamPos.y - 15 + Common.Rnd(30, this);
				}
				if (Common.Rnd(100, this) < 30 && targetObj){
					targetPos.x = targetObj.pos.x - 10 + Common.Rnd(20, this);
					targetPos.y = targetObj.pos.y- 15 + Common.Rnd(30, this);
				}
				walkSpeed = 0.1f + Common.Rnd(0.1f, this);
			}
			
			// The fire interval is 35 - round(4*difficulty), so difficulty 1 gives 31. From cycle
			// frame 80 of each 300, one part is sent at the target per interval.
			int fireFrame = 35 - Mathf.RoundToInt(GameUI.difficulty*4);
			
			if (stateFrame%300 >= 80 && stateFrame%fireFrame == 1 && targetObj){
				float targetDist = 999;
				GameObj target = null;
				// Only parts resting in the part state are candidates. Each is pulled to the
				// body's z, and its distance gets up to 3 units of random jitter so the nearest
				// part is not always chosen. The winner takes over the target and begins its
				// attack.
				for (int i = 0; i < objPet.Length; i++){
					if (objPet[i] != null && objPet[i].state == BOSSKOJORIUSPART){
						objPet[i].pos.z = pos.z;
						objPet[i].transform.position = objPet[i].pos;
						float dist = Common.getDist3(objPet[i].pos, targetObj.pos);
						dist = dist + Common.Rnd(3, this);
						if (dist < targetDist){
							targetDist = dist;
							target = objPet[i];
						}
					}
				}
				if (target != null){
					target.targetObj = targetObj;
					target.setState(BOSSKOJORIUSPART + AI_ATTACK0);
				}
			}
			
			vel.y = vel.x = 0;
			if (pos.x < targetPos.x - walkSpeed){
				vel.x = walkSpeed;
			}
			if (pos.x > targetPos.x + walkSpeed){
				vel.x = -walkSpeed;
			}
			
			if (pos.y < targetPos.y - walkSpeed){
				vel.y = walkSpeed;
			}
			if (pos.y > targetPos.y + walkSpeed){
				vel.y = -walkSpeed;
			}
			
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			
			targetPos = targetPos + MapManager.scrollVel;
			if (stateFrame%30 == 0 && PhotonNetwork.player.isMasterClient){
				sendPos();
			}
			// At 300 the master restarts the state and broadcasts it. Because of the modulo,
			// firing resumes from cycle frame 80 of the new cycle.
			if (stateFrame == 300 && PhotonNetwork.player.isMasterClient){
				setState(state);
				sendAction();
			}
		}
		
		// A resting part is pinned at its parent's position plus spawnPos, which serves here as a
		// local offset. Its scale runs from 0.5 at zero hp to 1.2 at full hp.
		if (state == BOSSKOJORIUSPART){
			base.transform.position = pos = objParent.pos + spawnPos;
			float hpNow = hp/maxHP;
			float scaleAmt = 0.5f + hpNow * 0.7f;
			base.transform.localScale = new Vector3(scaleAmt, scaleAmt, scaleAmt);
		}
		
		// Part attack: it heads at the target, or in a random direction when there is none, with
		// ±0.5 rad of spread snapped to 22.5 degrees, at 0.45 + 0.25*difficulty. It flies at full
		// speed until frame 120 and is damped by 0.93 per frame from 120 to 150.
		if (state == BOSSKOJORIUSPART + AI_ATTACK0){
			if (stateFrame == 1){
				angle = Common.Rnd(6);
				if (targetObj){
					angle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				}
				angle = angle + (-0.5f + Common.Rnd(1, this));
				float angleDelta = 22.5f*Mathf.Deg2Rad;
				angle = Mathf.RoundToInt(angle / angleDelta)*angleDelta;
				walkSpeed = 0.45f + GameUI.difficulty*0.25f;
				velDamp.y = velDamp.x = 1.0f;
			}
			base.transform.LookAt(pos + Vector3.Normalize(vel) + Vector3.back * 0.5f);
			if (stateFrame < 150){
				vel.x = Mathf.Sin(angle)*walkSpeed;
				vel.y = Mathf.Cos(angle)*walkSpeed;
			}
			float hpNow = hp/maxHP;
			float scaleAmt = 0.5f + hpNow * 0.7f;
			base.transform.localScale = new Vector3(scaleAmt, scaleAmt, scaleAmt);
			if (stateFrame > 120){
				velDamp.y = velDamp.x = 0.93f;
			}
			// After frame 150 it steps back toward its home offset on each axis and returns to its
			// default state once within 0.5 units.
			if (stateFrame > 150){
				velDamp.y = velDamp.x = 1.0f;
				vel = Vector3.zero;
				targetPos = objParent.pos + spawnPos;
				vel.y = vel.x = 0;
				pos.z = MapManager.targetCamPos.z;
				
				if (pos.x < targetPos.x - walkSpeed){
					vel.x = walkSpeed;
				}
				if (pos.x > targetPos.x + walkSpeed){
					vel.x = -walkSpeed;
				}
				
				if (pos.y < targetPos.y - walkSpeed){
					vel.y = walkSpeed;
				}
				if (pos.y > targetPos.y + walkSpeed){
					vel.y = -walkSpeed;
				}
				if (Common.getDist3(targetPos, pos) < 0.5f){
					setState(defaultState);
				}
			}
			pos = pos + vel + MapManager.scrollVel;
			vel.x = vel.x * velDamp.x;
			vel.y = vel.y * velDamp.y;
			// Leaving the view on any side clamps the part to the edge and sets stateFrame to 150,
			// the start of the return phase, which cuts the dash short.
			if (pos.y > MapManager.targetCamPos.y + MapManager.camRangeY + 1){
				pos.y = MapManager.targetCamPos.y + MapManager.camRangeY;
				stateFrame = 150;
			}
			if (pos.y < MapManager.targetCamPos.y - MapManager.camRangeY - 1){
				pos.y = MapManager.targetCamPos.y - MapManager.camRangeY;
				stateFrame = 150;
			}
			if (pos.x < MapManager.targetCamPos.x - MapManager.camRangeX - 1){
				pos.x = MapManager.targetCamPos.x - MapManager.camRangeX;
				stateFrame = 150;
			}
			if (pos.x > MapManager.targetCamPos.x + MapManager.camRangeX + 1){
				pos.x = MapManager.targetCamPos.x + MapManager.camRangeX;
				stateFrame = 150;
			}
			
			base.transform.position = pos;
			
		}
		
		// Brain: a sync is sent every 200 frames. Every 100 frames it picks a point -5 to +23 in x
		// and -8 to +18 in y from centre, or 20 left of centre on a 33% draw when it is right of
		// centre.
		if (state == ENEMYBRAIN){
			if (stateFrame%200 == 0 && PhotonNetwork.player.isMasterClient){
				sendAction();
			}
			if (stateFrame%100 == 1){
				targetPos.z = MapManager.targetCamPos.z + 4;
				targetPos.x = MapManager.targetCamPos.x - 5 + Common.Rnd(28, this);
				targetPos.y = MapManager.targetCamPos.y - 8 + Common.Rnd(26, this);
				if (pos.x > MapManager.targetCamPos.x && Common.Rnd(100, this) < 33){
					targetPos.x = MapManager.targetCamPos.x - 20;
				}
				// The target is then set exactly 15 units from the current position in that
				// direction, but no lower than 10 below centre. Acceleration is 0.025 with damping
				// of 0.9, so its top speed is about 0.25 per frame.
				targetPos = pos + Vector3.Normalize(targetPos - pos) * 15;
				if (targetPos.y < MapManager.targetCamPos.y - 10){
					targetPos.y = MapManager.targetCamPos.y - 10;
				}
			}
			
			if (pos.x + 3 < targetPos.x){
				vel.x += 0.025f;
			}
			if (pos.x - 3 > targetPos.x){
				vel.x -= 0.025f;
			}
			if (pos.y + 3 < targetPos.y){
				vel.y += 0.025f;
			}
			if (pos.y - 3 > targetPos.y){
				vel.y -= 0.025f;
			}
			
			pos.z = MapManager.targetCamPos.z;
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			vel = vel * 0.9f;
			
			if (isAIShoot(70, 200, GameUI.aiShootPercent)){
				float angleDelta = 22.5f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				
				GameObj weapon = MapManager.spawnWeapon(this, pos, Weapon.terrivoreBall);
				weapon.transform.eulerAngles = new Vector3(-90 + (shootAngle*180/3.1415926f), 90, 0);
			}
			
			// Two arms, each a chain of nested "arm" transforms, sway with slow cosine and sine
			// terms and curl toward points offset 8-i along up (arm 0) or down (arm 1) from the
			// target.
			if (targetObj){
				Transform[] arms = new Transform[2];
				arms[0] = base.transform.Find("body/shoulder0");
				arms[1] = base.transform.Find("body/shoulder1");
				arms[0].LookAt(arms[0].position + base.transform.up + base.transform.forward * Mathf.Cos(stateFrame*0.01f)*1.3f, arms[0].up);
				arms[1].LookAt(arms[1].position - base.transform.up + base.transform.forward * Mathf.Sin(stateFrame*0.01f)*1.3f, arms[1].up);
				
				Vector3 vec = Vector3.Normalize(targetObj.pos - base.transform.position);
				// With i outer and j inner, both arms advance one link per i in step. The shot
				// check runs at each link, so a burst can leave from several links in the same
				// frame.
				for (int i = 0; i < 6; i++){
					for (int j = 0; j < 2; j++){	
						Vector3 gotoVec = targetObj.pos;
						gotoVec.z = arms[j].position.z;
						if (j == 0){
							gotoVec = gotoVec + base.transform.up * (8-i);
						}
						if (j == 1){
							gotoVec = gotoVec + base.transform.up * -(8-i);
						}
						vec = Vector3.Normalize(gotoVec - arms[j].position);
						arms[j].LookAt(arms[j].position + Vector3.Lerp(arms[j].forward, vec, 0.001f + i*0.002f), arms[j].up);
						arms[j] = arms[j].Find("arm");
						if (i%1 == 0 && isAIShoot(150, 200, GameUI.aiShootPercent)){
							GameObj missileShoot = MapManager.spawnWeapon(this, arms[j].position + arms[j].forward * 2, Weapon.terrivoreBall);
							missileShoot.transform.eulerAngles = new Vector3(arms[j].eulerAngles.x, arms[j].eulerAngles.y, 0);
						}
					}
				}
			}
			
			if (pos.x < MapManager.targetCamPos.x - 80f){
				MapManager.removeObject(this);
			}
		}
		
		// Crushinator intro: the walk clip starts on frame 1 and is stopped on frame 2, which
		// freezes it in the walk pose. At 180 it plays its intro sound and enters the default
		// state.
		if (state == BOSSCRUSHINATOR + AI_INTRO){
			if (stateFrame == 1){
				doAnim("bosscrushinatorwalk");
			}
			if (stateFrame == 2){
				GetComponent<Animation>().Stop();
			}
			if (stateFrame >= 180){
				Common.PlayForcedSound(name + "intro");
				setState(defaultState);
			}
		}
		
		if (state == BOSSCRUSHINATOR){
			if (stateFrame == 1){
				// The body's facing in degrees is stored on frame 1 as the reference for clamping
				// the head's aim.
				startAngle = Mathf.Atan2(base.transform.forward.x, base.transform.forward.y);
				startEulerZ = startAngle * 180/3.1415926f;
			}
			Transform neckModel = base.transform.Find("body/neck");
			Transform headModel = base.transform.Find("body/neck/head");
			Transform shiftModel = base.transform.Find("body/mid/top");
			Transform shiftModel2 = base.transform.Find("body/mid");
			Transform turretModel = base.transform.Find("body/mid/top/turret1");
			Transform beamModel = base.transform.Find("body/neck/head/beam");
			Transform w = base.transform.Find("body/neck/head/beam/sprite");
			
			Transform v = base.transform.Find("body/neck/head/ball");
			
			// Each part runs on its own cycle: walking and the mid section on 700, the head tilt
			// on 500, the top section on 800, the beam on 450, and the missiles on a cycle that
			// shortens with difficulty.
			int walkFrame = stateFrame%700;
			int headAnim = stateFrame%500;
			int shiftFrame = stateFrame%700;
			int shiftFrame2 = stateFrame%800;
			int beamFrame = stateFrame%450;
			// The missile cycle is 250 - round(120*difficulty), so difficulty 1 gives 130 frames.
			int turretFrame = stateFrame%(Mathf.RoundToInt(250-GameUI.difficulty*120));
			if (walkFrame == 1 || walkFrame == 141){
				GetComponent<Animation>().Stop();
				doAnim("bosscrushinatorwalk", 1);
			}
			if (walkFrame == 351 || walkFrame == 491){
				GetComponent<Animation>().Stop();
				doAnim("bosscrushinatorwalkb", 1);
			}
			
			vel = Vector3.zero;
			// It walks left on frames 2 to 27 of each 35-frame step during 0 to 279, and right
			// over the same steps during 350 to 629. That makes 8 steps each way, so walking
			// cancels out over a full cycle apart from its share of the scroll.
			if (walkFrame < 280 && walkFrame%35 < 28 && walkFrame%35 >= 2){
				vel = Vector3.left * walkSpeed;
			}
			if (walkFrame >= 350 && walkFrame < 630 && walkFrame%35 >= 2 && walkFrame%35 < 28){
				vel = Vector3.right * walkSpeed;
			}
			
			// The neck tilts downward for the first half of the head cycle and upward for the
			// second, blending 4% per frame. The head's world rotation is saved and restored so
			// that it does not follow the neck.
			if (headAnim < 250){
				
				Vector3 forward1 = neckModel.forward;
				Vector3 targetVec1 = base.transform.forward + base.transform.up * -0.5f;
				Vector3 lastForwardVec1 = Vector3.Lerp(forward1, targetVec1, 0.04f);
				Vector3 euler1 = headModel.transform.eulerAngles;
				neckModel.transform.LookAt(neckModel.transform.position + lastForwardVec1);
				headModel.transform.eulerAngles = euler1;
			}
			if (headAnim >= 250){
				
				Vector3 forward1 = neckModel.forward;
				Vector3 targetVec1 = base.transform.forward + base.transform.up * 0.5f;
				Vector3 lastForwardVec1 = Vector3.Lerp(forward1, targetVec1, 0.04f);
				Vector3 euler1 = headModel.transform.eulerAngles;
				neckModel.transform.LookAt(neckModel.transform.position + lastForwardVec1);
				headModel.transform.eulerAngles = euler1;
			}
			if (targetObj){
				float angleDelta = 45f * Mathf.Deg2Rad;
				// The head aim is sampled every 60 frames, snapped to 45 degrees and clamped to
				// ±45 of the body's starting facing.
				if (stateFrame%60 == 1){
					shootAngle = Mathf.Atan2(targetObj.pos.x - headModel.position.x, targetObj.pos.y - headModel.position.y);
					shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				}
				
				float eulerZ2 = shootAngle * 180/3.1415926f;
				
				float ang2 = Common.eulerDiff(startEulerZ, eulerZ2);
				if (ang2 < -45){
					eulerZ2 = startEulerZ - 45;
				}
				if (ang2 > 45){
					eulerZ2 = startEulerZ + 45;
				}
				shootAngle = eulerZ2/180*3.1415926f;
				
				Vector3 forward = headModel.forward;
				Vector3 targetVec = new Vector3(Mathf.Sin(shootAngle), Mathf.Cos(shootAngle), 0);
				Vector3 lastForwardVec = Vector3.Lerp(forward, targetVec, 0.01f);
				Vector3 euler = turretModel.eulerAngles;
				headModel.LookAt(headModel.position + lastForwardVec, Vector3.up);
				headModel.transform.eulerAngles = euler;
				
			}
			
			// Nothing below runs during the first 300 frames after spawnFrame, so there are no
			// missiles, beam or section shifts until then.
			if (Common.FrameCount() < spawnFrame + 300){
				return;
			}
			
			// After frame 120, all six missile spawners fire homing missiles at missile-cycle
			// frame 10, with launch sounds at 0, 10 and 20.
			if (stateFrame > 120){
				if (turretFrame == 10){
					for (int i = 1; i <= 6; i++){
						Transform shootModel = base.transform.Find("body/missilespawner" + i);
						GameObj missileShoot = MapManager.spawnWeapon(this, shootModel.position, Weapon.crushinatorHoming);
						missileShoot.transform.eulerAngles = shootModel.eulerAngles;
					}
				}
				if (turretFrame == 0 || turretFrame == 10 || turretFrame == 20){
					Common.PlaySound("rocketlauncher1"); 
				}
			}
			
			// Beam cycle: both parts are hidden at 1, the ball shows with a sound at 301, and the
			// beam appears at 361 and stays on until the cycle restarts.
			if (beamFrame == 1){
				beamModel.gameObject.SetActive(false);
				v.gameObject.SetActive(false);
			}
			if (beamFrame == 301){
				Common.PlayForcedSound(this.name + "laser");
				v.gameObject.SetActive(true);
			}
			
			if (beamFrame == 361){
				beamModel.gameObject.SetActive(true);
				
			}
			v.transform.eulerAngles = new Vector3(0, 0, stateFrame*20);
			if (stateFrame%20 < 5){
				w.transform.localScale = new Vector3(3, 2, 2);
			}else if (stateFrame%20 < 10){
				w.transform.localScale = new Vector3(-3, 2, 2);
			}else if (stateFrame%20 < 15){
				w.transform.localScale = new Vector3(-3, -2, 2);
			}else{
				w.transform.localScale = new Vector3(3, -2, 2);
			}
			
			
			
			// The mid section eases 10% per frame toward a height of 6 for cycle frames 0 to 199,
			// 9 for 200 to 449 and 4 after that. The top section sits at 3 until 600 of its
			// 800-frame cycle and then at 6.
			if (shiftFrame < 200){
				shiftModel2.transform.localPosition = Vector3.Lerp(shiftModel2.transform.localPosition, Vector3.up * 6, 0.1f);
			}else if (shiftFrame < 450){
				shiftModel2.transform.localPosition = Vector3.Lerp(shiftModel2.transform.localPosition, Vector3.up * 9, 0.1f);
			}else{
				shiftModel2.transform.localPosition = Vector3.Lerp(shiftModel2.transform.localPosition, Vector3.up * 4, 0.1f);
			}
			if (shiftFrame2 < 600){
				shiftModel.transform.localPosition = Vector3.Lerp(shiftModel.transform.localPosition, Vector3.up * 3, 0.1f);
			}else{
				shiftModel.transform.localPosition = Vector3.Lerp(shiftModel.transform.localPosition, Vector3.up * 6, 0.1f);
			}
			// The boss moves with only 80% of the scroll, so it slowly falls behind the camera.
			pos = pos + vel + MapManager.scrollVel * 0.8f;
			base.transform.position = pos;
			
			// Every 700 frames the master restarts the state and broadcasts it.
			if (stateFrame%700 == 0 && PhotonNetwork.player.isMasterClient){
				setState(state);
				sendAction();
			}
		}
		
		// Rings rotate 0.7 degrees per frame, type 1 one way and type 2 the other, and invFrame is
		// kept 100 frames ahead.
		if (state == ENEMYRING1 || state == ENEMYRING2){
			if (state == ENEMYRING1){
				euler.z = euler.z + 0.7f;
			}
			if (state == ENEMYRING2){
				euler.z = euler.z - 0.7f;
			}
			invFrame = Common.FrameCount() + 100;
			base.transform.eulerAngles = euler;
		}
		
		if (state == ENEMYCHOPPER){
			if (stateFrame == 1){
				vel = base.transform.forward * walkSpeed;
				shootFrame = Mathf.RoundToInt(GameUI.aiShootFrame + 
					Common.Rnd(GameUI.aiShootFrameRange, this));
			}
			
			// Chopper: at frame 29 of every 30 it heads at the target with a random offset, added
			// in the first half of each 180-frame cycle and subtracted in the second half. It then
			// faces left or right toward the target, tilted down and toward the camera.
			if (stateFrame%30 == 29 && targetObj){
				angle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				if (stateFrame%180 < 90){
					angle = angle + Common.Rnd(1);
				}else{
					angle = angle - Common.Rnd(1);
				}
				vel.x = Mathf.Sin(angle)*walkSpeed;
				vel.y = Mathf.Cos(angle)*walkSpeed;
				Vector3 aimVec = Vector3.right + vel + Vector3.down * 0.3f;
				if (targetObj.pos.x < pos.x){
					aimVec = Vector3.left + vel + Vector3.down * 0.3f;
				}
				
				
				base.transform.LookAt(pos + aimVec + Vector3.back * 0.5f, Vector3.up);
			}
			pos = pos + vel + MapManager.scrollVel;
			pos.z = MapManager.targetCamPos.z;
			base.transform.position = pos;
			if (isAIShoot(70, 200, GameUI.aiShootPercent*0.7f)){
				float angleDelta = 22.5f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				
				GameObj weapon = MapManager.spawnWeapon(this, pos, Weapon.weaponBullet);
				weapon.transform.eulerAngles = new Vector3(-90 + (shootAngle*180/3.1415926f), 90, 0);
			}
			// The removal delay here is measured from spawnFrame rather than stateFrame, so it
			// does not restart on a state change.
			if (Common.FrameCount() > spawnFrame + 180){
				if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 5 ||
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 5){
					
					MapManager.removeObject(this);
				}
			}
		}
		// Trailer: it uses the same scripted valList turns as the snake segments, but without the
		// scroll, so it moves in world space.
		if (state == ENEMYTRAILER){
			if (stateFrame == 1){
				shootFrame = Mathf.RoundToInt(GameUI.aiShootFrame + 
					Common.Rnd(GameUI.aiShootFrameRange, this));
			}
			
			if (stateFrame%25 == 1){
				int index = stateFrame/25;
				if (index < valList.Length){
					angle = angle + 0.01745329f*valList[index];
				}
			}
			
			Vector3 targetVec = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0);
			Vector3 forwardVec = base.transform.forward;
			Vector3 lastForwardVec = Vector3.Lerp(forwardVec, targetVec, 0.1f);
			base.transform.LookAt(pos + lastForwardVec);
			euler = base.transform.eulerAngles;
			euler.z = stateFrame*3;
			base.transform.eulerAngles = euler;
			vel = base.transform.forward * walkSpeed;
			pos = pos + vel;
			base.transform.position = pos;
			if (isAIShoot(90, 200, GameUI.aiShootPercent*0.7f)){
				
				float angleDelta = 22.5f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				
				obj = MapManager.spawnWeapon(this, pos, Weapon.weaponBullet);
				obj.transform.eulerAngles = new Vector3(-90 + (shootAngle*180/3.1415926f), 90, 0);
			}
			if (stateFrame > 180){
				if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 5 ||
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 5){
					
					MapManager.removeObject(this);
				}
			}
		}
		
		if (state == ENEMYTURRETRING){
			
			// The turret's up direction is stored as the reference facing, in radians and in
			// degrees.
			if (stateFrame == 1){
				startAngle = Mathf.Atan2(base.transform.up.x, base.transform.up.y);
				startEulerZ = startAngle * 180/3.1415926f;
				shootFrame = Mathf.RoundToInt(GameUI.aiShootFrame + 
					Common.Rnd(GameUI.aiShootFrameRange, this));
			}
			
			// The turret does nothing until the camera target is within 15 units left of it.
			if (MapManager.targetCamPos.x < pos.x - 15){
				return;
			}
			
			if (isAIShoot(120, 200, GameUI.aiShootPercent*0.7f)){
				Transform shootModel = base.transform.Find("body");
				
				GameObj weapon = MapManager.spawnWeapon(this, shootModel.position + base.transform.forward * 2, Weapon.weaponBullet);
				// Bullet speed scales with aiBulletSpeedRatio from 0.06 toward 0.12.
				weapon.walkSpeed = (0.06f + 0.06f*GameUI.aiBulletSpeedRatio);
			}
			
			// It is removed once the camera target has passed more than camRangeX+20 beyond it.
			if (MapManager.targetCamPos.x > pos.x + MapManager.camRangeX + 20){
				MapManager.removeObject(this);
				return;
			}
		}
		
		// Large behemoth turret: the aim is sampled every 50 frames, snapped to 45 degrees and
		// clamped to ±90 of the starting facing. The turret eases toward it 5% per frame.
		if (state == BOSSBEHEMOTHTURRETLARGE){
			Transform shootModel = base.transform.Find("turret");
			if (stateFrame == 1){
				startAngle = Mathf.Atan2(shootModel.forward.x, shootModel.forward.y);
				startEulerZ = startAngle * 180/3.1415926f;
				shootFrame = Mathf.RoundToInt(GameUI.aiShootFrame + 
					Common.Rnd(GameUI.aiShootFrameRange, this));
			}
			if (targetObj && stateFrame%50 == 1){
				float angleDelta = 45f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - shootModel.position.x, targetObj.pos.y - shootModel.position.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				
				float eulerZ = shootAngle * 180/3.1415926f;
				
				float ang = Common.eulerDiff(startEulerZ, eulerZ);
				if (ang < -90){
					eulerZ = startEulerZ - 90;
				}
				if (ang > 90){
					eulerZ = startEulerZ + 90;
				}
				shootAngle = eulerZ/180*3.1415926f;
			}
			Vector3 targetVec = new Vector3(Mathf.Sin(shootAngle), Mathf.Cos(shootAngle), 0);
			Vector3 forwardVec = shootModel.forward;
			Vector3 lastForwardVec = Vector3.Normalize(Vector3.Lerp(forwardVec, targetVec, 0.05f));
			shootModel.LookAt(shootModel.position + lastForwardVec + Vector3.back * 0.02f, Vector3.up);
			if (targetObj){
				// It fires twice per 180-frame cycle, at shootFrame and 40 frames later, 6 units
				// along the aim. The projectile's angle comes from the turret's actual forward
				// direction, not from the clamped target angle.
				if (stateFrame%180 == shootFrame || 
					stateFrame%180 == shootFrame + 40){
					obj = MapManager.spawnWeapon(this, shootModel.position + 
						targetVec * 6, Weapon.behemothBall2);
					angle = Mathf.Atan2(shootModel.forward.x, shootModel.forward.y);
					obj.transform.eulerAngles = new Vector3(-90 + (angle*180/3.1415926f), 90, 0);
				}
			}
		}
		
		if (state == BOSSBEHEMOTHTURRETSMALL){
			Transform shootModel = base.transform.Find("turret");
			if (stateFrame == 1){
				startAngle = Mathf.Atan2(shootModel.forward.x, shootModel.forward.y);
				startEulerZ = startAngle * 180/3.1415926f;
				shootFrame = Mathf.RoundToInt(GameUI.aiShootFrame + 
					Common.Rnd(GameUI.aiShootFrameRange, this));
			}
			// The %20 test always holds, so the aim is refreshed on every frame while a target
			// exists, and the turret eases toward it 10% per frame.
			if (targetObj && stateFrame%20 <= 20){
				float angleDelta = 45f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - shootModel.position.x, targetObj.pos.y - shootModel.position.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				
				float eulerZ = shootAngle * 180/3.1415926f;
				
				float ang = Common.eulerDiff(startEulerZ, eulerZ);
				if (ang < -90){
					eulerZ = startEulerZ - 90;
				}
				if (ang > 90){
					eulerZ = startEulerZ + 90;
				}
				shootAngle = eulerZ/180*3.1415926f;
				
				Vector3 targetVec = new Vector3(Mathf.Sin(shootAngle), Mathf.Cos(shootAngle), 0);
				Vector3 forwardVec = shootModel.forward;
				Vector3 lastForwardVec = Vector3.Lerp(forwardVec, targetVec, 0.1f);
				shootModel.LookAt(shootModel.position + lastForwardVec, Vector3.up);
			}
			// It fires an enlarged insect bullet (scale 4) every 25 frames during the 101-frame
			// window from shootFrame in each 220-frame cycle.
			if (targetObj && stateFrame%220 >= shootFrame && 
				stateFrame%220 <= shootFrame + 100 && stateFrame%25 == 0){
				Vector3 targetVec = new Vector3(Mathf.Sin(shootAngle), Mathf.Cos(shootAngle), 0);
				obj = MapManager.spawnWeapon(this, shootModel.position +
					targetVec * 2, Weapon.insectBullet);
				obj.transform.eulerAngles = new Vector3(-90 + (shootAngle*180/3.1415926f), 90, 0);
				obj.transform.localScale = Vector3.one * 4;
			}
		}
		
		if (state == BOSSBEHEMOTHTURRETMISSILE){
			Transform shootModel = base.transform.Find("turret");
			if (stateFrame == 1){
				startAngle = Mathf.Atan2(shootModel.forward.x, shootModel.forward.y);
				startEulerZ = startAngle * 180/3.1415926f;
				shootFrame = Mathf.RoundToInt(GameUI.aiShootFrame + 
					Common.Rnd(GameUI.aiShootFrameRange, this));
			}
			if (targetObj && stateFrame%20 <= 20){
				float angleDelta = 45f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - shootModel.position.x, targetObj.pos.y - shootModel.position.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				float eulerZ = shootAngle * 180/3.1415926f;
				
				float ang = Common.eulerDiff(startEulerZ, eulerZ);
				if (ang < -90){
					eulerZ = startEulerZ - 90;
				}
				if (ang > 90){
					eulerZ = startEulerZ + 90;
				}
				shootAngle = eulerZ/180*3.1415926f;
				
				Vector3 targetVec = new Vector3(Mathf.Sin(shootAngle), Mathf.Cos(shootAngle), 0);
				Vector3 forwardVec = shootModel.forward;
				Vector3 lastForwardVec = Vector3.Lerp(forwardVec, targetVec, 0.1f);
				shootModel.LookAt(shootModel.position + lastForwardVec, Vector3.up);
			}
			if (targetObj){
				if (stateFrame%200 == shootFrame || 
					stateFrame%200 == shootFrame + 50){
					// It fires a fan of three balls at -0.7, 0 and +0.7 rad around the aim (about
					// 40 degrees apart), twice per 200-frame cycle, 50 frames apart.
					for (float n = -0.7f; n <= 0.7f; n += 0.7f){
						Vector3 targetVec = new Vector3(Mathf.Sin(shootAngle + n), Mathf.Cos(shootAngle + n), 0);
						obj = MapManager.spawnWeapon(this, shootModel.position +
							targetVec * 2, Weapon.behemothBall);
						obj.transform.eulerAngles = new Vector3(-90 + ((shootAngle+n)*180/3.1415926f), 90, 0);
					}
				}
				
			}
		}		
		
		// Laser turret: its aim is clamped to ±90 of the starting up direction. It fires lasers
		// every 7 frames during the 41-frame window from shootFrame in each 300-frame cycle.
		if (state == ENEMYTURRETLASER){
			
			if (stateFrame == 1){
				startAngle = Mathf.Atan2(base.transform.up.x, base.transform.up.y);
				startEulerZ = startAngle * 180/3.1415926f;
				shootFrame = Mathf.RoundToInt(GameUI.aiShootFrame + 
					Common.Rnd(GameUI.aiShootFrameRange, this));
			}
			float angleDelta = 45f * Mathf.Deg2Rad;
			if (targetObj && stateFrame%20 <= 20){
				shootAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				
				float eulerZ = shootAngle * 180/3.1415926f;
				
				float ang = Common.eulerDiff(startEulerZ, eulerZ);
				if (ang < -90){
					eulerZ = startEulerZ - 90;
				}
				if (ang > 90){
					eulerZ = startEulerZ + 90;
				}
				shootAngle = eulerZ/180*3.1415926f;
				Transform headModel = base.transform.Find("body");
				Vector3 targetVec = new Vector3(Mathf.Sin(shootAngle), Mathf.Cos(shootAngle), 0);
				Vector3 forwardVec = headModel.forward;
				Vector3 lastForwardVec = Vector3.Lerp(forwardVec, targetVec, 0.1f);
				headModel.LookAt(headModel.position + lastForwardVec, Vector3.up);
			}
			if (targetObj && stateFrame%300 >= shootFrame && 
				stateFrame%300 <= shootFrame + 40 && stateFrame%7 == 0){
				
				Transform shootModel = base.transform.Find("body");
				Vector3 vec = new Vector3(Mathf.Sin(shootAngle), Mathf.Cos(shootAngle), 0);
				obj = MapManager.spawnWeapon(this, shootModel.position + vec * 2, Weapon.weaponLaser);
				obj.transform.eulerAngles = new Vector3(-90 + (shootAngle*180/3.1415926f), 90, 0);
				Common.PlaySound("lasershot");
			}
			
			if (stateFrame > 180){
				if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 5 ||
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 5){
					
					MapManager.removeObject(this);
				}
			}
		}
		
		// Tower: it aims only at targets within 30 units, snapping to 22.5 degrees. Its shootFrame
		// is aiShootFrame with no random part.
		if (state == ENEMYTURRETTOWER){
			
			if (stateFrame == 1){
				startAngle = Mathf.Atan2(base.transform.forward.x, base.transform.forward.y);
				startEulerZ = startAngle * 180/3.1415926f;
				shootFrame = Mathf.RoundToInt(GameUI.aiShootFrame);
			}
			float angleDelta = 45f * Mathf.Deg2Rad;
			if (targetObj && stateFrame%20 <= 20 && Common.getDist3(targetObj.pos, pos) < 30){
				angleDelta = 22.5f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				
				float eulerZ = shootAngle * 180/3.1415926f;
				
				float ang = Common.eulerDiff(startEulerZ, eulerZ);
				if (ang < -90){
					eulerZ = startEulerZ - 90;
				}
				if (ang > 90){
					eulerZ = startEulerZ + 90;
				}
				shootAngle = eulerZ/180*3.1415926f;
				Transform headModel = base.transform;
				Vector3 targetVec = new Vector3(Mathf.Sin(shootAngle), Mathf.Cos(shootAngle), 0);
				Vector3 forwardVec = headModel.forward;
				Vector3 lastForwardVec = Vector3.Lerp(forwardVec, targetVec, 0.1f);
				headModel.LookAt(headModel.position + lastForwardVec, Vector3.up);
			}
			// The shot cycle is 100 - round(50*difficulty), so difficulty 1 gives 50. A shot
			// happens only when stateFrame%cycle equals shootFrame, so shootFrame must be below
			// the cycle length for the tower to fire at all.
			int shootRange = 100 - Mathf.RoundToInt(GameUI.difficulty*50);
			if (targetObj && stateFrame%shootRange == shootFrame){
				Transform shootModel = base.transform;
				Vector3 vec = new Vector3(Mathf.Sin(shootAngle), Mathf.Cos(shootAngle), 0);
				obj = MapManager.spawnWeapon(this, shootModel.position + vec * 2, Weapon.weaponLaserGreen);
				obj.transform.eulerAngles = new Vector3(-90 + (shootAngle*180/3.1415926f), 90, 0);
			}
			
			if (stateFrame > 180){
				if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + removeRangeX ||
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 30){
					
					MapManager.removeObject(this);
				}
			}
		}
		
		// Crushinator turret: aiming works like the tower's, but firing waits until frame 480.
		// Bursts then come every 7 frames in a 41-frame window of a 300 - round(150*difficulty)
		// frame cycle.
		if (state == TURRETCRUSHINATOR){
			
			if (stateFrame == 1){
				startAngle = Mathf.Atan2(base.transform.forward.x, base.transform.forward.y);
				startEulerZ = startAngle * 180/3.1415926f;
				shootFrame = Mathf.RoundToInt(GameUI.aiShootFrame + 
					Common.Rnd(GameUI.aiShootFrameRange, this));
			}
			float angleDelta = 45f * Mathf.Deg2Rad;
			if (targetObj && stateFrame%20 <= 20){
				angleDelta = 22.5f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				float eulerZ = shootAngle * 180/3.1415926f;
				
				float ang = Common.eulerDiff(startEulerZ, eulerZ);
				if (ang < -90){
					eulerZ = startEulerZ - 90;
				}
				if (ang > 90){
					eulerZ = startEulerZ + 90;
				}
				shootAngle = eulerZ/180*3.1415926f;
				Transform headModel = base.transform;
				Vector3 targetVec = new Vector3(Mathf.Sin(shootAngle), Mathf.Cos(shootAngle), 0);
				Vector3 forwardVec = headModel.forward;
				Vector3 lastForwardVec = Vector3.Lerp(forwardVec, targetVec, 0.1f);
				headModel.LookAt(headModel.position + lastForwardVec, base.transform.up);
			}
			
			int shootRange = 300 - Mathf.RoundToInt(GameUI.difficulty*150);
			if (stateFrame > 480 && targetObj && stateFrame%shootRange >= shootFrame && 
				stateFrame%shootRange <= shootFrame + 40 && stateFrame%7 == 0){
				
				Transform shootModel = base.transform;
				Vector3 vec = new Vector3(Mathf.Sin(shootAngle), Mathf.Cos(shootAngle), 0);
				obj = MapManager.spawnWeapon(this, shootModel.position + vec * 3, Weapon.weaponLaser);
				obj.transform.eulerAngles = new Vector3(-90 + (shootAngle*180/3.1415926f), 90, 0);
				Common.PlaySound("lasershot");
			}
		}
		
		
		// Bullet turret: the body aims within ±90 of its starting up direction at 45-degree steps,
		// and it fires single snapped bullets whenever isAIShoot allows.
		if (state == ENEMYTURRETBULLET){
			
			if (stateFrame == 1){
				startAngle = Mathf.Atan2(base.transform.up.x, base.transform.up.y);
				startEulerZ = startAngle * 180/3.1415926f;
				shootFrame = Mathf.RoundToInt(GameUI.aiShootFrame + 
					Common.Rnd(GameUI.aiShootFrameRange, this));
			}
			
			if (targetObj && stateFrame%20 <= 20){
				float angleDelta = 45f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				
				float eulerZ = shootAngle * 180/3.1415926f;
				
				float ang = Common.eulerDiff(startEulerZ, eulerZ);
				if (ang < -90){
					eulerZ = startEulerZ - 90;
				}
				if (ang > 90){
					eulerZ = startEulerZ + 90;
				}
				shootAngle = eulerZ/180*3.1415926f;
				
				Transform headModel = base.transform.Find("body");
				Vector3 targetVec = new Vector3(Mathf.Sin(shootAngle), Mathf.Cos(shootAngle), 0);
				Vector3 forwardVec = headModel.forward;
				Vector3 lastForwardVec = Vector3.Lerp(forwardVec, targetVec, 0.1f);
				headModel.LookAt(headModel.position + lastForwardVec, base.transform.up);
			}
			if (isAIShoot(100, 200, GameUI.aiShootPercent)){
				Transform shootModel = base.transform.Find("body");
				Vector3 vec = new Vector3(Mathf.Sin(shootAngle), Mathf.Cos(shootAngle), 0);
				GameObj weapon = MapManager.spawnWeapon(this, shootModel.position + vec, Weapon.weaponBullet);
				weapon.transform.eulerAngles = new Vector3(-90 + (shootAngle*180/3.1415926f), 90, 0);
			}
			
			if (stateFrame > 180){
				if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 5 ||
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 5){
					
					MapManager.removeObject(this);
				}
			}
		}
		
		
		// Three-way turret: each shot is a spread of three bullets at -0.6, 0 and +0.6 rad around
		// the aim.
		if (state == ENEMYTURRET3WAY){
			
			if (stateFrame == 1){
				startAngle = Mathf.Atan2(base.transform.up.x, base.transform.up.y);
				startEulerZ = startAngle * 180/3.1415926f;
				shootFrame = Mathf.RoundToInt(GameUI.aiShootFrame + 
					Common.Rnd(GameUI.aiShootFrameRange, this));
			}
			float angleDelta = 45f * Mathf.Deg2Rad;
			if (targetObj && stateFrame%20 <= 20){
				angleDelta = 22.5f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				
				float eulerZ = shootAngle * 180/3.1415926f;
				
				float ang = Common.eulerDiff(startEulerZ, eulerZ);
				if (ang < -90){
					eulerZ = startEulerZ - 90;
				}
				if (ang > 90){
					eulerZ = startEulerZ + 90;
				}
				shootAngle = eulerZ/180*3.1415926f;
				Transform headModel = base.transform.Find("body");
				Vector3 targetVec = new Vector3(Mathf.Sin(shootAngle), Mathf.Cos(shootAngle), 0);
				Vector3 forwardVec = headModel.forward;
				Vector3 lastForwardVec = Vector3.Lerp(forwardVec, targetVec, 0.1f);
				headModel.LookAt(headModel.position + lastForwardVec, base.transform.up);
			}
			if (isAIShoot(80, 200, GameUI.aiShootPercent)){
				Transform shootModel = base.transform.Find("body");
				
				Vector3 vec = new Vector3(Mathf.Sin(shootAngle), Mathf.Cos(shootAngle), 0);
				for (float i = -1; i <= 1; i++){
					GameObj weapon = MapManager.spawnWeapon(this, shootModel.position + vec, Weapon.weaponBullet);
					weapon.transform.eulerAngles = new Vector3(-90 + ((i*0.6f+shootAngle)*180/3.1415926f), 90, 0);
				}
			}
			
			if (stateFrame > 180){
				if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + removeRangeX ||
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 5){
					
					MapManager.removeObject(this);
				}
			}
		}

		
		// Trooper: on the ground it walks forward and plays its walk clip. In the air the clip is
		// paused and vel gains 0.02 downward per frame.
		if (state == ENEMYTROOPER){
			if (stateFrame == 1){
				shootFrame = Mathf.RoundToInt(GameUI.aiShootFrame + 
					Common.Rnd(GameUI.aiShootFrameRange, this));
			}
			if (isGrounded()){
				vel = base.transform.forward * walkSpeed;
				
				doAnim("enemytrooperwalk", 1);
				pos = pos + vel;
			}else{
				setAnimSpeed("enemytrooperwalk", 0);
				
				vel = vel + Vector3.down * 0.02f;
				pos = pos + vel;
			}
			
			// On frames 0 to 10 of each 20, the x scale is mirrored to face the target and the
			// body child turns 30% toward it.
			if (targetObj && stateFrame%20 <= 10){
				Vector3 scale = base.transform.localScale;
				if (targetObj.pos.x > pos.x){
					scale.x = Common.Abs(scale.x);
				}else{
					scale.x = -Common.Abs(scale.x);
				}
				base.transform.localScale = scale;
				Vector3 forwardVec = base.transform.forward;
				Vector3 targetVec = targetObj.pos - pos;
				Vector3 lastForwardVec = Vector3.Lerp(forwardVec, targetVec, 0.3f);
				base.transform.Find("body").LookAt(pos + lastForwardVec);
			}
			
			base.transform.position = pos;
			// vel decays by 0.93 after the move, which softens the fall and landing.
			vel = vel * 0.93f;
			
			if (isAIShoot(100, 200, GameUI.aiShootPercent)){
				float angleDelta = 22.5f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				
				GameObj weapon = MapManager.spawnWeapon(this, pos, Weapon.weaponBullet);
				weapon.transform.eulerAngles = new Vector3(-90 + (shootAngle*180/3.1415926f), 90, 0);
			}
			
			if (stateFrame > 180){
				if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 5 ||
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 5){
					
					MapManager.removeObject(this);
				}
			}
		}
		
		// Tank: on the ground it backs up during the first half of each 300-frame cycle and drives
		// forward during the second half. Its wheels turn 60 degrees per unit of x moved.
		if (state == ENEMYTANK1){
			if (stateFrame == 1){
				shootFrame = Mathf.RoundToInt(GameUI.aiShootFrame + 
					Common.Rnd(GameUI.aiShootFrameRange, this));
			}
			if (isGrounded()){
				vel = base.transform.forward * walkSpeed;
				if (stateFrame%300 < 150){
					vel = base.transform.forward * -walkSpeed;
				}
				pos = pos + vel;
			}else{
				vel = vel + Vector3.down * 0.02f;
				pos = pos + vel;
			}
			for (int i = 0; i < 2; i++){
				base.transform.Find("tankwheel" + i).localEulerAngles = 
					new Vector3(pos.x*60, 180, 0);
			}
			
			// Every half of each 20-frame cycle, the tank mirrors its x scale to face the target
			// and turns its turret 20% toward it. The turret then fires homing shots.
			if (targetObj && stateFrame%20 <= 10){
				Vector3 scale = base.transform.localScale;
				if (targetObj.pos.x > pos.x){
					scale.x = Common.Abs(scale.x);
				}else{
					scale.x = -Common.Abs(scale.x);
				}
				base.transform.localScale = scale;
				Vector3 forwardVec = base.transform.forward;
				Vector3 targetVec = targetObj.pos - pos;
				Vector3 lastForwardVec = Vector3.Lerp(forwardVec, targetVec, 0.2f);
				base.transform.Find("turret").LookAt(pos + lastForwardVec);
			}
			
			base.transform.position = pos;
			vel = vel * 0.93f;
			
			if (isAIShoot(100, 200, GameUI.aiShootPercent)){
				float angleDelta = 22.5f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				
				GameObj weapon = MapManager.spawnWeapon(this, pos, Weapon.crushinatorHoming);
				weapon.transform.eulerAngles = new Vector3(-90 + (shootAngle*180/3.1415926f), 90, 0);
			}
			
			if (stateFrame > 180){
				if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 5 ||
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 5){
					
					MapManager.removeObject(this);
				}
			}
		}
		
		
		// Plane type 1: it starts along its forward direction. It turns toward the target with a
		// 0.04 step during frames 51 to 109.
		if (state == ENEMYPLANE1){
			if (stateFrame == 1){
				vel = base.transform.forward * walkSpeed;
				shootFrame = 8 + Mathf.RoundToInt(GameUI.aiShootFrame + 
					Common.Rnd(GameUI.aiShootFrameRange, this));
			}
			
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			
			if (stateFrame > 50 && stateFrame < 110 && targetObj){
				targetAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				
				angle = Common.turnTo(angle, targetAngle, 0.04f);
				
				Vector3 targetVec = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0);
				base.transform.LookAt(pos + targetVec);
				
			}
			
			// It slows by 0.984 per frame over frames 41 to 79 and speeds up by 1.02 per frame
			// over 81 to 119. That is 0.984^39 ≈ 0.53 and then 1.02^39 ≈ 2.16, so it ends about
			// 15% faster than it started.
			if (stateFrame > 40 && stateFrame < 80){
				walkSpeed *= 0.984f;
			}
			if (stateFrame > 80 && stateFrame < 120){
				walkSpeed *= 1.02f;
			}
			vel = base.transform.forward * walkSpeed;
			
			// During frames 21 to 59, while moving mostly horizontally, vel gets a 0.1 vertical
			// nudge toward the target's height. The nudged vel is used in the next frame's move
			// before vel is rebuilt from forward.
			if (stateFrame > 20 && stateFrame < 60 && Mathf.Abs(vel.x) > Mathf.Abs(vel.y) && targetObj){
				if (pos.y < targetObj.pos.y){
					vel.y += 0.1f;
				}
				if (pos.y > targetObj.pos.y){
					vel.y -= 0.1f;
				}
			}
			if (isAIShoot(120, 200, GameUI.aiShootPercent)){
				float angleDelta = 22.5f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				
				GameObj weapon = MapManager.spawnWeapon(this, pos, Weapon.weaponBullet);
				weapon.transform.eulerAngles = new Vector3(-90 + (shootAngle*180/3.1415926f), 90, 0);
			}
			
			if (stateFrame > 180){
				if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 5 ||
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 5){
					
					MapManager.removeObject(this);
				}
			}
		}
		
		
		// Plane type 2: it flies straight in the camera plane. During frames 31 to 54 it steers
		// vertically toward the target by 0.02 per frame, and vel.y is damped by 0.97 each frame.
		if (state == ENEMYPLANE2){
			
			
			
			if (stateFrame == 1){
				vel = base.transform.forward * walkSpeed;
				shootFrame = Mathf.RoundToInt(GameUI.aiShootFrame + 
					Common.Rnd(GameUI.aiShootFrameRange, this));
			}
			
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			pos.z = MapManager.targetCamPos.z;
			base.transform.position = pos;
			
			if (stateFrame > 30 && stateFrame < 55 && targetObj){
				if (pos.y < targetObj.pos.y){
					vel.y += 0.02f;
				}
				if (pos.y > targetObj.pos.y){
					vel.y -= 0.02f;
				}
			}
			vel.y = vel.y * 0.97f;
			if (isAIShoot(120, 200, GameUI.aiShootPercent)){
				float angleDelta = 22.5f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				
				GameObj weapon = MapManager.spawnWeapon(this, pos, Weapon.weaponBullet);
				weapon.transform.eulerAngles = new Vector3(-90 + (shootAngle*180/3.1415926f), 90, 0);
			}
			
			if (stateFrame > 180){
				if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 5 ||
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 5){
					
					MapManager.removeObject(this);
				}
			}
		}
		
		// Idle: the walk clip is set at speed 0. Every 10 frames the rigidbody is stopped, and the
		// enemy wakes into its default state once the target is within wakeRange and visible.
		if (state == AI_IDLE){
			if (stateFrame == 1){
				doAnim(walkAnim, 0);
			}
			if (stateFrame % 10 == 1){
				GetComponent<Rigidbody>().velocity = Vector3.zero;
				if (targetObj && Common.getDist3(targetObj.pos, pos) < wakeRange && 
					canSeeChar(targetObj.pos)){
					
					setState(defaultState);
				}
				
			}
			
		}
		
		// Rocks cover every state value from ENEMYROCK1 to ENEMYROCK3 inclusive. Rock 2 and above
		// are scaled up by a random factor of 1 to 1.6 on frame 1, then launched like the
		// boulders.
		if (state >= ENEMYROCK1 && state <= ENEMYROCK3){
			
			if (stateFrame == 1){
				if (state >= ENEMYROCK2){
					base.transform.localScale *= 1 + Common.Rnd(0.6f, this);
				}
				GetComponent<Rigidbody>().isKinematic = false;
				angle = Mathf.Atan2(MapManager.targetCamPos.x - pos.x, MapManager.targetCamPos.y - pos.y);
				angle += -1f + Common.Rnd(2f, this);
				vel.x = MapManager.scrollVel.x + Mathf.Sin(angle)*walkSpeed;
				vel.y = MapManager.scrollVel.y + Mathf.Cos(angle)*walkSpeed;
			}
			// Rock 3 keeps accelerating left by 0.01 per frame until vel.x reaches -0.6.
			if (state == ENEMYROCK3 && vel.x > -0.6f){
				vel.x += -0.01f;
			}
			pos.z = MapManager.targetCamPos.z;
			
			base.transform.eulerAngles = new Vector3(pos.y*30, 0, pos.x*30);
			// Vertical speed is turned back from 2 units inside the top and bottom of the camera
			// range.
			if (pos.y > MapManager.targetCamPos.y + MapManager.camRangeY - 2){
				vel.y = Mathf.Abs(vel.y) * -1.0f;
			}
			if (pos.y < MapManager.targetCamPos.y - MapManager.camRangeY + 2){
				vel.y = Mathf.Abs(vel.y);
			}
			// Compared with oldPos, an axis that advanced less than 70% of its velocity is taken
			// as blocked, and that axis reverses.
			if (Mathf.Abs(pos.x - oldPos.x) < Mathf.Abs(vel.x*0.7f)){
				vel.x = vel.x * -1;
			}
			if (Mathf.Abs(pos.y - oldPos.y) < Mathf.Abs(vel.y*0.7f)){
				vel.y = vel.y * -1;
			}
			
			
			
			GetComponent<Rigidbody>().MovePosition(pos + vel);
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			if (pos.x < MapManager.targetCamPos.x - MapManager.camRangeX + 10){
				MapManager.removeObject(this);
			}
		}
		// Large rock death: three pieces from slot 0 at radius 2 (0, 2 and 4 rad) and four from
		// slot 1 at 3.5, 4.0, 4.5 and 5.0 rad, then S_DIE and a broadcast.
		if (state == ENEMYROCK1 + AI_DIE){
			
			for (float i = 0; i < 3; i++){
				GameObj bFoe = doSpawn(0);
				float n = i*2;
				bFoe.pos.x += Mathf.Sin(n)*2;
				bFoe.pos.y += Mathf.Cos(n)*2;
				bFoe.transform.position = bFoe.pos;
				bFoe.rndID = Common.Rnd(100, this);
			}
			for (int i = 0; i < 4; i++){
				float m = 3.5f + i*0.5f;
				GameObj bFoe = doSpawn(1);
				bFoe.pos.x += Mathf.Sin(m)*2;
				bFoe.pos.y += Mathf.Cos(m)*2;
				bFoe.transform.position = bFoe.pos;
				bFoe.rndID = Common.Rnd(100, this);
			}
			
			setState(GameObj.S_DIE);
			sendAction();
		}
		
		// Medium rock death: four pieces from slot 0 on the 3.5 to 5.0 rad arc.
		if (state == ENEMYROCK2 + AI_DIE){
			for (float i = 0; i < 4; i++){
				float m = 3.5f + i*0.5f;
				GameObj bFoe = doSpawn(0);
				bFoe.pos.x += Mathf.Sin(m)*2;
				bFoe.pos.y += Mathf.Cos(m)*2;
				bFoe.transform.position = bFoe.pos;
				bFoe.rndID = Common.Rnd(100, this);
			}
			
			setState(GameObj.S_DIE);
			sendAction();
		}
		
		// Miner robot: a velocity it already has on entry is kept, and only a zero velocity is
		// replaced with forward motion.
		if (state == ENEMYMINERROBOT1){
			
			if (stateFrame == 1){
				if (vel.x == 0 && vel.y == 0){
					vel = base.transform.forward * walkSpeed;
				}
				shootFrame = Mathf.RoundToInt(GameUI.aiShootFrame + 
					Common.Rnd(GameUI.aiShootFrameRange, this));
			}
			
			// Every 20 frames it heads at the target with a random offset whose sign alternates
			// each 90 frames, and it faces sideways toward the target.
			if (stateFrame%20 == 1 && targetObj){
				angle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				
				if (stateFrame%180 < 90){
					angle = angle + Common.Rnd(1);
				}else{
					angle = angle - Common.Rnd(1);
				}
				vel.x = Mathf.Sin(angle)*walkSpeed;
				vel.y = Mathf.Cos(angle)*walkSpeed;
				
				Vector3 aimVec = Vector3.right + vel + Vector3.down * 0.3f;
				if (targetObj.pos.x < pos.x){
					aimVec = Vector3.left + vel + Vector3.down * 0.3f;
				}
				
				base.transform.LookAt(pos + aimVec + Vector3.back * 0.5f, 
					Vector3.up);
			}
			pos.z = MapManager.targetCamPos.z;
			pos = pos + vel + MapManager.scrollVel;
			base.transform.position = pos;
			if (isAIShoot(80, 180, GameUI.aiShootPercent)){
				float angleDelta = 22.5f * Mathf.Deg2Rad;
				shootAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.y - pos.y);
				shootAngle = Mathf.RoundToInt(shootAngle / angleDelta ) * angleDelta;
				
				GameObj weapon = MapManager.spawnWeapon(this, pos, Weapon.weaponBullet);
				weapon.transform.eulerAngles = new Vector3(-90 + (shootAngle*180/3.1415926f), 90, 0);
			}
			
			if (stateFrame > 180){
				if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 5 ||
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 5){
					
					MapManager.removeObject(this);
				}
			}
		}
		
		// Spawner 1: invFrame is renewed for its first 100 frames and its clip plays at frame 70.
		// From frame 111, every 15 frames while spawnID is under 4, a child appears 2 units up
		// with a yaw of -90 and an upward drift of 0.15.
		if (state == ENEMYSPAWNER1){
			if (stateFrame < 100){
				invFrame = Common.FrameCount() + 2;
			}
			if (stateFrame == 70){
				
				doAnim(name + "anim");
			}
			if (stateFrame > 110 && stateFrame%15 == 1 && spawnID < 4){
				obj = doSpawn(0);
				obj.transform.position = pos + base.transform.up * 2;
				obj.transform.eulerAngles = new Vector3(0, -90, 0);
				obj.vel = base.transform.up * 0.15f;
			}
		}
		
		// Miner ship: every 120 frames it picks a target 5 to 13 units right of centre. Its spawn
		// y is clamped to ±40% of camRangeY, and the target sits 2 to 4 units above that every 240
		// frames and 2 to 4 below it otherwise.
		if (state == ENEMYMINERSHIP1){
			if (stateFrame%120 == 1){
				targetPos.z = MapManager.targetCamPos.z;
				targetPos.x = MapManager.targetCamPos.x + 5 + Common.Rnd(8, this);
				if (spawnPos.y < MapManager.targetCamPos.y - MapManager.camRangeY*0.4f){
					spawnPos.y = MapManager.targetCamPos.y - MapManager.camRangeY*0.4f;
				}
				if (spawnPos.y > MapManager.targetCamPos.y + MapManager.camRangeY*0.4f){
					spawnPos.y = MapManager.targetCamPos.y + MapManager.camRangeY*0.4f;
				}
				if (stateFrame%240 == 1){
					targetPos.y = spawnPos.y + 2 + Common.Rnd(2, this);
				}else{
					targetPos.y = spawnPos.y - 2 - Common.Rnd(2, this);
				}
			}
			// The target moves with the scroll. Acceleration of 0.01 per axis with 0.98 damping
			// gives a floaty approach, and the pitch follows vel.y at 50 degrees per unit.
			targetPos = targetPos + MapManager.scrollVel;
			if (pos.x < targetPos.x){
				vel.x += 0.010f;
			}
			if (pos.x > targetPos.x){
				vel.x -= 0.010f;
			}
			if (pos.y < targetPos.y){
				vel.y += 0.010f;
			}
			if (pos.y > targetPos.y){
				vel.y -= 0.010f;
			}
			
			euler.z = vel.y * 50;
			
			base.transform.eulerAngles = euler;
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			
			vel = vel * 0.98f;
			// The laser cycle is 200 - round(60*difficulty), so difficulty 1 gives 140. On every
			// fifth frame from 31 to 49 of it, a pair of pink lasers fires backward, above and
			// below the ship, angled ±5 degrees.
			int diff = 200 - Mathf.RoundToInt(GameUI.difficulty*60);
			
			if (stateFrame%diff > 30 && stateFrame%diff < 50 && stateFrame%5 == 1){
				Common.PlaySound("lasershot");
				
				obj = MapManager.spawnWeapon(this, pos + Vector3.up*2 + base.transform.forward * -5, Weapon.weaponLaserPink);
				obj.transform.eulerAngles = new Vector3(-5, euler.y + 180, 0);
				
				obj = MapManager.spawnWeapon(this, pos + Vector3.up*-2 + base.transform.forward * -5, Weapon.weaponLaserPink);
				obj.transform.eulerAngles = new Vector3(5, euler.y + 180, 0);
			}
		
			
			// At frame 400 the owning client restarts the state and broadcasts it.
			if (stateFrame >= 400 && ownerID == Common.getMyPlayerID()){
				setState(state);
				sendAction();
			}
			
		}
		
		// Terrivore intro: from frame 120 to 180 it plays explosion effects and sounds scattered
		// ±4 around the hole.
		if (state == BOSSTERRIVORE + AI_INTRO){
			GameObject hole = MapManager.objMap.transform.Find("stage2hole").gameObject;
			if (stateFrame >= 120 && stateFrame <= 180){
				if (stateFrame%6 == 1 && stateFrame%24 < 18){
					Common.PlayDieSound("explode" + (1+Common.Rnd(2)));
				}
				if (stateFrame%3 == 1){
					Vector3 gotoPos = hole.transform.position + Vector3.back;
					gotoPos.x = gotoPos.x + Common.Rnd(8) - 4;
					gotoPos.y = gotoPos.y + Common.Rnd(8) - 4;
					GameObject exGameObject = Instantiate(
						MapManager.GetInstance().fxList[0], base.transform.position, Quaternion.identity);
					exGameObject.transform.parent = base.transform.parent;
					exGameObject.transform.localPosition = gotoPos;
					exGameObject.transform.localScale = Vector3.one * (1.5f + Common.Rnd(1.5f));
				}
			}
			// At frame 150 the nine segments are linked to this boss, the hole is revealed and the
			// head starts toward a point 5 units ahead at 0.3 per frame.
			if (stateFrame == 150){
				for (int i = 0; i < 9; i++){
					base.transform.Find("terrivorep" + i).GetComponent<Enemy>().objParent = this;
				}
				hole.SetActive(true);
				targetPos = pos + base.transform.forward * 5;
				walkSpeed = 0.3f;
			}
			if (stateFrame == 240){
				Common.PlayForcedSound(name + "intro");
			}
			if (stateFrame >= 240){
				
				Vector3 targetVec = Vector3.Normalize(targetPos - pos);
				Vector3 lastForwardVec = Vector3.Lerp(base.transform.forward, targetVec, 0.05f);
				base.transform.LookAt(pos + lastForwardVec, base.transform.up);
				vel = base.transform.forward * walkSpeed;
				
				base.transform.Find("head/modelParent").position = pos + Vector3.back;
				base.transform.Find("head/modelParent").LookAt(pos + vel + Vector3.back * 1.5f, base.transform.up);
				// The trail is seeded once with 100 copies of the same scaled camera-relative
				// offset. Segments start from those seeded points before any real trail has been
				// recorded.
				if (trailList.Count < 1){
					for (int i = 0; i < 100; i++){
						trailList.Add((pos - MapManager.targetCamPos) * -4);
					}
				}
				// The trail keeps 100 camera-relative points. A new point is added and the oldest
				// dropped only when the head has moved more than 0.2 from the last point, so
				// segment spacing follows distance travelled rather than time.
				Vector3 trailVec = (Vector3) trailList[99] + MapManager.targetCamPos;
				if (Common.getDist3(pos, trailVec) > 0.2f){
					trailList.Add(pos - MapManager.targetCamPos);
					trailList.RemoveAt(0);
				}
				
				// Segment i sits at trail index 91 - 8i (91, 83 … 19) and looks at the point 5
				// entries newer. All indices stay within 0 to 96 of the 100.
				for (int i = 0; i < 10; i++){
					Transform part = base.transform.Find("terrivorep" + i);
					int j = 91 - i*8;
					part.LookAt((Vector3) trailList[j+5] + MapManager.targetCamPos + Vector3.back * 0.5f, part.up);
					part.position = (Vector3) trailList[j] + MapManager.targetCamPos;
				}
				pos = pos + vel;
				// Depth is kept within 1 unit of the camera target. The far limit only applies
				// after frame 252, which lets the head rise out of the hole first.
				if (pos.z < MapManager.targetCamPos.z - 1){
					pos.z = MapManager.targetCamPos.z - 1;
				}
				if (stateFrame > 252 && pos.z > MapManager.targetCamPos.z + 1){
					pos.z = MapManager.targetCamPos.z + 1;
				}
				base.transform.position = pos;
			}
			// Scripted route: waypoints at frames 270, 330, 420 and 480 lead left, up and then far
			// down with rising speed, and the main state starts at 570.
			if (stateFrame == 270){
				targetPos = MapManager.targetCamPos + Vector3.left * 10 + Vector3.down * 7;
				walkSpeed = 0.4f;
				base.transform.position = pos = pos + vel + MapManager.scrollVel;
			}
			if (stateFrame == 330){
				targetPos = MapManager.targetCamPos + Vector3.left * 12 + Vector3.up * 7;
				walkSpeed = 0.5f;
				base.transform.position = pos = pos + vel + MapManager.scrollVel;
			}
			if (stateFrame == 420){
				targetPos = MapManager.targetCamPos + Vector3.right * 10 + Vector3.down * 30;
				walkSpeed = 0.6f;
			}
			if (stateFrame == 480){
				targetPos = MapManager.targetCamPos + Vector3.down * 50;
				walkSpeed = 0.7f;
			}
			
			
			if (stateFrame == 570){
				setState(BOSSTERRIVORE);
			}
		}
		
		// On entering the main state, segments are linked again and the trail is seeded if empty.
		// This lets the main state start without passing through the intro.
		if (state == BOSSTERRIVORE){
			if (stateFrame == 1){
				for (int i = 0; i < 9; i++){
					Transform part = base.transform.Find("terrivorep" + i);
					if (part){
						part.GetComponent<Enemy>().objParent = this;
					}
				}
				if (trailList.Count < 1){
					for (int i = 0; i < 100; i++){
						trailList.Add((pos - MapManager.targetCamPos) * -4);
					}
				}
			}
			// The waypoint alternates every 40 frames between a random point right of centre and
			// one left of it, within ±15 vertically. The turn blend is walkSpeed*0.1, which is
			// 0.06 at a speed of 0.6.
			if (stateFrame%80 == 1){
				walkSpeed = 0.6f;
				targetPos = MapManager.targetCamPos + Vector3.right * Common.Rnd(25, this) 
					+ Vector3.up * (-15 + Common.Rnd(30, this));
			}
			if (stateFrame%80 == 41){
				targetPos = MapManager.targetCamPos + Vector3.right * -Common.Rnd(25, this) 
					+ Vector3.up * (-15 + Common.Rnd(30, this));
			}
			
			
			Vector3 targetVec = Vector3.Normalize(targetPos - pos);
			Vector3 lastForwardVec = Vector3.Lerp(base.transform.forward, targetVec, walkSpeed*0.1f);
			base.transform.LookAt(pos + lastForwardVec, base.transform.up);
			
			base.transform.Find("head/modelParent").position = pos + Vector3.back;
			base.transform.Find("head/modelParent").LookAt(pos + vel + Vector3.back * 1.5f, base.transform.up);
			Vector3 trailVec = (Vector3) trailList[99] + MapManager.targetCamPos;
			if (Common.getDist3(pos, trailVec) > 0.2f){
				trailList.Add(pos - MapManager.targetCamPos);
				trailList.RemoveAt(0);
			}
			
			// Segments here are spaced 7 trail entries apart, at indices 91 down to 28.
			for (int i = 0; i < 10; i++){
				Transform part = base.transform.Find("terrivorep" + i);
				int j = 91 - i*7;
				part.LookAt((Vector3) trailList[j+5] + MapManager.targetCamPos + Vector3.back * 0.5f, part.up);
				part.position = (Vector3) trailList[j] + MapManager.targetCamPos;
			}
			vel = base.transform.forward * walkSpeed;
			pos = pos + vel;
			if (pos.z < MapManager.targetCamPos.z - 2){
				pos.z = MapManager.targetCamPos.z - 2;
			}
			if (pos.z > MapManager.targetCamPos.z + 2){
				pos.z = MapManager.targetCamPos.z + 2;
			}
			base.transform.position = pos;
			// After 720 frames it switches to the diving attack, carrying its current forward
			// velocity, and the master broadcasts.
			if (stateFrame > 720){
				setState(BOSSTERRIVORE + AI_ATTACK0);
				vel = base.transform.forward * walkSpeed;
				if (PhotonNetwork.player.isMasterClient){
					sendAction();
				}
			}
		}
		if (state == BOSSTERRIVORE + AI_ATTACK0){
			// Whenever the boss falls more than 40 below centre it either ends the attack (after
			// 600 frames) or relaunches from 23 below. On relaunch it is sometimes moved to a
			// random x, then given 0.9 to 1.2 upward and 0.2 to 0.6 sideways toward centre.
			if (pos.y < MapManager.targetCamPos.y - 40){
				if (stateFrame > 600){
					setState(BOSSTERRIVORE);
					if (PhotonNetwork.player.isMasterClient){
						sendAction();
					}
					return;
				}
				Common.PlayForcedSound(name + "charge");
				pos.y = MapManager.targetCamPos.y - 23;
				if (Common.Rnd(100, this) < 35){
					pos.x = MapManager.targetCamPos.x + (-30 + Common.Rnd(60f, this));
				}
				vel.y = 0.9f + Common.Rnd(0.3f, this);
				vel.x = 0.2f + Common.Rnd(0.4f, this);
				if (pos.x > MapManager.targetCamPos.x){
					vel.x = vel.x * -1;
				}
				base.transform.position = pos;
			}
			// At cycle frame 20 of every 80 it spits a ring of six balls, spaced 60 degrees apart
			// from a random starting angle.
			if (stateFrame%80 == 20){
				shootAngle = Common.Rnd(6, this);
				Common.PlaySound(name + "spit");
				for (int i = 0; i < 6; i++){
					shootAngle = shootAngle + (1f/6*2*Mathf.PI);
					
					GameObj weapon = MapManager.spawnWeapon(this, pos, Weapon.terrivoreBall);
					weapon.transform.eulerAngles = new Vector3(-90 + (shootAngle*180/3.1415926f), 90, 0);
				
				}
			}
			// Gravity is 0.015 per frame, and the fall speed is capped near -1.5.
			if (vel.y > -1.5f){
				vel.y += -0.015f;
			}
			base.transform.LookAt(pos + vel, base.transform.up);
			
			base.transform.Find("head/modelParent").position = pos + Vector3.back;
			base.transform.Find("head/modelParent").LookAt(pos + vel + Vector3.back * 1.5f, base.transform.up);
			Vector3 trailVec = (Vector3) trailList[99] + MapManager.targetCamPos;
			if (Common.getDist3(pos, trailVec) > 0.2f){
				trailList.Add(pos - MapManager.targetCamPos);
				trailList.RemoveAt(0);
			}
			
			for (int i = 0; i < 10; i++){
				Transform part = base.transform.Find("terrivorep" + i);
				int j = 91 - i*7;
				part.LookAt((Vector3) trailList[j+5] + MapManager.targetCamPos + Vector3.back * 0.5f, part.up);
				part.position = (Vector3) trailList[j] + MapManager.targetCamPos;
			}
			pos = pos + vel;
			if (pos.z < MapManager.targetCamPos.z - 2){
				pos.z = MapManager.targetCamPos.z - 2;
			}
			if (pos.z > MapManager.targetCamPos.z + 2){
				pos.z = MapManager.targetCamPos.z + 2;
			}
			base.transform.position = pos;
		}
		
		// Terrivore segment: after a random delay of 180 to 480 frames, every 100 frames while it
		// is above 10 below centre, it spits three balls 2 radians apart.
		if (state == BOSSTERRIVOREPART){
			if (stateFrame == 1){
				shootFrame = 180 + Common.Rnd(300, this);
			}
			if (pos.y > MapManager.targetCamPos.y - 10 && stateFrame > shootFrame && stateFrame%100 == 1){
				
				Common.PlaySound(name + "spit");
				shootAngle = Common.Rnd(6, this);
				for (int i = 0; i < 3; i++){
					shootAngle += 2;
					
					GameObj weapon = MapManager.spawnWeapon(this, pos, Weapon.terrivoreBall);
					weapon.transform.eulerAngles = new Vector3(-90 + (shootAngle*180/3.1415926f), 90, 0);
				
				}
			}
		}
		
		// Segment death: the explosion only plays on the frame the state is entered. The flesh
		// stays hidden until the segment passes more than 20 below centre while the parent is in
		// its main state, and then the segment is revived at full hp.
		if (state == BOSSTERRIVOREPART + AI_DIE){
			if (stateFrame == 1 && prevState != state){
				Common.PlayExplodeSound("explode" + (1+Common.Rnd(2)));
				GameObject exGameObject = Instantiate(
								MapManager.GetInstance().fxList[0], base.transform.position + Vector3.back * 4, Quaternion.identity);
				exGameObject.transform.parent = MapManager.rootRoom.transform;
				exGameObject.transform.localScale = Vector3.one * (1.5f + Common.Rnd(1.5f));
			}
			base.transform.Find("flesh").gameObject.SetActive(false);
			if (pos.y < MapManager.targetCamPos.y - 20 && objParent.state == BOSSTERRIVORE){
				hp = maxHP;
				base.transform.Find("flesh").gameObject.SetActive(true);
				setState(defaultState);
				setState(defaultState);
			}
		}
		
		// Bomber: it flies along its forward direction with the scroll and drops one napalm at
		// frame 22.
		if (state == ENEMYBOMBER1){
			vel = base.transform.forward * walkSpeed;
			base.transform.position = pos = pos + vel + MapManager.scrollVel;
			if (stateFrame == 22){
				obj = MapManager.spawnWeapon(this, pos, Weapon.weaponNapalmEnemy);
			}
		}
		
		// Blackbird intro: on frame 1 the real and morph models are hidden, and the morph
		// material's alpha is set to 0. At 180 the intro clip plays, and from frame 226 the morph
		// fades in at 0.025 per frame, which takes 40 frames.
		if (state == BOSSBLACKBIRD + AI_INTRO){
			if (stateFrame == 1){
				Common.PlayForcedSound(name + "intro");
				base.transform.Find("real").gameObject.SetActive(false);
				base.transform.Find("morph").gameObject.SetActive(false);
				base.transform.Find("morph/model").GetComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, 0);
				for (int i = 0; i < 2; i++){
					base.transform.Find("real/ball" + i).gameObject.SetActive(false);
					base.transform.Find("real/thrust" + i).gameObject.SetActive(false);
				}
			}
			base.transform.position = pos = pos + MapManager.scrollVel;
			if (stateFrame == 180){
				doAnim(name + "intro");
				alpha = 0;
			}
			if (stateFrame > 225){
				if (alpha < 1){
					alpha += 0.025f;
				}
				base.transform.Find("morph/model").GetComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, alpha);
			}
		}
		
		// Reappear: the same hidden start, then at frame 120 it jumps to a random spot ±20 in x
		// and -8 to +18 in y of centre. The fade begins after frame 165.
		if (state == BOSSBLACKBIRD + AI_ATTACK0){
			if (stateFrame == 1){
				Common.PlayForcedSound(name + "reappear");
				base.transform.Find("real").gameObject.SetActive(false);
				base.transform.Find("morph").gameObject.SetActive(false);
				base.transform.Find("morph/model").GetComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, 0);
				for (int i = 0; i < 2; i++){
					base.transform.Find("real/ball" + i).gameObject.SetActive(false);
					base.transform.Find("real/thrust" + i).gameObject.SetActive(false);
				}
			}
			base.transform.position = pos = pos + MapManager.scrollVel;
			if (stateFrame == 120){
				pos = MapManager.targetCamPos;
				pos.x += -20 + Common.Rnd(40, this);
				pos.y += -8 + Common.Rnd(26, this);
				base.transform.position = pos;
				doAnim(name + "intro");
				alpha = 0;
			}
			if (stateFrame > 165){
				if (alpha < 1){
					alpha += 0.025f;
				}
				base.transform.Find("morph/model").GetComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, alpha);
			}
		}
		
		// Blackbird main: the balls and thrusters start hidden. Every 90 frames the target is
		// projected to 15 units away, with a 30% retreat to 33 left of centre when it is right of
		// centre, and it never goes lower than 10 below centre.
		if (state == BOSSBLACKBIRD){
			if (stateFrame == 1){
				for (int i = 0; i < 2; i++){
					base.transform.Find("real/ball" + i).gameObject.SetActive(false);
					base.transform.Find("real/thrust" + i).gameObject.SetActive(false);
				}
			}
			if (stateFrame%90 == 1){
				targetPos.z = MapManager.targetCamPos.z + 4;
				targetPos.x = MapManager.targetCamPos.x - 8 + Common.Rnd(34, this);
				targetPos.y = MapManager.targetCamPos.y - 8 + Common.Rnd(26, this);
				targetPos = pos + Vector3.Normalize(targetPos - pos) * 15;
				if (pos.x > MapManager.targetCamPos.x && Common.Rnd(100, this) < 30){
					targetPos.x = MapManager.targetCamPos.x - 33;
				}
				if (targetPos.y < MapManager.targetCamPos.y - 10){
					targetPos.y = MapManager.targetCamPos.y - 10;
				}
			}
			
			if (pos.x + 3 < targetPos.x){
				vel.x += 0.01f;
			}
			if (pos.x - 3 > targetPos.x){
				vel.x -= 0.01f;
			}
			if (pos.y + 3 < targetPos.y){
				vel.y += 0.01f;
			}
			if (pos.y - 3 > targetPos.y){
				vel.y -= 0.01f;
			}
			
			pos.z = targetPos.z;
			
			euler.z = -40 + vel.y*40;
			if (euler.z > -30){
				euler.z = -30;
			}
			
			// From frame 780 it plays a fly-away sound and accelerates right by 0.5 per frame up
			// to 5. At 840 it switches to the reappear state, broadcast by the master.
			if (stateFrame == 780){
				Common.PlayForcedSound(name + "flyaway");
			}
			if (stateFrame >= 780){
				if (vel.x < 5){
					vel.x += 0.5f;
				}
				if (stateFrame >= 840){
					setState(BOSSBLACKBIRD + AI_ATTACK0);
					if (PhotonNetwork.player.isMasterClient){
						sendAction();
					}
				}
			}
			base.transform.eulerAngles = euler;
			
			// Bombs drop at frames 150 and 200 of each 240-frame cycle with a small upward throw,
			// or sideways only on a 20% draw. Napalm drops at 200 and 260 of each 300-frame cycle.
			if (stateFrame%240 == 150 || stateFrame%240 == 200){
				GameObj bomb = MapManager.spawnWeapon(this, pos, Weapon.blackBirdBomb);
				bomb.vel = Vector3.up * 0.2f + Vector3.right * (-0.2f + Common.Rnd(0.4f, this));
				if (Common.Rnd(100, this) < 20){
					bomb.vel = Vector3.right * (-0.2f + Common.Rnd(0.4f, this));
				}
			}
			if (stateFrame%300 == 200 || stateFrame%300 == 260){
				GameObj napalm = MapManager.spawnWeapon(this, pos, Weapon.weaponNapalmEnemy);
			}
			
			base.transform.position = pos = pos + (vel + MapManager.scrollVel);
			vel = vel * 0.94f;
			
			targetPos = targetPos + MapManager.scrollVel;
			
			base.transform.position = pos = pos + MapManager.scrollVel;
			
			// The thrust sprites flip their y scale every two frames with a random stretch of up
			// to 0.2, and the balls spin 50 degrees per frame.
			for (int i = 0; i < 2; i++){
				base.transform.Find("real/ball" + i).eulerAngles = new Vector3(0, 0, stateFrame*50);
				if (stateFrame%4 < 2){
					base.transform.Find("real/thrust" + i + "/sprite").localScale = new Vector3(1, 0.9f + Common.Rnd(0.2f), 1);	
				}else{
					base.transform.Find("real/thrust" + i + "/sprite").localScale = new Vector3(1, -0.9f - Common.Rnd(0.2f), 1);	
				}
			}
			
			// The ball effects turn on at frames 1 and 600, the thrusters at 60 and 660, and both
			// are hidden at 120.
			if (stateFrame == 1 || stateFrame == 600){
				Common.PlayForcedSound(name + "fire");
				for (int i = 0; i < 2; i++){
					base.transform.Find("real/ball" + i).gameObject.SetActive(true);
				}
			}
			if (stateFrame == 60 || stateFrame == 660){
				for (int i = 0; i < 2; i++){
					base.transform.Find("real/thrust" + i).gameObject.SetActive(true);
				}
			}
			if (stateFrame == 120){
				for (int i = 0; i < 2; i++){
					base.transform.Find("real/ball" + i).gameObject.SetActive(false);
					base.transform.Find("real/thrust" + i).gameObject.SetActive(false);
				}
			}
			
			
		}
	}
	
}
