/*
 * Runs a game entity in Unity: it holds the entity's position, health, team, timers and network
 * identity, and moves it through numbered states. setState changes the state and clears the motion
 * fields and stateFrame; the do* handlers treat stateFrame 1 as the first step of a state. Many
 * timers (invFrame, hurtFrame, crashFrame, lockStateFrame) hold an absolute frame number,
 * Common.FrameCount() plus an offset, which later code compares with the current frame. Trigger
 * and collision callbacks turn contacts with other teams into onHurt on this object and onAttack
 * on the other, and contacts with walls into the overridable onCrash. State, position and health
 * changes go to the network through Common.GetInstance().
 */
using UnityEngine;
using System.Collections;

public class GameObj : MonoBehaviour {
    public GameObject objDie;
    public GameObject fxDie;
    public GameObject[] objSpawn;
    public GameObject[] objLink;
    public GameObj objParent;
    public GameObj objAttach;
    public GameObject objCorpse;
    public Rigidbody rigidbody;
    public float velY;
    public float hp;
    public float maxHP;
    public float damage;
    public float baseDamage;
    public float hurtRatio = 1.0f;
    public float scale;
    /// <summary>
    /// Has four slots from the start; nothing in this class reads or writes them.
    /// </summary>
    public int[] stats = new int[4];
    /// <summary>
    /// doHurt does not leave the hurt state until stateFrame is above this value and the object is
    /// on the ground.
    /// </summary>
    public int hurtTime = 10;
    public float startEulerZ;
    public int charID;
    public int helpTeamID;
    public int enemyType = -1;
    public bool isTargetable = true;
    public int skinID;
    public float weaponResistance = 1.0f;
    public float removeRangeX = 10.0f;
    public ArrayList trailList = new ArrayList();
    public int animID;
    public int fallPoint;
    public int maxFallPoint;
    public int fallDamage;
    public int spawnFrame;
    public int spawnID;
    public int endFrame;
    public int groundFrame;
    public int shootFrame;
    public bool isFireball;
    public bool isBullet;	 
    public int attackFrame;
    public int hurtFrame;
    /// <summary>
    /// Absolute frame number. Hits are taken only while it is below Common.FrameCount(); onHurt
    /// sets it to the current frame plus invFrameHurt.
    /// </summary>
    public int invFrame = 0;
    public int teamID;
    public int lockStateFrame;
    public int invFrameHurt;
    public int attackState;
    public int colFrame;
    public int crashFrame;
    public string objectID;
    public string ownerID;
    public string targetID;
    public string nickName;
    public string headText;
    public string hitSound;
    public string dieSound;
    public string attackSound;
    public int flashFrame;
    public int crippleFrame;
    public int headTextFrame;
    public bool isBoss;
    public bool isAI;
    public bool isSpawn;
    public bool isSpecialWeapon;
    public bool hitOwnWalls;
    public Vector3 hurtPos;
    public Vector3 validPos;
    public Vector3 hurtVel;
    public Vector3 startScale;
    public float myDamage;
    public float radius;
    /// <summary>
    /// Filled by initFlash. colorList holds the original colour of every material in renderer
    /// order, then material order, and updateFlash puts those colours back, so initFlash must run
    /// before updateFlash.
    /// </summary>
    private MeshRenderer[] render;
    private Color[] colorList;
    public GameObject areaAttack;
    public float animSpeed;
    public string animName;
    public float[] valList;
    public float alpha = 1;
    public int trailID;
    public int state;
    public int prevState;
    public int baseState;
    public int defaultState;
    public int idleState;
    public int stateFrame;
    public int hurtState;
    public int fallState;
    public int dieState;
    public int introState;
    public int phaseFrame;
    public int waitState;
    /// <summary>
    /// State codes for the state field. The per-object hurtState, dieState and defaultState pick
    /// which codes this object uses.
    /// </summary>
    public static int S_WALKTO = 1;
    public static int S_JUMP = 2;
    public static int S_ATTACK = 3;
    public static int S_DROP = 4;
    public static int S_HURT = 5;
    public static int S_STAND = 9;
    public static int S_SHOOT = 10;
    public static int S_DIE = 11;
    public static int S_ACTIVATE = 12;
    public static int S_MAGIC = 13;
    public static int S_FALL = 14;
    public static int S_DUMMY = 15;
    public static int S_FLY = 16;
    public static int S_FLYTO = 17;
    public static int S_UTURN = 18;
    public static int S_FLYIN = 19;
    public static int S_CRATE = 100;
    public static int S_CRATEDIE = 101;
    public int prevDefaultState;
    public Vector3 spawnPos;
    public Vector3 pos;
    public Vector3 posLocal;
    public Vector3 oldPos;
    public Vector3 vel;
    public Vector3 walkVel;
    public Vector3 walkVelDamp;
    public Vector3 velDamp;
    public Vector3 euler;
    public Vector3 grav;
    public Vector3 steer;
    public Vector3 targetPos;
    public Vector3 spin;
    public Vector3 grow;
    public Vector3 worldPos;
    public Vector3 coinPos;
    public Vector3 startDir;
    public Vector3 spawnPosScreen;
    public int weaponLV;
    public int rndID;
    public int weaponType;
    public Vector3 hurtImpact;
    public float angle;
    public float walkSpeed;
    public float targetAngle;
    public float fadeSpeed;
    public float startAngle;
    public float defaultWalkSpeed;
    public GameObj targetObj;
    public int level;
    public int powLv;
    public CharacterController control;
    public bool isInit;
    public int controllerID;
    public bool isOtherPlayer;
    public string walkAnim = string.Empty;
    public string fallAnim = string.Empty;
    public string hurtAnim = string.Empty;
    public string shootAnim = string.Empty;
    public GameObj[] objPet = new GameObj[3];

