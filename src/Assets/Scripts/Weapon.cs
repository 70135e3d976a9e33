/*
 * Runs the game's weapon objects (player shots, enemy bullets, bombs, homing missiles,
 * screen-clearing blasts, shields and pets) as one GameObj subclass, with the integer weaponType
 * picking a branch of a per-tick state machine. Start puts each instance in the static weaponList
 * and, when no type was assigned, infers one from the object name. It also scales plain-shot
 * damage by character and direction and slides the object along the camera ray to the camera
 * target's depth. FixedUpdate then advances stateFrame and calls doWeapon. The chosen branch
 * initialises on stateFrame 1, sets vel, spawns further weapons through MapManager.spawnWeapon and
 * removes the object on leaving camera range or colliding, and FixedUpdate applies vel afterwards.
 * onAttack spends hp per hit, and the clearing weapons walk weaponList to destroy weapons not on
 * team 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Builds on GameObj, which supplies pos, vel, grav, stateFrame, hp, damage, objParent, targetObj
/// and the frame stamps (attackFrame, colFrame, crashFrame) that every branch below reads.
/// </summary>
public class Weapon : GameObj {

	/// <summary>
	/// IDs stored in weaponType. IDs 0 to 23 form the plain-shot range: Start treats weaponType
	/// &lt;= weaponShot + 23 as a shot, and doWeapon handles weaponShot up to weaponShot + 23 in
	/// one branch. Any new ID must stay outside that range.
	/// </summary>
	public static int weaponShot=0;
	public static int weaponBullet=24;
	public static int weaponLaserPink=28;
	public static int weaponLaser = 29;
	
	public static int weaponClear = 25;
	public static int petFreeShot = 30;
	public static int petLaserShot = 31;
	public static int petBombShot = 32;
	public static int petHomingShot = 33;
	public static int petSpinningShot = 34;
	public static int petTrailShot = 35;
	public static int petRapidShot = 36;
	public static int terrivoreBall = 37;
	public static int crushinatorHoming = 38;
	public static int weaponHomingShot = 39;
	public static int weaponBomb = 40;
	public static int weaponHoming= 41;
	
	public static int weaponPlasma = 42;
	public static int weaponPlasmaShot = 43;
	public static int weaponRing = 44;
	public static int weaponSurfer = 45;
	
	public static int weaponDiagonal = 46;
	public static int weaponDiagonalShot = 47;
	public static int weaponCrawler = 48;
	public static int weaponHeal = 49;
	public static int weaponAirStrike = 50;
	public static int weaponLaserGreen = 51;
	public static int weaponRear = 52;
	public static int weaponNapalm = 53;
	public static int weaponRingClone = 54;
	
	public static int weaponNapalmExplode = 55;
	public static int weaponNapalmClone = 56;
	public static int weaponHealClone = 57;
	public static int shieldPaul = 58;
	public static int shieldTed = 59;
	public static int weaponCharge = 60;
	public static int weaponCharge2= 61;
	public static int fxCharge = 62;
	public static int fxCharge2 = 63;
	public static int weaponNapalmEnemy = 64;
	public static int weaponNapalmEnemyExplode = 65;
	public static int weaponNapalmEnemyClone = 66;
	public static int blackBirdBomb = 67;
	public static int blackBirdHoming = 68;
	public static int weaponChargeSmall = 69;
	
	public static int skybreakerBomb = 70;
	public static int halcyonBall = 71;
	public static int insectBullet = 72;
	public static int protoHydraBall = 73;
	public static int maliceHoming = 74;
	public static int swarmBall = 75;
	public static int swarmSmoke = 76;
	public static int gukiBall = 77;
	public static int greatOneBall = 78;
	public static int behemothBall = 79;
	public static int behemothBall2 = 80;
	public static int behemothBall3 = 81;
	
	/// <summary>
	/// Pet IDs use a separate block from 1001. doWeapon's pet branch accepts petFree through
	/// petFree + 9, so these eight plus two spare values share the follow-and-fire logic.
	/// </summary>
	public static int petFree = 1001;
	public static int petLaser = 1002;
	public static int petBomb = 1003;
	public static int petHoming= 1004;
	public static int petRegen = 1005;
	public static int petSpinning = 1006;
	public static int petTrail = 1007;
	public static int petRapid = 1008;

	/// <summary>
	/// When true, FixedUpdate does not add vel to the position, because the branch moves the object
	/// itself. behemothBall3 sets it and moves in local space; weaponCrawler sets it and moves
	/// through CharacterController.Move.
	/// </summary>
	private bool isSpecialMove;
	/// <summary>
	/// Chooses the side or order for paired objects: pets sit 4 units above (0) or below (any other
	/// value), crawler slot 0 searches directions from up to down and slot 1 from down to up, and
	/// petTrail picks its trail sample by slot.
	/// </summary>
	public int petSlotID;
	
	/// <summary>
	/// When true, Start moves the object along its line to the camera until it reaches the camera
	/// target's depth. Only the petfree name suffix turns it off.
	/// </summary>
	private bool isAutoZ = true;
	/// <summary>
	/// Pet index 0 to 7, set in Start from the name suffix; it stays -1 for non-pets.
	/// </summary>
	public int petType = -1;
	/// <summary>
	/// Shared registry of live Weapon instances. Start adds each instance, OnDestroy removes it,
	/// and some types remove themselves on their first tick so the clearing sweeps (heal, clear,
	/// homing, ring) cannot destroy them. The sweeps destroy every listed weapon whose teamID is
	/// not 1.
	/// </summary>
	public static ArrayList weaponList = new ArrayList();
	
	private void Start () {
		// Runs GameObj's setup first so the defaults below can check the inherited hp, walkSpeed
		// and teamID values.
		base.Start();

		weaponList.Add(this);
		// A damping of 1 on every axis means the multiplications at the end of FixedUpdate leave
		// vel unchanged unless something later edits velDamp.
		velDamp = new Vector3(1,1,1);
		// A zero hp becomes 1, which under onAttack's per-hit countdown lets the weapon land
		// exactly one damaging hit.
		if (hp == 0)
			hp = 1;
		if (walkSpeed == 0)
			walkSpeed = 0.3f;
		// Team 2 projectiles are scaled by the difficulty ratio. For example, the 0.3 default with
		// aiBulletSpeedRatio 1.5 gives 0.45 per tick.
		if (teamID == 2)
			walkSpeed *= GameUI.aiBulletSpeedRatio;

		// An unassigned type reads as 0, which equals weaponShot, so an object whose name matches
		// none of the checks below stays a plain shot.
		if (weaponType == 0)
		{
			// This is the only exact-name match. It also sets fixed damage 10 and forces team 1 so
			// the clear belongs to the player side.
			if (name == "weaponclear")
			{
				weaponType = weaponClear;
				baseDamage = damage = 10;
				teamID = 1;
			}
		
			// The suffix checks are independent ifs, so if a name matched several of them the last
			// match would win.
			if (name.EndsWith("crawler"))
				weaponType = weaponCrawler;
			if (name.EndsWith("petfree"))
			{
				weaponType = petFree;
				petType = 0;
				// The free pet keeps the depth it was spawned at instead of being moved to the
				// camera target's depth.
				isAutoZ = false;
			}
			if (name.EndsWith("petlaser"))
			{
				weaponType = petLaser;
				petType = 1;
			}
			if (name.EndsWith("petbomber"))
			{
				weaponType = petBomb;
				petType = 2;
			}
			if (name.EndsWith("pethoming"))
			{
				weaponType = petHoming;
				petType = 3;
			}
			if (name.EndsWith("petregen"))
			{
				weaponType = petRegen;
				petType = 4;
			}
			if (name.EndsWith("petspinning"))
			{
				weaponType = petSpinning;
				petType = 5;
			}
			if (name.EndsWith("pettrail"))
			{
				weaponType = petTrail;
				petType = 6;
			}
			if (name.EndsWith("petrapid"))
			{
				weaponType = petRapid;
				petType = 7;
			}
		}
		// Only the plain-shot range gets the random jitter and the character damage modifiers.
		if (weaponType <= weaponShot + 23)
		{
			// Jitters the height by -0.3 + Common.Rnd(0.6f) and the scale by 0.8 +
			// Common.Rnd(0.4f). If Rnd returns values from 0 up to its argument, that spreads the
			// shot ±0.3 vertically and from 0.8 to 1.2 in size.
			transform.position += (-0.3f + Common.Rnd(0.6f)) * Vector3.up;
			transform.localScale *= (0.8f + Common.Rnd(0.4f));
			// Base shot damage grows with powLv. For example, powLv 5 gives 0.8 + 0.4 = 1.2 before
			// the character multipliers.
			baseDamage = damage = 0.8f + powLv * 0.08f;
			// Re-aims along its own forward with world up, which removes any roll the spawn
			// rotation carried.
			transform.LookAt(transform.position + transform.forward,Vector3.up);
			// charID 1 rewards shots whose horizontal direction matches the firing parent's
			// facing: ×1.3 (1.2 → 1.56) versus ×1.1 for reverse shots. objParent must be set for
			// this character.
			if (charID == 1)
			{
				if ((transform.forward.x > 0) == (objParent.transform.forward.x > 0))
				{
					baseDamage *= 1.3f;
					damage = baseDamage;
				}
				else
				{
					baseDamage *= 1.1f;
					damage = baseDamage;
				}	
			}
			// charID 2 favours shots that are level or aimed upward (forward.y ≥ -0.01) with ×1.1,
			// and downward shots drop to ×0.7 (1.2 → 0.84).
			if (charID == 2)
			{
				if (transform.forward.y >= -0.01f)
				{
					baseDamage *= 1.1f;
					damage = baseDamage;
				}
				else
				{
					baseDamage *= 0.7f;
					damage = baseDamage;
				}
			}
			// charID 4 is the mirror case: level or downward shots get ×1.1, and upward shots get
			// ×0.7.
			if (charID == 4)
			{
				if (transform.forward.y <= 0.01f)
				{
					baseDamage *= 1.1f;
					damage = baseDamage;
				}
				else
				{
					baseDamage *= 0.7f;
					damage = baseDamage;
				}
			}
			// charID 5 gets a flat ×1.3 regardless of direction.
			if (charID == 5)
			{
				baseDamage *= 1.3f;
				damage = baseDamage;
			}
		}
		
		// The inherited state field mirrors the type.
		state = weaponType;
		if (isAutoZ)
		{
			// Saves the rotation because the camera-facing LookAt below is only used to get a
			// direction along the camera ray; the rotation is restored afterwards.
			euler = transform.eulerAngles;
			transform.LookAt(MyCamera.getInstance().transform.position);
			// Steps 0.5 units toward the camera while the object is deeper than the camera target
			// (higher z), at most 100 steps or 50 units. Moving along the view ray changes depth
			// while keeping the object on the same spot on screen.
			for (var i = 0; i < 100; i++)
			{
				if (transform.position.z > MapManager.targetCamPos.z)
				{
					transform.position = pos = transform.position + transform.forward * 0.5f;
				}
				else
					break;
			}
			// Steps back away from the camera while shallower than the target. After both loops z
			// ends at or just past the target z, within one 0.5 step (unless either 100-step cap
			// ran out first).
			for (var i = 0; i < 100; i++)
			{
				if (transform.position.z < MapManager.targetCamPos.z)
				{
					transform.position = pos = transform.position - transform.forward * 0.5f;
				}
				else
					break;
			}
			// Puts back the aim saved earlier so the weapon still flies in its spawn direction.
			transform.eulerAngles = euler;
		}
		// Cached for the branches that need them; weaponCrawler moves through control.Move.
		control = GetComponent<CharacterController>();
		rigidbody = GetComponent<Rigidbody>();
	}

	public void OnDestroy ()
	{
		// ArrayList.Remove does nothing when the item is absent, so weapons already dropped by a
		// sweep or by their own first tick are unaffected.
		weaponList.Remove(this);
	}

	/// <summary>
	/// Called when this weapon damages objProne for damageDone; it decides how much the hit costs
	/// the weapon and plays its hit sound.
	/// </summary>
	public override void onAttack (GameObj objProne, float damageDone)
	{
		base.onAttack (objProne, damageDone);
		
		
		// Charge shots, homing shots and rings treat hp as a damage pool that shrinks by the
		// damage they deal. For example, a charge shot with hp 10 dealing 4 per hit goes 10 → 6 →
		// 2 → 0 (clamped), and its doWeapon branch removes it once hp reaches 0.
		if (weaponType == weaponCharge || weaponType == weaponCharge2 || weaponType == weaponHomingShot || weaponType == weaponChargeSmall || weaponType == weaponRing || weaponType == weaponRingClone)
		{
			hp -= damageDone;
			if (hp < 0)
				hp = 0;
		}
		else if (hp>0)
		{
			// For every other type each hit costs one hp, so hp is a pierce count. When it runs
			// out, damage becomes 0 and the weapon stops hurting anything even if it is still on
			// screen.
			hp--;
			if (hp <= 0)
				damage = 0;
		}

		if (attackSound != null)
			Common.PlaySound(attackSound);
	}
	
	/// <summary>
	/// Per-tick behaviour, called from FixedUpdate after stateFrame is incremented, so stateFrame 1
	/// is the first tick and holds each branch's one-time setup. The branches are separate ifs
	/// rather than else-ifs, so a branch that changes weaponType (the napalm explosions) also runs
	/// the matching later branch in the same tick. Most branches end by removing the object and
	/// returning.
	/// </summary>
	private void doWeapon () {
		
		// A bouncing ball confined to the box given by objLink[1]. It moves itself in local space
		// (isSpecialMove) and leaves weaponList so the clearing sweeps cannot destroy it.
		if (weaponType == behemothBall3)
		{
			if (stateFrame == 1)
			{
				// Remembers the local spawn point, which is where the follower balls below appear.
				spawnPos = transform.localPosition;
				posLocal = transform.localPosition;
				isSpecialMove = true;
				euler = transform.eulerAngles;
				weaponList.Remove(this);
				// With aiBulletSpeedRatio 1 this is 0.28 units per tick.
				walkSpeed = 0.19f+0.09f*GameUI.aiBulletSpeedRatio;
			}
			
			// Once the ball has travelled about 4 units (ceil(4 / walkSpeed) ticks, 15 at speed
			// 0.28), it spawns the next ball at the spawn point with the same heading, parent and
			// bounding box. spawnID counts up and stops at 2, giving a chain of three balls.
			if (objParent && (stateFrame == Mathf.CeilToInt(4 / walkSpeed))
			    && spawnID < 2)
			{
				GameObj obj = MapManager.spawnWeapon(objParent, pos, weaponType);
				obj.spawnID = spawnID + 1;
				obj.objLink[1] = objLink[1];
				obj.transform.eulerAngles = euler;
				obj.transform.parent = transform.parent;
				obj.transform.localPosition = spawnPos;
			}
			
			// vel is rebuilt from the current facing every tick. The LookAt at the end of the
			// branch turns the facing to the bounced velocity, so a reflection lasts into later
			// ticks.
			vel = transform.forward * walkSpeed;
			vel.z = 0;
			// objLink[0] is the sprite; its alpha follows the inherited alpha field.
			objLink[0].GetComponent<SpriteRenderer>().color = new Color(1,1,1,alpha);
			
			Bounds b = objLink[1].GetComponent<MeshRenderer>().bounds;
			Transform t = objLink[1].transform;
			
			posLocal += vel;
			// The box limits are the linked object's local centre ± half its local scale, in the
			// same parent space as posLocal.
			float minX = t.localPosition.x + t.localScale.x * -0.5f;
			float maxX = t.localPosition.x + t.localScale.x * 0.5f;
			float minY = t.localPosition.y + t.localScale.y * -0.5f;
			float maxY = t.localPosition.y + t.localScale.y * 0.5f;
			// Each edge clamps the position and forces the matching velocity component to point
			// back inside, which reflects the ball.
			if (posLocal.x < minX)
			{
				posLocal.x = minX;
				vel.x = Mathf.Abs(vel.x);
			}
			if (posLocal.x > maxX)
			{
				posLocal.x = maxX;
				vel.x = -Mathf.Abs(vel.x);
				// After 500 ticks, reaching the right edge removes the ball instead of letting it
				// keep bouncing.
				if (stateFrame > 500)
				{
					MapManager.removeObject(this);
				}
			}
			if (posLocal.y < minY)
			{
				posLocal.y = minY;
				vel.y = Mathf.Abs(vel.y);
			}
			if (posLocal.y > maxY)
			{
				posLocal.y = maxY;
				vel.y = -Mathf.Abs(vel.y);
			}
			
			
			transform.localPosition = posLocal;
			// Turning toward the reflected velocity carries the bounce into the next tick, because
			// vel is recomputed from forward.
			transform.LookAt(transform.position + vel);
			
		}

		
		// A drifting smoke puff that spins, grows and fades, then is removed.
		if (weaponType == swarmSmoke)
		{
			
			if (stateFrame == 1)
			{
				// dirCam points from the puff to the camera, so subtracting three times it pushes
				// the puff 3 units away from the camera.
				Vector3 dirCam = Vector3.Normalize(MyCamera.getInstance().transform.position - transform.position);
				transform.position -= dirCam * 3;
				scale = 0.6f + Common.Rnd(0.2f);
				walkSpeed = 0.3f+0.1f*GameUI.aiBulletSpeedRatio;
				alpha = 1f;
				angle = Common.Rnd(360);
			}
			
			vel = MapManager.scrollVel + transform.forward * walkSpeed;
			vel.z = 0;
			angle += 5;
			scale += 0.005f;
			objLink[0].transform.eulerAngles = new Vector3(0,0,angle);
			// vel is rebuilt each tick, so this takes 3% off the horizontal speed on every tick
			// rather than compounding.
			vel.x *= 0.97f;
			// Fading starts after tick 10 at 0.015 per tick, so alpha reaches the 0.25 removal
			// threshold after about 50 decrements, around tick 60.
			if (stateFrame >10 && alpha > 0)
				alpha -= 0.015f;
			objLink[0].GetComponent<SpriteRenderer>().color = new Color(1,1,1,alpha);
			transform.localScale = Vector3.one * scale;
			if (alpha <= 0.25f || Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY)
			{
				MapManager.removeObject(this);
				return;
			}
		}
		
		// A long-lived ball that bounces inside the camera rectangle. It leaves weaponList so the
		// clearing sweeps cannot destroy it.
		if (weaponType == greatOneBall)
		{

			if (stateFrame == 1)
			{
				weaponList.Remove(this);
				walkSpeed = 0.4f+0.2f*GameUI.aiBulletSpeedRatio;
			}
			
			vel = MapManager.scrollVel + transform.forward * walkSpeed;
			vel.z = 0;
			objLink[0].GetComponent<SpriteRenderer>().color = new Color(1,1,1,alpha);
			
			
			// Slows by 1% per tick on ticks 31 to 79, 49 ticks in all, ending near 61% of the
			// start speed.
			if (stateFrame > 30 && stateFrame < 80)
			{
				walkSpeed *= 0.99f;
			}
			
			// At the left edge the ball turns right and sets its vertical speed magnitude equal to
			// the horizontal one, keeping the vertical sign, so it leaves on a 45° diagonal.
			if (pos.x < MapManager.targetCamPos.x - MapManager.camRangeX)
			{
				vel.x = Mathf.Abs(vel.x);
				vel.y = vel.y>0?vel.x : -vel.x;

			}
			// At the right edge the ball turns left and again matches the vertical magnitude to
			// the horizontal one, keeping the vertical sign.
			if (pos.x > MapManager.targetCamPos.x + MapManager.camRangeX)
			{
				vel.x = -Mathf.Abs(vel.x);
				vel.y = vel.y>0? -vel.x : vel.x;
			}
			if (pos.y < MapManager.targetCamPos.y - MapManager.camRangeY)
			{
				vel.y = Mathf.Abs(vel.y);
			}
			if (pos.y > MapManager.targetCamPos.y + MapManager.camRangeY)
			{
				vel.y = -Mathf.Abs(vel.y);
			}
			// Turns the facing to the new velocity so the next tick's forward-based vel keeps the
			// bounce.
			transform.LookAt(transform.position + vel);
			
			if (stateFrame > 2000)
			{
				MapManager.removeObject(this);
				return;
			}
			
		}
		// A ball that weaves by changing its pitch on a 210-tick cycle chosen by spawnID (0, 10,
		// 20 or 30). Any other spawnID flies straight.
		if (weaponType == protoHydraBall)
		{
			if (stateFrame == 1)
			{
				weaponList.Remove(this);
				walkSpeed = 0.3f;
				print("protoball "+spawnID);
				// Starts with yaw -90; the weave below only changes euler.x from this base.
				euler = transform.eulerAngles = new Vector3(0,-90,0);
				
			}
			
			// Loses 1% speed per tick during the first 60 ticks.
			if (stateFrame < 60)
				walkSpeed *= 0.99f;
			
			if (spawnID == 0)
			{
				// For spawnID 0, after tick 40 the cycle pitches -3 per tick for 120 ticks and +4
				// per tick for 90 ticks. Each half totals 360°, so every cycle ends back at the
				// starting heading.
				var mod = (stateFrame - 40) % (120 +90);
				if (stateFrame > 40)
				{
				if (mod < 120)
				{
					euler.x -= 3;
				}
				if (mod >= 120)
				{
					euler.x += 4;
				}
				}
			}
			if (spawnID == 10)
			{
				// spawnID 10 mirrors spawnID 0 (+3 then -4) with the cycle shifted by 10 ticks.
				var mod = (stateFrame - 30) % (120 +90);
				if (stateFrame > 40)
				{
				if (mod < 120)
				{
					euler.x += 3;
				}
				if (mod >= 120)
				{
					euler.x -= 4;
				}
				}
			}
			if (spawnID == 20)
			{
				// spawnID 20 uses a 90-tick +4 phase followed by a 120-tick -3 phase, again 360°
				// each way.
				var mod = (stateFrame - 30) % (120 +90);
				if (stateFrame > 20)
				{
				if (mod < 90)
				{
					euler.x += 4;
				}
				if (mod >= 90)
				{
					euler.x -= 3;
				}
				}
			}
			
			if (spawnID == 30)
			{
				// spawnID 30 mirrors spawnID 20, shifted by 10 ticks.
				var mod = (stateFrame - 40) % (120 +90);
				if (stateFrame > 20)
				{
				if (mod < 90)
				{
					euler.x -= 4;
				}
				if (mod >= 90)
				{
					euler.x += 3;
				}
				}
			}
			
			
			
			
			
			// vel is taken from the facing before the new euler is applied, so each pitch change
			// affects movement on the following tick.
			vel = transform.forward * walkSpeed;
			transform.eulerAngles = euler;
			transform.Find("sprite").eulerAngles = new Vector3(0,0,stateFrame*20);
			// Pins depth to the camera bound object when one exists.
			if (GameUI.camBound)
			{
				pos.z = GameUI.camBound.transform.position.z;		
			}
			transform.position = pos += (vel + MapManager.scrollVel);
			
			// The ball is removed only after passing 10 units beyond the left camera edge; there
			// is no lifetime limit.
			if (pos.x < MapManager.targetCamPos.x - (MapManager.camRangeX+10))
			{
				
				Destroy(gameObject);
				return;
			}
			
		}

		// A bomb that drifts, slows by 2% per tick, then fires a ring of pink lasers and
		// disappears.
		if (weaponType == skybreakerBomb)
		{
			
			
			
			transform.position = pos += (vel + MapManager.scrollVel);
			vel *= 0.98f;
			
			// On even ticks from 90 to 104, the angle (stateFrame - 90) × 22.5 gives 0, 45, …,
			// 315, so exactly eight lasers fan out 45° apart. The laser's angle field gets the
			// same value in radians.
			if (stateFrame >= 90 && stateFrame%2 == 0)
			{
				var angle = (stateFrame-90)*(360 / 16f);
				var obj = MapManager.spawnWeapon(this, pos,weaponLaserPink);
				obj.transform.eulerAngles = euler = new Vector3(angle,90,0);
				obj.angle = angle / 180 * Mathf.PI;
				var scale = obj.transform.localScale;
				scale.z = 0.6f;
				scale.y = scale.x = 1.4f;
				obj.transform.localScale = scale;
			}

			// Removal at tick 105 follows the last laser, fired on tick 104.
			if (stateFrame == 90+15)
			{
				MapManager.removeObject(this);
				return;
			}
		}

		// Falls with an extra 0.003 downward per tick, and on tick 60 bursts into eight
		// blackBirdHoming missiles 45° apart before removing itself.
		if (weaponType == blackBirdBomb)
		{
			
			
			
			transform.position = pos += (vel + MapManager.scrollVel);
			vel.y -= 0.003f;
			
			if (stateFrame >= 60)
			{
				
				for (var angle = 0f; angle < 360; angle+=45f)
				{
					var obj = MapManager.spawnWeapon(this, pos,blackBirdHoming);
					obj.transform.eulerAngles = euler = new Vector3(angle,90,0);
					obj.angle = angle / 180 * Mathf.PI;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		// A shot that crawls along terrain, driven by CharacterController.Move instead of
		// FixedUpdate's vel step.
		if (weaponType == weaponCrawler)
		{
			Transform t = transform;
			if (stateFrame == 1)
			{
				// The parent's facing at spawn is the fixed travel direction; slot 0 starts angled
				// up, slot 1 angled down.
				startDir = objParent.transform.forward;
				walkSpeed = 1;
				isSpecialMove = true;
				if (petSlotID == 0)
					t.LookAt(pos + startDir * 0.3f + Vector3.up);
				if (petSlotID == 1)
					t.LookAt(pos + startDir * 0.3f + Vector3.down);
			}
			
			if (petSlotID == 0)
			{
				// Tries five heading tilts from up to down and keeps the first whose point 2 units
				// ahead passes canSee. If none pass, the last tilt tried (straight down for slot
				// 0) remains, which presses the crawler onto the surface below.
				for (var dir = 1f; dir >= -1f ;dir-=0.5f)
				{
					t.LookAt(pos + startDir * 0.5f + Vector3.up * dir);
					if (canSee(pos + transform.forward * 2))
						break;
				}
			}
			if (petSlotID == 1)
			{
				// Slot 1 searches from down to up with a 1.8-unit probe, so it hugs ceilings the
				// way slot 0 hugs floors.
				for (var dir = -1f; dir <= 1 ;dir+=0.5f)
				{
					t.LookAt(pos + startDir * 0.5f + Vector3.up * dir);
					if (canSee(pos + transform.forward * 1.8f))
						break;
				}
			}
				// Depth follows the parent so the crawler stays in the parent's plane.
				pos.z = objParent.pos.z;
				transform.position = pos;
				vel = MapManager.scrollVel + transform.forward * walkSpeed;
				control.Move(vel);
				// Reads back the position after Move so collisions with walls are reflected in
				// pos.
				pos = transform.position;
				if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY)
				{
					MapManager.removeObject(this);
					return;
				}
			// Moving less than 0.01 from oldPos counts as stuck, and the crawler is removed.
			if (Common.getDist3(oldPos,pos) < 0.01f)
			{
				MapManager.removeObject(this);
				return;
			}
			// Lasts at most 100 ticks or until it attacks. The objDie effect is turned to face the
			// camera and pushed one unit toward it so it draws in front; every branch below that
			// spawns objDie uses the same placement.
			if (stateFrame > 100 || attackFrame > 0)
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		// Plain player shots fly at 1.5 per tick plus the map scroll.
		if (weaponType >= weaponShot && weaponType < weaponShot + 24)
		{
			vel = MapManager.scrollVel + transform.forward * 1.5f;
			if (pos.x > MapManager.targetCamPos.x + MapManager.camRangeX)
			{
				MapManager.removeObject(this);
				return;
			}
			// Shots whose parent is not the local player last only 20 ticks, while the player's
			// own shots last up to 50.
			if (stateFrame > 20 && objParent != Player.GetMyPlayer())
			{
				MapManager.removeObject(this);
				return;
			}
				// colFrame equal to the current frame means the shot collided this tick.
				if (attackFrame > 0 || stateFrame > 50 || colFrame == Common.FrameCount())
				{
					if (objDie)
					{
						GameObject o = Instantiate(objDie, transform.position, transform.rotation);
						o.transform.LookAt(MyCamera.getInstance().transform.position);
						o.transform.position += o.transform.forward;
					}
					MapManager.removeObject(this);
					return;
				}
		}
		

		
		// A slow enemy ball that starts one unit nearer the camera and is removed when it leaves
		// the camera range or crashes this tick.
		if (weaponType == terrivoreBall)
		{
			if (stateFrame == 1)
			{
				Vector3 dirCam = Vector3.Normalize(MyCamera.getInstance().transform.position  - transform.position);
				transform.position +=  dirCam;
				if (walkSpeed == 0)
					walkSpeed = 0.05f+0.1f*GameUI.aiBulletSpeedRatio;
			}
			
			vel = MapManager.scrollVel + transform.forward * walkSpeed;
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY)
			{
				MapManager.removeObject(this);
				return;
			}
			if (crashFrame == Common.FrameCount())
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		// Standard enemy bullets. hitOwnWalls is set so they collide with their own side's walls,
		// and each is nudged one unit toward the camera on spawn.
		if (weaponType == weaponBullet || weaponType == insectBullet)
		{
			if (stateFrame == 1)
			{
				hitOwnWalls = true;
				Vector3 dirCam = Vector3.Normalize(MyCamera.getInstance().transform.position  - transform.position);
				transform.position +=  dirCam;
				// Insect bullets always use their own speed formula, 0.35 per tick at ratio 1.
				if (weaponType == insectBullet)
					walkSpeed = 0.2f+0.15f*GameUI.aiBulletSpeedRatio;
				if (walkSpeed == 0)
					walkSpeed = 0.18f*GameUI.aiBulletSpeedRatio;
			}
			
			vel = MapManager.scrollVel + transform.forward * walkSpeed;
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY)
			{
				MapManager.removeObject(this);
				return;
			}
			if (attackFrame > 0 || crashFrame == Common.FrameCount())
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		
		
		// A family of straight projectiles that share setup and removal and differ only in speed.
		// Only weaponLaser leaves hitOwnWalls off.
		if (weaponType == weaponLaser || weaponType == weaponLaserPink  || weaponType == weaponLaserGreen || weaponType == swarmBall || weaponType == gukiBall || weaponType == behemothBall || weaponType == behemothBall2)
		{
			if (stateFrame == 1)
			{
				Vector3 dirCam = Vector3.Normalize(MyCamera.getInstance().transform.position - transform.position);
				transform.position += dirCam;
				hitOwnWalls = weaponType != weaponLaser;
			}
			// Default speed is 0.4 + 0.1 × ratio. The overrides below give behemothBall 0.2,
			// behemothBall2 and swarmBall 0.5, the green laser 0.7 and gukiBall 0.8 as their base
			// terms.
			vel = MapManager.scrollVel + transform.forward*(0.4f+0.1f*GameUI.aiBulletSpeedRatio);
			
			if (weaponType == behemothBall)
				vel = MapManager.scrollVel + transform.forward*(0.2f + 0.1f*GameUI.aiBulletSpeedRatio);
			 
			if (weaponType == behemothBall2)
				vel = MapManager.scrollVel + transform.forward*(0.5f+0.1f*GameUI.aiBulletSpeedRatio);
			if (weaponType == weaponLaserGreen)
				vel = MapManager.scrollVel + transform.forward*(0.7f+0.1f*GameUI.aiBulletSpeedRatio);
			if (weaponType == gukiBall)
				vel = MapManager.scrollVel + transform.forward*(0.8f+0.1f*GameUI.aiBulletSpeedRatio);
			if (weaponType == swarmBall)
				vel = MapManager.scrollVel + transform.forward*(0.5f+0.1f*GameUI.aiBulletSpeedRatio);
			 
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY)
			{
				MapManager.removeObject(this);
				return;
			}
			
			// Crashes during the first two ticks are ignored.
			if (stateFrame > 2  && crashFrame == Common.FrameCount())
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		// A dropped bomb: a slow forward push, a small downward start and 0.012 per tick of
		// gravity applied in FixedUpdate. Damage is three times base, scaled by the bomb's height
		// scale.
		if (weaponType == weaponBomb)
		{
			if (stateFrame == 1)
			{
				vel = transform.forward * 0.08f;
				vel.y = -0.05f;
				grav.y = -0.012f;
				vel += MapManager.scrollVel;
				damage = baseDamage*3 * transform.localScale.y;
			}
			Vector3 crouchDir = transform.forward + Vector3.down;
			Vector3 normDir = transform.forward;
			
			
			// Each tick tilts the facing 2% toward forward-plus-down, so the nose gradually points
			// at the ground.
			transform.LookAt(pos + Vector3.Lerp(normDir,crouchDir,0.02f));
			
			// The vertical limit has 5 extra units so the bomb can fall slightly below the view
			// before being removed.
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY+5)
			{
				MapManager.removeObject(this);
				return;
			}
			if (attackFrame > 0 || colFrame == Common.FrameCount())
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		// The napalm canister: faster and heavier than weaponBomb, with damage 2 × base + 0.4 ×
		// weaponLV and scale 0.9 + 0.08 × weaponLV. At weaponLV 3 that is 2b + 1.2 damage at 1.14
		// scale.
		if (weaponType == weaponNapalm)
		{
			if (stateFrame == 1)
			{
				Common.PlayForcedSound("bombdrop");
				vel = transform.forward * 0.2f;
				vel.y = -0.1f;
				grav.y = -0.02f;
				vel += MapManager.scrollVel;
				damage = baseDamage*2;
				damage += weaponLV * 0.4f;
				transform.localScale *= 0.9f+weaponLV*0.08f;
			}
			
			Vector3 crouchDir = transform.forward + Vector3.down;
			Vector3 normDir = transform.forward;
			transform.LookAt(pos + Vector3.Lerp(normDir,crouchDir,0.02f));
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY+5)
			{
				MapManager.removeObject(this);
				return;
			}
			// On collision, if an objDie prefab is set, it spawns a weaponNapalmExplode owned by
			// the same parent, scaled by 0.85 + 0.15 × weaponLV, and the canister removes itself.
			if (colFrame == Common.FrameCount())
			{
				if (objDie)
				{
					GameObj obj = MapManager.spawnWeapon(objParent, pos, weaponNapalmExplode);
					obj.transform.localScale *= 0.85f + weaponLV * 0.15f;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		// A fire burst that spreads outward in pairs and then burns out. It is destroyed at once
		// if its owner is gone.
		if (weaponType == weaponNapalmExplode)
		{
			if (objParent == null)
			{
				Destroy(gameObject);
				return;
			}
			if (stateFrame == 1)
			{
				Common.PlayForcedSound("firebomb");
			}
			
			// Damage is reset to 10 every tick, so the burst always hits for 10 whatever the
			// spawner assigned.
			baseDamage = damage = 10;
			var scale = transform.localScale.y;
			// On ticks 10/11, 20/21 and 30/31 it spawns flames at ±3, ±6 and ±9 units along its
			// facing, scaled by its own height scale. Each flame is retyped weaponNapalmClone so
			// it does not spread any further.
			if (stateFrame == 10)
			{
				GameObj obj = MapManager.spawnWeapon(objParent, pos + transform.forward * 3 * scale, weaponNapalmExplode);
				obj.transform.localScale *= 0.85f + weaponLV * 0.15f;
				obj.baseDamage = damage = baseDamage;
				obj.isSpecialWeapon = true;
				obj.weaponType = weaponNapalmClone;
			}
			
			if (stateFrame == 11)
			{
				GameObj obj = MapManager.spawnWeapon(objParent, pos + transform.forward * -3 * scale, weaponNapalmExplode);
				obj.transform.localScale *= 0.85f + weaponLV * 0.15f;
				obj.weaponType = weaponNapalmClone;
				obj.isSpecialWeapon = true;
				obj.baseDamage = damage = baseDamage;
			}
			if (stateFrame == 20)
			{
				GameObj obj = MapManager.spawnWeapon(objParent, pos + transform.forward * 6 * scale, weaponNapalmExplode);
				obj.transform.localScale *= 0.85f + weaponLV * 0.15f;
				obj.weaponType = weaponNapalmClone;
				obj.isSpecialWeapon = true;
				obj.baseDamage = damage = baseDamage;
			}
			if (stateFrame == 21)
			{
				GameObj obj = MapManager.spawnWeapon(objParent, pos + transform.forward * -6 * scale, weaponNapalmExplode);
				obj.transform.localScale *= 0.85f + weaponLV * 0.15f;
				obj.weaponType = weaponNapalmClone;
				obj.isSpecialWeapon = true;
				obj.baseDamage = damage = baseDamage;
			}
			if (stateFrame == 30)
			{
				GameObj obj = MapManager.spawnWeapon(objParent, pos + transform.forward * 9 * scale, weaponNapalmExplode);
				obj.transform.localScale *= 0.85f + weaponLV * 0.15f;
				obj.weaponType = weaponNapalmClone;
				obj.isSpecialWeapon = true;
				obj.baseDamage = damage = baseDamage;
			}
			if (stateFrame == 31)
			{
				GameObj obj = MapManager.spawnWeapon(objParent, pos + transform.forward * -9 * scale, weaponNapalmExplode);
				obj.transform.localScale *= 0.85f + weaponLV * 0.15f;
				obj.weaponType = weaponNapalmClone;
				obj.isSpecialWeapon = true;
				obj.baseDamage = damage = baseDamage;
			}

			// From tick 31 the burst becomes a clone itself and falls into the clone branch below
			// in the same tick.
			if (stateFrame >= 31)
				weaponType = weaponNapalmClone;
		}
		
		// Clones, including retyped bursts, are removed on their 40th tick.
		if (weaponType == weaponNapalmClone || weaponType == weaponNapalmEnemyClone)
		{
			if (stateFrame >= 40)
			{
				MapManager.removeObject(this);
				return;
			}
		}
		
		// The enemy napalm canister deals no damage itself; its explosion carries baseDamage.
		if (weaponType == weaponNapalmEnemy)
		{
			if (objParent == null)
			{
				Destroy(gameObject);
				return;
			}
			if (stateFrame == 1)
			{
				Common.PlayForcedSound("bombdrop");
				damage = 0;
				vel = transform.forward * 0.45f;
				vel.y = -0.1f;
				grav.y = -0.02f;
				// The black-bird boss throws the canister backward with a gentler fall.
				if (objParent && objParent.defaultState == Enemy.BOSSBLACKBIRD)
				{
					vel = transform.forward * -0.3f;
					vel.y = -0.02f;
					grav.y = -0.01f;
				}
				
				// Levels the roll before the throw.
				transform.LookAt(pos + transform.forward, Vector3.up);
				vel += MapManager.scrollVel;
			}
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY+5)
			{
				MapManager.removeObject(this);
				return;
			}
			
			if (colFrame == Common.FrameCount())
			{
				if (objDie)
				{

					GameObj obj = MapManager.spawnWeapon(objParent, pos, weaponNapalmEnemyExplode);
					obj.damage = baseDamage;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		// Same spreading pattern as the player burst, with fixed offsets of ±4, ±8 and ±12 units
		// and each flame given baseDamage.
		if (weaponType == weaponNapalmEnemyExplode)
		{
			if (objParent == null)
			{
				Destroy(gameObject);
				return;
			}
			if (stateFrame == 1)
			{
				Common.PlayForcedSound("firebomb");
			}
			
			if (stateFrame == 10)
			{
				GameObj obj = MapManager.spawnWeapon(objParent, pos + transform.forward * 4, weaponNapalmEnemyExplode);
				obj.damage = baseDamage;
				obj.weaponType = weaponNapalmClone;
			}
			
			if (stateFrame == 11)
			{
				GameObj obj = MapManager.spawnWeapon(objParent, pos + transform.forward * -4, weaponNapalmEnemyExplode);
				obj.weaponType = weaponNapalmClone;
				obj.damage = baseDamage;
			}
			if (stateFrame == 20)
			{
				GameObj obj = MapManager.spawnWeapon(objParent, pos + transform.forward * 8, weaponNapalmEnemyExplode);
				obj.weaponType = weaponNapalmClone;
				obj.damage = baseDamage;
			}
			if (stateFrame == 21)
			{
				GameObj obj = MapManager.spawnWeapon(objParent, pos + transform.forward * -8, weaponNapalmEnemyExplode);
				obj.weaponType = weaponNapalmClone;
				obj.damage = baseDamage;
			}
			if (stateFrame == 30)
			{
				GameObj obj = MapManager.spawnWeapon(objParent, pos + transform.forward * 12, weaponNapalmEnemyExplode);
				obj.weaponType = weaponNapalmClone;
				obj.damage = baseDamage;
			}
			if (stateFrame == 31)
			{
				GameObj obj = MapManager.spawnWeapon(objParent, pos + transform.forward * -12, weaponNapalmEnemyExplode);
				obj.weaponType = weaponNapalmClone;
				obj.damage = baseDamage;
			}

			if (stateFrame >= 31)
				weaponType = weaponNapalmClone;
		}
		
		// The heal bomb, which on its first tick clears weapons not on team 1 and spawns a heal on
		// each team-1 Player.
		if (weaponType == weaponHeal)
		{
			if (stateFrame == 1)
			{
				// Grows with weaponLV (0.6 + 0.2 × weaponLV) and deals 3 + 0.5 × weaponLV damage.
				transform.localScale *= 0.6f+weaponLV*0.2f;
				isSpecialWeapon = true;
				baseDamage = damage = 3+weaponLV*0.5f;
				// Removing at i then stepping i back keeps the index on the next unvisited entry.
				// Each cleared weapon shows an effect at the heal bomb's position, not at the
				// cleared weapon.
				for (int i = 0; i < weaponList.Count; i++)
				{
					Weapon wep = (Weapon)weaponList[i];
					if (wep.teamID != 1)
					{
						Instantiate(MapManager.GetInstance().fxList[2], transform.position, Quaternion.identity);
						Destroy(wep.gameObject);
						weaponList.RemoveAt(i);
						i--;
					}
				}
				// Every team-1 object that has a Player component gets its own weaponHealClone.
				foreach (DictionaryEntry i in MapManager.objectMap)
				{
					GameObj obj = (GameObj)i.Value;
					if (obj && obj.teamID == 1 && obj.GetComponent<Player>())
					{
						MapManager.spawnWeapon(obj, obj.pos, weaponHealClone);
					}
				}
			}
			
			// Grows ×1.11 per tick for 13 ticks (about ×3.9) while alpha falls from 1 by 1/15 per
			// tick, and the bomb is removed after tick 15.
			if (stateFrame < 14)
				transform.localScale *= 1.11f;
			float sc = 1.0f-stateFrame/15f;
			GetComponentInChildren<SpriteRenderer>().color = new Color(1,1,1,sc);
			if (stateFrame > 15)
			{
				MapManager.removeObject(this);
				return;
			}
		}
		
		// Heals the parent once on the first tick, then follows the parent for 240 ticks as a
		// visual.
		if (weaponType == weaponHealClone)
		{
			if (stateFrame == 1)
			{
				// The heal is 5 + 10% of maxHP + 2 × weaponLV, capped at maxHP. For example, maxHP
				// 100 at weaponLV 2 restores 19.
				objParent.hp += 5 + objParent.maxHP * 0.1f;
				objParent.hp += weaponLV * 2;
				if (objParent.hp > objParent.maxHP)
					objParent.hp = objParent.maxHP;
			}
			transform.position = objParent.pos;
			if (stateFrame > 240)
			{
				MapManager.removeObject(this);
			}
		}
		// The screen clear: damage 10 × aiHPRatio, the same weaponList sweep as the heal, and a
		// burst that grows ×1.2 per tick for 13 ticks (about ×10.7) while fading.
		if (weaponType == weaponClear)
		{
			if (stateFrame == 1)
			{
				baseDamage = damage = 10*GameUI.aiHPRatio;
				for (int i = 0; i < weaponList.Count; i++)
				{
					Weapon wep = (Weapon)weaponList[i];
					if (wep.teamID != 1)
					{
						Instantiate(MapManager.GetInstance().fxList[2], transform.position, Quaternion.identity);
						Destroy(wep.gameObject);
						weaponList.RemoveAt(i);
						i--;
					}
				}
			}
			
			if (stateFrame < 14)
				transform.localScale *= 1.2f;
			float sc = 1.0f-stateFrame/15f;
			GetComponentInChildren<SpriteRenderer>().color = new Color(1,1,1,sc);
			if (stateFrame > 15)
			{
				MapManager.removeObject(this);
				return;
			}
		}
		
		// An air strike pinned to the camera target. It keeps the player from taking hits while it
		// runs.
		if (weaponType == weaponAirStrike)
		{
			
			isSpecialWeapon = true;
			baseDamage = damage = 0.8f+weaponLV*0.1f;
			transform.position = MapManager.targetCamPos;
			
			// For the first 19 ticks the three "tie" children advance by a shrinking step from
			// 0.38 down to 0.02, 3.8 units in total.
			if (stateFrame < 20)
			{
				var stepY = 0.4f+stateFrame*-0.02f;
				for (int i = 0; i < 3; i++)
				{
					Transform tie = transform.Find("tie"+i);
					tie.position += transform.forward * stepY;
				}
			}
			
			Player pla = Player.GetMyPlayer();
			// invFrame is refreshed 5 frames ahead on every tick, so protection lasts until
			// shortly after the strike ends.
			if (pla)
				pla.invFrame = Common.FrameCount()+5;
			
			// Before tick 70 each tie bobs on a sine/cosine path, phase-shifted by 2 radians per
			// tie.
			if (stateFrame < 70)
			{
				angle += 0.3f;
				for (int i = 0; i < 3; i++)
				{
					var ang = angle + i*2;
					Transform tie = transform.Find("tie"+i);
					tie.position += transform.forward * Mathf.Sin(ang) * 0.1f;
					tie.position += transform.up * Mathf.Cos(ang) * 0.07f;
				}
			}
			// After tick 60 the ties fly forward 0.3 per tick and each drops a plasma shot every
			// third tick. The shot gets a random steep pitch from 80 plus Common.Rnd(40), and its
			// own area attack child is switched off.
			if (stateFrame > 60)
			{
				for (int i = 0; i < 3; i++)
				{
					Transform tie = transform.Find("tie"+i);
					tie.position += transform.forward * 0.3f;
					if (stateFrame % 3 == 1)
					{
						GameObj obj = MapManager.spawnWeapon(this, tie.position + tie.forward*2f+tie.up*-3f+Vector3.back*3,weaponPlasmaShot);
						obj.transform.eulerAngles = new Vector3(80+Common.Rnd(40),-90,0);
						obj.transform.Find("areaattack").gameObject.SetActive(false);
					}
				}
			}
			// The strike's own area attack is switched on at stateFrame % 10 == 1 and off at == 8,
			// so it pulses 7 ticks on and 3 off.
			if (stateFrame > 60 && stateFrame % 10 == 1)
			{
				transform.Find("areaattack").gameObject.SetActive(true);
			}
			if (stateFrame > 60 && stateFrame % 10 == 8)
			{
				transform.Find("areaattack").gameObject.SetActive(false);
			}
			if (stateFrame > 60)
			{
				alpha = Mathf.Sin(stateFrame * 0.5f);
				transform.Find("sprite").GetComponent<SpriteRenderer>().color = new Color(1,1,1,alpha);
			}
		
			// Duration grows 20 ticks per weapon level: 180 ticks at weaponLV 1, 220 at weaponLV
			// 3.
			var len = 180 + (weaponLV-1) * 20;
			if (stateFrame > len)
			{
				MapManager.removeObject(this);
				return;
			}
		}
		
		// An enemy homing missile. hp 0.1 means any damage it takes destroys it.
		if (weaponType == crushinatorHoming)
		{
			if (stateFrame == 1)
			{

				hp = 0.1f;
				targetObj = MapManager.getClosestEnemy(this);
				endFrame = 120;
				walkSpeed = 0.22f+0.08f*GameUI.aiBulletSpeedRatio;
			}

			// Every fifth tick it retargets if the target is lost and, before tick 100, bends its
			// facing toward the target by a lerp factor of 0.1 + 0.04 × ratio. The factor doubles
			// on ticks 16 to 39 for a sharp early turn.
			if (stateFrame % 5 == 1)
			{
				if (targetObj == null)
					targetObj = MapManager.getClosestEnemy(this);
				if (targetObj != null && stateFrame < 100)
				{
					var amount = 0.1f+GameUI.aiBulletSpeedRatio*0.04f;
					if (stateFrame > 15 && stateFrame < 40)
						amount *= 2;
					Vector3 dirEnemy = Vector3.Normalize(targetObj.pos - pos);
					transform.LookAt(pos + Vector3.Lerp(transform.forward,dirEnemy,amount));
				}
			}
			
			// A trail effect every fourth tick with random roll.
			if (stateFrame %4 == 1)
			{
				GameObject o = Instantiate(MapManager.GetInstance().fxList[1], pos, transform.rotation);
				o.transform.eulerAngles = new Vector3(0,0,Common.Rnd(360));
			}
			// Brakes 3% per tick on ticks 11 to 29, then speeds up by 0.005 per tick until 0.25 +
			// 0.15 × ratio.
			if (stateFrame > 10 && stateFrame < 30)
			{
				walkSpeed *= 0.97f;

			}
			if (stateFrame > 30 && walkSpeed < 0.25f + 0.15f*GameUI.aiBulletSpeedRatio)
				walkSpeed += 0.005f;
			
			vel = transform.forward * walkSpeed;
			// Depth follows the target so the missile stays in the target's plane.
			if (targetObj)
			{
				pos.z = targetObj.pos.z;
			}
			transform.position = pos += vel;
			
			
			// The removal margin is widened by 15 units so the missile can swing outside the view
			// while turning.
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX+15 || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY+15)
			{
				MapManager.removeObject(this);
				return;
			}
			if (attackFrame > 0 || colFrame == Common.FrameCount() || hp <= 0)
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		// Spawned eight at a time by blackBirdBomb. Same homing pattern with a gentler 0.07 + 0.07
		// × ratio turn, steering only after tick 5, at constant speed, and removed beyond
		// removeRangeX outside the view.
		if (weaponType == blackBirdHoming)
		{
			if (stateFrame == 1)
			{
				
				hp = 0.1f;
				targetObj = MapManager.getClosestEnemy(this);
				endFrame = 120;
				walkSpeed = 0.1f+0.1f*GameUI.aiBulletSpeedRatio;
			}
			
			if (stateFrame%5 == 1)
			{
				if (targetObj == null)
					targetObj = MapManager.getClosestEnemy(this);
				if (targetObj != null && stateFrame > 5 && stateFrame < 100)
				{
					var amount = 0.07f + GameUI.aiBulletSpeedRatio*0.07f;
					Vector3 dirEnemy = Vector3.Normalize(targetObj.pos - pos);
					transform.LookAt(pos + Vector3.Lerp(transform.forward,dirEnemy,amount));
				}
			}
			
			vel = transform.forward * walkSpeed;
			if (targetObj)
			{
				pos.z = targetObj.pos.z;
			}
			transform.position = pos += vel;
			
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX+removeRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY+removeRangeX)
			{
				MapManager.removeObject(this);
				return;
			}
			if (attackFrame > 0 || colFrame == Common.FrameCount() || hp <= 0)
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		// Homing missile whose turn rate rises with its speed (0.2 + 0.1 × walkSpeed),
		// accelerating by 0.0015 per tick up to 0.4 × ratio.
		if (weaponType == maliceHoming)
		{
			if (stateFrame == 1)
			{
				hp = 0.1f;
				targetObj = MapManager.getClosestEnemy(this);
				endFrame = 120;
				walkSpeed = 0.2f;
			}
			
			if (stateFrame%5 == 1)
			{
				if (targetObj == null)
					targetObj = MapManager.getClosestEnemy(this);
				if (targetObj != null && stateFrame > 5 && stateFrame < 100)
				{
					var amount = 0.2f + walkSpeed*0.1f;
					Vector3 dirEnemy = Vector3.Normalize(targetObj.pos - pos);
					transform.LookAt(pos + Vector3.Lerp(transform.forward,dirEnemy,amount));
				}
			}
			
			if (walkSpeed < 0.4f * GameUI.aiBulletSpeedRatio)
				walkSpeed += 0.0015f;
			vel = transform.forward * walkSpeed;
			if (targetObj)
			{
				pos.z = targetObj.pos.z;
			}
			transform.position = pos += vel;
			
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX+removeRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY+removeRangeX)
			{
				MapManager.removeObject(this);
				return;
			}
			if (attackFrame > 0 || colFrame == Common.FrameCount()|| hp <= 0)
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		// Slow homing ball with a spinning sprite, speeding up by 0.003 per tick after tick 5. It
		// is removed only when off range or on crashing, not when attacking.
		if (weaponType == halcyonBall)
		{
			if (stateFrame == 1)
			{

				hp = 0.1f;
				targetObj = MapManager.getClosestEnemy(this);
				endFrame = 120;
				walkSpeed = 0.09f+0.05f*GameUI.aiBulletSpeedRatio;
			}
			
			if (stateFrame%5 == 1)
			{
				if (targetObj == null)
					targetObj = MapManager.getClosestEnemy(this);
				if (targetObj != null && stateFrame > 5 && stateFrame < 100)
				{
					var amount = 0.08f + GameUI.aiBulletSpeedRatio*0.04f;
					Vector3 dirEnemy = Vector3.Normalize(targetObj.pos - pos);
					transform.LookAt(pos + Vector3.Lerp(transform.forward,dirEnemy,amount));
				}
			}
			
		
			
			if (stateFrame > 5 && walkSpeed < 0.1f+0.13f*GameUI.aiBulletSpeedRatio)
				walkSpeed += 0.003f;
			
			objLink[0].transform.eulerAngles = new Vector3(0,0,stateFrame*10);
			vel = transform.forward * walkSpeed;
			if (targetObj)
			{
				pos.z = targetObj.pos.z;
			}
			transform.position = pos += vel;
			
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX+removeRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY+removeRangeX)
			{
				MapManager.removeObject(this);
				return;
			}
			if (crashFrame == Common.FrameCount())
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		
		
		
		
		// A charge-up effect held 3 units in front of its parent, matching the parent's yaw and
		// pitch. It is destroyed when the parent's hp reaches 0.
		if (weaponType == fxCharge || weaponType == fxCharge2)
		{
			
			targetObj = objParent;
			if (!targetObj)
				return;
			
			if (targetObj.hp <= 0)
			{
				Destroy(gameObject);
				return;
			}
			
			
			euler = targetObj.transform.eulerAngles;
			euler.z = 0;
			transform.eulerAngles = euler;
			transform.position = targetObj.transform.position + targetObj.transform.forward * 3 + MapManager.scrollVel;
			
			
			// The ball grows 0.05 per tick up to 3× (reached at tick 40) while the spark shrinks
			// from 5× to nothing by tick 100, the two spinning in opposite directions.
			Transform tr = transform.Find("ball");
			tr.eulerAngles = new Vector3(0,0,stateFrame*5);
			var scale = 1 + stateFrame * 0.05f;
			if (scale > 3)
				scale = 3;
			tr.localScale = Vector3.one * scale;
			
			tr = transform.Find("spark");
			tr.eulerAngles = new Vector3(0,0,stateFrame*-5);
			scale = 5 - stateFrame * 0.05f;
			if (scale < 0)
				scale = 0;
			tr.localScale = Vector3.one * scale;
			
			
		}
		
		// Charge shots. hp is set equal to damage (6 small, 10 for weaponCharge, 18 for
		// weaponCharge2) and onAttack drains it by the damage dealt, so a shot can pierce until it
		// has spent its own damage.
		if (weaponType == weaponCharge || weaponType == weaponCharge2 || weaponType == weaponChargeSmall)
		{
			if (stateFrame == 1)
			{
				transform.LookAt(pos + transform.forward, Vector3.up);
				baseDamage = damage = 6;
				if (weaponType == weaponCharge)
					baseDamage = damage = 10;
				if (weaponType == weaponCharge2)
					baseDamage = damage = 18;
				hp = damage;
				
			}
			// invFrame is kept 10 frames ahead on every tick.
			invFrame = Common.FrameCount()+10;
			vel = MapManager.scrollVel + transform.forward*1.2f;
			
			 
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY)
			{
				MapManager.removeObject(this);
				return;
			}
			if (hp <= 0 || crashFrame == Common.FrameCount())
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		// A shield 4 units in front of the parent, stored in the parent's objPet[2] slot, with
		// damage 2 on team 1.
		if (weaponType == shieldPaul)
		{
			targetObj = objParent;
			if (!targetObj)
				return;
			
			targetObj.objPet[2] = this;
			euler = targetObj.transform.eulerAngles;
			euler.z = 0;
			transform.eulerAngles = euler;
			baseDamage = damage = 2;
			teamID = 1;
			transform.position = targetObj.transform.position + targetObj.transform.forward * 4;
			var scale = transform.localScale;
			// The random height scale and a flip for 3 ticks out of every 6 make it flicker.
			scale.y = 0.9f + Common.Rnd(0.2f);
			if (stateFrame %6 < 3)
				scale.y *= -1;
			transform.localScale = scale;
			// Turning the area attack child off and on every 5 ticks restarts its contacts, so
			// anything still overlapping can be hit again.
			if (stateFrame%5 == 0)
			{
				transform.Find("areaattack").gameObject.SetActive(false);
				transform.Find("areaattack").gameObject.SetActive(true);
			}
		}
		
		// Same shield as shieldPaul but placed 4 units behind the parent.
		if (weaponType == shieldTed)
		{
			targetObj = objParent;
			if (!targetObj)
				return;
			
			targetObj.objPet[2] = this;
			euler = targetObj.transform.eulerAngles;
			euler.z = 0;
			transform.eulerAngles = euler;
			baseDamage = damage = 2;
			teamID = 1;
			transform.position = targetObj.transform.position + targetObj.transform.forward * -4;
			var scale = transform.localScale;
			scale.y = 0.9f + Common.Rnd(0.2f);
			if (stateFrame %6 < 3)
				scale.y *= -1;
			transform.localScale = scale;
			if (stateFrame%5 == 0)
			{
				transform.Find("areaattack").gameObject.SetActive(false);
				transform.Find("areaattack").gameObject.SetActive(true);
			}
		}
		
		// A plasma emitter held above and ahead of the parent, aimed 25 units along the parent's
		// facing.
		if (weaponType == weaponPlasma)
		{
			targetObj = objParent;
			if (!targetObj)
				return;

			baseDamage = damage = 1f;
			
			teamID = 1;
			transform.position = targetObj.transform.position + targetObj.transform.forward + Vector3.up * 2;
			transform.LookAt(targetObj.pos + targetObj.transform.forward * 25);

			// Fires on ticks 1, 5, …, 49 of every 60, 13 shots, then pauses 10 ticks. Each shot
			// scales by 0.8 + 0.08 × weaponLV.
			if (stateFrame %4 == 1 && stateFrame %60 < 50)
			{
				GameObj obj = MapManager.spawnWeapon(this, pos + transform.forward*2,weaponPlasmaShot);
				obj.transform.localScale *= 0.8f+weaponLV*0.08f;
			}
			
			// Lasts 100 + 10 × weaponLV ticks.
			var len = 100 + weaponLV*10;
			if (stateFrame >= len)
			{
				Destroy(gameObject);
				return;
			}
		}
		
		
		if (weaponType == weaponPlasmaShot)
		{
			vel = MapManager.scrollVel + transform.forward * 1.2f;
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY)
			{
				MapManager.removeObject(this);
				return;
			}
			if (stateFrame > 30 || attackFrame > 0 ||colFrame == Common.FrameCount())
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		
		
		// A diagonal emitter above the parent, with damage 1.1 + 0.1 × weaponLV.
		if (weaponType == weaponDiagonal)
		{
			targetObj = objParent;
			if (!targetObj)
				return;
			isSpecialWeapon = true;
			
			baseDamage = damage = 1.1f+weaponLV*0.1f;
			
			teamID = 1;
			transform.position = targetObj.transform.position + targetObj.transform.forward + Vector3.up * 2;

			// Every third tick it fires a shot aimed at forward-plus-up, 45° upward when forward
			// is horizontal.
			if (stateFrame %3 == 1)
			{
				GameObj obj = MapManager.spawnWeapon(this, pos,weaponDiagonalShot);
				obj.transform.LookAt(pos + transform.forward + Vector3.up);
				obj.transform.localScale *= 0.9f+weaponLV*0.1f;
			}

			var len = 360 + weaponLV*30;
			if (stateFrame >= len)
			{
				Destroy(gameObject);
				return;
			}
		}
		
		
		// The diagonal shot sets its damage to 2 every tick, so the emitter's damage does not
		// carry over.
		if (weaponType == weaponDiagonalShot)
		{
			baseDamage = damage = 2;
			vel = MapManager.scrollVel + transform.forward * 1f;
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY)
			{
				MapManager.removeObject(this);
				return;
			}
			if (stateFrame > 30 || attackFrame > 0 ||colFrame == Common.FrameCount())
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		// A shot that skims along the ground.
		if (weaponType == weaponSurfer)
		{
			if (stateFrame == 1)
			{
				vel = MapManager.scrollVel + Vector3.down*0.3f;
				damage = baseDamage*3 * transform.localScale.y;
			}
			vel += transform.forward * 0.03f;
			// Distance to the nearest wall straight below.
			var distBottom = Common.getWallDist(pos,Vector3.down);
			
			vel *= 0.98f;
			
			// Falls 0.1 faster per tick until it reaches -0.5.
			if (vel.y > -0.5f)
				vel.y -= 0.1f;
			
			// Within 5 units of the ground, vertical speed is replaced by scroll.y - (distance -
			// 3) × 0.3, pulling the shot toward a 3-unit ride height. At a distance of 4 it moves
			// down 0.3; at 2 it moves up 0.3.
			if (distBottom < 5)
				vel.y = MapManager.scrollVel.y - (distBottom - 3) * 0.3f;
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY)
			{
				MapManager.removeObject(this);
				return;
			}
			if (attackFrame > 0 || colFrame == Common.FrameCount())
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}

		// A short rear shot, removed after 11 ticks.
		if (weaponType == weaponRear)
		{
			damage = baseDamage*1;
			vel = MapManager.scrollVel + transform.forward * 1.2f;
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY)
			{
				MapManager.removeObject(this);
				return;
			}
			if (stateFrame > 11 || attackFrame > 0 || colFrame == Common.FrameCount())
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}

		// A one-tick launcher. It protects the player for 30 frames, clears enemy-team weapons,
		// fires a fan of homing shots and removes itself in the same tick.
		if (weaponType == weaponHoming)
		{
			if (stateFrame == 1)
			{
				Player pla = Player.GetMyPlayer();
				if (pla)
					pla.invFrame = Common.FrameCount()+30;
			}
			
			for (int i = 0; i < weaponList.Count; i++)
			{
				Weapon wep = (Weapon)weaponList[i];
				if (wep.teamID != 1)
				{
					Instantiate(MapManager.GetInstance().fxList[2], transform.position, Quaternion.identity);
					Destroy(wep.gameObject);
					weaponList.RemoveAt(i);
					i--;
				}
			}
			
			// 4 + (weaponLV - 1) shots spaced 45°, starting 120° from the launcher's heading. At
			// weaponLV 1 that is headings +120, +165, +210 and +255.
			var shotCount = 4 + (weaponLV-1);
			angle = Mathf.Atan2(transform.forward.x, transform.forward.y);
			float ang = angle * 180 / Mathf.PI;
			ang += 120;
			for (int i = 0; i < shotCount; i++)
			{
				GameObj obj = MapManager.spawnWeapon(this,pos + MapManager.scrollVel,weaponHomingShot);
				obj.transform.eulerAngles = euler = new Vector3(ang,90,0);
				obj.euler = euler;
				ang += 45;
			}
			MapManager.removeObject(this);
			return;
		}
		
		// Player homing shot whose hp pool equals its damage, 4 × base - 0.25 × weaponLV, and is
		// drained by onAttack.
		if (weaponType == weaponHomingShot)
		{
			if (stateFrame == 1)
			{
				targetObj = MapManager.getClosestEnemy(this);
				endFrame = 120;
				walkSpeed = 0.2f;
				damage = baseDamage*4-weaponLV*0.25f;
				hp = damage;
			}
			// invFrame is kept 2 frames ahead every tick.
			invFrame = Common.FrameCount()+2;
			if (stateFrame%5 == 1)
			{
				if (targetObj == null)
					targetObj = MapManager.getClosestEnemy(this);
				if (targetObj != null && stateFrame < 100)
				{
					// The turn factor starts at 0.1 and grows by 0.02 per tick, reaching its 0.5
					// cap at tick 20.
					var amount = 0.1f+stateFrame*0.02f;
					if (amount > 0.5f)
						amount = 0.5f;
					Vector3 dirEnemy = Vector3.Normalize(targetObj.pos - pos);
					transform.LookAt(pos + Vector3.Lerp(transform.forward,dirEnemy,amount));
				}
			}
			
			if (stateFrame %4 == 1)
			{
				GameObject o = Instantiate(MapManager.GetInstance().fxList[1], pos, transform.rotation);
				o.transform.eulerAngles = new Vector3(0,0,Common.Rnd(360));
			}
			// Accelerates by 0.01 per tick up to 0.9.
			if (walkSpeed < 0.9f)
				walkSpeed += 0.01f;
			
			vel = transform.forward*walkSpeed;
			transform.position = pos += vel;
			

			// This branch removes the shot when its hp pool is empty.
			if (hp <= 0)
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		// A pair of rings orbiting the parent. The original protects the parent, clears enemy-team
		// weapons within 12 units and spawns a clone, then shifts its own angle by π so the two
		// sit on opposite sides.
		if (weaponType == weaponRing || weaponType == weaponRingClone)
		{
			if (stateFrame == 1)
			{
				isSpecialWeapon = true;
				if (weaponType == weaponRing)
				{
					if (objParent)
						objParent.invFrame = Common.FrameCount()+30;
					
					for (int i = 0; i < weaponList.Count; i++)
					{
						Weapon wep = (Weapon)weaponList[i];
						if (wep.teamID != 1 && Common.getDist3(wep.pos,pos) < 12)
						{
							Instantiate(MapManager.GetInstance().fxList[2], transform.position, Quaternion.identity);
							Destroy(wep.gameObject);
							weaponList.RemoveAt(i);
							i--;
						}
					}
					
					var obj = MapManager.spawnWeapon(objParent, pos,weaponRing);
					obj.weaponType = weaponRingClone;
					angle += Mathf.PI;
				}
			}
			baseDamage = damage = 1.3f;
			targetObj = objParent;
			if (!targetObj)
				return;
			
			// The orbit radius grows 0.8 per tick to 10 by tick 10, holds until maxFrame (30 + 5 ×
			// weaponLV), then shrinks 0.4 per tick. The ring is destroyed 20 ticks later, when the
			// raw radius is back at 2.
			float dist = 2 + stateFrame * 0.8f;
			var sc = 1 + stateFrame * 0.06f;
			var maxFrame = 30 + weaponLV*5;
			if (stateFrame > 10)
			{
				dist = 10;
				sc = 1.6f;
			}
			if (stateFrame > maxFrame)
			{
				dist = 10 - (stateFrame - maxFrame) * 0.4f;
				sc = 1.6f - (stateFrame - maxFrame) * 0.03f;
			}
			// Both radius and scale then scale with level. At weaponLV 1 the held radius is 10 ×
			// 0.68 = 6.8.
			dist *= 0.6f + weaponLV*0.08f;
			sc *= 0.7f+weaponLV*0.08f;
			transform.localScale = Vector3.one * sc;
			// Orbits at 0.5 radians per tick, and the ring's pitch is set from the same angle so
			// it faces along its orbit.
			angle += 0.5f;
			
			pos.x = targetObj.pos.x + Mathf.Sin(angle) * dist;
			pos.y = targetObj.pos.y + Mathf.Cos(angle) * dist;
			pos += MapManager.scrollVel;
			
			transform.position = pos;
			euler.y = 90;
			euler.x = angle * 180 / Mathf.PI;
			euler.z = 0;
			transform.eulerAngles = euler;
			if (stateFrame > maxFrame + 20)
			{
				Destroy(gameObject);
				return;
			}
		}
		
		// Shared logic for pets. targetObj is the owner and must already be assigned.
		if (weaponType >= petFree && weaponType <= petFree + 9)
		{
			// Without an owner the pet waits up to 60 ticks for one, then destroys itself.
			if (!targetObj)
			{
				if (stateFrame > 60)
				{
					Destroy(gameObject);
				}
				return;
			}
			if (targetObj.hp <= 0)
			{
				Destroy(gameObject);
				return;
			}
			// Registers in the owner's objPet[0] slot and copies the owner's rotation.
			targetObj.objPet[0] = this;
			transform.eulerAngles = targetObj.transform.eulerAngles;
			baseDamage = damage = 1.5f;
			teamID = 1;
			// Every pet except the trail pet eases 30% of the remaining distance per tick toward 4
			// units above (slot 0) or below the owner.
			if (weaponType != petTrail)
			{
				if (petSlotID == 0)
					targetPos = targetObj.pos + Vector3.up * 4;
				else
					targetPos = targetObj.pos + Vector3.up * -4;
				pos += (targetPos - pos) * 0.3f;
				transform.position = pos;
			}
			
			// Free and laser pets fire on ticks 1 and 7 of each 30. Bomb pets fire once per 30
			// ticks and homing pets once per 60. Every pet shot is given damage 0.9.
			if (weaponType == petFree && stateFrame%30 < 12 && stateFrame%6 == 1)
			{
				GameObj obj = MapManager.spawnWeapon(this, pos,petFreeShot);
				obj.damage = 0.9f;
			}
			if (weaponType == petLaser && stateFrame%30 < 12 && stateFrame%6 == 1)
			{
				GameObj obj = MapManager.spawnWeapon(this, pos,petLaserShot);
				obj.damage = 0.9f;
			}
			if (weaponType == petBomb && stateFrame%30 == 1)
			{
				GameObj obj = MapManager.spawnWeapon(this, pos,petBombShot);
				obj.damage = 0.9f;
			}
			if (weaponType == petHoming && stateFrame%60 == 1)
			{
				GameObj obj = MapManager.spawnWeapon(this, pos,petHomingShot);
				obj.damage = 0.9f;
			}
			// The regen pet shows its effect on ticks 1 and 10 of every 180 and heals 4 hp on tick
			// 1, capped at maxHP.
			if (weaponType == petRegen)
			{
				if (stateFrame%180 == 1 || stateFrame%180 == 10)
				{
					Instantiate(MapManager.GetInstance().fxList[3], pos, Quaternion.identity);
				}
				if (stateFrame%180 == 1)
				{
					targetObj.hp += 4;
					if (targetObj.hp > targetObj.maxHP)
						targetObj.hp = targetObj.maxHP;
				}
			}
			// The spinning pet orbits at radius 4.2 and 0.12 radians per tick (about 52 ticks per
			// turn), firing on ticks 1, 7 and 13 of each 30.
			if (weaponType == petSpinning)
			{
				angle += 0.12f;
				pos = targetObj.pos;
				pos.x += Mathf.Sin(angle) * 4.2f;
				pos.y += Mathf.Cos(angle) * 4.2f;
				transform.position = pos;
				
				
				if (stateFrame%30 < 18 && stateFrame%6 == 1)
				{
					GameObj obj = MapManager.spawnWeapon(this, pos,petSpinningShot);
					obj.damage = 0.9f;
				}
			}
			if (weaponType == petTrail)
			{
				// The trail pet fires on ticks 1, 6, 11 and 16 of each 30.
				if (stateFrame%30 < 18 && stateFrame%5 == 1)
				{
					GameObj obj = MapManager.spawnWeapon(this, pos + transform.forward,petTrailShot);
					obj.damage = 0.9f;
				}
				// The trail holds 20 owner positions relative to the camera target, so it scrolls
				// with the camera. It is seeded once with 20 copies of (owner pos - targetCamPos)
				// × -4.
				if (trailList.Count < 1)
				{
					for (int i=0;i<20;i++)
						trailList.Add((targetObj.pos - MapManager.targetCamPos)* -4);
				}
				
				Vector3 last = ((Vector3)trailList[19]) + MapManager.targetCamPos;
				// A new sample is taken only after the owner moves more than 0.3 from the newest
				// one, and the oldest is dropped, so the list stays at 20.
				if (Common.getDist3(targetObj.pos, last) > 0.3f)
				{
					trailList.Add(targetObj.pos - MapManager.targetCamPos);
					trailList.RemoveAt(0);
				}
				
				// Slot 0 sits at sample 11 and slot 1 at sample 2, an older sample further back
				// along the owner's path.
				var offset = 11 - petSlotID*9;
				
				transform.position = pos = ((Vector3)trailList[offset]) + MapManager.targetCamPos;
			}
			// The rapid pet fires on ticks 1, 5, 9, 13, 17 and 21 of each 30.
			if (weaponType == petRapid && stateFrame%30 < 22 && stateFrame%4 == 1)
			{
				GameObj obj = MapManager.spawnWeapon(this, pos + transform.forward,petRapidShot);
				obj.damage = 0.9f;
			}
		}

		// Free-pet shots move at 0.8 and last 10 ticks.
		if (weaponType == petFreeShot)
		{
			vel = MapManager.scrollVel + transform.forward * 0.8f;
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY)
			{
				MapManager.removeObject(this);
				return;
			}
			if (stateFrame > 10 || attackFrame > 0 ||colFrame == Common.FrameCount())
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		if (weaponType == petLaserShot)
		{
			vel = MapManager.scrollVel + transform.forward * 1.2f;
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY)
			{
				MapManager.removeObject(this);
				return;
			}
			if (stateFrame > 30 || attackFrame > 0 ||colFrame == Common.FrameCount())
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		// The pet bomb falls like weaponBomb. Its first tick sets damage to 7 × baseDamage,
		// replacing the 0.9 the pet assigned.
		if (weaponType == petBombShot)
		{
			if (stateFrame == 1)
			{
				vel = transform.forward * 0.08f;
				vel.y = -0.05f;
				grav.y = -0.012f;
				vel += MapManager.scrollVel;
				damage = baseDamage*7;
			}
			Vector3 crouchDir = transform.forward + Vector3.down;
			Vector3 normDir = transform.forward;
			transform.LookAt(pos + Vector3.Lerp(normDir,crouchDir,0.02f));
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY)
			{
				MapManager.removeObject(this);
				return;
			}
			if (attackFrame > 0 || colFrame == Common.FrameCount())
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		// The pet homing shot: hp 1, turn factor 0.18 + 0.02 per tick capped at 0.5 (reached at
		// tick 16), speeding up by 0.007 per tick to 0.8, with a 10-unit removal margin.
		if (weaponType == petHomingShot)
		{
			if (stateFrame == 1)
			{
				hp = 1f;
				targetObj = MapManager.getClosestEnemy(this);
				endFrame = 120;
				walkSpeed = 0.1f;
				damage = baseDamage*3;
			}
			
			if (stateFrame%5 == 1)
			{
				if (targetObj == null)
					targetObj = MapManager.getClosestEnemy(this);
				if (targetObj != null && stateFrame < 100)
				{
					var amount = 0.18f + stateFrame*0.02f;
					if (amount > 0.5f)
						amount = 0.5f;
					Vector3 dirEnemy = Vector3.Normalize(targetObj.pos - pos);
					transform.LookAt(pos + Vector3.Lerp(transform.forward,dirEnemy,amount));
				}
			}
			
			if (stateFrame %4 == 1)
			{
				GameObject o = Instantiate(MapManager.GetInstance().fxList[1], pos, transform.rotation);
				o.transform.eulerAngles = new Vector3(0,0,Common.Rnd(360));
			}
			if (walkSpeed < 0.8f)
				walkSpeed += 0.007f;
			
			vel = transform.forward*walkSpeed;
			transform.position = pos += vel;
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX+10 || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY+10)
			{
				MapManager.removeObject(this);
				return;
			}
			if (attackFrame > 0 || colFrame == Common.FrameCount())
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		if (weaponType == petSpinningShot)
		{
			vel = MapManager.scrollVel + transform.forward * 1.2f;
		
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY)
			{
				MapManager.removeObject(this);
				return;
			}
			if (stateFrame > 30 || attackFrame > 0 ||colFrame == Common.FrameCount())
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		if (weaponType == petTrailShot)
		{
			vel = MapManager.scrollVel + transform.forward * 1.2f;
		
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY)
			{
				MapManager.removeObject(this);
				return;
			}
			if (stateFrame > 30 || attackFrame > 0 ||colFrame == Common.FrameCount())
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
		
		if (weaponType == petRapidShot)
		{
			vel = MapManager.scrollVel + transform.forward * 1.4f;
		
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x)>MapManager.camRangeX || Mathf.Abs(pos.y - MapManager.targetCamPos.y)>MapManager.camRangeY)
			{
				MapManager.removeObject(this);
				return;
			}
			if (stateFrame > 30 || attackFrame > 0 ||colFrame == Common.FrameCount())
			{
				if (objDie)
				{
					GameObject o = Instantiate(objDie, transform.position, transform.rotation);
					o.transform.LookAt(MyCamera.getInstance().transform.position);
					o.transform.position += o.transform.forward;
				}
				MapManager.removeObject(this);
				return;
			}
		}
	}
	
	/// <summary>
	/// Switches off the BoxCollider on tick 6, so this object can register hits only during its
	/// first five ticks.
	/// </summary>
	private void doFXBallHit () {
		
		if (stateFrame == 6)
		{
			GetComponent<BoxCollider>().enabled = false;
		}
		
	}
	
	/// <summary>
	/// A player turret that sinks each tick. Damage is 8 + 2 × weaponLevel[9].
	/// </summary>
	private void doTurret () {
		
		teamID = 1;
		baseDamage = 8 + GameUI.weaponLevel[9]*2;
		
		vel.y = -1;
		
		// Every 120 ticks it re-aims at the closest enemy in the x-z plane, snapping the yaw to
		// 45° steps. For example, an exact bearing of 100° becomes round(100 / 45) = 2 steps, or
		// 90°.
		if (stateFrame % 120 == 1)
		{
			targetObj = MapManager.getClosestEnemy(this);
			GameObject turret = transform.Find("turret").gameObject;
			if (targetObj)
			{
				var ang = Mathf.Atan2(targetObj.pos.x - pos.x,targetObj.pos.z - pos.z);
				var step = 360/8f /180 * Mathf.PI;
				ang = Mathf.RoundToInt(ang / step) * step;
				turret.transform.eulerAngles = new Vector3(0,ang * 180 / Mathf.PI,0);
			}
		}
		// Fires twice per cycle, 15 and 25 ticks after aiming, from 1.3 up and 1.5 forward of the
		// turret, and passes on team, damage and fallDamage 100.
		if (stateFrame % 120 == 15 || stateFrame % 120 == 25)
		{
			GameObject turret = transform.Find("turret").gameObject;
			Vector3 pStart = pos + Vector3.up *1.3f + turret.transform.forward * 1.5f;
			GameObject obj = Instantiate(objSpawn[0], pStart, turret.transform.rotation);
			GameObj gameObj = obj.GetComponent<GameObj>();
			gameObj.teamID = teamID;
			gameObj.fallDamage = 100;
			gameObj.damage = baseDamage;
		}
		
	}
	
	/// <summary>
	/// A shield effect that tracks its parent, keeps the parent's invFrame 20 frames ahead and
	/// expires after a level-based time. It is removed and destroyed as soon as the parent is gone.
	/// </summary>
	private void doShieldFX () {

		if (objParent == null)
		{
			MapManager.removeObject(this);
			Destroy(gameObject);
			return;
		}
		transform.position = objParent.pos + Vector3.back + Vector3.up;
		transform.localScale = (objParent.transform.localScale);
		
		objParent.invFrame = Common.FrameCount()+20;
		// Lasts 720 ticks plus 90 per level of weaponLevel[8]. At level 2 that is 900 ticks.
		float maxFrame = 12 * 60 + GameUI.weaponLevel[8] * 90;
		if (stateFrame > maxFrame)
		{
			MapManager.removeObject(this);
			Destroy(gameObject);
		}

		
	}
	
	/// <summary>
	/// Unity's fixed-step update, so every speed in this class is in units per physics tick.
	/// </summary>
	private void FixedUpdate () {
		// Incrementing before the check makes the first doWeapon call see stateFrame 1. A negative
		// starting stateFrame delays both the behaviour and the movement until it counts up past
		// 0.
		stateFrame ++;
		if (stateFrame > 0)
		{
			doWeapon();
			// Objects with isSpecialMove place themselves inside doWeapon, so this shared vel step
			// is skipped for them.
			if (!isSpecialMove)
				transform.position += vel;
		}
		// pos is synced to the final transform position so the next tick's checks use it.
		pos = transform.position;
		
		// Gravity and damping act after movement, so they shape the next tick's vel. They matter
		// only for branches that keep vel between ticks (the bombs, napalm and skybreaker), since
		// most branches rebuild vel every tick.
		vel.y += grav.y;
		vel.x *= velDamp.x;
		vel.y *= velDamp.y;
		vel.z *= velDamp.z;
	}
}
