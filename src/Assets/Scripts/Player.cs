/*
 * Runs the player ship as a frame-driven state machine. FixedUpdate reloads pos and euler from the
 * transform, advances stateFrame, and calls one do* handler for the current state. The flying
 * handlers read joystick or drag input from GameUI, keep the ship inside the camera rectangle from
 * MapManager, and fire weapons through MapManager.spawnWeapon on stateFrame modulo schedules
 * chosen by charID. Start makes the first Player to start the local one, builds its HP bar and
 * enters the fly-in state. In doFly the local ship sends S_FLYTO with its velocity every so often,
 * and doFlyTo eases a ship toward targetPos and then carries it on that velocity.
 */
using UnityEngine;
using System.Collections;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Player Ships
/// </summary>
public class Player : GameObj {
   
    /// <summary>
    /// setMyPlayer sets this, and Start calls setMyPlayer only while it is still unset, so
    /// whichever Player runs Start first becomes the local one. It stays null until then.
    /// </summary>
    public static Player player; // the player object the user controls
    /// <summary>
    /// Start uses this as an index into GameUI.colors, so it must hold a valid index before Start
    /// runs.
    /// </summary>
    public int colorID = -1;
    /// <summary>
    /// Roll angle written into euler.z. Input adds or removes 3 degrees per frame, and it decays
    /// each frame by 0.9 in doFly or 0.93 in doFlyTo, so the tilt settles back toward level once
    /// input stops.
    /// </summary>
    float tiltZ;
    public float sentRot;
    public float sentShot;
    /// <summary>
    /// Frame count before which the super weapon cannot fire again. doSuper sets it with a cooldown
    /// that depends on charID.
    /// </summary>
    public int blockBFrame;
    /// <summary>
    /// Velocity included in the last S_FLYTO sync. doFly compares the current vel against it to
    /// force an early resend.
    /// </summary>
    public Vector3 sentVel;
    bool isHuman;
    public GameObj objCharge;
    public GameObject objHPBar;
    /// <summary>
    /// Frame at which the next S_FLYTO sync is due. Setting it to 0 makes doFly send on its next
    /// check.
    /// </summary>
    public int sendWalkTime;

    public void Start() {
        base.Start();

        // Only the first Player to start becomes the local one. It gets the fixed id "player0" and
        // is registered in MapManager under that id.
        if (!player) {
            setMyPlayer();
            objectID = "player0";
            MapManager.addObjectID(objectID, this);
        }

        // Reuses an existing Rigidbody or adds one. Rotation is frozen and gravity is off because
        // the flying states move the ship with MovePosition or set its position directly.
        rigidbody = gameObject.GetComponent<Rigidbody>();
        if (!rigidbody) {
            rigidbody = gameObject.AddComponent<Rigidbody>();
        }
        rigidbody.freezeRotation=true;
        rigidbody.useGravity = false;
               
        // After a crash, invFrame is pushed this many frames ahead, so the ship takes no further
        // crash damage for 60 frames.
        invFrameHurt = 60;

        if (objAttach) {
            posLocal = transform.localPosition;
            Rigidbody goRigid = objAttach.GetComponent<Rigidbody>(); 
        }
         
        // The second entry of spawnList becomes the HP bar. It follows this ship through targetObj
        // and shares its parent. Its name text and fill are tinted with the player color, and the
        // name is shown only in multiplayer.
        objHPBar= Instantiate(MapManager.GetInstance().spawnList[1], transform.position, Quaternion.identity );
        objHPBar.GetComponent<HPBar>().targetObj = this;
        objHPBar.transform.parent =transform.parent;
        objHPBar.transform.Find("txtname").GetComponent<TextMesh>().text =nickName;
        objHPBar.transform.Find("txtname").GetComponent<TextMesh>().color =GameUI.colors[colorID];
        objHPBar.transform.Find("fill").GetComponentInChildren<SpriteRenderer>().color = GameUI.colors[colorID] ;
        objHPBar.transform.Find("txtname").gameObject.SetActive(GameUI.isMulti);

        initFlash();

        // The death sound name is built from the object name. Flying moves 0.7 units per frame at
        // full input.
        dieSound = name+"death";
        walkAnim = "charjimothywalk";
        weaponType = 0;
        defaultWalkSpeed = walkSpeed=0.7f;
        defaultState =state= S_FLY;
        introState = S_FLYIN;
        dieState =S_DIE;
        teamID = 1;
        // Floors level at 1 and hp at 100. Example: setMyPlayer with stat[charID,0] = 0 gives hp
        // 90, which this resets to hp = maxHP = 100. With a stat of 1 or more, hp is at least 100
        // and stays unchanged.
        if (level<=0) {
            level=1;
        }
        if (hp < 100) {
            hp =maxHP=100;
        }
       // introState was just set to S_FLYIN, so this branch starts the fly-in. The default state
       // is used only when introState is not positive.
       if (introState> 0) {
            setState( introState);
        } else {
            setState( defaultState);
        }

    }