    public void Start() {
        isTargetable = true;
        control = GetComponent<CharacterController>();
        // Cuts the name at '(' then '_' then ' ', so "Enemy_2 (Clone)" becomes "Enemy". doAttack
        // builds its animation name from this trimmed name.
        name = name.Split('(')[0];
        name = name.Split('_')[0];
        name = name.Split(' ')[0];
        startDir = transform.forward;
        spawnPos = worldPos = transform.position;
        startScale = transform.localScale;
        pos = transform.localPosition;

        // A zero baseDamage means it was never set, so both damage values fall back to 1.
        if (baseDamage == 0) { 
            damage = baseDamage = 1;
        }

        spawnFrame = Common.FrameCount() + 1;
        // Only the renderer of the "areaattack" child is turned off; the child object stays
        // active.
        Transform areaAttackTransform = transform.Find("areaattack");
        if (areaAttackTransform) {
            areaAttackTransform.GetComponent<MeshRenderer>().enabled = false;
        }

    }

    /// <summary>
    /// Lifts the body 0.98 up and sweeps 1.0 down, so it finds a surface within about 0.02 below
    /// the real position. It puts the position back before returning and needs the rigidbody field
    /// to be assigned.
    /// </summary>
    public bool isGrounded() {
        Vector3 currentPosition = transform.position;
        transform.position += Vector3.up * 0.98f;
        RaycastHit hit = new RaycastHit();
        bool isBlocked = rigidbody.SweepTest(Vector3.down, out hit, 1.0f);
        transform.position = currentPosition;
        return isBlocked;
    }

    /// <summary>
    /// Steps back 0.1 against the move direction and then sweeps 0.12 forward, so it finds an
    /// obstacle within about 0.02 ahead of the current position. The position is put back
    /// afterwards.
    /// </summary>
    public bool isBlocked(Vector3 newPos) {
        Vector3 newDir = Vector3.Normalize(newPos - transform.position);
        Vector3 currentPosition = transform.position;
        transform.position -= newDir * 0.1f;
        RaycastHit hit = new RaycastHit();
        bool isBlocked = rigidbody.SweepTest(newDir, out hit, 0.12f);
        transform.position = currentPosition;
        return isBlocked;
    }