    /// <summary>
    /// Ignored for remote players, while invFrame is still ahead of the frame count, and during
    /// stage clear. Each hit removes 20 * hurtRatio hp; for example, hurtRatio 1 takes 100 down to
    /// 80. At zero or below the ship enters dieState, otherwise it becomes invulnerable and
    /// flashes. Either state change is broadcast through sendAction.
    /// </summary>
    public override void onCrash(GameObject objWall) { // The player is crushing into something
        if (isOtherPlayer || invFrame > Common.FrameCount() || GameUI.state == GameUI.ST_STAGECLEAR)
            return;
        float oldHP = hp;
        hp -= 20 * hurtRatio;
        if (hp <= 0) {
            if (dieState > 0) {
                setState( dieState);
                sendAction();
            }
        } else {
            hurtFrame = Common.FrameCount() + 1;
            invFrame = Common.FrameCount() + invFrameHurt;
            // With invFrameHurt 60, mod is 5 + 12 * 5 = 65 flash frames. They are added only when
            // flashFrame is 5 or less, so hits during a flash do not stack.
            int mod = 5 + (invFrameHurt / 5) * 5;
            if (flashFrame <= 5)
                flashFrame += mod;
            Common.PlaySound("hit1");
            if (hurtState > 0) {
                setState( hurtState);
                sendAction();
            }
        }
    }
    private void playSound(string soundName) {
        Common.PlayForcedSound(soundName);
    }
    /// <summary>
    /// Marks this ship as human and local, then replays every power level from 0 up to
    /// GameUI.powerLv in order, so each unlock effect is spawned again. For example, powerLv 2
    /// calls setPowLv(0), (1) and (2). Player.player must be set before the loop because setPowLv
    /// attaches pets and shields to GetMyPlayer().
    /// </summary>
    public void setMyPlayer() {
        setHumanPlayer();
        Player.player = this;

        for (int i = 0; i <= GameUI.powerLv; i++) {
            setPowLv(i);
        }

        weaponLV = GameUI.stat[charID, 1]; 
        powLv = GameUI.powerLv;
        // Each stat point above 1 adds 10 hp; for example, stat 3 gives hp = maxHP = 120.
        hp = maxHP = 100 + (GameUI.stat[charID, 0] - 1) * 10;
    }
    public void setHumanPlayer() {
        base.Start();
        isHuman = true;
    }

    /// <summary>
    /// Returns null until some Player has run Start or setMyPlayer.
    /// </summary>
    public static Player GetMyPlayer(){
        return player;
    }
    /// <summary>
    /// On frame 1 it places the ship at the left edge of the camera range with a forward speed of
    /// 0.8 and locks the state for 70 frames. Each frame it renews 60 frames of invulnerability and
    /// moves by scroll plus vel, while vel decays by 0.96. By frame 60 vel is about 0.8 * 0.96^59,
    /// or roughly 0.07, and the ship switches to the default state.
    /// </summary>
    void doFlyIn() {
        
        
        if (stateFrame == 1) {
            lockStateFrame = Common.FrameCount() + 70;
            transform.position = pos = MapManager.targetCamPos + Vector3.left * MapManager.camRangeX;
            vel = transform.forward * 0.8f;
        }
        invFrame = Common.FrameCount() + 60;
        transform.position = pos = pos + (MapManager.scrollVel + vel);
        vel *= 0.96f;

        if (stateFrame == 60) {
            setState( defaultState);
        }
    }

    /// <summary>
    /// After frame 100 the ship faces the world origin and its pitch drops 5 degrees per frame past
    /// 100, reaching 85 degrees at frame 117. At frame 118 it is set to exactly 90 degrees below
    /// facing the origin and switches to standing.
    /// </summary>
    void doFall() {
        if (stateFrame == 1) {
        }
        if (stateFrame > 100) {
            transform.LookAt(Vector3.zero);
            euler = transform.eulerAngles;
            euler.x -= (stateFrame - 100) * 5;
            transform.eulerAngles = euler;
        
        }
        if (stateFrame == 118) {
            transform.LookAt(Vector3.zero);
            euler = transform.eulerAngles;
            euler.x -= 90;
            transform.eulerAngles=euler;
            setState( S_STAND);
        }
    }

    /// <summary>
    /// Pulls the rigidbody toward the world origin by 0.11 each frame. It switches to falling once
    /// Common.eulerDiffABS of the pitch or roll against 90 or 270 is under 40; for example, a pitch
    /// of 110 against 90 gives 20.
    /// </summary>
    void doDummy () {
        Vector3 dir= Vector3.Normalize( transform.position);
        rigidbody.velocity += dir* -0.11f;
		if (Common.eulerDiffABS(transform.eulerAngles.x, 90) < 40) {
            setState( S_FALL);
        }
		if (Common.eulerDiffABS(transform.eulerAngles.x, 270) < 40) {
            setState( S_FALL);
        }
		if (Common.eulerDiffABS(transform.eulerAngles.z, 90) < 40) {
            setState( S_FALL);
        }
		if (Common.eulerDiffABS(transform.eulerAngles.z, 270) < 40) {
            setState( S_FALL);
        }
    }
    void doFly() {
        // First frame of the state: forces an immediate sync and starts targetPos at the current
        // position so drag input builds from here.
        if (stateFrame == 1) {
            sendWalkTime = 0;
            targetPos = pos;
        }
        // turnaround logic
        bool isRight = MapManager.scrollVel.x >= 0;
        // If the facing no longer matches the scroll direction, the ship starts a U-turn and the
        // rest of this frame is skipped, including firing.
        if (isRight != (transform.forward.x >= 0)) {
            setState( S_UTURN);
            return;
        }

        // Each stick axis becomes -1, 0 or 1. Vertical input also rolls the ship 3 degrees per
        // frame.
        float joyX = 0;
        float joyY = 0;
        if (GameUI.joyY[controllerID] > 0) {
            joyY = 1;
            tiltZ+= 3;
        }
        if (GameUI.joyY[controllerID] < 0) {
            joyY = -1;
            tiltZ -= 3;
        }
        if (GameUI.joyX[controllerID] > 0) {
            joyX = 1;
        }
        if (GameUI.joyX[controllerID] < 0) {
            joyX = -1;
        }

		// vel is rebuilt from this frame's input alone, so flying carries no momentum from earlier
		// frames.
		vel =Vector3.zero;

		// Any drag switches to drag control and any stick input switches back. The stick check
		// comes second, so it wins when both happen in the same frame.
		if (GameUI.dragVel.x != 0 || GameUI.dragVel.y != 0) {
            GameUI.isDragControl = true;
        }
		if (joyX !=0 || joyY !=0) {
            GameUI.isDragControl = false;
        }

        // cheat
        if (Input.GetKeyDown(KeyCode.Alpha1) ) {
            weaponLV = 1;
            GameUI.powerLv =powLv =3;
        }
        if (Input.GetKeyDown(KeyCode.Alpha2) ) {
            weaponLV = 2;
            GameUI.powerLv =powLv =3;
        }
        if (Input.GetKeyDown(KeyCode.Alpha3) ) {
            weaponLV = 3;
            GameUI.powerLv =powLv =3;
        }
        if (Input.GetKeyDown(KeyCode.Alpha4) ) {
            weaponLV = 4;
            GameUI.powerLv =powLv =3;
        }
        if (Input.GetKeyDown(KeyCode.Alpha5) ) {
            weaponLV = 5;
            GameUI.powerLv =powLv =3;
        }

        if (GameUI.kPressA == -1) { // In OSX/Unity 5, the input is not keydown but keyup 
            // If the super input arrives with no ammo, only the "noammo" sound plays. Otherwise
            // one ammo is spent, and the super fires here and is sent to the others through
            // sendSuper, unless blockBFrame is still ahead.
            if (GameUI.myAmmo <= 0) {
                Common.PlayForcedSound("noammo");
            }
            if (GameUI.myAmmo > 0 && Common.FrameCount() > blockBFrame) {
                GameUI.myAmmo--;
                doSuper();
                Common.GetInstance().sendSuper(objectID);
            }
        }
        // Horizontal margin from the camera edge grows on narrower screens. It is 3 above an
        // aspect ratio of 1.5, 5 from 1.4 to 1.5, and 7 below 1.4.
        int edge = 3;
        if (GameUI.aspectRatio <= 1.5) {
            edge = 5;
        }
        if (GameUI.aspectRatio< 1.4) {
            edge = 7;
        }
		if (GameUI.isDragControl) {
            // Turns a screen-space drag into world units. For example, offsetZ 50 on a
            // 1000-pixel-wide screen gives 100 * 0.7 / 1000 = 0.07 per pixel, before sensitivity
            // is applied.
            float mult = (MapManager.offsetZ + 50) * 0.7f / Screen.width;
            vel += GameUI.dragVel * GameUI.sensitivity * mult;
            targetPos += vel + MapManager.scrollVel;
            targetPos.z = MapManager.targetCamPos.z;

            tiltZ+= GameUI.dragVel.y * 1.5f;

            // The ship covers half the remaining gap to targetPos each frame. Each clamp writes
            // into both targetPos and newPos, so the target cannot drift past the edges while the
            // ship is held there.
            Vector3 newPos = pos + (targetPos - pos) * 0.5f;
            if (newPos.x < MapManager.targetCamPos.x - MapManager.camRangeX + edge) {
                targetPos.x = newPos.x = MapManager.targetCamPos.x - MapManager.camRangeX + edge;
            }
            if (newPos.x > MapManager.targetCamPos.x + MapManager.camRangeX - edge) {
                targetPos.x = newPos.x = MapManager.targetCamPos.x + MapManager.camRangeX - edge;	
            }
            if (newPos.y < MapManager.targetCamPos.y - MapManager.camRangeY +2) {
                targetPos.y = newPos.y = MapManager.targetCamPos.y - MapManager.camRangeY+2;	
            }
            if (newPos.y > MapManager.targetCamPos.y + MapManager.camRangeY -2) {
                targetPos.y = newPos.y = MapManager.targetCamPos.y + MapManager.camRangeY-2;	
            }

            rigidbody.MovePosition(newPos );
            // Cleared so that each drag delta is applied only once.
            GameUI.dragVel = Vector3.zero;
        } else {
            if (joyX != 0 || joyY != 0) {
			    // Converting the axes to an angle and back keeps diagonal speed equal to straight
			    // speed. With joyX = joyY = 1, a = pi/4 and each axis gets 0.707 * 0.7, about
			    // 0.49.
			    float a = Mathf.Atan2(joyX, joyY);
                vel.x += Mathf.Sin(a) * walkSpeed;
            vel.y += Mathf.Cos(a) * walkSpeed;
            }
            // Depth eases toward the camera bound at 20% of the gap per frame.
            vel.z = (GameUI.camBound.transform.position.z - pos.z)*0.2f;

            targetPos = pos + vel + MapManager.scrollVel;

            if (targetPos.x < MapManager.targetCamPos.x - MapManager.camRangeX + edge) {
                targetPos.x = MapManager.targetCamPos.x - MapManager.camRangeX + edge;
                }
            if (targetPos.x > MapManager.targetCamPos.x + MapManager.camRangeX - edge) {
                targetPos.x = MapManager.targetCamPos.x + MapManager.camRangeX - edge;	
                }
            if (targetPos.y < MapManager.targetCamPos.y - MapManager.camRangeY +2) {
                targetPos.y = MapManager.targetCamPos.y - MapManager.camRangeY+2;	
                }
            if (targetPos.y > MapManager.targetCamPos.y + MapManager.camRangeY -2) {
                targetPos.y = MapManager.targetCamPos.y + MapManager.camRangeY-2;	
                }
            rigidbody.MovePosition(targetPos );
        }

		// Applies the roll from this frame's input, then decays it by 10% for the next frame.
		euler.z = tiltZ;
		transform.eulerAngles = euler;

        tiltZ*=0.9f;

		// Zeroed so physics adds no drift on top of MovePosition.
		rigidbody.velocity =Vector3.zero;
	
        // super
        if (powLv >= 3) {   // max WL
            if (charID == 0  || charID == 4) { // bomber, navophant
                // Bombs come once per 50-frame cycle at offset 1, a second at offset 10 from
                // weaponLV 2, and a third at offset 20 from weaponLV 4. Levels 3 and 5 enlarge
                // them by 1.2, levels 2 and 4 shrink them to 0.9, and the first bomb at level 1
                // keeps its size.
                if (stateFrame % 50 == 1 ) {
                    GameObj objShoot = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponBomb);
                    if (weaponLV == 3 || weaponLV == 5) { 
                        objShoot.transform.localScale *= 1.2f;
                    } else if (weaponLV == 2 || weaponLV == 4) {
                        objShoot.transform.localScale *= 0.9f;
                    }
                }
                if (weaponLV >= 2 && stateFrame % 50 == 10) {
                    GameObj objShoot = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponBomb);
                    if (weaponLV == 3 || weaponLV == 5) { 
                        objShoot.transform.localScale *= 1.2f;
                    } else {
                        objShoot.transform.localScale *= 0.9f;
                    }
                }          
                if (weaponLV >= 4 && stateFrame % 50 == 20) {
                    GameObj objShoot = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponBomb);
                    if (weaponLV == 5) { 
                        objShoot.transform.localScale *= 1.2f;
                    } else {
                        objShoot.transform.localScale *= 0.9f;
                    }
                }             
            } 

            // bbs: gatling
            if (charID == 1 ) {

                // Plasma fires only once per 300 frames.
                if (stateFrame % 300 == 1) {
                    GameObj objShoot = MapManager.spawnWeapon(this, pos+ MapManager.scrollVel, Weapon.weaponPlasma);
                }
            } 

            // bbs
            if (charID == 2 ) {
                // Uses the same three-offset, 50-frame pattern and scaling as the bombs, but with
                // the surfer weapon.
                if (stateFrame % 50 ==1 ) {
                    GameObj objShoot = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponSurfer);
                    if (weaponLV == 3 || weaponLV == 5) { 
                        objShoot.transform.localScale *= 1.2f;
                    } else if (weaponLV == 2 || weaponLV == 4) {
                        objShoot.transform.localScale *= 0.9f;
                    }
                }                
                if (weaponLV >= 2 && stateFrame % 50 == 10) {
                    GameObj objShoot2 = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponSurfer);
                    if (weaponLV == 3 || weaponLV == 5) { 
                        objShoot2.transform.localScale *= 1.2f;
                    } else if (weaponLV == 2 || weaponLV == 4) {
                        objShoot2.transform.localScale *= 0.9f;
                    }
                }                
                 if (weaponLV >= 4 && stateFrame % 50 == 20) {
                    GameObj objShoot = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponSurfer);
                    if (weaponLV == 5) { 
                        objShoot.transform.localScale *= 1.2f;
                    } else {
                        objShoot.transform.localScale *= 0.9f;
                    }
                } 
            } 

            // tedium crawler
            if (charID == 3) {
                // vol sets how many frames at the start of each 50-frame cycle may fire, and a
                // pair (one up, one down) fires on every third of them. Example: weaponLV 2 gives
                // vol 9, so frames with remainder 0, 3 and 6 fire, which is three pairs per cycle.
                // Size grows by 0.1 per level above 2 and shrinks below it.
                float vol = 3+ weaponLV*3;
                if (stateFrame % 50 < (vol) && stateFrame % 3 == 0) {
                        GameObj objShoot = MapManager.spawnWeapon(this, pos + MapManager.scrollVel + Vector3.up, Weapon.weaponCrawler);
                        objShoot.transform.localScale += Vector3.one * (weaponLV - 2)*0.1f;
                        objShoot.GetComponent<Weapon>().petSlotID = 0;
                        objShoot.transform.LookAt( transform.forward +Vector3.up);
                        objShoot = MapManager.spawnWeapon(this, pos + MapManager.scrollVel + Vector3.down, Weapon.weaponCrawler);
                        objShoot.transform.localScale += Vector3.one * (weaponLV - 2)*0.1f;
                        objShoot.GetComponent<Weapon>().petSlotID = 1;
                        objShoot.transform.LookAt( transform.forward +Vector3.down);
                    }
            }

            // rearfire
            if (charID == 5 && stateFrame %2 ==0) {
                // On even frames during the first 25 of each 60, two shots fire backward. The
                // second height offset is the first plus one modulo 3, so the two shots always sit
                // at different heights. Scale is 0.8 + 0.08 * weaponLV; for example, level 5 gives
                // 1.2.
                float freq =15+ weaponLV*4;
                if (stateFrame % 60 <  25 ) {
                        int rnd = Common.Rnd(3);
                        GameObj objShoot = MapManager.spawnWeapon(this, pos + MapManager.scrollVel + transform.forward*-1 , Weapon.weaponRear);
                        objShoot.transform.eulerAngles = new Vector3 ( euler.x, euler.y+180, euler.z);
                        objShoot.transform.position += Vector3.up* (-1+rnd) ;
                        objShoot.transform.localScale *= 0.8f + weaponLV*0.08f;

                        rnd = (rnd+1)%3;
                        objShoot = MapManager.spawnWeapon(this, pos + MapManager.scrollVel + transform.forward*-1 , Weapon.weaponRear);
                        objShoot.transform.eulerAngles = new Vector3 ( euler.x, euler.y+180, euler.z);
                        objShoot.transform.position += Vector3.up* (-1+rnd) ;
                        objShoot.transform.localScale *= 0.8f + weaponLV*0.08f;
                }                
            }
        } 

        // Primary shot power is 0 at powLv 0. For powLv 1 to 3 it is FloorToInt(0.5 + level/2);
        // for example, level 3 gives 2 and level 4 also gives 2. From powLv 4 it equals level,
        // capped at MAX_WEAPON_LV.
        int weaponPower = 0;
        if (powLv >= 1) {
           weaponPower= Mathf.FloorToInt(0.5f + level*0.5f);
        } 
        if (powLv >= 4) {
            weaponPower = level;
            if (weaponPower >= GameUI.MAX_WEAPON_LV) {
               weaponPower = GameUI.MAX_WEAPON_LV;
            }
        } 
        // Primary fire runs only while A is not held and at least 20 frames after the last charge
        // release. The gun sound plays once per 40 frames.
        if (GameUI.kPressA <= 0 && Common.FrameCount() > GameUI.releaseChargeFrame[0]+20 ) {
            if (stateFrame % 40 == 10 ) {
                Common.PlaySound("gun1");
            } 
            // Characters 0 and 3 fire every third frame from remainder 16 to 39 of each 40-frame
            // cycle. They pass weaponPower straight to spawnWeapon, while other characters add 8
            // or 16 to pick their own weapon range.
            if (stateFrame % 3 == 1 &&  stateFrame % 40 > 15 ) {
                if (charID == 0  ) {
                    GameObj objShoot = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel, weaponPower);
                    objShoot.powLv = weaponPower;
                }
                               
                
                if (charID == 3 ) {
                    GameObj objShoot = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel, weaponPower);
                    objShoot.powLv = weaponPower;
                }
            }           

 
            if (stateFrame % 3 == 1 &&  stateFrame % 40 > 10 ) {

             // bbs
            if (charID == 2) {
                    GameObj objShoot = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel, 8+weaponPower);
                    Vector3 scale= objShoot.transform.localScale;
                    scale.y *= 0.9f;
                    objShoot.transform.localScale= scale;
                    objShoot.powLv = weaponPower;

                        if (powLv >= 1) {
                           // A second shot aimed downward at half power, rounded. For example,
                           // weaponPower 3 gives RoundToInt(1.5) = 2. Its height is scaled to 0.8.
                           objShoot = MapManager.spawnWeapon(this, pos + transform.up*-1 + MapManager.scrollVel, 8+Mathf.RoundToInt(weaponPower * 0.5f));
                           objShoot.transform.LookAt( objShoot.transform.position + objShoot.transform.forward + Vector3.down);
                           objShoot.powLv = Mathf.RoundToInt( weaponPower * 0.5f);
                            scale= objShoot.transform.localScale;
                           scale.y *= 0.8f;
                           objShoot.transform.localScale= scale;
                        }
            }
            // rearfire
            if (charID == 5) {
                   GameObj objShoot = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel, 8+weaponPower);
                    objShoot.powLv = weaponPower;
                    Vector3 scale= objShoot.transform.localScale;
                   scale.y *= 1.1f;
                   objShoot.transform.localScale= scale;
            
            }          

 
            }           

            // This group fires every third frame after remainder 5 of each 50-frame cycle.
            if (stateFrame % 3 == 1 &&  stateFrame % 50 > 5 ) {
             // bbs gatling
            if (charID == 1) {
                    GameObj objShoot = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel, 16+weaponPower);
                    objShoot.powLv = weaponPower;
                if (powLv >= 1) {
                    objShoot = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel, 16 + Mathf.RoundToInt(weaponPower * 0.5f));
                    objShoot.powLv =Mathf.RoundToInt( weaponPower * 0.5f);
                    // The half-power second shot takes all three of the ship's Euler angles
                    // negated.
                    objShoot.transform.eulerAngles = euler *-1;
                    Vector3 scale= objShoot.transform.localScale;
                   scale.y *= 0.8f;
                   objShoot.transform.localScale= scale;
                }
            }
            // navophant
            if (charID == 4) {
                    GameObj objShoot = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel, 16+weaponPower);
                    // This character's main shot takes powLv rather than weaponPower as its power,
                    // and the upward second shot takes RoundToInt(powLv * 0.6); for example, powLv
                    // 3 gives 2.
                    objShoot.powLv = powLv;
                if (powLv >= 1) {
                    objShoot = MapManager.spawnWeapon(this, pos + transform.up*1 + MapManager.scrollVel, 16 + Mathf.RoundToInt(weaponPower * 0.5f));
                    objShoot.transform.LookAt( objShoot.transform.position + objShoot.transform.forward + Vector3.up);
                    
                    objShoot.powLv = Mathf.RoundToInt(powLv*0.6f);
                    Vector3 scale= objShoot.transform.localScale;
                   scale.y *= 0.8f;
                   objShoot.transform.localScale= scale;
                }
            }
            }
        }

        // A velocity change of more than 0.2 since the last sync forces an immediate send.
        // Otherwise only the local player sends, every 60 frames, or every 120 when nearly still
        // (speed under 0.1).
        if (Common.getDist3( sentVel, vel) > 0.2f){
            sendWalkTime=0;
        }
        if(Common.FrameCount() > sendWalkTime &&  GetMyPlayer() == this ){                
            sendWalkTime = Common.FrameCount() + 60;
            if (Common.getDist3( vel) < 0.1f) {
                sendWalkTime=Common.FrameCount() + 120;
            }
            sentVel = vel;
            sendAction(S_FLYTO);
        }
    }

	/// <summary>
	/// Plays the character's super sound, sets the cooldown and spawns one super weapon. Cooldowns
	/// for charID 0 to 5 are 30, 60, 420, 60, 300 and 50 frames. Any other charID gets only the
	/// sound.
	/// </summary>
	public void doSuper() {
        Common.PlayForcedSound(name+"super");
        if (charID==0) {
            blockBFrame=Common.FrameCount()+30;
			GameObj go = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponHoming);
        }
        if (charID==1) {
            blockBFrame=Common.FrameCount()+60;
			GameObj go = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponRing);
        }
        if (charID == 2) {
            blockBFrame=Common.FrameCount()+420;
            GameObj go = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponDiagonal);
        }
        if (charID== 3) {
            blockBFrame=Common.FrameCount()+60;
			GameObj go = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponHeal);
        }
        if (charID == 4) {
            blockBFrame=Common.FrameCount()+300;
            GameObj go = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponAirStrike);
        }
        if (charID == 5) {
            blockBFrame=Common.FrameCount()+50;
            GameObj go = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponNapalm);
        }
	}

    /// <summary>
    /// Levels 2 and 5 spawn the pet chosen in GameUI.myPetID into slot 0 or 1. Level 1 adds a
    /// shield for charID 5 or 3. Everything spawned here is tied to GetMyPlayer() and parented to
    /// the room root, so Player.player must already be set.
    /// </summary>
    public void setPowLv(int lv) {
        
        if (lv == 2 || lv == 5) {
            int i= 0;
            if (lv == 2) {
                i = 0;
            } else if (lv == 5) {
                i = 1;
            }
            GameObject objPet = Instantiate(MapManager.GetInstance().petList[GameUI.myPetID[i]], transform.position, GetMyPlayer().transform.rotation );
            objPet.GetComponent<Weapon>().targetObj = GetMyPlayer();
            objPet.transform.parent= MapManager.rootRoom.transform;
            GetMyPlayer().objPet[i] = objPet.GetComponent<GameObj>();
            objPet.GetComponent<Weapon>().petSlotID = i;
        }
       if (lv == 1 && charID == 5) {
            GameObj go = MapManager.spawnWeapon(this, pos, Weapon.shieldPaul);
            go.GetComponent<Weapon>().targetObj = GetMyPlayer();
            go.transform.parent= MapManager.rootRoom.transform;
        }
       if (lv == 1 && charID == 3) {
             GameObj go = MapManager.spawnWeapon(this, pos, Weapon.shieldTed);
            go.GetComponent<Weapon>().targetObj = GetMyPlayer();
            go.transform.parent= MapManager.rootRoom.transform;
        }
    }

    /// <summary>
    /// Zeroes physics velocity, then turns around if facing against the scroll, as doFly does.
    /// </summary>
    void doFlyTo() {
        rigidbody.velocity = Vector3.zero;
        // turnaround logic
        bool isRight = MapManager.scrollVel.x >= 0;
        if (isRight != (transform.forward.x >= 0)) {
            setState( S_UTURN);
            return;
        }
        // For five frames pos and targetPos both move with the scroll and pos closes 20% of the
        // gap each frame. Frame 5 snaps pos onto the target, and from frame 6 the ship moves by
        // vel plus scroll.
        if (stateFrame <=  5) {
            pos += MapManager.scrollVel;
            targetPos += MapManager.scrollVel;
            pos += (targetPos - pos)* 0.2f;
        } 
        if (stateFrame == 5) {
            pos = targetPos;
        }
        if (stateFrame >= 6) {
            pos += vel + MapManager.scrollVel;
        }
        
        // Unlike doFly, the horizontal margin here is always 2, whatever the aspect ratio.
        if (pos.x < MapManager.targetCamPos.x - MapManager.camRangeX +2) {
            pos.x = MapManager.targetCamPos.x - MapManager.camRangeX+2;
        }
        if (pos.x > MapManager.targetCamPos.x + MapManager.camRangeX -2) {
            pos.x = MapManager.targetCamPos.x + MapManager.camRangeX -2;
        }
        if (pos.y < MapManager.targetCamPos.y - MapManager.camRangeY +2) {
            pos.y = MapManager.targetCamPos.y - MapManager.camRangeY+2;	
        }
        if (pos.y > MapManager.targetCamPos.y + MapManager.camRangeY -2) {
            pos.y = MapManager.targetCamPos.y + MapManager.camRangeY-2;	
        }

        transform.position = pos; 
    
        // Vertical velocity rolls the ship with the opposite sign to doFly's stick roll, and the
        // roll decays by 7% per frame.
        if (vel.y > 0.01f) {
            tiltZ-=3;
        }
        if (vel.y < -0.01f) {
            tiltZ+=3;
        }
        transform.eulerAngles = new Vector3(euler.x, euler.y, tiltZ);
       
       tiltZ*=0.93f; 
      
        // Same power rule as in doFly: levels halved and floored below powLv 4, then the level
        // capped at MAX_WEAPON_LV.
        int weaponPower = 0;
        if (powLv >= 1) {
           weaponPower= Mathf.FloorToInt(0.5f + level*0.5f);
        }
        if (powLv >= 4) {
            weaponPower = level;
            if (weaponPower >= GameUI.MAX_WEAPON_LV) {
               weaponPower = GameUI.MAX_WEAPON_LV;
            }
        }
        // Characters 0 and 3 are timed by the global frame count here, not stateFrame. Shots come
        // every fifth frame, fewer than doFly's every third.
        if (Common.FrameCount() % 5 == 1 && Common.FrameCount() %40 > 10) {
            if (charID == 0 ) {
                GameObj objShoot = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel, weaponPower);
                objShoot.powLv = weaponPower;
            }
            
            if (charID == 3 ) {
                GameObj objShoot = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel, weaponPower);
                objShoot.powLv = weaponPower;
            }
        }
        // Same shot shapes as doFly for characters 2 and 5, but every fifth frame after remainder
        // 20 of each 40-frame cycle.
        if (stateFrame % 5 == 1 &&  stateFrame % 40 > 20 ) {
            
            // bbs
           if (charID == 2) {
                GameObj objShoot = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel, 8+weaponPower);
               Vector3 scale= objShoot.transform.localScale;
               scale.y *= 0.9f;
               objShoot.transform.localScale= scale;
                objShoot.powLv = weaponPower;
                        if (powLv >= 1) {
                           objShoot = MapManager.spawnWeapon(this, pos + transform.up*-1 + MapManager.scrollVel, 8+Mathf.RoundToInt(weaponPower * 0.5f));
                           objShoot.transform.LookAt( objShoot.transform.position + objShoot.transform.forward + Vector3.down);
                           objShoot.powLv = Mathf.RoundToInt( weaponPower * 0.5f);
                            scale= objShoot.transform.localScale;
                           scale.y *= 0.8f;
                           objShoot.transform.localScale= scale;
                        }
            }
            // rearfire
            if (charID == 5) {
                   GameObj objShoot = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel, 8+weaponPower);
                    objShoot.powLv = weaponPower;
                    Vector3 scale= objShoot.transform.localScale;
                   scale.y *= 1.1f;
                   objShoot.transform.localScale= scale;
            
            }          

        }           

        // Same shot shapes as doFly for characters 1 and 4, every fifth frame after remainder 20
        // of each 50-frame cycle.
        if (stateFrame % 5 == 1 && stateFrame %50 > 20 ) {
             // bbs gatling
            if (charID == 1) {
                 GameObj objShoot = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel, 16+weaponPower);
                objShoot.powLv = weaponPower;
                if (powLv >= 1) {
                    objShoot = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel, 16+Mathf.RoundToInt(weaponPower * 0.5f));
                    objShoot.powLv =Mathf.RoundToInt( weaponPower * 0.5f);
                    objShoot.transform.eulerAngles = euler *-1;
                    Vector3 scale= objShoot.transform.localScale;
                   scale.y *= 0.8f;
                   objShoot.transform.localScale= scale;
                }
            }
            // navophant
            if (charID == 4) {
                 GameObj objShoot = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel, 16+weaponPower);
                objShoot.powLv = powLv;
                if (powLv >= 1) {
                    objShoot = MapManager.spawnWeapon(this, pos + transform.up*1 + MapManager.scrollVel, 16+ Mathf.RoundToInt(weaponPower * 0.5f));
                    objShoot.transform.LookAt( objShoot.transform.position + objShoot.transform.forward + Vector3.up);
                    objShoot.powLv = Mathf.RoundToInt(powLv*0.6f);
                    Vector3 scale= objShoot.transform.localScale;
                   scale.y *= 0.8f;
                   objShoot.transform.localScale= scale;
                }
            }
        }

    }

    /// <summary>
    /// On entry, an attached ship swaps its rigidbody and box collider for the CharacterController.
    /// </summary>
    void doStand()  {
        if (stateFrame == 1) {
            rigidbody.freezeRotation = true;
            sendWalkTime = 0;
            if (objAttach) {
                Destroy(rigidbody);
                GetComponent<BoxCollider>().enabled =false;
                GetComponent<CharacterController>().enabled =true;
                
            }
        }
        // Outward direction from the world origin, used as "up" for standing and jumping.
        Vector3 vertical = Vector3.Normalize( transform.position);
        
        float joyX = 0;
        float joyY = 0;
        if (GameUI.joyY[controllerID] > 0) {
            joyY = 1;
        }
        if (GameUI.joyY[controllerID] < 0) {
            joyY = -1;
        }
        if (GameUI.joyX[controllerID] > 0) {
            joyX = 1;
        }
        if (GameUI.joyX[controllerID] < 0) {
            joyX = -1;
        }

        // The first LookAt points forward at the origin. The second turns the old up into forward
        // and sets up to point away from the origin, so the ship stands on the surface. Stick X
        // then yaws it 4 degrees per frame.
        transform.LookAt( Vector3.zero, MyCamera.getInstance().transform.forward *-1 );
        transform.LookAt( transform.position - transform.up, -transform.forward );
        euler = transform.eulerAngles;
        if (joyX != 0 || joyY != 0) {
            euler.y+= joyX * 4;
        }
        if (player==this && GameUI.kPressA >= 1) {
            setState(S_ATTACK);

        } else if (joyX != 0 || joyY != 0) {
            doAnim( walkAnim,1);
        }else {
              doAnim( walkAnim,0);
     
        }
        // Forward speed is joyY * walkSpeed * 50; for example, 0.7 * 50 = 35. Jump speed velY runs
        // along the outward direction.
        vel = vertical * velY + transform.forward *joyY *walkSpeed *50;

        rigidbody.velocity = vel;
        // On the ground a falling velY is cleared, and B (local player only) jumps with 25. In the
        // air velY drops by 1 per frame, so a jump rises for 25 frames.
        if (isGrounded()) {
            if (velY < 0) {
            velY = 0;
            }
			if (player==this && GameUI.kPressB == 1) {
                velY = 25;
            }
        } else {
             velY--;
        }
        transform.eulerAngles=euler;
    }

    /// <summary>
    /// Returns to the default state, reapplying the velocity read before setState and clearing the
    /// jump speed.
    /// </summary>
    public void onAnimComplete() {
        Vector3 velKeep =rigidbody.velocity;
        setState( defaultState);
        vel= velKeep;
        velY = 0;
        rigidbody.velocity = vel;
    }

    /// <summary>
    /// On entry, angle is the yaw in radians; for example, 90 degrees gives pi/2. After the first
    /// frame, a speed under 0.01 stops the ship and its animation.
    /// </summary>
    void doWalk() {
        if (stateFrame == 1) {
            doAnim(walkAnim);
            grav = Vector3.zero;
            angle = transform.eulerAngles.y/180 * Mathf.PI;
        }
        if (Common.getDist3( vel) < 0.01f) {
            if (stateFrame > 1) {
                vel = Vector3.zero;
                GetComponent<Animation>().Stop();
            }
        }
    }

    /// <summary>
    /// Locks the state for 100 frames and keeps the ship invulnerable. Yaw turns 2 degrees per
    /// frame against the scroll direction, so 90 frames give 180 degrees. Roll rises by 1 for 45
    /// frames and falls by 1 for the next 45, ending where it began, and the state returns to
    /// default at frame 90.
    /// </summary>
    void doUTurn() {
        if (stateFrame == 1) {
            lockStateFrame = Common.FrameCount() + 100;
            Common.PlayForcedSound("turn");
        }
        Vector3 dir = MapManager.scrollVel.x > 0? Vector3.right: Vector3.left; 
        euler = transform.eulerAngles;
        euler.y += dir.x * -2;
        if (stateFrame <= 45) {
            euler.z++;
        } else {
            euler.z--;
        }
        transform.eulerAngles = euler;
       pos.x += transform.forward.x *0.1f;
       transform.position = pos = pos + MapManager.scrollVel;
        invFrame = Common.FrameCount() + 60;
        if (stateFrame >= 90) {
            setState( defaultState);
        }
    }
    
    // not used
    void doAI() {
        // Every 30 frames it refreshes targetObj to the closest enemy and stores its id.
        if (Common.FrameCount() % 30 == 0) {
            targetObj = MapManager.getClosestEnemy(this);
            if (targetObj) { 
                targetID= targetObj.objectID;
            }
        }
    }
   
    /// <summary>
    /// pos and euler are reloaded from the transform each physics step, so handlers start from
    /// where physics or MovePosition left the ship.
    /// </summary>
    public void FixedUpdate () {
        if (flashFrame>0)
            updateFlash();
        
        pos = transform.position;
        euler = transform.eulerAngles;
        stateFrame++;
        // Every 120 frames after spawning, an AI ship whose ownerID is null or finds no object in
        // objectMap takes the local player's id as owner.
        if (isAI &&(Common.FrameCount()- spawnFrame) % 120 == 0) {

            GameObj owner = ownerID != null ? (GameObj)MapManager.objectMap[ownerID] : null;
            if (!owner) {
                ownerID = Common.getMyPlayerID();
            }
        }
        // States with no handler listed here simply do nothing each frame.
        if (stateFrame > 0)
        {
            if (state == S_FLY)
                doFly ();               
            else if (state == S_FLYTO)
                doFlyTo ();            
            else if (state == S_FALL)
                doFall ();
            else if (state == S_STAND)
                doStand ();
            else if (state == S_DUMMY)
                doDummy ();
            else if (state == S_WALKTO)
                doWalk ();
            else if (state == S_ATTACK)
                doAttack ();
            else if (state == S_DIE)
                doDie ();
            else if (state == S_HURT) {
                doHurt ();
            } else if (state == S_UTURN)
                doUTurn ();       
            else if (state == S_FLYIN) {
                doFlyIn ();
            }
            
        }
        // Stored after the handler runs, so the next step can compare against this step's
        // position.
        oldPos = pos;
    }
}