    /// <summary>
    /// Any hit on Common.layerMask closer than the target counts as blocked. The ray starts 2 units
    /// along the object's up axis, not at its pivot as in canSee.
    /// </summary>
    public bool canSeeChar(Vector3 targetPos) {
        RaycastHit hit;
        float distance = Common.getDist3(targetPos, transform.position);
        Vector3 dir = Vector3.Normalize(targetPos - transform.position);
        Ray newRay = new Ray(transform.position + transform.up * 2, dir);

        if (Physics.Raycast(newRay, out hit, distance, (int)Common.layerMask)) {
            float d = hit.distance;
            return false;
        }

        return true;
    }

    public bool canSee(Vector3 targetPos) {
        RaycastHit hit;
        float distance = Common.getDist3(targetPos, transform.position);
        Vector3 dir = Vector3.Normalize(targetPos - transform.position);
        Ray newRay = new Ray(transform.position, dir);

        if (Physics.Raycast(newRay, out hit, distance, (int)Common.layerMask)) {
            float d = hit.distance;
            return false;
        }

        return true;
    }

    public GameObj doSpawn(int spawnType) {
        GameObject obj = null;
        // pos is given as the world position here; the clone then takes this object's parent.
        obj = Instantiate(objSpawn[spawnType], pos, transform.rotation);
        obj.transform.parent = transform.parent;

        GameObj gameObj = obj.GetComponent<GameObj>();
        Player player = obj.GetComponent<Player>();
        if (gameObj) {
            // The counter goes up only when the clone has a GameObj, so IDs follow each other: the
            // second such spawn of "e3" gets "e3_s2". If the prefab has no GameObj, the clone
            // still exists but null is returned and nothing is registered.
            spawnID++;
            gameObj.pos = pos;

            gameObj.objParent = this;
            gameObj.isSpawn = true;
            gameObj.objectID = objectID + "_s" + spawnID;
            gameObj.teamID = teamID;
            // The child takes the team and damage so its hits count for the same side.
            gameObj.baseDamage = baseDamage;
            gameObj.damage = damage;
            
            MapManager.addObjectID(gameObj.objectID, gameObj);            
        }
        return gameObj;


    }

    /// <summary>
    /// Makes two passes: it counts all materials so the array has the right size, then copies each
    /// material colour in the same order that updateFlash uses.
    /// </summary>
    public void initFlash() {
        render = GetComponentsInChildren<MeshRenderer>();
        int i = 0;
        for (int j = 0; j < render.Length; j++) {
            i += render[j].materials.Length;
        }
        colorList = new Color[i];
        i = 0;
        for (int j = 0; j < render.Length; j++) {
            for (int k = 0; k < render[j].materials.Length; k++) {
                colorList[i++] = render[j].materials[k].color;
            }
        }
    }


    public void sendAction() {
        this.sendAction(this.state);
    }
    public void sendAction(int s) {
        Common.GetInstance().sendAction(this, s);
    }
    public void sendPos() {
        Common.GetInstance().sendPos(this);
    }
    public void doHurt() {
        // Direction from the world origin to the object. Knockback pushes along it and the steady
        // pull each call goes against it.
        Vector3 normDir = Vector3.Normalize(transform.position);
        if (this.stateFrame == 1) {
            Common.PlaySound("hit" + Common.Rnd(4));
            // Speed 0 holds walkAnim on one frame for the whole hurt state.
            doAnim(walkAnim, 0);
            rigidbody.freezeRotation = false;
            Vector3 fallDir = Vector3.Normalize(pos - hurtPos);
            // Knockback of 10 away from the hit point plus 10 outward from the origin; rotation is
            // unfrozen so the torque can tumble the body.
            rigidbody.velocity = fallDir * 10.0f + normDir * 10.0f;
            rigidbody.AddTorque(rigidbody.velocity * 1000);

            // The two LookAt calls turn the body so its up axis ends on its former forward axis,
            // with the facing based on the outward direction.
            transform.LookAt(Vector3.zero, normDir);
            transform.LookAt(transform.position + transform.up, -transform.forward);
            
        }
        rigidbody.velocity += normDir * -0.5f;
        if (this.stateFrame > hurtTime && isGrounded()) {
            rigidbody.freezeRotation = true;
            setState(this.defaultState);
        }
    }
    public void doDie() {
        hp = 0;
        if (this.stateFrame == 1) {
            // Blocks state changes for 300 frames, which matches the 300-frame limit below.
            lockStateFrame = Common.FrameCount() + 300;
            Common.PlaySound("hit" + Common.Rnd(4));
            rigidbody.freezeRotation = false;

            Vector3 fallDir = Vector3.Normalize(pos - hurtPos);
            rigidbody.velocity = fallDir * 12.0f + Vector3.up * 5;
            rigidbody.AddTorque(Vector3.forward * 5000);

            Transform areaProne = transform.Find("areaprone");
            if (areaProne) {
                areaProne.gameObject.SetActive(false);
            }
            Player player = GetComponent<Player>();

            if (GameUI.isMulti && player) {
                // In multiplayer a respawn object (spawnList[4]) is placed to the right of the
                // camera, past camRangeX + 10. Its ID is "respawn" plus the player's ID and its
                // target is this player.
                GameObject newObj = Instantiate(MapManager.GetInstance().spawnList[4], MapManager.targetCamPos + Vector3.right * (MapManager.camRangeX + 10), Quaternion.identity);
                newObj.GetComponent<GameObj>().objectID = "respawn"+this.objectID;
                newObj.GetComponent<GameObj>().targetID = this.objectID;
                newObj.GetComponent<GameObj>().nickName = nickName;
                newObj.transform.parent = MapManager.rootRoom.transform;

                // Any entry already registered under the same respawn ID is removed first, so the
                // new object replaces it.
                MapManager.removeObject(newObj.GetComponent<GameObj>().objectID);
                MapManager.addObjectID(newObj.GetComponent<GameObj>().objectID, newObj.GetComponent<GameObj>());


            }

            if (Player.GetMyPlayer() == this)
            {
                GameUI.CustomLog("die" + GameUI.getLocation());
                GameUI.powerLv = 0;
                

                // The local player's ammo is raised to at least 1, then to at least 2 unless
                // myCharID is 4: with ammo 0 and character 2 it ends at 2, with character 4 at 1.
                if (GameUI.myAmmo < 1)
                {
                    GameUI.myAmmo = 1;
                }

                if(GameUI.myCharID != 4 && GameUI.myAmmo < 2)
                {
                    GameUI.myAmmo = 2;
                }
            }
        }
        // The local player sends the death state again at frames 15 and 30.
        if (Player.GetMyPlayer() == this && (this.stateFrame == 15 || this.stateFrame == 30))
        {
            this.sendAction();
        }
        rigidbody.velocity += Vector3.down * 0.6f;

        // Death ends with state 0 once the object has been dying for more than 300 frames and is
        // on the ground.
        if (this.stateFrame > 300 && isGrounded()) {
            setState(0);
        }
    }

    public void doAttack() {
        if (this.stateFrame == 1) {
            doAnim(name + "attack");
        }
        Vector3 normDir = Vector3.Normalize(transform.position);

        // While airborne the velocity gains 1 toward the world origin on each call.
        if (!isGrounded()) {
            rigidbody.velocity += normDir * -1;
        }
    }

    public void doAnim(string anim, float speed) {
        // An empty name returns before animSpeed and animName change. A clip that does not exist
        // returns after they are recorded.
        if (anim.Length <= 0)
            return;

        animSpeed = speed;
        animName = anim;
        if (GetComponent<Animation>()[anim] == null) {
            return;
        }
        GetComponent<Animation>().Play(anim);
        // Speed is in cycles per second: speed 1 on a 2-second clip gives normalizedSpeed 0.5.
        // Speed 0 freezes the clip.
        if (speed != 0)
            speed /= GetComponent<Animation>()[anim].length;
        GetComponent<Animation>()[anim].normalizedSpeed = speed;
        
    }

    /// <summary>
    /// Unlike doAnim, there is no check that the clip exists.
    /// </summary>
    public void setAnimSpeed(string anim, float speed) {
        animSpeed = speed;
        if (speed != 0)
            speed /= GetComponent<Animation>()[anim].length;
        GetComponent<Animation>()[anim].normalizedSpeed = speed;

    }

    public void setAnimTime(string anim, float time) {
        GetComponent<Animation>()[anim].normalizedTime = time;
    }

    public void doAnim(string anim) {
        doAnim(anim, 1);
    }

    public void onAnimComplete() {
        setState(defaultState);
    }

    public void onCycleComplete() {
        setState(defaultState);
    }

    /// <summary>
    /// Every change, even to the current state, sets stateFrame back to 0, clears velocity, walk
    /// velocity, steering and gravity, and sets both damping vectors to one.
    /// </summary>
    public void setState(int newState) {
        prevState = state;
        prevDefaultState = defaultState;

        state = newState;
            vel = Vector3.zero;
            walkVel = Vector3.zero;
            stateFrame = 0;
            steer = Vector3.zero;
            grav = Vector3.zero;
            velDamp = new Vector3(1, 1, 1);
            walkVelDamp = new Vector3(1, 1, 1);
        // When dieState is left at 0, setState(0) also goes through this branch.
        if (state == dieState) {
            lockStateFrame = Common.FrameCount() + 60;
            Common.PlayDieSound(this.dieSound);
            this.hp = 0;
        }
    }
    /// <summary>
    /// Does nothing for remote copies, for a Player that is still invulnerable, and for team 1
    /// after the stage is cleared. Otherwise it marks crashFrame for the next frame.
    /// </summary>
    public virtual void onCrash(GameObject objWall) {
        if (isOtherPlayer)
            return;

        if (GetComponent<Player>() && this.invFrame > Common.FrameCount()) {
            return;
        }
        if (GameUI.state == GameUI.ST_STAGECLEAR && this.teamID == 1) {
            return;
        }
        crashFrame = Common.FrameCount() + 1;
    }
   
    public virtual void onHurt(GameObj objAttack) {
        if (objAttack.isOtherPlayer || isOtherPlayer || objAttack.damage <= 0)
            return;

        // An object with teamID 0 or less can only be hurt by attackers on team 1.
        if (!(this.teamID > 0) && objAttack.teamID != 1) {
            return;
        }
        if (GameUI.state == GameUI.ST_STAGECLEAR && this.teamID == 1) {
            return;
        }

        this.hurtPos = objAttack.transform.position;


        var playerHPTemp = this.hp;

        // Only special weapons are scaled by weaponResistance.
        if (objAttack.isSpecialWeapon) {
            hp -= objAttack.damage * this.hurtRatio * this.weaponResistance;

        }
        else
        {
            hp -= objAttack.damage * this.hurtRatio;
        }
        // Adds up damage without weaponResistance and sends health once the total passes 10. With
        // hits of 4 at ratio 1, the third hit makes 12, which is sent, and the total goes back to
        // 0.
        this.myDamage += objAttack.damage * this.hurtRatio;
        if (this.myDamage > 10)
        {
            Common.GetInstance().sendHP(this);
            this.myDamage = 0;
        }

        if (hp <= 0) {
            // With no dieState, hp stays at or below zero and the state does not change.
            if (dieState <= 0)
                return;
            setState(dieState);
            sendAction();
        } else {
            this.hurtFrame = Common.FrameCount() + 1;
            if (invFrameHurt > 0) {
                this.invFrame = Common.FrameCount() + invFrameHurt;
            }
            // Integer division rounds invFrameHurt down to a multiple of 5: 12 gives 5 + 10 = 15
            // flash frames. Flashes are added only when flashFrame is 5 or less, so quick hits do
            // not pile them up.
            int extraFlash = 5 + invFrameHurt / 5 * 5;
            if (flashFrame <= 5) {
                flashFrame += extraFlash;      
            }
            Common.PlaySound("hit1");
            if (hurtState <= 0)
                return;
            if (objAttack.damage <= 0) {
                return;
            }
            setState(hurtState);
            sendAction();
        }
    }

    public virtual void onAttack(GameObj objProne, float damageDone) {
        attackFrame = Common.FrameCount() + 1;
        
    }

    

    /// <summary>
    /// Counts flashFrame down. At a remainder of 2 when divided by 5, each material is tinted
    /// (green + 2, blue + 1, full alpha); at a remainder of 0 the colours saved by initFlash are
    /// put back in order.
    /// </summary>
    public void updateFlash() {
        flashFrame--;

        if (flashFrame % 5 == 2) {
            for (int i = 0; i < render.Length; i++) {
                if (render[i]) {
                    for (int j = 0; j < render[i].materials.Length; j++) {
                        Color color = render[i].materials[j].color;
                        Color newColor = new Color(color.r, color.g + 2, color.b + 1, 1);
                        render[i].materials[j].color = newColor;
                    }
                }
            }
        }
        if (flashFrame % 5 == 0) {
            int k = 0;
            for (int i = 0; i < render.Length; i++) {
                if (render[i]) {
                    for (int j = 0; j < render[i].materials.Length; j++ ) {
                        render[i].materials[j].color = colorList[k++];
                    }
                }
            }
        }
    }

    void OnTriggerEnter(Collider col) {
        GameObj tempObjectOwner = col.gameObject.GetComponentInParent<GameObj>();
        // Marks colFrame for any contact that is not with the object's own team, including objects
        // with no GameObj parent.
        if (tempObjectOwner && tempObjectOwner.teamID == this.teamID) {
        } else {
            colFrame = Common.FrameCount() + 1;
        }

        if (col.gameObject.name.StartsWith("wall")) {


            // The object's own team's walls are ignored unless hitOwnWalls is set.
            if (tempObjectOwner && tempObjectOwner.teamID == this.teamID && !this.hitOwnWalls) {
            } else {
                this.onCrash(col.gameObject);
            }
        }
        // Touching a Pickup ends the handling here, before any damage.
        if (col.gameObject.GetComponent<Pickup>()) {
            return;
        }

        if (tempObjectOwner == null)
            tempObjectOwner = col.gameObject.GetComponentInParent<GameObj>();

        if (tempObjectOwner != null && tempObjectOwner.teamID != this.teamID
            && this.invFrame < Common.FrameCount() && tempObjectOwner.teamID >= 0) {
          
            // The damage reported is capped at the victim's health before onHurt lowers it: damage
            // 5 against hp 3 reports 3 to onAttack.
            float damage = tempObjectOwner.damage < this.hp ? tempObjectOwner.damage : this.hp;

            this.onHurt(tempObjectOwner);
            tempObjectOwner.onAttack(this, damage);
        }
      
    }

    void OnCollisionEnter(Collision col) {
        GameObj GameObjComponent = col.gameObject.GetComponent<GameObj>();
        Player PlayerComponent = col.gameObject.GetComponent<Player>();
        // Walls cause a crash only outside invulnerability and never go on to damage.
        if (col.gameObject.name.StartsWith("wall")) {

            if (this.invFrame < Common.FrameCount()) {
                this.onCrash(col.gameObject);
            }
            return;
        }
        // Same damage rule as the trigger path, but here the GameObj must be on the colliding
        // object itself, not on a parent.
        if (GameObjComponent != null && GameObjComponent.teamID != this.teamID 
            && this.invFrame < Common.FrameCount() && GameObjComponent.teamID >= 0) {
            float damage = GameObjComponent.damage < this.hp ? GameObjComponent.damage : this.hp;

            this.onHurt(GameObjComponent);
            GameObjComponent.onAttack(this, damage);
        }

    }

}
