/*
 * Runs the game's menus, run flow and saved progress from one MonoBehaviour whose static fields
 * are shared with the rest of the program. FixedUpdate is a state machine: setState sets state and
 * zeroes stateFrame, each state block builds its screen when stateFrame is 1, and later ticks do
 * that state's work. saveRecord and loadRecord copy progress to and from PlayerPrefs.
 * CheckForControllers refreshes the Rewired players once a second for the getButton helpers, OnGUI
 * drives pause, game-over and lobby menus by controller, and the rest covers ads, difficulty
 * scaling, boss bars and lookup tables.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rewired;

/// <summary>
/// Start stores this instance in the static gameUI that GetInstance returns, so GetInstance yields
/// null until Start has run. showDialog reads its dialog prefab through that instance.
/// </summary>
public class GameUI : MonoBehaviour {
	/// <summary>
	/// IDs held in the static state field and compared for equality by FixedUpdate and OnGUI. Each
	/// must stay distinct. Their numeric order is never compared, so only equality matters.
	/// </summary>
	public static int ST_LOBBY		= 1;
	public static int ST_GAME	 	= 3;
	public static int ST_GAMEOVER 	= 4;
	public static int ST_READY 		= 5;
	public static int ST_STAGECLEAR 	= 6;
	public static int ST_TITLE 		= 7;
	public static int ST_SELECT 		= 8;
	public static int ST_STAGESELECT = 9;
	public static int ST_CHARSELECT 	= 10;
	public static int ST_SHOP		= 11;
	public static int ST_DISCONNECT	= 20;
	public static int ST_HEARTPANEL	= 21;
	public static int ST_SETTINGS	= 22;
	public static int ST_HELP		= 23;
	public static int ST_WEAPONS		= 24;
	public static int ST_OUTFITS		= 25;
	public static int ST_BUYCHAR		= 26;
	public static int ST_OPTIONS		= 27;
	public static int ST_TRAINING	= 28;
	public static int ST_LOGIN 		= 29;
	public static int ST_RESULT   	= 30;
	public static int ST_MULTI   	= 31;
	public static int ST_POPUP   	= 32;
	public static int ST_END		   	= 33;
	public static int ST_FLYOUT		= 34;
	public static int ST_DISCONNECTLOBBY = 35;
	public static int ST_STORY0		= 100;
	
	/// <summary>
	/// Sizes and caps: MAX_CHAR_ID and MAX_PET_ID size the unlock, level, XP and stat arrays and
	/// the PlayerPrefs loops, MAX_LEVEL is the last stage number, and MAX_JOY sizes the joystick
	/// and charge arrays. Changing MAX_CHAR_ID, MAX_PET_ID or MAX_STAT changes which PlayerPrefs
	/// keys saveRecord writes and loadRecord reads, so older saves lose or gain entries.
	/// </summary>
	public static int MAX_WEAPON_ID = 12;
	public static int MAX_STAT 		= 3;
	public static int MAX_CHAR_ID 	= 10;  
	public static int MAX_PET_ID 	= 10; 
	public static int MAX_WEAPON_LV	= 7;  
	public static int MAX_LEVEL		= 10;
	public static int MAX_JOY		= 4;
	
	/// <summary>
	/// Settings and profile values that saveRecord persists and loadRecord restores. A key that was
	/// never saved reads back as 0 or false.
	/// </summary>
	public static bool hasSound		= true;
	public static bool hasMusic		= true;
	public static int qualityLevel	= 0;
    public static int sendSpawnFrame = 0;
	public static bool hasRated = false;
	public static int myCoin		= 0;
    public static bool isDoubler    = false;
    public static string dialogID	= "";
    /// <summary>
    /// Level at which the in-game label switches to "Lv.MAX". addXPChar never caps charLevel, so
    /// the label is the only place this limit is applied.
    /// </summary>
    public static int maxLevel		= 7;
	public static int myLevel		= 1;
	public static int regionID = 0;
	public static int myAmmo		= 0;

	/// <summary>
	/// Per-controller tables with 10 slots. They are indexed by the same position as controllers
	/// and controllerPlayer, which CheckForControllers keeps to at most four entries.
	/// </summary>
	public static string[] controllerCharID = new string[10];
    public static bool[] controllerJoined = new bool[10];
    public static bool[] controllerDone = new bool[MAX_CHAR_ID];
	public static int checkPointID 	= 0;
	/// <summary>
	/// Frame counters for the held fire buttons. kPressA grows while A is held. After a tap shorter
	/// than 15 ticks it is -1 for exactly one tick, then 0.
	/// </summary>
	public static int kPressA		= 0;
	public static int kPressB		= 0;
    public static float myXP        = 0F;
    public static int blockButtonFrame = 0;
    public static bool isFullUnlock	= false;
	/// <summary>
	/// Per-character XP and level, indexed by character ID. addXPChar moves XP into the next level
	/// once it passes charLevel*6000.
	/// </summary>
	public static float[] charXP = new float[MAX_CHAR_ID];
  	public static int[] charLevel	= new int[MAX_CHAR_ID];
  	/// <summary>
  	/// Two pet slots indexed by petSlotID (0 or 1). The character-select setup clicks slot 1 first
  	/// and slot 0 last, so slot 0 ends up active.
  	/// </summary>
  	public static int[] myPetID     = new int[2];
	public static int mapSheetID     = 0;
    public static int missionID     = 0;
    public static bool[] unlockedChar = new bool[MAX_CHAR_ID];
  	public static bool[] unlockedPet	= new bool[MAX_PET_ID];
	/// <summary>
	/// Highest unlocked stage number, one entry per saveRecordID slot. A value above MAX_LEVEL
	/// marks every stage cleared: it shows the title difficulty buttons and lights btnEnd.
	/// </summary>
	public static int[] unlockedStage = new int[4];
    public static int blockCursorMoveFrame = 0;
  	
  	public static int maxLives		= 9;
  	public static int myContinue = 0; 
    public static int continueCount = 0;	
	/// <summary>
	/// Indexed as [character, stat type], where 0 is health, 1 is weapon and 2 is ammo, matching
	/// the btnBuyHealth, btnBuyWeapon and btnBuyAmmo buttons in updateStat. Values run from 1,
	/// which loadRecord enforces, to 5, where the buy buttons show MAX.
	/// </summary>
	public static int[,] stat 		= new int[MAX_CHAR_ID,MAX_STAT];
    public static int powerLv    = 0;
    public static int bossMusicFrame= 0;
  	public static int[] weaponLevel = new int[MAX_WEAPON_ID];
	
	/// <summary>
	/// Holds the local player after the spawn broadcast in the game block creates it. Each such
	/// respawn clears the list first.
	/// </summary>
	public static ArrayList playerList = new ArrayList();
	public static GameObject objGameButtons;

	public static CameraBound camBound;
	public static CameraBound nextBound;
    public static bool isDragControl = false;
	public static bool isMouseControl = false;
	public static bool isTouchControl = false;
	public static bool hasIdleWait = false;

	/// <summary>
	/// targetUICamPos is the x position the stage-select camera eases toward, 26 units per stage.
	/// uiMorphSpeed is the easing factor, which ramps up to about 0.2.
	/// </summary>
	public static float targetUICamPos;
	public static float uiMorphSpeed;
	/// <summary>
	/// Coin value still to be sprayed after a stage clear. doBossCoin lowers it in chunks until it
	/// reaches 0 or below.
	/// </summary>
	public static int bossCoinCount;
	public static Image imgMaskWhite;
	public static int menuSelection;
	public static Selectable charSelectButton;
	public static UICanvases uiCanvases;

	public static float prevMapControl = 0f;
	public static float mapControl = 0.1f;
	public static float prevXP = 0f;
	public static float prevReward = 0f;

	/// <summary>
	/// One Rewired player per connected pad, capped at four. Every getButton helper walks indices 0
	/// to controllers.Length-1, which CheckForControllers keeps within this array.
	/// </summary>
	public static Rewired.Player[] controllerPlayer = new Rewired.Player[4];
	public static bool isTvOS = false;
	public static bool isTouchA = false;
	public static bool isTouchB = false;
	public static bool isTouchX = false;
	public static bool isTouchY = false;
	/// <summary>
	/// Held-frame count captured while charging, read on release to choose the charge shot size,
	/// then reset to 0.
	/// </summary>
	public static int[] chargeFrame = new int[MAX_JOY];
	public static float sensitivity = 1f;
	public static float controlDirX = 1f;
	public static int[] mapList = new int[33];
	public static ArrayList bossList = new ArrayList();
	public static ArrayList midBossList = new ArrayList();
	/// <summary>
	/// Joystick names from the last poll, trimmed to at most four. Their count is the controller
	/// count used by input loops and by getPlayerCount.
	/// </summary>
	public static string[] controllers = new string[0];
	/// <summary>
	/// Thirty slots. Start fills indices 0 to 19, and the rest stay at the default transparent
	/// black.
	/// </summary>
	public static Color[] colors = new Color[30];
	public static int controllerSelectedIndex = 0;
	
	public GameObject objCharSelect;
	public GameObject objShop;
	public GameObject objHelp;
	public GameObject objGameUI;
	public GameObject objTitle;
	public GameObject objTitleBG;
	public GameObject objWorldMap;
	public GameObject objWorldMapOverlay;
	public GameObject objStageSelect;
	public GameObject objWeapons;
	public GameObject objOptions;
	public GameObject objContinue;
	public GameObject objStageClear;
	public GameObject objPause;
	public GameObject objDialog;
    public static GameObject objPauseMenu;
    public static GameObject objLargeText;
	public GameObject objLobbyBG;
	public GameObject objMulti;
	public GameObject objPhotonMenu;

	public GameObject objEnd;
	public GameObject objPopup;
	public GameObject objPopupYesNo;

	/// <summary>
	/// One-based stage number. Stage select clamps it to at least 1, and stage clear moves it
	/// forward or back to 1 after MAX_LEVEL.
	/// </summary>
	public  static int mapID		= 0; 
	public  static int myCharID		= 0; 
	public  static int mySkinID		= 0; 
	public  static int selectedCharID= 0;

	public static int petSlotID	= 0;
	public static float bombAngle	= 0;

	Font myFont;
	/// <summary>
	/// Remembers the last poll result, so isControllerControl and the connect or disconnect log
	/// change only when pads appear or all vanish.
	/// </summary>
	bool connected = false;
	public static Vector3 mousePosOld;
	public static Vector3 mousePos;
    public static int mouseMoveFrame = 0;
    public static int mousePressFrame0 = 0;
	
	public AnimationClip[] animList;
	
	public static Item myItem;
	/// <summary>
	/// Starts on the title state with stateFrame 0. The first FixedUpdate therefore raises
	/// stateFrame to 1 and builds the title screen.
	/// </summary>
	public static int state			= ST_TITLE;
	public static int stateFrame	= 0;
	public static float aspectRatio = 1;
	public static bool isIPad	= false;
	public static bool isTVRemote;

	public static GameObject objBG;
	public static GameObject objUI;
	public static GameObject objOverlay;
	
	/// <summary>
	/// State for the on-screen keyboard that isKeyboardHit opens for a controller-selected text
	/// field. keyboardTextBoxPos marks which field receives the typed result.
	/// </summary>
	TouchScreenKeyboard keyboard;
	bool isKeyboardOpened = false;
	Rect keyboardTextBoxPos;
	float btnWidth;
	float btnHeight;
	int myColorID = 10;
	/// <summary>
	/// Rectangles of immediate-mode controls, registered in draw order during each GUI pass.
	/// controllerSelectedIndex is a position in this list, and Rect compares by value, so IndexOf
	/// finds the first entry with the same rectangle.
	/// </summary>
	List<Rect> btnList = new List<Rect>();
	
	public static float oldHorizontal;
	public static float oldVertical;

    //Ads
    public static int showAdType = 0;

	
	/// <summary>
	/// Sets up platform flags, the color table and the GUI styles, starts controller polling, and
	/// finally publishes the instance.
	/// </summary>
	void Start () {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// imgMaskWhite must exist before the first FixedUpdate, because every tick writes its
		// color to fade the screen.
		imgMaskWhite = GameObject.Find("imgWhite").GetComponent<Image>();
		imgMaskWhite.enabled = true;

		// On tvOS, BtnB also confirms the selected button in doControllerUI and in the OnGUI pause
		// and game-over menus.
		isTvOS = Application.platform == RuntimePlatform.tvOS;

      // Runs for the object's whole life and updates controllers, controllerPlayer and
      // isControllerControl once a second.
      StartCoroutine(CheckForControllers());  
		
      	Application.targetFrameRate = 60;
      	// Width over height. For a 4:3 screen this gives 1.33 and sets isIPad; 16:9 gives 1.78 and
      	// does not.
      	aspectRatio = (float)Screen.width/(float)Screen.height;
      	isIPad = aspectRatio < 1.4F;
      	
	  	// Fixed palette shared through the static colors array. Indices 0 to 19 are filled here.
	  	colors[0] 		= new Color(.3F, 1F, .2F, 1);
	  	colors[1] 		= new Color(1F, .2F, .2F, 1);
	  	colors[2] 		= new Color(.2F, .7F, .8F, 1);
	  	colors[3] 		= Color.yellow;
	  	colors[4] 		= new Color(.6F, .3F, 1F, 1);
	  	colors[5] 		= new Color(1F, .2F, .6F, 1);
	  	colors[6] 		= new Color(1F, .5F, 0F, 1);
	  	colors[7] 		= new Color(0F, 1F, .8F, 1);
	  	colors[8] 		= new Color(.7F, .5F, .2F, 1);
	  	colors[9] 		= Color.white;
	  	
	  	colors[10] 		= new Color(0F, .83F, 1F, 1);
		colors[11] 		= new Color(.56F, .45F, 1F, 1);
		colors[12] 		= new Color(1F, 1F, .3F, 1);

		colors[13] 		= new Color(.6F, .0F, .0F, 1);
		colors[14] 		= new Color(.6F, .6F, .0F, 1);
		colors[15] 		= new Color(.0F, .6F, .0F, 1);
		colors[16] 		= new Color(.3F, .0F, .4F, 1);
		colors[17] 		= new Color(.6F, .0F, .3F, 1);
		colors[18] 		= new Color(.6F, .3F, .0F, 1);
		colors[19] 		= new Color(.0F, .6F, .3F, 1);

		// Every GUIStyle below shares this font from Resources and differs only in size and color.
		// centerStyle also centers text at the top.
		myFont = (Font)Resources.Load("Boulder Regular");

		centerStyle.font 				= myFont;
		centerStyle.fontSize			= 20;
		centerStyle.alignment			= TextAnchor.UpperCenter;
		
		myStyle.font 					= myFont;
		myStyle.fontSize				= 20;

		XLStyle.font 					= myFont;
		XLStyle.fontSize				= 60;
		XLStyle.normal.textColor		= Color.white;
		
		bigStyle.font 					= myFont;
		bigStyle.fontSize				= 40;
		bigStyle.normal.textColor		= Color.white;
		
		mediumStyle.font 				= myFont;
		mediumStyle.fontSize			= 28;
		mediumStyle.normal.textColor	= Color.white;
		
		smallStyle.font 				= myFont;
		smallStyle.fontSize				= 16;
		smallStyle.normal.textColor		= Color.white;
	  	// Assigned last, so GetInstance returns null to anything that runs before Start finishes.
	  	gameUI = this;
	}
	
	/// <summary>
	/// Endless polling coroutine. Each pass reads the joystick names, maps a Rewired player to each
	/// one, switches controller mode on the first pad and off when none remain, then waits one
	/// second.
	/// </summary>
	IEnumerator CheckForControllers()
	{
		Debug.Log("CheckForControllers");
	    while (true)
	    {
	        controllers = UnityEngine.Input.GetJoystickNames();
	        // Trims the name list to the four Rewired slots, so later loops cannot index past
	        // controllerPlayer. With six pads attached, only the first four count.
	        if (controllers.Length > controllerPlayer.Length)
	        {
	            Array.Resize(ref controllers, controllerPlayer.Length);
	        }
	        for (int i = 0; i < controllers.Length; i++)
	        {
	            // Rewired player i is bound to list position i. Slots above the current count keep
	            // whatever player they held before.
	            controllerPlayer[i] = ReInput.players.GetPlayer(i);
	        }
	        
	        // Acts only on a change: 0 to some pads turns controller control on, some to 0 turns
	        // it off. A steady count leaves the flags alone.
	        if(!connected && controllers.Length > 0)
	        {
	            connected = true;
	            Debug.Log ("Controller Connected " + controllers.Length);
	            for (int i = 0; i < controllers.Length; i++)
	            {
	                Debug.Log ("Controller " + i + " : " + controllers[i]);
	            }
	            isControllerControl = true;
	        }else if (connected &&  controllers.Length == 0)
	        {
	            connected = false;
	            isControllerControl = false;
	            Debug.Log ("Disconnected");
	        }
	        
	        // WaitForSeconds uses scaled time, so while Time.timeScale is 0 this loop also stops
	        // polling.
	        yield return new WaitForSeconds(1);
	    }
	}
	

	/// <summary>
	/// Each public ad entry point stores a reward type (1 continue, 2 coins, 3 extra continue) in
	/// showAdType, which finishedAds reads once the video finishes.
	/// </summary>
	public static void showContinueAd() {
        showAdType = 1;
        showAd();
	}

    public static void showRewardAd()
    {
        showAdType = 2;
        showAd();
    }

    public static void showEarnContinueAd()
    {
        showAdType = 3;
        showAd();
    }

    /// <summary>
    /// If the ad service has no video ready, nothing is shown and no reward follows, though
    /// showAdType keeps the new type.
    /// </summary>
    static void showAd()
    {
        if (UnityEngine.Advertisements.Advertisement.IsReady())
        {
            UnityEngine.Advertisements.ShowOptions options = new UnityEngine.Advertisements.ShowOptions();
            // The reward is granted only from this callback, not when Show returns.
            options.resultCallback = HandleShowResult;

			string placementID = "rewardedVideo";
			UnityEngine.Advertisements.Advertisement.Show (placementID, options);

        }
    }

	/// <summary>
	/// Type 1 sets msgBoxStatus to "continue", which the game-over block turns into a respawn, and
	/// restores the timeScale that block froze. Types 2 and 3 change saved values, so they save at
	/// once.
	/// </summary>
	static void finishedAds() {
        if (showAdType == 1) { // continue
            GameUI.msgBoxStatus = "continue";
            Time.timeScale = 1;
        }

        if (showAdType == 2) // coin
        {
            GameUI.myCoin += 300;
            saveRecord();
        }

        if (showAdType == 3) 
        {
            myContinue++;
            saveRecord();
        }
	}
	
	/// <summary>
	/// Only a finished video grants a reward. Skipped and failed results are just logged.
	/// </summary>
	static void HandleShowResult(UnityEngine.Advertisements.ShowResult result) {
		switch (result) {
		case UnityEngine.Advertisements.ShowResult.Finished:
			Debug.Log("Video completed. User rewarded.");
            finishedAds();
            break;
		case UnityEngine.Advertisements.ShowResult.Skipped:
			Debug.LogWarning("Video was skipped.");
			break;
		case UnityEngine.Advertisements.ShowResult.Failed:
			Debug.LogError("Video failed to show.");
			break;
		}
	}

    /// <summary>
    /// Records the rating flag and saves before leaving the app for the store page, so the flag
    /// survives if the app is closed there.
    /// </summary>
    public static void doRate() {
        hasRated = true;
        saveRecord();
        Application.OpenURL("https://itunes.apple.com/us/app/toon-shooters-2-freelancers/idYOUR_APP_ID");
    }
	
	/// <summary>
	/// Needs showDialog to have created objOverlay first. It then hides that dialog's OK button.
	/// </summary>
	public static void showDialogNoBtn(string name, string msg) {
		showDialog(name, msg);
		objOverlay.transform.Find("btnOK").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// name picks both the Item ID ("char" + name) and the portrait sprite ("uichar" + name + "2").
	/// An existing overlay is reused rather than recreated. Texts are uppercased, and isPressOK is
	/// cleared so an earlier confirm is not taken as an answer.
	/// </summary>
	public static void showDialog(string name, string msg) {
		Item p = new Item("char" + name);
		if (!objOverlay) {
			objOverlay = Instantiate(GetInstance().objDialog, Vector3.zero, Quaternion.identity);
		}
		
		objOverlay.transform.Find("txtName").GetComponent<Text>().text = p.displayName.ToUpper();
		objOverlay.transform.Find("txtMsg").GetComponent<Text>().text = msg.ToUpper();
		objOverlay.transform.Find("charportrait").GetComponent<Image>().sprite = Resources.Load("uichar" + name + "2", (typeof(Sprite))) as Sprite;

		UICanvases.isPressOK = false;
	}
	
	/// <summary>
	/// Run flags shared with other classes. setState clears isPaused on every transition.
	/// </summary>
	public static bool isPaused	= false;
    public static bool isWin   = false;
	public static bool isMulti	= false;
	public static bool isShowContinue = false;

    public static string bossName         = "";

    /// <summary>
    /// playCount goes to and from PlayerPrefs. aliveCount is recounted every ST_GAME tick to detect
    /// a wiped team.
    /// </summary>
    public static int playerCount = 0;
	static int playCount = 0;
	static int aliveCount = 0;
	
	/// <summary>
	/// Adds XP and levels up at most once per call, only when XP goes strictly past level*6000.
	/// Example: level 2, XP 11900, +200 gives 12100 &gt; 12000, so XP becomes 100 and level 3.
	/// Needs a local Player, since it refills that player's HP and sets its level, and it saves
	/// immediately.
	/// </summary>
	public static void addXPChar(int charID, float val) {
	    charXP[charID] += val;
        if (charXP[charID] > getMaxCharXP(charLevel[charID])) {
  	        charXP[charID] -= getMaxCharXP(charLevel[charID]);
  	        Instantiate(MapManager.GetInstance().spawnList[2], Vector3.zero, Quaternion.identity);
  	        charLevel[charID]++;
  	        Common.PlayForcedSound("char" + getCharMapName(charID) + "level");
  	        Player.GetMyPlayer().hp = Player.GetMyPlayer().maxHP;
  	        Player.GetMyPlayer().level = charLevel[charID];
			saveRecord();
  	    }
  	 }

    /// <summary>
    /// getMaxXP and getMaxCharXP use the same formula. loadRecord clamps with the first and the XP
    /// bar and level-up use the second, so they must stay equal.
    /// </summary>
    public static int getMaxXP(int lv) {
        return lv * 6000;
    }
	public static int getMaxCharXP(int lv)
	{
	    return lv * 6000;
	}
	
	/// <summary>
	/// Single player returns maxLives. Co-op adds maxLives per Photon player, so three players give
	/// 27.
	/// </summary>
	int getMaxLives()
	{
		if (!isMulti)
			return maxLives;
		int total = 0;
		for (int i = 0; i < PhotonMenu.getInstance().playerList.Count; i++)
		{
			PhotonPlayer item = (PhotonPlayer)PhotonMenu.getInstance().playerList[i];
			string myID = "p" + (item.ID);
			
			total += maxLives;
		
			if (MapManager.objectMap.ContainsKey(myID))
			{
				GameObj playerObj = (GameObj)MapManager.objectMap[myID];
				
			}
		}
		
		return total;
	}
	
	/// <summary>
	/// Single player returns maxLives minus myDeath. Co-op sums maxLives minus playerDeath[i] by
	/// position in PhotonMenu's player list, so that list order must match playerDeath.
	/// </summary>
	int getLivesCount()
	{
		if (!isMulti)
			return maxLives - myDeath;
		int total = 0;
		for (int i = 0; i < PhotonMenu.getInstance().playerList.Count; i++)
		{
			PhotonPlayer item = (PhotonPlayer)PhotonMenu.getInstance().playerList[i];
			string myID = "p" + (item.ID);
			
			if (MapManager.objectMap.ContainsKey(myID))
			{
				GameObj playerObj = (GameObj)MapManager.objectMap[myID];
				
			}
			total += maxLives - playerDeath[i];
		}
		
		return total;
	}
	
	/// <summary>
	/// Writes every persisted field to PlayerPrefs under keys that loadRecord reads back by the
	/// same names, then calls Save so the data reaches disk at once.
	/// </summary>
	public static void saveRecord()
	{
	    PlayerPrefs.SetInt ("qualityLevel", qualityLevel);
	    PlayerPrefs.SetInt ("hasRated", hasRated ? 1 : 0);
		PlayerPrefs.SetInt ("hasSound", hasSound ? 1 : 0);
		PlayerPrefs.SetInt ("hasMusic", hasMusic ? 1 : 0);
		PlayerPrefs.SetInt ("playCount", playCount);
		PlayerPrefs.SetInt ("myCoin", myCoin);
        PlayerPrefs.SetInt ("myLevel", myLevel);
  	    PlayerPrefs.SetFloat ("myXP", myXP);
  	    // Stores the current Photon nickname. loadRecord restores it only when it is non-empty.
  	    PlayerPrefs.SetString("nickName", PhotonNetwork.playerName);
 	 	PlayerPrefs.SetInt ("myCharID", myCharID);
        PlayerPrefs.SetInt ("myContinue", myContinue);
  	    PlayerPrefs.SetInt ("myPetID0", myPetID[0]);
  	    PlayerPrefs.SetInt ("myPetID1", myPetID[1]);
        PlayerPrefs.SetInt("powerLv", powerLv);
  	    PlayerPrefs.SetFloat ("difficulty", difficulty);
  	    PlayerPrefs.SetFloat ("sensitivity", sensitivity);
		PlayerPrefs.SetFloat ("controlDirX", controlDirX);
  	    PlayerPrefs.SetInt ("mapID", mapID);
		PlayerPrefs.SetInt("regionID", regionID);
		// Keys are built per index, for example "unlockedPet3" or "stat3_2" for character 3, stat
		// 2.
		for (int i = 0; i < MAX_PET_ID; i++) {
			PlayerPrefs.SetInt("unlockedPet" + i, unlockedPet[i] ? 1 : 0);
		}
	    for (int c = 0; c < MAX_CHAR_ID; c++)
	    {
  	  		for (int s = 0; s < MAX_STAT; s++)
  	  		{
	  			PlayerPrefs.SetInt ("stat" + c + "_" + s, stat[c,s]);
  	  		}
  	  		PlayerPrefs.SetInt ("charLevel" + c, charLevel[c]);
		    PlayerPrefs.SetInt("unlockedChar"+c, unlockedChar[c]?1:0);
		    PlayerPrefs.SetFloat("charXP"+c, charXP[c]);
        }

        // Exactly four stage slots, matching the unlockedStage array length.
        for (int i = 0; i < 4; i++)
        {
		    PlayerPrefs.SetInt("unlockedStage"+i, unlockedStage[i]);
        }
        PlayerPrefs.SetInt("isFullUnlock", isFullUnlock?1:0);
		
		PlayerPrefs.Save();
	}

    public static int[] releaseChargeFrame = new int[MAX_JOY];
	/// <summary>
	/// Reads the saved profile back into the statics. Missing keys read as 0, 0f or "", so each
	/// field that cannot be 0 gets a fallback. The title state calls this every time it is entered,
	/// which replaces any values that were not saved.
	/// </summary>
	private static void loadRecord() {
	    // Clears the equip list so nothing from an earlier load stays in it.
	    equipListChar.Clear();

        qualityLevel    = PlayerPrefs.GetInt ("qualityLevel");
        hasRated = PlayerPrefs.GetInt("hasRated") > 0;
        hasSound = PlayerPrefs.GetInt ("hasSound") > 0;
        hasMusic = PlayerPrefs.GetInt ("hasMusic") > 0;
		playCount = PlayerPrefs.GetInt ("playCount");

	    myContinue = PlayerPrefs.GetInt ("myContinue");

        myCoin = PlayerPrefs.GetInt ("myCoin");
        myLevel = PlayerPrefs.GetInt ("myLevel");
		regionID = PlayerPrefs.GetInt("regionID");
  	    myXP = PlayerPrefs.GetFloat ("myXP");
  	    // Skin ID follows the saved character ID, because only myCharID is saved.
  	    mySkinID = myCharID = PlayerPrefs.GetInt ("myCharID");
  	    myPetID[0] = PlayerPrefs.GetInt ("myPetID0");
  	    myPetID[1] = PlayerPrefs.GetInt ("myPetID1");
  	    string tempName = PlayerPrefs.GetString("nickName");
  	    // An empty saved name leaves the current Photon name in place.
  	    if (tempName.Length >= 1) {
  	    	PhotonNetwork.playerName = tempName;
  	    }
  	    powerLv = PlayerPrefs.GetInt ("powerLv");
  	    difficulty = PlayerPrefs.GetFloat ("difficulty");
  	    sensitivity = PlayerPrefs.GetFloat ("sensitivity");
            // 0 can only mean the key was never written, so the default of 1 is used. controlDirX
            // below uses the same rule.
            if (sensitivity == 0) {
                sensitivity = 1;
            }
		controlDirX = PlayerPrefs.GetFloat ("controlDirX");
            if (controlDirX == 0) {
                controlDirX = 1;
            }
  	    mapID = PlayerPrefs.GetInt ("mapID");
		for (int i = 0; i < MAX_PET_ID; i++) {
			unlockedPet[i] = PlayerPrefs.GetInt("unlockedPet" + i) > 0;
		}
	    for (int c = 0; c < MAX_CHAR_ID; c++)
	    {
  	  		for (int s = 0; s < MAX_STAT; s++)
  	  		{
	  			// Stats are floored at 1, so an empty save starts every stat at the lowest level.
	  			stat[c,s] = PlayerPrefs.GetInt ("stat" + c + "_" + s);
  	  			if (stat[c,s] < 1)
  	  				stat[c,s] = 1;
  	  		}
  	  		charLevel[c] 	= PlayerPrefs.GetInt ("charLevel" + c);
		    unlockedChar[c]=PlayerPrefs.GetInt("unlockedChar"+c)>0;
		    charXP[c]       = PlayerPrefs.GetFloat("charXP"+c);
		    // Caps saved XP at its level's maximum. A fresh save has level 0, so XP is clamped to
		    // 0.
		    if (charXP[c] > getMaxXP(charLevel[c])) {
		        charXP[c] = getMaxXP(charLevel[c]);
		    }
        }

	    // Character 0 and pet 0 are forced unlocked whatever the save says.
	    unlockedPet[0]  = true;
	    unlockedChar[0] = true;

        for (int i = 0; i < 4; i++)
        {
		    unlockedStage[i] = PlayerPrefs.GetInt("unlockedStage"+i);
        }

        isFullUnlock = PlayerPrefs.GetInt("isFullUnlock") > 0;

  	    // myLevel below 1 means no profile was ever saved, since saveRecord always writes myLevel
  	    // and this branch raises it to 1. First-run defaults are applied, including level 1 and
  	    // zero XP for every character.
  	    if (myLevel < 1) {
  	        myLevel = 1;
  	        for (int i=0; i < MAX_CHAR_ID; i++) {
  	            charLevel[i] = 1;
  	            charXP[i] = 0;
            }

  	        Common.mapRndID = Common.RndReal(1000);
            hasSound = true;
            hasMusic = true;
            qualityLevel    = 1;
            qualityLevel = 0;
            myCoin = 999999888;
            myContinue = 999;
            isFullUnlock = true;
            sensitivity   = 1;
			controlDirX = 1;
  	    }
  	}

	/// <summary>
	/// True while any connected controller holds the named Rewired action. Returns false during the
	/// blockButtonCount cooldown.
	/// </summary>
	public static bool getButtonPress(string name) {
		if (blockButtonCount > 0)
			return false;
		if (isControllerControl && ReInput.isReady) {
			for (int i = 0; i < controllers.Length; i++) {
				if (controllerPlayer[i].GetButton(name))
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True on the frame any controller first presses the action. The press stays true for that
	/// whole frame, so OnGUI callers accept it only on the Layout event, or each GUI event of the
	/// frame would count it again.
	/// </summary>
	public static bool getButtonDownAny(string name) {
		if (blockButtonCount > 0)
			return false;
		if (isControllerControl && ReInput.isReady) {
			for (int i = 0; i < controllers.Length; i++) {
				if (controllerPlayer[i].GetButtonDown(name))
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the index of the first controller that pressed the action this frame, or -1. Unlike
	/// the other helpers it ignores blockButtonCount.
	/// </summary>
	public static int getButtonDownAnyID(string name) {
		if (isControllerControl && ReInput.isReady) {
			for (int i = 0; i < controllers.Length; i++) {
				if (controllerPlayer[i].GetButtonDown(name))
					return i;
			}
		}
		return -1;
	}
	
  	float oldWidth;
	/// <summary>
	/// Input cooldown that setState and menu clicks set to 60. OnGUI lowers it once per call, and
	/// Unity makes several OnGUI calls per frame, so it ends in fewer than 60 frames.
	/// </summary>
	public static int blockButtonCount = 0;
    /// <summary>
    /// Matches by GameObject name against MapManager's character list. The matching list index is
    /// used as the character ID for unlocking and setting level 1, and the record is saved. No
    /// coins are taken here.
    /// </summary>
    public void buyPlayer(string name) {
        for (int i=0; i < MapManager.GetInstance().charList.Length; i++) {
            GameObject g = MapManager.GetInstance().charList[i];
            if (g && g.name == name) {
                unlockedChar[i] = true;
                charLevel[i] = 1;
                saveRecord();
            }
        }
    }
    /// <summary>
    /// Registers the field in btnList for controller navigation. When the on-screen keyboard for
    /// this rect finishes, its text replaces the value once. Otherwise it behaves as a plain
    /// GUI.TextField.
    /// </summary>
    public string LanrazoTextField(Rect position, string text, GUIStyle style) {
    	btnList.Add(position);
		string s = isKeyboardHit(position, TouchScreenKeyboardType.EmailAddress);
		if (s != "") {
			text = s;
		}
    	return GUI.TextField(position, text, style);
    }
    
    /// <summary>
    /// Same flow as the text field, but the keyboard opens with the secure flag, because the last
    /// Open argument is true for the Default keyboard type.
    /// </summary>
    public string LanrazoPasswordField(Rect position, string password, char maskChar, GUIStyle style) {
    	btnList.Add(position);
    	
		string s = isKeyboardHit(position, TouchScreenKeyboardType.Default);
		if (s != "") {
			password = s;
		}
    	
		return GUI.PasswordField(position, password, maskChar, style);
    }
    
    /// <summary>
    /// True on a mouse click or on a controller confirm while this rect is the selected entry in
    /// btnList. Both overloads register the rect first, so draw order sets the navigation order.
    /// </summary>
    public bool LanrazoButton(Rect position, Texture texture, string text) {
    	btnList.Add(position);
    	
    	return GUI.Button(position, texture, text) || isControllerHit(position);
    }
    
    public bool LanrazoButton(Rect position, string text, GUIStyle style) {
    	btnList.Add(position);
    	
    	return GUI.Button(position, text, style) || isControllerHit(position);
    }
    
    string nextControlName = "";
    /// <summary>
    /// Draws the selection frame and, on a confirm during Layout, opens the keyboard for this rect.
    /// The keyboard opens only when nextControlName is non-empty and no keyboard is open, and
    /// nextControlName is cleared once used. Returns the typed text once the keyboard reports done,
    /// or "" otherwise.
    /// </summary>
    string isKeyboardHit(Rect position, TouchScreenKeyboardType keyboardType) {
    	// An index past the registered rects means nothing is selected yet this pass.
    	if (btnList.Count <= controllerSelectedIndex)
    		return "";
		if (ReInput.isReady && isControllerControl && btnList.IndexOf(position) == controllerSelectedIndex) {
			Texture t = (Texture)Resources.Load("uiselect2", typeof(Texture));
			float scale = .8f;
			// The highlight is 80% larger and centred. For a 100 by 40 rect it starts 40 left and
			// 16 up and is 180 by 72.
			GUI.DrawTexture(new Rect(position.x - position.width*scale/2, position.y - position.height*scale/2, position.width*(1+scale), position.height*(1+scale)), t);
			// Confirms are read only on the Layout event so one press opens the keyboard once.
			if (Event.current.type == EventType.Layout) {
				if (getButtonDownAny("BtnA") || getButtonDownAny("BtnB")) {
		    		if (nextControlName != "" && !isKeyboardOpened) {
						isKeyboardOpened = true;
						keyboardTextBoxPos = position;
						GUI.FocusControl(nextControlName);
						nextControlName = "";
						keyboard = TouchScreenKeyboard.Open("", keyboardType, false, false, keyboardType == TouchScreenKeyboardType.Default);
					}
				}
			}
		}
		// Only the field that opened the keyboard receives its text, and isKeyboardOpened is
		// cleared so a later press can open it again.
		if (isKeyboardOpened && position == keyboardTextBoxPos) {
			if (keyboard.done) {
				isKeyboardOpened = false;
				return keyboard.text;
			}
		}

		return "";    		
    }
    
    /// <summary>
    /// During play states the highlight and confirm work only while paused. In every other state
    /// they always work. The selected rect gets the highlight, and a BtnA or BtnB press on Layout
    /// returns true.
    /// </summary>
    bool isControllerHit(Rect position) {
    	if (btnList.Count <= controllerSelectedIndex)
    		return false;
		if (ReInput.isReady && isControllerControl && btnList.IndexOf(position) == controllerSelectedIndex) {
			if ((state == ST_GAME || state == ST_READY || state == ST_STAGECLEAR || state == GameUI.ST_GAMEOVER) && isPaused
			 || (state != ST_GAME && state != ST_READY && state != ST_STAGECLEAR && state != GameUI.ST_GAMEOVER)) {
				Texture t = (Texture)Resources.Load("uiselect2", typeof(Texture));
				// Entries 0 to 6 get a centred frame 40% larger. Later entries get a strip 75% as
				// wide, starting 8% in from the left edge.
				if (controllerSelectedIndex < 7) {
					float scale = .4f;
					GUI.DrawTexture(new Rect(position.x - position.width*scale/2, position.y - position.height*scale/2, position.width*(1+scale), position.height*(1+scale)), t);
					
				} else {
					GUI.DrawTexture(new Rect(position.x + position.width*0.08f, position.y, position.width*.75f, position.height), t);
				}
				// Same Layout gate as isKeyboardHit, so a press gives a single true per frame.
				if (Event.current.type == EventType.Layout) {
					if (getButtonDownAny("BtnA") || getButtonDownAny("BtnB")) {
						Debug.Log("Jordan click");
						return true;
					}
				}
			}
		}
		return false;
    }

    /// <summary>
    /// Alpha of the full-screen mask. FixedUpdate moves opacityWhite toward targetOpacityWhite by
    /// 0.02 per tick, so a fade from 1 to 0 takes 50 ticks. A value of 1.5 adds 25 fully opaque
    /// ticks first.
    /// </summary>
    public static float opacityWhite = 0;
    public static float targetOpacityWhite = 0;

    /// <summary>
    /// Game-over handshake: "continue?" while the continue overlay is up, "continue" to respawn,
    /// "dontContinue" to leave at once, and "" otherwise. Overlay buttons and finishedAds set
    /// these.
    /// </summary>
    public static String msgBoxStatus = "";

	/// <summary>
	/// Prints the string and sends it as a Unity Analytics custom event with no parameters, so the
	/// event name carries all the data.
	/// </summary>
	public static void CustomLog(string str) {
		print ("log " + str);
        UnityEngine.Analytics.Analytics.CustomEvent(str, null);
	}

	/// <summary>
	/// Builds an analytics tag from difficulty, map and checkpoint. Example: difficulty 0.5 gives
	/// mode 1+round(1)=2, and map 1 at checkpoint 4 passes its threshold of 3, so solo play returns
	/// "Solo2.1.2". Map 9 from checkpoint 4 uses 3.
	/// </summary>
	public static string getLocation()
	{
        int gameMode = 1 + Mathf.RoundToInt(difficulty*2);

		int mapDifficulty = checkPointID > 0 ? 2 : 1;
		if (mapID == 1)
			mapDifficulty = checkPointID > 3 ? 2 : 1;
		if (mapID == 9 && checkPointID >= 4)
			mapDifficulty = 3;

		if (isMulti) {
			return "Coop" + gameMode + "." + mapID + "." + mapDifficulty;
		} else {
			return "Solo" + gameMode + "." + mapID + "." + mapDifficulty;
		}
	}

    /// <summary>
    /// Sets the shared enemy tuning from difficulty and player count. Each extra player adds 0.15
    /// to diff, capped at 1.2, and 1 to diffCount. Example: difficulty 0.5 with two players gives
    /// diff 0.65 and diffCount 1, so aiDamageRatio = 0.8+0.715+0.1 = 1.615 and aiShootFrame =
    /// 22-7.8 = 14.2.
    /// </summary>
    public static void updateDiff() {
        float diff = difficulty;
        float diffCount = (getPlayerCount()-1) * 1;
        diff += (getPlayerCount()-1) * .15f;
        if (diff > 1.2f) {
            diff = 1.2f;
        }
        
        aiDamageRatio = 0.8f + diff*1.1f + diffCount*.1f;
        aiHPRatio = 0.9f + diff*0.9f + diffCount*.15f;
        bossHPRatio = 1f + diff*0.6f + diffCount*.25f;
        
		aiBulletSpeedRatio = 0.9f + diff*1.3f;
        aiShootFrame = 22 - diff * 12;
        aiShootFrequency = 50 - diff * 15;
        aiShootPercent = 50 + diff * 50;
        aiShootFrameRange = 40-diff*25;
        // Stage 1 on the lowest difficulty in single player gets softer damage and slower bullets.
        if (mapID == 1 && difficulty == 0 && !isMulti) {
        	aiDamageRatio = 0.5f;
        	aiBulletSpeedRatio = 0.8f;
        }
        
        // Stages 6 and above replace every value set above with steeper formulas. The stage-1
        // override cannot apply here.
        if (mapID >= 6) {
			aiBulletSpeedRatio = 1.1f + diff * 1.2f;
            aiShootFrame = 20 - diff * 10;
            aiShootFrameRange = 30-diff*17;
            aiShootFrequency = 40 - diff * 12;
            aiShootPercent = 50 + diff * 50;
            aiDamageRatio = 1.1f + diff*1.1f + diffCount*.1f;
            aiHPRatio = 1.1f + diff*0.9f + diffCount*.15f;
            bossHPRatio = 1.1f + diff*1f + diffCount*.3f;
        }
        
        // The rounding and floors keep shot timing usable at high diff. Frequency is rounded to a
        // whole number and then at least 5, frame at least 1, range at least 2.
        aiShootFrequency = Mathf.RoundToInt(aiShootFrequency);
        if (aiShootFrame < 1)
			aiShootFrame = 1;
        if (aiShootFrameRange < 2)
			aiShootFrameRange = 2;
        if (aiShootFrequency < 5)
			aiShootFrequency = 5;
    }

    /// <summary>
    /// Co-op counts Photon players. Otherwise it counts connected pads, or 1 with none, so local
    /// multi-pad play also raises difficulty in updateDiff.
    /// </summary>
    public static int getPlayerCount() {
        if (isMulti) {
            return PhotonMenu.getInstance().playerList.Count;
        }
        if (controllers.Length > 0) {
            return controllers.Length;
        }
        return 1;
    }


	/// <summary>
	/// Defaults hold until updateDiff runs on the first tick of ST_READY or ST_GAME.
	/// </summary>
	public static float aiHPRatio = 1;
    public static float aiDamageRatio = 1;
    public static float bossHPRatio = 1;
	public static float aiBulletSpeedRatio = 1;
    public static float aiShootFrame = 20;
    public static float aiShootFrequency = 30;
    public static float aiShootPercent = 50;
    public static float aiShootFrameRange = 40;
	public static float myDamage = 0;
	public static int myDeath = 0;

	/// <summary>
	/// Ten slots indexed by position in PhotonMenu's player list, read by getLivesCount.
	/// </summary>
	public static int[] playerDeath = new int[10];
	public static int[] playerDamage = new int[10];

	public static void updatePlayerDisplay() {
	}

    /// <summary>
    /// Set in Start and returned by GetInstance.
    /// </summary>
    static public GameUI gameUI;
    /// <summary>
    /// Drag velocity read by stage select and help scrolling. Both damp its x by 0.9 per tick, so a
    /// flick fades out over a few dozen ticks.
    /// </summary>
    public static Vector3 dragVel;

    /// <summary>
    /// Per tick: moves the fade, counts stateFrame, tracks the mouse, then runs the block for the
    /// current state. Blocks run in file order within one tick, so a setState in an early block
    /// lets later blocks see the new state with stateFrame 0.
    /// </summary>
    public void FixedUpdate() {
        if (opacityWhite != targetOpacityWhite) {
            if (opacityWhite < targetOpacityWhite) {
                opacityWhite += 0.02f;
            }
            if (opacityWhite > targetOpacityWhite) {
                opacityWhite -= 0.02f;
            }
        }
        // The mask is drawn black with the fade alpha.
        imgMaskWhite.color = new Color(0, 0, 0, opacityWhite);
        
        // stateFrame is 1 on the first tick after setState, which is when each block does its
        // one-time setup.
        stateFrame++;
		
		mousePos = Input.mousePosition;
		float mouseMove = Common.getDist3(mousePos - mousePosOld);
		if (mouseMove > 0) {
			mouseMoveFrame = Common.FrameCount();
		}
		// Recomputed every tick from the platform, so touch mode is always on for Android and iOS
		// builds.
		isTouchControl = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
		mousePosOld = mousePos;
        // End screen. On frame 1 it swaps in the end prefab as the root room and focuses
        // btnFinish. After that, BtnX presses it.
        if (state == ST_END) {
            // Frame 0 is only seen on the tick setState was called from an earlier block.
            // Returning leaves setup for the next tick. The same guard appears in most states.
            if (stateFrame == 0) {
                return;
            }
            if (stateFrame == 1) {
                Destroy(objBG);
                Destroy(objUI);
				MapManager.removeRooms();
				MapManager.rootRoom = objBG = Instantiate(objEnd, Vector3.zero, Quaternion.identity); 

				selectedButton = GameObject.Find("btnFinish").GetComponent<Selectable>();
				focusSelectedButton();
            }

            // Waiting past frame 20 with no overlay keeps a press carried over from the last
            // screen from firing this one.
            if (stateFrame > 20 && ReInput.isReady && isControllerControl && objOverlay == null) {
                if (getButtonDownAny("BtnX") ) {
                    GameObject.Find("btnFinish").GetComponent<Button>().onClick.Invoke();
                }
            }
        }
        
        // Title screen. Frame 1 leaves any Photon session, rebuilds the title UI, reloads the
        // profile and resets the camera. Every tick it refreshes which buttons are visible.
        if (state == ST_TITLE) {
            if (stateFrame == 0) {
                return;
            }
            if (stateFrame == 1) {
				// Returning to the title always ends co-op: isMulti is cleared and the Photon menu
				// is disconnected and hidden.
				isMulti = false;
				if (objPhotonMenu.GetActive()) {
					PhotonMenu.getInstance().Disconnect();
					objPhotonMenu.SetActive(false);
				}
				Destroy(objBG);
                Destroy(objUI);
                MapManager.removeRooms();
                objUI = Instantiate(objTitle, Vector3.zero, Quaternion.identity);

                selectedButton = GameObject.Find("btnstart").GetComponent<Selectable>();
                focusSelectedButton();

                myDeath = 0;
                // loadRecord then updateDifficulty, in that order. updateDifficulty needs the
                // just-created title objUI, and the seed and quality settings need the loaded
                // values.
                loadRecord();
                updateDifficulty();
                Common.rndID = Common.mapRndID;
                // Quality levels are offset by 6, so the saved qualityLevel 0 selects level 6.
                QualitySettings.SetQualityLevel(6+qualityLevel, true);
                saveRecordID = 0;
                
                opacityWhite = 1F;
                targetOpacityWhite = 0;
				MyCamera.getInstance().transform.position = new Vector3(0, 2.5f, -82);
				MyCamera.getInstance().transform.eulerAngles = new Vector3(5, 0, 0);

				// All currently connected pads count as joined when the title appears.
				for (int i = 0; i < controllers.Length; i++)
				{
				    controllerJoined[i] = true;
				}
				
				GameObject.Find("imageRemote").SetActive(false);
            }

            // Runs every tick so the buy buttons hide as soon as isFullUnlock turns on.
            if (GameObject.Find("btnGetCoins") != null) {
                GameObject.Find("btnGetCoins").SetActive(!isFullUnlock);
            }
            if (GameObject.Find("upgradeIcon") != null) {
                GameObject.Find("upgradeIcon").SetActive(!isFullUnlock);
            }
            // Normal and Hard show once save slot 0 has cleared every stage. Gamer needs slot 1
            // cleared.
            objUI.transform.Find("uiTitle/btnNormal").gameObject.SetActive(unlockedStage[0] > MAX_LEVEL);
            objUI.transform.Find("uiTitle/btnHard").gameObject.SetActive(unlockedStage[0] > MAX_LEVEL);
            objUI.transform.Find("uiTitle/btnGamer").gameObject.SetActive(unlockedStage[1] > MAX_LEVEL);

            doControllerUI();

			// Exactly 900 frames after UICanvases records a play press, if the title is still
			// showing, the profile is reset to a fresh-start preset and saved. The FrameCount
			// check is an equality, so it fires only on that one frame.
			if (UICanvases.pressPlayFrame > 0 && Common.FrameCount() == UICanvases.pressPlayFrame + 900) {
				Common.PlayForcedSound("laugh");
				opacityWhite = 1;
				Common.mapRndID = Common.RndReal(1000);
				for (int c = 0; c < MAX_CHAR_ID; c++)
				{
		  	  		for (int s = 0; s < MAX_STAT; s++)
		  	  		{
			  			stat[c,s] = 1;
		  	  		}
		  	  		charLevel[c] 	= 1;
				    charXP[c]       = 0;
				    unlockedChar[c]= false;
		        }
	            for (int p = 0; p < MAX_PET_ID; p++)
	            {
				    unlockedPet[p]= false;
	            }
				controlDirX 	= 1;
				sensitivity 	= 1;
				myContinue = 3;
				myCharID = mySkinID        = 0;
				myPetID[1] = myPetID[0]   = 0;
				hasMusic = true;
				powerLv = 0;
				mapID = 1;
	            unlockedPet[0] 	= true;
				unlockedChar[0] = true;
				isFullUnlock	= false;
				for (int i = 0; i < 3; i++) {
					unlockedStage[i] = 1;
				}
				myCoin = 0;
				Common.rndID = Common.mapRndID;
				
				saveRecord();
			}
			// Same 900-frame timer after the multiplayer press, but it applies a different preset
			// that unlocks every character and stage 11 in three slots, then saves.
			if (UICanvases.pressMultiFrame > 0 && Common.FrameCount() == UICanvases.pressMultiFrame + 900) {
				Common.PlayForcedSound("pickuppet");
				opacityWhite = 1;
				Common.mapRndID = Common.RndReal(1000);
				for (int c = 0; c < MAX_CHAR_ID; c++)
				{
		  	  		for (int s = 0; s < MAX_STAT; s++)
		  	  		{
			  			stat[c,s] = 1;
		  	  		}
		  	  		charLevel[c] 	= 1;
				    charXP[c]       = 0;
				    unlockedChar[c]= true;
		        }
	            for (int p = 0; p < MAX_PET_ID; p++)
	            {
				    unlockedPet[p]= false;
	            }
				mapID = 1;
				powerLv = 0;
	            unlockedPet[0] = true;
				unlockedChar[0] = true;
				unlockedChar[2] = true;
				unlockedPet[3] = true;
				for (int i = 0; i < 3; i++) {
					unlockedStage[i] = 11;
				}
				
				myContinue = 0;
				myCharID = mySkinID        = 0;
				myPetID[1] = myPetID[0]   = 0;

				hasMusic = true;
				Common.rndID = Common.mapRndID;
				myCoin = 10000;
				print ("cheat " + myCoin);
				saveRecord();
			}
        }
        // Options screen. Frame 1 builds it and focuses the current quality button. Frame 2 clicks
        // the buttons that match the saved settings, and B leaves.
        if (state == ST_OPTIONS) {
            if (stateFrame == 0) {
                return;
            }
            if (stateFrame == 1) {
                Destroy(objUI);
                objUI = Instantiate(objOptions, Vector3.zero, Quaternion.identity);
                selectedButton = GameObject.Find("btnQuality" + qualityLevel).GetComponent<Selectable>();
                focusSelectedButton();
            }
            // Runs a tick after the prefab is created, so the buttons exist when Find looks for
            // them. Sensitivity only matches at or below 1, exactly 1.5, or 2 and above. Other
            // values click none.
            if (stateFrame == 2) {
            if (sensitivity <= 1) {
                GameObject.Find("btnSensitivity1").GetComponent<Button>().onClick.Invoke();
            }
            if (sensitivity == 1.5F) {
                GameObject.Find("btnSensitivity2").GetComponent<Button>().onClick.Invoke();
            }
            if (sensitivity >= 2) {
                GameObject.Find("btnSensitivity3").GetComponent<Button>().onClick.Invoke();
            }
            
            GameObject.Find("btnQuality" + qualityLevel).GetComponent<Button>().onClick.Invoke();
            
            
            if (controlDirX >= 0) {
                GameObject.Find("btnRight").GetComponent<Button>().onClick.Invoke();
            }
            if (controlDirX < 0) {
                GameObject.Find("btnLeft").GetComponent<Button>().onClick.Invoke();
            }
            
            if (hasSound == true) {
              GameObject.Find("btnSFXon").GetComponent<Button>().onClick.Invoke();
            }
			if (hasSound == false) {
              GameObject.Find("btnSFXoff").GetComponent<Button>().onClick.Invoke();
        	}
            
            if (hasMusic == true) {
              GameObject.Find("btnMusicOn").GetComponent<Button>().onClick.Invoke();
            }
			if (hasMusic == false) {
              GameObject.Find("btnMusicOff").GetComponent<Button>().onClick.Invoke();
        	}
          }

            // The controller menu helper runs every tick, and B presses btnBack when no overlay is
            // open.
            doControllerUI();
            if (stateFrame > 20 && ReInput.isReady && isControllerControl && objOverlay == null) {

                if (getButtonDownAny("BtnB") ) {
                    GameObject.Find("btnBack").GetComponent<Button>().onClick.Invoke();
                }
            }
        }
        // Stage select. Frame 1 clears the old scene, resets the checkpoint and builds the menu.
        // Each tick then refreshes texts, eases the camera toward targetUICamPos and lets a drag
        // change mapID.
        if (state == ST_STAGESELECT) {
            if (stateFrame == 0) {
                return;
            }
            if (stateFrame == 1) {
				Resources.UnloadUnusedAssets();
            	// The current save slot always has at least stage 1 open.
            	if (unlockedStage[saveRecordID] < 1)
					unlockedStage[saveRecordID] = 1;
                Destroy(objUI);
				Destroy(objBG);
                MapManager.removeRooms();
            	checkPointID = 0;
            	opacityWhite = 1;
                objUI = Instantiate(objStageSelect, Vector3.zero, Quaternion.identity);
				if (mapID < 1)
					mapID = 1;

                updateStageIcon();
				// Stages sit 26 units apart, so stage 3 targets x 52.
				targetUICamPos = (mapID-1)*26;
            }
            
            // A destroyed selection compares as null in Unity, so after the screen is rebuilt
            // focus falls back to btnLaunch.
            if (!selectedButton) {
                selectedButton = GameObject.Find("btnLaunch").GetComponent<Selectable>();
                focusSelectedButton();
            }

            GameObject.Find("txtStageName").GetComponent<Text> ().text = getMapName(mapID);
            GameObject.Find("txtStageDesc").GetComponent<Text> ().text = getMapDescription(mapID);

            // Moves the camera a fraction of the remaining gap each tick. At speed 0.2, from 0
            // toward 52 it moves 10.4 the first tick.
            GameObject dragObj = GameObject.Find("camerastageselect");
            if (dragObj) {
				if (uiMorphSpeed < .2f)
					uiMorphSpeed += 0.02f;
				dragObj.transform.position += (targetUICamPos - dragObj.transform.position.x) * uiMorphSpeed * Vector3.right;
            }
            
            doControllerUI();
            if (stateFrame > 20 && ReInput.isReady && isControllerControl) {
                if (objOverlay == null && getButtonDownAny("BtnB") ) {
                    GameObject.Find("btnBack").GetComponent<Button>().onClick.Invoke();
                }
  
                if (objOverlay == null && getButtonDownAny("BtnX") ) {
                    GameObject.Find("btnLaunch").GetComponent<Button>().onClick.Invoke();
                }
            }
            
            // Dragging right moves the target left. The clamp 0 to 234 covers stages 1 to 10 at 26
            // apart.
            targetUICamPos += dragVel.x * -0.04f;
            if (targetUICamPos < 0) {
	            targetUICamPos = 0;
            }
            if (targetUICamPos > 234) {
	            targetUICamPos = 234;
            }
            dragVel.x *= 0.9f;

            // Rounds the target to the nearest stage: x 60 gives 1+round(2.31) = 3. mapID changes
            // only while drag speed is above 0.01, so a menu pick is not overridden once the drag
            // settles.
            int camMapID = 1 + Mathf.RoundToInt(targetUICamPos / 26);
            if (camMapID != mapID && camMapID >= 1 && camMapID <= MAX_LEVEL && Mathf.Abs(dragVel.x) > 0.01f) {
                mapID = camMapID;
                selectedButton = GameObject.Find("btnStage" + mapID).GetComponent<Selectable>();
                focusSelectedButton();
            }
        }
        
        // Launch animation. Frame 1 clicks the chosen skin's button and plays the door animation.
        // After 120 ticks it goes to the lobby in co-op or to ST_READY solo.
        if (state == ST_FLYOUT) {
            if (stateFrame == 1) {

                GameObject.Find("uichar" + mySkinID).GetComponent<Button>().onClick.Invoke();
                GameObject.Find("tscharselect").GetComponent<Animation>().Play("tschardooranim");
                Common.PlayForcedSound("launch");
            }
            if (stateFrame > 120) {
                if (isMulti) {
                    setState(ST_LOBBY);
                } else {
                    setState(ST_READY);
                }
                return;
            }
        }
        
        // Character select. Frame 1 builds the screen and the stage preview and restores the saved
        // character and pets. Every tick it refreshes panels, texts and pet-slot colours for
        // selectedCharID.
        if (state == ST_CHARSELECT) {
            if (stateFrame == 0) {
                return;
            }
            if (stateFrame == 1) {
            	if (stat[3, 2] < 2)
				   stat[3, 2] = 2;
            	if (stat[4, 2] < 4)
				   stat[4, 2] = 4;
            
            	Common.PlayMusic("bgm0");
            	
            	
				MyCamera.getInstance().transform.position = Vector3.left * 30;
            	opacityWhite = 1;
            	targetOpacityWhite = 0;
                Destroy(objUI);
                objUI = Instantiate(objCharSelect, Vector3.zero, Quaternion.identity);
				GameObject.Find("charpaul").transform.position += Vector3.back * Common.Rnd(1);

                // The preview prefab "stage"+mapID is placed under "stage"+mapID+"parent" with a
                // zero local transform and scale 1, so it sits where the parent is placed in the
                // menu prefab.
                GameObject node = (GameObject)Resources.Load ("stage" + mapID);

                GameObject node2 = Instantiate(node);
                node2.transform.parent = GameObject.Find("stage" + mapID + "parent").transform;
                node2.transform.localEulerAngles = Vector3.zero;
                node2.transform.localPosition = Vector3.zero;
				node2.transform.localScale = Vector3.one;

                // Clicking the saved buttons brings the screen up to date. Pets are clicked slot 1
                // first and slot 0 last, so petSlotID ends at 0.
                objUI.transform.Find("tsuicharselect/uichar" + myCharID).GetComponent<Button>().onClick.Invoke();
                if (myPetID[1] > -1) {
                    petSlotID = 1;
                    objUI.transform.Find("tsuicharselect/petlayer/uistatboxpet" + myPetID[1]).GetComponent<Button>().onClick.Invoke();
                }
                if (myPetID[0] > -1) {
                    petSlotID = 0;
                    objUI.transform.Find("tsuicharselect/petlayer/uistatboxpet" + myPetID[0]).GetComponent<Button>().onClick.Invoke();
                }
                
                updateUnlockChar();
                updateUnlockPet();
            }
            
            if (!selectedButton) {
                selectedButton = GameObject.Find("btnLaunch").GetComponent<Selectable>();
                focusSelectedButton();
            }

            // A locked character shows the unlock panel with price and weapon info instead of pets
            // and stats.
            objUI.transform.Find("tsuicharselect/petlayer").gameObject.SetActive(unlockedChar[selectedCharID]);
            objUI.transform.Find("tscharselect/uipets").gameObject.SetActive(unlockedChar[selectedCharID]);
            objUI.transform.Find("tsuicharselect/uistatbox").gameObject.SetActive(unlockedChar[selectedCharID]);
            objUI.transform.Find("tsuicharselect/charUnlock").gameObject.SetActive(!unlockedChar[selectedCharID]);
            
            objUI.transform.Find("tsuicharselect/txtCharName").GetComponent<Text>().text = getCharName(selectedCharID);
            objUI.transform.Find("tsuicharselect/txtCharLevel").GetComponent<Text>().text = "Lv." + charLevel[selectedCharID];
            objUI.transform.Find("tsuicharselect/charUnlock/txtCharAuto").GetComponent<Text>().text = getAutoName(selectedCharID);
            objUI.transform.Find("tsuicharselect/charUnlock/txtCharSuper").GetComponent<Text>().text = getSuperName(selectedCharID);
            objUI.transform.Find("tsuicharselect/charUnlock/imageAuto").GetComponent<Image>().sprite = (Resources.Load (getAutoImage(selectedCharID), typeof(Sprite))) as Sprite;
            objUI.transform.Find("tsuicharselect/charUnlock/imageSuper").GetComponent<Image>().sprite = (Resources.Load (getSuperImage(selectedCharID), typeof(Sprite))) as Sprite;
            objUI.transform.Find("tsuicharselect/charUnlock/txtCharPrice").GetComponent<Text>().text = "" + getCharPrice(selectedCharID);
            objUI.transform.Find("tsuicharselect/charUnlock/txtCharDesc").GetComponent<Text>().text = getCharDescription(selectedCharID);
            
            // 1-petSlotID is the other slot for 0 and 1. The inactive slot is tinted grey and the
            // active one white.
            objUI.transform.Find("tscharselect/uipets/uistatcircle" + (1-petSlotID)).gameObject.GetComponent<SpriteRenderer>().color = new Color(.5f, .5f, .5f, .9f);
            MeshRenderer [] list = objUI.transform.Find("tscharselect/uipets/petparent" + (1-petSlotID)).gameObject.GetComponentsInChildren<MeshRenderer>();
            for (int m = 0; m < list.Length; m++) {
                list[m].material.color = new Color(.6f, .6f, .6f, .8f);
            }
            objUI.transform.Find("tscharselect/uipets/uistatcircle" + petSlotID).gameObject.GetComponent<SpriteRenderer>().color = new Color(1,1,1, .9f);
            list = objUI.transform.Find("tscharselect/uipets/petparent" + petSlotID).gameObject.GetComponentsInChildren<MeshRenderer>();
            for (int m = 0; m < list.Length; m++) {
                list[m].material.color = new Color(1, 1, 1, 1);
		    }
            // When a pet-slot button itself has focus, its circle is drawn fully opaque.
            if (selectedButton && selectedButton.transform == objUI.transform.Find("tsuicharselect/petlayer/petslot0")) {
            	objUI.transform.Find("tscharselect/uipets/uistatcircle0").gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
            }
            if (selectedButton && selectedButton.transform == objUI.transform.Find("tsuicharselect/petlayer/petslot1")) {
            	objUI.transform.Find("tscharselect/uipets/uistatcircle1").gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
            }
            
            updateStat();
            updateCoinUI();
            // myAmmo follows the chosen character every tick, so the next run starts with that
            // character's full ammo.
            myAmmo = getMaxAmmo(myCharID);

            doControllerUI();
            if (stateFrame > 20 && ReInput.isReady && isControllerControl) {
                if (objOverlay == null && getButtonDownAny("BtnB") ) {
                    GameObject.Find("btnBack").GetComponent<Button>().onClick.Invoke();
                }
  
                if (objOverlay == null && getButtonDownAny("BtnX") ) {
                    GameObject.Find("btnLaunch").GetComponent<Button>().onClick.Invoke();
                }
            }
		}
        // Shop. It builds the store and focuses the first purchase button, then every tick updates
        // the coin and heart counters and handles B.
        if (state == ST_SHOP) {
            if (stateFrame == 0) {
                return;
            }
            if (stateFrame == 1) {
            	opacityWhite = 1;
            	targetOpacityWhite = 0;
                Destroy(objUI);
                objUI = Instantiate(objShop, Vector3.zero, Quaternion.identity);

                selectedButton = objUI.transform.Find("tsuistore/btn1dollar").GetComponent<Selectable>();
                focusSelectedButton();
            }
            updateCoinUI();
            updateHeartUI();
            doControllerUI();
            if (stateFrame > 20 && ReInput.isReady && isControllerControl) {
                if (objOverlay == null && getButtonDownAny("BtnB") ) {
                    GameObject.Find("btnBack").GetComponent<Button>().onClick.Invoke();
                }
            }
        }
        // Help. It builds the page, then scrolls it by drag or left and right input inside fixed
        // limits.
        if (state == ST_HELP) {
            if (stateFrame == 0) {
                return;
            }
            if (stateFrame == 1) {
            	opacityWhite = 1;
            	targetOpacityWhite = 0;
                Destroy(objUI);
                objUI = Instantiate(objHelp, Vector3.zero, Quaternion.identity);
                selectedButton = objUI.transform.Find("tsuihelp/btnBack").GetComponent<Selectable>();
                focusSelectedButton();
			}

            doControllerUI();

            // Holding left or right moves the scroll 0.5 per tick. A drag adds 0.04 times its
            // velocity.
            Vector3 scrollMove = GameObject.Find("scroll").transform.position;
            scrollMove.x += dragVel.x * 0.04f;
            dragVel.x *= 0.9f;
            
            if (Input.GetKey (KeyCode.LeftArrow) || Input.GetKey(KeyCode.A) || getButtonPress("LEFT")) {
                scrollMove.x += 0.5f;
            }
            if (Input.GetKey (KeyCode.RightArrow) || Input.GetKey(KeyCode.D) || getButtonPress("RIGHT")) {
                scrollMove.x -= 0.5f;
            }
            
            // Scroll x is kept between -110 and 50.
            if (scrollMove.x > 50) {
                scrollMove.x = 50f;
            }
            if (scrollMove.x < -110) {
                scrollMove.x = -110f;
            }
            
		    GameObject.Find("scroll").transform.position = scrollMove;
	        
            if (stateFrame > 20 && ReInput.isReady && isControllerControl) {
                if (objOverlay == null && getButtonDownAny("BtnB") ) {
                    GameObject.Find("btnBack").GetComponent<Button>().onClick.Invoke();
                }
            }
        }


        // Mode menu. Frame 1 builds it. Then left and right move along the buttons, A clicks, B
        // from any pad whose controllerDone is false goes back, and a cursor image follows the
        // selection.
        if (state == ST_MULTI) {
        	if (stateFrame == 0) {
                return;
            }
            if (stateFrame == 1) {
            	Destroy(objUI);
                objUI = Instantiate(objMulti, Vector3.zero, Quaternion.identity);
                selectedButton = GameObject.Find("btnarcade").GetComponent<Button>();
        	}
        	
            // If navigation finds no neighbour, the previous selection is restored, so
            // selectedButton is never left null here.
            if (ReInput.isReady && isControllerControl) {
            	Selectable tempSel = selectedButton;
            	if (getButtonDownAny("LEFT")) {
		            selectedButton = selectedButton.FindSelectableOnLeft();
            	}
            	if (getButtonDownAny("RIGHT")) {
		            selectedButton = selectedButton.FindSelectableOnRight();
            	}
            	
				if (getButtonDownAny("BtnA")) {
					Button clickButton = selectedButton.GetComponent<Button>();
					if (clickButton) {
						clickButton.onClick.Invoke();
					}
				}
            	// B is checked per controller rather than through getButtonDownAny so pads marked
            	// done in controllerDone are skipped.
            	for (int i = 0; i < controllers.Length; i++)
            	{
	            	if (controllerPlayer[i].GetButtonDown("BtnB") && !controllerDone[i]) {
		              GameObject obj = GameObject.Find("btnBack");
		              obj.GetComponent<Button>().onClick.Invoke();
					} 
				}
            	if (!selectedButton) {
            		selectedButton = tempSel;
            	}
            	
            	GameObject cur = GameObject.Find("cursor");
            	if (cur && selectedButton) {
            		cur.GetComponent<Image>().transform.position = selectedButton.GetComponent<Image>().transform.position;
            	}
            }
        }
        
        // Lobby. Frame 1 resets run progress to stage 1 and full ammo, shows the Photon menu and
        // starts its lobby. The player portrait comes from "uichar"+getCharMapName.
        if (state == ST_LOBBY) {
		    if (stateFrame == 1) {
                Destroy(objUI);
                Destroy(objBG);

                mapID = 1;
                powerLv = 0;
                checkPointID = 0;
                myAmmo = getMaxAmmo(myCharID);
                objPhotonMenu.SetActive(true);
          		Common.hasGameStatus = false;
				MyCamera.getInstance().transform.position = new Vector3(0, 2.5f, -82);
          		opacityWhite = 1;
				targetOpacityWhite = 0;
				PhotonMenu.getInstance().StartLobby();
				
				objUI = Instantiate(objLobbyBG, Vector3.zero, Quaternion.identity);
			    objUI.transform.Find("uiLobby/imagePlayer").GetComponent<Image>().sprite = (Resources.Load ("uichar" + getCharMapName(myCharID), typeof(Sprite))) as Sprite;
            }
			// While disconnected, a new Photon connection is tried every 180 ticks, and the failed
			// flag is cleared first.
			if (!PhotonNetwork.connected && stateFrame % 180 == 0) {
				PhotonMenu.getInstance().connectFailed = false;
				PhotonNetwork.ConnectUsingSettings("0.9");
			}

            // B, X and Y all press btnBack and start the 60-count cooldown, so one press cannot
            // trigger twice.
            if (isControllerControl && stateFrame > 20) {
                if (getButtonDownAny("BtnB") )
                {
                    GameObject obj = GameObject.Find("btnBack");
                    if (obj)
                    {
                        obj.GetComponent<Button>().onClick.Invoke();
                    }
                    blockButtonCount = 60;
                }
                if (getButtonDownAny("BtnX") )
                {
                 GameObject obj = GameObject.Find("btnBack");   
                 if (obj)
                 {
                  obj.GetComponent<Button>().onClick.Invoke();  
                 }
                 blockButtonCount = 60;
                }
                
                if (getButtonDownAny("BtnY") )
                {
                 GameObject obj = GameObject.Find("btnBack");   
                 if (obj)
                 {
                  obj.GetComponent<Button>().onClick.Invoke();  
                 }
                 
                 blockButtonCount = 60;
                }
            }
		}
		
        // Yes/no popup: B presses btnNo and A presses btnYes. There is no frame guard, but the
        // cooldown from setState still applies.
        if (state == ST_POPUP) {
            if (getButtonDownAny("BtnB") )
            {
                GameObject.Find("btnNo").GetComponent<Button>().onClick.Invoke();
                blockButtonCount = 60;
            }
            if (getButtonDownAny("BtnA") )
            {
                GameObject.Find("btnYes").GetComponent<Button>().onClick.Invoke();
                blockButtonCount = 60;
            }
        }
        
        // Game over. Frame 1 may show the continue overlay. The fade starts at tick 120, and past
        // 180 or on "dontContinue" it logs, saves and restarts the stage through ST_READY. On
        // "continue" it respawns the player in place.
        if (state == ST_GAMEOVER) {
            if (stateFrame == 1) {
                bossMusicFrame = 0;
                isWin = false;
                Destroy(objOverlay);
                msgBoxStatus = "";
                // The continue offer appears only in single player with continueCount above 0, and
                // using it clears continueCount, so one run offers it once. ST_READY sets the
                // count.
                if (!isMulti && continueCount > 0) {
				  	continueCount = 0;
                    objOverlay = Instantiate(objContinue, Vector3.zero, Quaternion.identity);
                    msgBoxStatus = "continue?";

    		        objOverlay.transform.Find("btnContinue/txt").GetComponent<Text>().text = "CONTINUE x " + myContinue;
                  	// Pads the coin display to four digits: 7 shows as "0007" and 42 as "0042".
                  	if (myCoin < 10)
                    	objOverlay.transform.Find("txtMoney").GetComponent<Text>().text = "000" + myCoin;
                	else if (myCoin < 100)
                    	objOverlay.transform.Find("txtMoney").GetComponent<Text>().text = "00" + myCoin;
                	else if (myCoin < 1000)
                    	objOverlay.transform.Find("txtMoney").GetComponent<Text>().text = "0" + myCoin;
                	else
                    	objOverlay.transform.Find("txtMoney").GetComponent<Text>().text = "" + myCoin;

                  selectedButton = GameObject.Find("btnContinue").GetComponent<Selectable>();
                  focusSelectedButton();
                }
            }
            // Starts the fade-out 60 ticks before the stage restarts.
            if (stateFrame == 120) {
                targetOpacityWhite = 1;
            }
            
            // "dontContinue" skips the no-continue log and leaves at once. Otherwise leaving waits
            // until tick 180.
            if (stateFrame > 180 || msgBoxStatus == "dontContinue") {
                if (isMulti) {
                    CustomLog("dieAll" + PhotonNetwork.playerList.Length + getLocation());
                } else if (msgBoxStatus != "dontContinue") {
                    CustomLog("dieNoContinue" + getLocation());
                }
                
                Destroy(objOverlay);
                msgBoxStatus = "";
                saveRecord();
      			setState(ST_READY);
            }
            // At tick 60 with the offer showing, time stops. FixedUpdate does not run at timeScale
            // 0, so the countdown holds until something restores the time scale, as finishedAds
            // does.
            if (msgBoxStatus == "continue?" && stateFrame == 60) {
                Time.timeScale = 0;
            }
			// Sets state directly rather than through setState, so stateFrame keeps counting and
			// ST_GAME's frame-1 setup does not run again. The new player appears at the camera
			// target with 60 frames of invulnerability.
			if (msgBoxStatus == "continue") {
				saveRecord();
      			state = ST_GAME;

                GameObj oldPlayer = (GameObj)MapManager.objectMap[Common.getMyPlayerID()];
				if (oldPlayer) {
				  MapManager.removeObject(oldPlayer);
				}

				GameObj g2 = MapManager.spawnPlayer(Common.getMyPlayerID(), PhotonNetwork.playerName, mySkinID);
				g2.transform.position = g2.pos = MapManager.targetCamPos;
				g2.invFrame = Common.FrameCount() + 60;
				
				Destroy(objOverlay);
			}
        }
        // Stage clear. Frame 1 unlocks the next stage in this slot, stops music and clears
        // enemies. From tick 420 network sends are blocked, the fade starts at 480, and after 540
        // it moves on.
        if (state == ST_STAGECLEAR) {
            if (stateFrame == 1) {
                if (unlockedStage[saveRecordID] < mapID+1)
                    unlockedStage[saveRecordID] = mapID+1;
                checkPointID = 0;
            
            	Common.music.Stop();
              	MapManager.nuke(20);
            }
            
            // Keeps pushing Common.blockSendFrame two frames ahead, so sending stays blocked until
            // the state changes.
            if (stateFrame > 420) {
                Common.blockSendFrame = Common.FrameCount()+2;
            }
            if (stateFrame == 480) {
                targetOpacityWhite = 1;
            }
            
            if (stateFrame > 540) {
                Destroy(objOverlay);
        		msgBoxStatus = "";
                
                saveRecord();

            	// Co-op: after the last stage it disconnects and returns to the lobby, otherwise
            	// it goes to the next stage. Solo: after the last stage it resets mapID to 1 and
            	// shows the end screen, otherwise it goes to stage select with the next map
            	// chosen.
            	if (isMulti) {
            		if (mapID == MAX_LEVEL) {
		                Destroy(objUI);
		                Destroy(objOverlay);
		                MapManager.removeRooms();
		                PhotonMenu.getInstance().Disconnect();
            		    setState(ST_LOBBY);
            		} else {
		                if (mapID < MAX_LEVEL)
		                    mapID++;
            		    setState(ST_READY);
            		}

            	} else {
            		if (mapID == MAX_LEVEL) {
		                mapID = 1;
            			setState (ST_END);
            		} else {
		                if (mapID < MAX_LEVEL)
		                    mapID++;
		 		          setState(ST_STAGESELECT);
		            }
            	}
            }
            // From tick 20 on, one coin is spawned every other tick until bossCoinCount runs out.
            if (stateFrame > 20 && bossCoinCount > 0 && stateFrame % 2 == 1) {
            	doBossCoin();
            }
        }
        

        // Ready. Frame 1 sets the continue allowance, clears the old UI and rooms and refills
        // ammo. Frame 9 spawns the map. After 180 ticks it becomes ST_GAME directly, so stateFrame
        // keeps counting.
        if (state == ST_READY) {
            if (stateFrame == 1) {
                // One continue below the top difficulty, none at 1. Stage 1 solo on the easiest
                // difficulty also gets none.
                if (difficulty < 1) {
                    continueCount = 1;
                } else {
                    continueCount = 0;
                }
                if (mapID == 1 && difficulty == 0 && !isMulti) {
                    continueCount = 0;
                }
            
              Common.audio.Stop();
              opacityWhite = 1.5f;
              targetOpacityWhite = 0;
              Destroy(objUI);
              objUI = null;
			  MapManager.removeRooms();
              myAmmo = getMaxAmmo(myCharID);
            	Resources.UnloadUnusedAssets();
				isTVRemote = false;
            }
            // Co-op tells the Photon room the mode (round(difficulty*2), so 0, 1 or 2) and the map
            // name "map"+mapID, which getMapName(string) can parse back.
            if (stateFrame == 9) {
              MapManager.GetInstance().spawnMap();
              
              if (isMulti) {
              	PhotonMenu.getInstance().setGameMode(Mathf.RoundToInt(difficulty*2));
              	PhotonMenu.getInstance().setMapName("map"+mapID);
              	
              }
            }
            // 1.5 on the fade at frame 1 means the screen stays black for 25 ticks before
            // brightening.
            if (stateFrame > 180) {
                state = ST_GAME;
                if (!objUI) {
                    objUI = Instantiate(objGameUI, Vector3.zero, Quaternion.identity);
                }
                print ("controlDir=" + controlDirX + " btn=" + GameObject.Find("btnGameA"));
                // The fire button sits 455 to the side of centre, mirrored when controlDirX is
                // negative.
                GameObject.Find("btnGameA").transform.localPosition = new Vector3(controlDirX * 455, -255);
                Destroy (objLargeText);
				updatePlayerDisplay();
            }
            
        }
        
        // Shared by ready and play. Frame 1 clears boss tracking and builds the game UI with the
        // current character's weapon icon. Later ticks handle music, spawn broadcasts, the boss
        // intro and the weapon label.
        if (state == ST_GAME || state == ST_READY) {
            if (stateFrame == 1) {
                bossCoinCount = 0;
                maxBossHP = 0;
                midBossList.Clear();
                bossList.Clear();
                Destroy(objBG);
                Destroy(objUI);
                Destroy(objOverlay);
                objUI = Instantiate(objGameUI, Vector3.zero, Quaternion.identity);
                GameObject.Find("btnGameA").transform.localPosition = new Vector3(controlDirX * 455, -262);
                print ("controlDir=" + controlDirX + " btn=" + GameObject.Find("btnGameA"));
                objUI.transform.Find("btnJoyBG").gameObject.SetActive(false);
                // Only icons char0 to char5 exist in the prefab, and the one matching myCharID is
                // shown.
                for (int i = 0; i < 6; i++) {
                    objUI.transform.Find("iconweapon/char" + i).gameObject.SetActive(i == myCharID);
                }
                updateDiff();
                updatePlayerDisplay();
            }
            // The spawn countdown starts at 361 on tick 10.
            if (stateFrame == 10) {
                sendSpawnFrame = 361;
                Common.PlayMusic(getBGM(mapID));
            }
            // Fires on counts 360, 330 and so on down to 0, thirteen times. Each firing recreates
            // the local player if it is missing and rebroadcasts its spawn so late joiners see it.
            if (sendSpawnFrame > 0) {
                sendSpawnFrame--;
                if (sendSpawnFrame % 30 == 0) {
                    if (!Player.GetMyPlayer()) {
                        GameObj g2 = MapManager.spawnPlayer (Common.getMyPlayerID (), PhotonNetwork.playerName, mySkinID);
                        g2.invFrame = Common.FrameCount ()+60;
                        playerList.Clear ();
                        playerList.Add (g2);
                    }
                    Common.GetInstance ().sendSpawnPlayer (Common.getMyPlayerID (), PhotonNetwork.playerName);
                }
            }

			// 180 frames before boss music, the first boss's intro sound plays unless the boss is
			// one of three named exceptions. This frame is set by setBoss.
			if (Common.FrameCount() == bossMusicFrame-180) {
				GameObj g = (GameObj)bossList[0];
				
              	if (g) {
              		if (g.name != "bosscrushinator" && g.name != "bossterrivore" && g.name != "bossblackbird") {
              		 Common.PlayForcedSound(g.name + "intro");
              		}
              	}
            }
            // At the scheduled frame the boss bar is shown and the boss track starts.
            if (Common.FrameCount() == bossMusicFrame) {
                objUI.transform.Find("uibossbar").gameObject.SetActive(true);
               Common.PlayMusic("bgmboss1");
            }
            // The label reads the super-weapon name and ammo, for example "Ring x5".
            if (objUI.GetActive()) {
                GameObject.Find("txtWeapon").GetComponent<Text>().text = getSuperName(myCharID) + " x" + myAmmo;
            }
        }

        // Play input shared by ready, game and stage clear: pause, HUD refresh, fire-button
        // counters, keyboard or pad movement, and charge shots.
        if (state == ST_GAME || state == ST_READY || state == ST_STAGECLEAR) {
			if (isControllerControl && ReInput.isReady) {
				if (getButtonDownAny("PAUSE")) {
	                GameObject.Find("btnPause").GetComponent<Button>().onClick.Invoke();
				}
			}

            aspectRatio = (float)Screen.width/(float)Screen.height;

            updateCoinUI();
            
            // The level label switches to MAX once charLevel reaches maxLevel.
            if (charLevel[myCharID] >= maxLevel)
                objUI.transform.Find("txtLv").GetComponent<Text>().text = "Lv.MAX";
            else
            objUI.transform.Find("txtLv").GetComponent<Text>().text = "Lv." + charLevel[myCharID];
            // Fill equals XP over level*6000. Level 2 with 3000 XP fills 0.25.
            objUI.transform.Find("xpbar").GetComponent<Image>().fillAmount = charXP[myCharID] / getMaxCharXP(charLevel[myCharID]);
        
        // A held counts up. Release before 15 ticks gives -1 for one tick, then 0. A longer hold
        // goes straight to 0.
        if (UICanvases.isPressA || Input.GetKey (KeyCode.N) || getButtonPress("BtnA")){
            kPressA++;
        } else if (kPressA < 15 && kPressA > 0) {
            kPressA = -1;
        } else {
            kPressA = 0;
        }
        // B has no tap state. It only counts while held and resets on release.
        if (UICanvases.isPressB || Input.GetKey (KeyCode.M)){
            kPressB++;
        } else {
            kPressB = 0;
        }


            // Digital input pushes the joystick to ±50 on each axis. Down overrides up and right
            // overrides left when both are held.
            joyX[0] = joyY[0] = 0;
			if (Input.GetKey (KeyCode.UpArrow) || Input.GetKey(KeyCode.W) || getButtonPress("UP")) {
				joyY[0] = 50;
			}
			if (Input.GetKey (KeyCode.DownArrow) || Input.GetKey(KeyCode.S) || getButtonPress("DOWN")) {
				joyY[0] = -50;
			}
			if (Input.GetKey (KeyCode.LeftArrow) || Input.GetKey(KeyCode.A) || getButtonPress("LEFT")) {
				joyX[0] = -50;
			}
			if (Input.GetKey (KeyCode.RightArrow) || Input.GetKey(KeyCode.D) || getButtonPress("RIGHT")) {
				joyX[0] = 50;
			}
			if (objUI && objUI.GetActive()) {
				objUI.transform.Find("btnJoyBG/btnJoy").localPosition = new Vector3(joyX[0], joyY[0], 0);
			}

            // After 10 held ticks the charge effect appears once and is announced to the network.
            Player p = Player.GetMyPlayer();
            if (p && p.hp > 0 && kPressA > 10) {
                chargeFrame[0] = kPressA;
                if (p.objCharge == null) {
                    Common.PlayForcedSound("charge1");
                    p.objCharge = MapManager.spawnWeapon(p, p.pos, Weapon.fxCharge);
                    Common.GetInstance().sendCharge(Weapon.fxCharge);
                }
            }
            // At exactly 130 held ticks the effect is swapped for the stronger one.
            if (p && kPressA == 130) {
                Common.PlayForcedSound("charge1");
                MapManager.removeObject(p.objCharge);
                p.objCharge = MapManager.spawnWeapon(p, p.pos, Weapon.fxCharge2);
                Common.GetInstance().sendCharge(Weapon.fxCharge2);
            }
            
            // On release the held length picks the shot: 140 and above gives weaponCharge2, 51 to
            // 139 weaponCharge, 21 to 50 the small one, and 20 or less nothing. Holding 60 ticks
            // fires weaponCharge. chargeFrame is cleared after every release.
            if (p && kPressA <= 0) {
                if (p.objCharge) {
                    MapManager.removeObject(p.objCharge);
                }
                if (chargeFrame[0] >= 140) {
                    Common.PlayForcedSound("release1");
                    releaseChargeFrame[0] = Common.FrameCount();
                    MapManager.spawnWeapon(p, p.pos + MapManager.scrollVel, Weapon.weaponCharge2);
                    Common.GetInstance().sendWeapon(Common.getMyPlayerID(), Weapon.weaponCharge2);
                } else 
                if (chargeFrame[0] > 50) {
                    Common.PlayForcedSound("release1");
                    releaseChargeFrame[0] = Common.FrameCount();
                    MapManager.spawnWeapon(p, p.pos + MapManager.scrollVel, Weapon.weaponCharge);
                    Common.GetInstance().sendWeapon(Common.getMyPlayerID(), Weapon.weaponCharge);
                } else
                if (chargeFrame[0] > 20) {
                    Common.PlayForcedSound("release1");
                    releaseChargeFrame[0] = Common.FrameCount();
                    MapManager.spawnWeapon(p, p.pos + MapManager.scrollVel, Weapon.weaponChargeSmall);
                    Common.GetInstance().sendWeapon(Common.getMyPlayerID(), Weapon.weaponChargeSmall);
                }
              chargeFrame[0] = 0;
            }
        }
        
        // Game only: HUD lookups, alive count, game-over detection, joystick resize, score sync
        // and boss bars.
        if (state == ST_GAME) {
			// The gameButtons lookup is refreshed once a second, or at once when missing.
			if (stateFrame % 60 == 1 || !objGameButtons) {
				objGameButtons = GameObject.Find("gameButtons");
			}

			if (!objUI.GetActive()) {
				objUI.SetActive(true);
            }
			
            // Counts living team-1 players whose state is above 0 from the shared object map.
            aliveCount = 0;
			foreach (DictionaryEntry entry in MapManager.objectMap) 
	        {
	            GameObj g = (GameObj)entry.Value;
	            if (g) {
	                if (g.GetComponent<Player>()) {
	                    if (g.hp > 0 && g.teamID == 1 && g.state > 0)
							aliveCount++;
	                }
	            }
	        }
            
            // After a 300-tick grace period, a wiped team sends game over to the network. Only
            // single player switches state here.
            if (stateFrame > 300 && state != ST_STAGECLEAR) {
                if (aliveCount <= 0) {
                  if (!isMulti) {
                      setState(ST_GAMEOVER);
                  }
                  Common.GetInstance().sendGameOver();
                }
            }

            // On a width change the joystick size is set to 23% of screen height and touch
            // tracking is reset.
            if (stateFrame > 1 && oldWidth != Screen.width) {
                joySize = Screen.height * 0.23F;
                
                touchID[0] = touchID[1] = -1;
                for (int i = 0; i < MAX_JOY; i++) {
                    joyStartX[0] = joyX[0] = joySize + 10;
                    joyStartY[0] = joyY[0] = Screen.height*1.1F - (joySize + 10);
                }
            }
            // mousePressFrame0 counts consecutive ticks with the left button held.
            if (Input.GetMouseButton(0)) {
                mousePressFrame0++;
            } else {
                mousePressFrame0 = 0;
            }
            oldWidth = Screen.width;
            
            // Score is sent every 180 frames, offset by 10.
            if (Common.FrameCount() % 180 == 10) {
            	Common.GetInstance().sendScore();
            }
            
            // The mid-boss bar is cleared once the tracked mid-bosses have no HP left. Until then
            // it shows current HP over the peak total.
            if (midBossList.Count > 0 && state != GameUI.ST_STAGECLEAR && stateFrame > 300) {
                if (getMidBossHP() <= 0) {
                    midBossList.Clear();
	           		maxMidBossHP = 0;
                }

                objUI.transform.Find("uibossbar/txtname").GetComponent<Text>().text = bossName;
                objUI.transform.Find("uibossbar/uibossbar2").GetComponent<Image>().fillAmount = getMidBossHP() / getMidBossMaxHP();
            }
            
            // Boss HP at or below 0 after tick 300 clears the stage and tells the network.
            if (bossList.Count > 0 && state != ST_STAGECLEAR && stateFrame > 300) {
                if (getBossHP() <= 0) {
                    setState (ST_STAGECLEAR);
                	Common.GetInstance().sendStageClear();
                }
                
                objUI.transform.Find("uibossbar/txtname").GetComponent<Text>().text = bossName;
                objUI.transform.Find("uibossbar/uibossbar2").GetComponent<Image>().fillAmount = getBossHP() / getBossMaxHP();

            }
            // Same clear, without the 300-tick wait, when the local seat still has members in
            // MapManager.
            if (bossList.Count > 0 && state != ST_STAGECLEAR && getBossHP() <= 0 && (MapManager.getMemberCount (PhotonMenu.getInstance().mySeatID ()) > 0)) {
                  setState (GameUI.ST_STAGECLEAR);
                	Common.GetInstance().sendStageClear();
            }
        }

        // Lobby disconnect: shows the popup once and focuses its OK button.
        if (state == ST_DISCONNECTLOBBY) {
            if (stateFrame == 1) {
                objOverlay = Instantiate<GameObject>(objPopup);

                selectedButton = GameObject.Find("btnOK").GetComponent<Selectable>();
                focusSelectedButton();
            }
        }
        // Lost connection: shows the message, fades from tick 540, then saves and returns to the
        // title after 600.
        if (state == ST_DISCONNECT) {
            if (stateFrame == 1) {
                objUI.transform.Find("txtLarge").gameObject.SetActive(true);
                objUI.transform.Find("txtLarge").GetComponent<Text>().text = "CONNECTION LOST";
            }
            if (stateFrame > 540) {
                targetOpacityWhite = 1;
            }
            if (stateFrame > 600) {
                saveRecord();
                setState (ST_TITLE);
            }
        }
    }

    
    
  	/// <summary>
  	/// Draws the text in lineColor at offsets around r, then in the style's own color on top, and
  	/// restores that color. With strength 2 it draws 6 labels on the left and right edges and 4 on
  	/// the top and bottom before the centre one.
  	/// </summary>
  	public static void DrawOutline(Rect r, string t, int strength, GUIStyle style, Color lineColor){
        Color col = style.normal.textColor;
        style.normal.textColor = lineColor;
        for(int i=-strength;i<=strength;i+=2) {
            GUI.Label(new Rect(r.x-strength, r.y+i, r.width, r.height), t, style);
            GUI.Label(new Rect(r.x+strength, r.y+i, r.width, r.height), t, style);
        }
        for(int i=-strength+1;i<=strength-1;i+=2) {
            GUI.Label(new Rect(r.x+i, r.y-strength, r.width, r.height), t, style);
            GUI.Label(new Rect(r.x+i, r.y+strength, r.width, r.height), t, style);
        }
        style.normal.textColor = col;
        GUI.Label(new Rect(r.x, r.y, r.width, r.height), t, style);
    }

    /// <summary>
    /// Black outline shortcut.
    /// </summary>
    public static void DrawOutline(Rect r, string t, int strength, GUIStyle style){
        DrawOutline(r, t, strength, style, Color.black);
    }

    /// <summary>
    /// Handles controller menus that bypass doControllerUI: pause, game-over and the lobby's
    /// immediate-mode list. Unity calls this several times per frame, so single presses are read on
    /// Layout or held back by the cooldown.
    /// </summary>
    void OnGUI()
    {
    	// The cooldown is counted per OnGUI call, not per frame.
    	if (blockButtonCount > 0)
    		blockButtonCount--;

        
        // While paused, up selects btnResume and down selects btnQuit. A, or B on tvOS, clicks the
        // selection.
        if (isPaused && isControllerControl && ReInput.isReady) {
        	Selectable tempSel = selectedButton;
            if (!selectedButton) {
                selectedButton = GameObject.Find("btnResume").GetComponent<Button>();
            }
        	if (getButtonDownAny("UP")) {
                selectedButton = GameObject.Find("btnResume").GetComponent<Button>();
        	}
        	if (getButtonDownAny("DOWN")) {
                selectedButton = GameObject.Find("btnQuit").GetComponent<Button>();
        	}
        	if (!selectedButton)
        		selectedButton = tempSel;
            focusSelectedButton();

			if (getButtonDownAny("BtnA")) {
				Button clickButton = selectedButton.GetComponent<Button>();
				clickButton.onClick.Invoke();
				blockButtonCount = 60;
			}

			if (isTvOS && getButtonDownAny("BtnB")) {
				Button clickButton = selectedButton.GetComponent<Button>();
				clickButton.onClick.Invoke();
				blockButtonCount = 60;
			}
        }
        // Game-over overlay: up and down move between btnEarn, btnContinue and btnDontContinue,
        // left and right pick btnYes or btnNo when that popup exists. Up and down are ignored
        // while btnYes is present.
        if (state == ST_GAMEOVER && isControllerControl && ReInput.isReady) {
          Selectable tempSel = selectedButton;
          if (getButtonDownAny("UP") && !GameObject.Find("btnYes")) {
              if (selectedButton) {
              	if (!GameObject.Find("btnEarn") || selectedButton == GameObject.Find("btnDontContinue").GetComponent<Button>())
                	selectedButton = GameObject.Find("btnContinue").GetComponent<Button>();
              	else
                	selectedButton = GameObject.Find("btnEarn").GetComponent<Button>();
              }
              blockButtonCount = 60;
          }
          if (getButtonDownAny("DOWN") && !GameObject.Find("btnYes")) {
              if (selectedButton) {
              	if (GameObject.Find("btnEarn") && selectedButton == GameObject.Find("btnEarn").GetComponent<Button>())
                	selectedButton = GameObject.Find("btnContinue").GetComponent<Button>();
              	else
                	selectedButton = GameObject.Find("btnDontContinue").GetComponent<Button>();
              }
              blockButtonCount = 60;
          }

          if (getButtonDownAny("LEFT")) {
              	if (GameObject.Find("btnYes"))
                selectedButton = GameObject.Find("btnYes").GetComponent<Button>();
              	blockButtonCount = 60;
              }

          if (getButtonDownAny("RIGHT")) {
              	if (GameObject.Find("btnNo"))
                selectedButton = GameObject.Find("btnNo").GetComponent<Button>();
              	blockButtonCount = 60;
              }
          
              if (!selectedButton) {
              selectedButton = tempSel;
              	}

		// An OK button, when present, always takes the focus over anything chosen above.
		if (GameObject.Find("btnOK"))
            selectedButton = GameObject.Find("btnOK").GetComponent<Button>();

            focusSelectedButton();

			if (getButtonDownAny("BtnA")) {
				Button clickButton = selectedButton.GetComponent<Button>();
				clickButton.onClick.Invoke();
				blockButtonCount = 60;
			}
			
			if (isTvOS && getButtonDownAny("BtnB")) {
				Button clickButton = selectedButton.GetComponent<Button>();
				clickButton.onClick.Invoke();
				blockButtonCount = 60;
			}
        }
        // Lobby navigation through btnList. The list is rebuilt from scratch each call by
        // PhotonMenu's GUI, then the selection index moves and wraps.
        if (state == ST_LOBBY && isControllerControl) {
       		// Cleared before PhotonMenu.OnGUI re-registers its controls, so list positions match
       		// this pass's draw order.
       		btnList.Clear();

            if (PhotonMenu.getInstance()) {
            	PhotonMenu.getInstance().OnGUI();
            }
            	
            // Layout only, and not while the keyboard is open, so each press moves the selection
            // once and typing does not move it.
            if (Event.current.type == EventType.Layout && ReInput.isReady && isControllerControl && !isKeyboardOpened) {
            	if (getButtonDownAny("UP")) {
            		if (state != GameUI.ST_GAME && state != GameUI.ST_READY && state != GameUI.ST_STAGECLEAR)
            		Common.PlayForcedSound("btnclick");
	            	controllerSelectedIndex--;
            	}
            	if (getButtonDownAny("DOWN")) {
            		if (state != GameUI.ST_GAME && state != GameUI.ST_READY && state != GameUI.ST_STAGECLEAR)
            		Common.PlayForcedSound("btnclick");
	            	controllerSelectedIndex++;
            	}
            	if (getButtonDownAny("LEFT")) {
            		if (state != GameUI.ST_GAME && state != GameUI.ST_READY && state != GameUI.ST_STAGECLEAR)
            		Common.PlayForcedSound("btnclick");
	            	controllerSelectedIndex--;
            	}
            	if (getButtonDownAny("RIGHT")) {
            		if (state != GameUI.ST_GAME && state != GameUI.ST_READY && state != GameUI.ST_STAGECLEAR)
            		Common.PlayForcedSound("btnclick");
	            	controllerSelectedIndex++;
            	}
            }
            	
            // Wraps the index: with 5 entries, moving down from 4 gives 5 and resets to 0, and
            // moving up from 0 gives -1 and jumps to 4.
            if (btnList.Count <= controllerSelectedIndex)
            	controllerSelectedIndex = 0;
            if (controllerSelectedIndex < 0)
            	controllerSelectedIndex = btnList.Count-1;
        }
    }

    /// <summary>
    /// Cleared by loadRecord on every profile load.
    /// </summary>
    public static ArrayList equipListChar = new ArrayList();

    /// <summary>
    /// Shows obj as the overlay, remembers the current selection in lastSelectedButton and focuses
    /// btnName inside the overlay. Calling it twice without removeOverlay overwrites the remembered
    /// selection.
    /// </summary>
    public static void setOverlay(GameObject obj, string btnName) {
      objOverlay = obj;
      
      objOverlay.SetActive(true);

      lastSelectedButton = selectedButton;
      
      selectedButton = objOverlay.transform.Find(btnName).GetComponent<Selectable>();
      if (selectedButton) {
        focusSelectedButton();
      }
    }

    public static Selectable selectedButton = null;
    public static Selectable lastSelectedButton = null;
    public static Selectable[] selectedBtn = new Selectable[MAX_CHAR_ID];

    /// <summary>
    /// Hides the overlay rather than destroying it, restores the earlier selection, and clears
    /// objOverlay so input guards that check for null work again.
    /// </summary>
    public static void removeOverlay() {
      objOverlay.SetActive(false);
      selectedButton = lastSelectedButton;
      focusSelectedButton();
      objOverlay = null;
    }

    //boss bar

    static float maxBossHP = 0;
    /// <summary>
    /// High-water marks of total boss and mid-boss max HP. Bars divide by these, so losing one part
    /// does not make the bar jump up.
    /// </summary>
    static float maxMidBossHP = 0;


    /// <summary>
    /// Sums the positive HP of tracked bosses, so entries at or below 0 count nothing.
    /// </summary>
    public static float getBossHP() {
      float total = 0;
      for (int i=0; i < bossList.Count; i++) {
        GameObj obj = (GameObj)bossList[i];
          if (obj != null) {
              if (obj.hp > 0) {
                  total += obj.hp;
              }
          }
      }
      if (total < 0)
          total = 0;
      return total;
    }
    
    /// <summary>
    /// Sums maxHP with a floor of 1 to keep the bar's division safe, then keeps the largest total
    /// seen. Example: parts of 500 and 300 give 800; if one is later removed the sum is 500, but
    /// 800 is still returned.
    /// </summary>
    public static float getBossMaxHP() {
      float total = 0;
      for (int i=0; i < bossList.Count; i++) {
        GameObj obj = (GameObj)bossList[i];
          if (obj != null) {
              if (obj.maxHP > 0) {
                  total += obj.maxHP;
              }
          }
      }
      if (total < 1)
          total = 1;
          
    	// maxBossHP is reset to 0 only at the start of ST_READY or ST_GAME, so the peak lasts for
    	// the whole stage.
    	if (total >= maxBossHP) {
          maxBossHP = total;
      }
      return maxBossHP;
    }
    
    /// <summary>
    /// Mid-boss version of getBossHP, over midBossList.
    /// </summary>
    public static float getMidBossHP() {
      float total = 0;
      for (int i=0; i < midBossList.Count; i++) {
        GameObj obj = (GameObj)midBossList[i];
          if (obj != null) {
              if (obj.hp > 0) {
                  total += obj.hp;
              }
          }
      }
      if (total < 0)
          total = 0;
      return total;
    }
    
    /// <summary>
    /// Mid-boss version of getBossMaxHP, keeping the peak in maxMidBossHP.
    /// </summary>
    public static float getMidBossMaxHP() {
      float total = 0;
      for (int i=0; i < midBossList.Count; i++) {
        GameObj obj = (GameObj)midBossList[i];
          if (obj != null) {
              if (obj.maxHP > 0) {
                  total += obj.maxHP;
              }
          }
      }
      if (total < 1)
          total = 1;
          
    	if (total >= maxMidBossHP) {
          maxMidBossHP = total;
    	}
      return maxMidBossHP;
    }

	/// <summary>
	/// Ignores duplicates. Adding the first boss mutes music and schedules the boss track 240
	/// frames ahead, with the intro 60 frames in. Each later boss only adds to the list and renames
	/// the bar.
	/// </summary>
	public static void setBoss(GameObj obj, String name) {
        if (bossList.Contains(obj))
          return;
          
          	obj.isBoss = true;
            bossName = name;
          	bossList.Add(obj);
        if (bossList.Count == 1) {
            Common.targetMusicVolume = 0;
            bossMusicFrame = Common.FrameCount() + 240;
        }
    }

	/// <summary>
	/// Ignores duplicates, shows the boss bar and renames it. Needs objUI to exist.
	/// </summary>
	public static void setMidBoss(GameObj obj, String name) {
        if (midBossList.Contains(obj))
          return;
          
        // When exactly one mid-boss is already tracked, the peak is cleared so the next
        // getMidBossMaxHP rebuilds it including the new one.
        if (midBossList.Count == 1) {
            maxMidBossHP = 0;
        }
        
            bossName = name;
          	midBossList.Add(obj);

        objUI.transform.Find("uibossbar").gameObject.SetActive(true);
    }

	/// <summary>
	/// Selects which unlockedStage entry stage select, stage clear and the icons use. Entering the
	/// title resets it to 0.
	/// </summary>
	public static int saveRecordID = 0;
    public static GUIStyle centerStyle = new GUIStyle();
    public static GUIStyle myStyle = new GUIStyle();


	public static GUIStyle bigStyle = new GUIStyle();
	public static GUIStyle XLStyle = new GUIStyle();
	public static GUIStyle mediumStyle = new GUIStyle();
	public static GUIStyle smallStyle = new GUIStyle();

    /// <summary>
    /// Returns the instance stored by Start, or null before it.
    /// </summary>
    public static GameUI GetInstance()
    {
        return gameUI;
    }

	/// <summary>
	/// Only whitens unlocked pet icons and clears their text. Locked ones keep whatever the prefab
	/// shows.
	/// </summary>
	public static void updateUnlockPet() {
		for (int i=0; i < MAX_PET_ID; i++) {
			if (unlockedPet[i]) {
         		objUI.transform.Find("tsuicharselect/petlayer/uistatboxpet"+i+"/imgPet"+i).gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
         		objUI.transform.Find("tsuicharselect/petlayer/uistatboxpet"+i+"/txtPet"+i).gameObject.GetComponent<Text>().text = "";                
            }
        }
	}

	/// <summary>
	/// Only whitens buttons for unlocked characters that exist in the scene. It never darkens.
	/// </summary>
	public static void updateUnlockChar() {
        for (int i = 0; i < MAX_CHAR_ID; i++) {
          if (unlockedChar [i] && GameObject.Find ("uichar" + i)) {
            GameObject.Find ("uichar" + i).GetComponent<Image> ().color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
          }
        }
	}
	
	/// <summary>
	/// Skipped when the selected character is locked. Otherwise box i (2 to 5) is filled when the
	/// stat is at least i, so level 1 fills none and level 5 fills all four. Values are read for
	/// myCharID.
	/// </summary>
	public static void updateStat() {
        if (!unlockedChar[selectedCharID])
          return;
        
		// Boxes start at 2 because every stat is at least 1.
		for (int i = 2; i <= 5; i++) {
			if (i <= stat[myCharID, 0]) {
         		(GameObject.Find("uistathealth" + i).gameObject.GetComponent<Image>()).overrideSprite = Resources.Load<Sprite>("uistatbox2");
			} else {
         		(GameObject.Find("uistathealth" + i).gameObject.GetComponent<Image>()).overrideSprite = Resources.Load<Sprite>("uistatbox1");
			}
			if (i <= stat[myCharID, 1]) {
		        (GameObject.Find("uistatweapon" + i).gameObject.GetComponent<Image>()).overrideSprite = Resources.Load<Sprite>("uistatbox2");
			} else {
         		(GameObject.Find("uistatweapon" + i).gameObject.GetComponent<Image>()).overrideSprite = Resources.Load<Sprite>("uistatbox1");
			}
			if (i <= stat[myCharID, 2]) {
		        (GameObject.Find("uistatammo" + i).gameObject.GetComponent<Image>()).overrideSprite = Resources.Load<Sprite>("uistatbox2");
			} else {
		        (GameObject.Find("uistatammo" + i).gameObject.GetComponent<Image>()).overrideSprite = Resources.Load<Sprite>("uistatbox1");
			}
		}

		// At 5 a buy button turns off and reads MAX. Below 5 it shows getUpgradePrice for the
		// current level.
		if (stat[myCharID, 0] >= 5) {
             (GameObject.Find("btnBuyHealth").gameObject.GetComponent<Button>()).interactable = false;
             GameObject.Find("btnBuyHealth/txtCost").gameObject.GetComponent<Text>().text = "MAX";
         } else {
             (GameObject.Find("btnBuyHealth").gameObject.GetComponent<Button>()).interactable = true;
             GameObject.Find("btnBuyHealth/txtCost").gameObject.GetComponent<Text>().text = "" + getUpgradePrice(myCharID, 0);
         }
         
        if (stat[myCharID, 1] >= 5) {
             (GameObject.Find("btnBuyWeapon").gameObject.GetComponent<Button>()).interactable = false;
             GameObject.Find("btnBuyWeapon/txtCost").gameObject.GetComponent<Text>().text = "MAX";
        } else {
             (GameObject.Find("btnBuyWeapon").gameObject.GetComponent<Button>()).interactable = true;
             GameObject.Find("btnBuyWeapon/txtCost").gameObject.GetComponent<Text>().text = "" + getUpgradePrice(myCharID, 1);
        }

        if (stat[myCharID, 2] >= 5) {
             (GameObject.Find("btnBuyAmmo").gameObject.GetComponent<Button>()).interactable = false;
             GameObject.Find("btnBuyAmmo/txtCost").gameObject.GetComponent<Text>().text = "MAX";
        } else {
             (GameObject.Find("btnBuyAmmo").gameObject.GetComponent<Button>()).interactable = true;
             GameObject.Find("btnBuyAmmo/txtCost").gameObject.GetComponent<Text>().text = "" + getUpgradePrice(myCharID, 2);
        }
	}

    /// <summary>
    /// Gives selectedButton EventSystem focus, but only in controller mode, so mouse and touch
    /// users keep their own focus.
    /// </summary>
    public static void focusSelectedButton() {
        if (isControllerControl) {
            if (selectedButton) {
                selectedButton.Select ();
            }
        }
    }

    /// <summary>
    /// Moves the selection with the pad and clicks it with A, or B on tvOS. It needs a non-null
    /// selectedButton whenever a direction or confirm is pressed. While an overlay is open, moves
    /// that would leave the overlay are ignored.
    /// </summary>
    public static void doControllerUI() {
	    if (stateFrame > 20 && ReInput.isReady && isControllerControl) {
	        Selectable nextButton = null;
	        if (getButtonDownAny("UP")) {
	            nextButton = selectedButton.FindSelectableOnUp();
	        }
	        if (getButtonDownAny("DOWN")) {
	            nextButton = selectedButton.FindSelectableOnDown();
	        }
	        if (getButtonDownAny("RIGHT")) {
	            nextButton = selectedButton.FindSelectableOnRight();
	        }
	        if (getButtonDownAny("LEFT")) {
	            nextButton = selectedButton.FindSelectableOnLeft();
	        }
	        // Navigation can return null at an edge, and the current selection is then kept.
	        if (nextButton) {
	            if (objOverlay == null) {
	                selectedButton = nextButton;
	            } else if (nextButton.transform.IsChildOf (objOverlay.transform)) {
	                selectedButton = nextButton;
	            }
	        }
	        if (selectedButton) {
	            focusSelectedButton();
	        }

	        // After a click, the 60-count cooldown stops the same press from clicking again on the
	        // next screen.
	        if (getButtonDownAny("BtnA")) {
	            Button clickButton = selectedButton.GetComponent<Button> ();
	            clickButton.onClick.Invoke ();
	            blockButtonCount = 60;
	        }

			if (isTvOS && getButtonDownAny("BtnB")) {
				Button clickButton = selectedButton.GetComponent<Button>();
				clickButton.onClick.Invoke();
				blockButtonCount = 60;
			}

	    }
    }

    /// <summary>
    /// Spawns one coin prefab near the camera target and lowers bossCoinCount by its value. Bigger
    /// prefabs are used while a lot remains.
    /// </summary>
    public static void doBossCoin() {
        GameObject coin = null;
        Vector3 pos = MapManager.targetCamPos;
        float scale = camBound.transform.localScale.y;
        // Tiers by remaining amount: above 1250 subtract 250, above 800 subtract 100, above 225
        // subtract 25, otherwise 10. From 1300 the sequence is 1050, 950, 850, 750, then 25s down
        // to 225, then 10s.
        if (bossCoinCount > 1250) {
            bossCoinCount -= 250;
            coin = Instantiate(MapManager.GetInstance().spawnList[7], pos, Quaternion.identity);
        } else if (bossCoinCount > 800) {
            bossCoinCount -= 100;
            coin = Instantiate(MapManager.GetInstance().spawnList[6], pos, Quaternion.identity);
        } else if (bossCoinCount > 225) {
            bossCoinCount -= 25;
            coin = Instantiate(MapManager.GetInstance().spawnList[5], pos, Quaternion.identity);
        } else {
            bossCoinCount -= 10;
            coin = Instantiate(MapManager.GetInstance().spawnList[0], pos, Quaternion.identity);
        }
        // Spreads the coin ±3 units times the camera bound's y scale on both axes, with a small
        // random depth offset, under the current root room.
        coin.transform.position += Vector3.right * scale * (-3f + Common.Rnd(6f));
        coin.transform.position += Vector3.up * scale * (-3f + Common.Rnd(6f));
        coin.transform.parent = MapManager.rootRoom.transform;
        coin.transform.position += Vector3.forward * (-0.5f + Common.Rnd(1f));
        coin.GetComponent<Pickup>().angle = Common.Rnd(6f);
        coin.GetComponent<Pickup>().setState(Pickup.ST_BOSSCOIN);
    }
  
    /// <summary>
    /// Ammo is 3 plus the ammo stat for most characters. Example: character 0 at stat 2 gets 5.
    /// Character 5 gets one extra (stat 3 gives 7). Character 4 gets 1, or 2 at stat 5.
    /// </summary>
    int getMaxAmmo(int charID) {
        int amount = 3 + stat[charID, 2];
        
        if (charID == 4) {
        	amount = 1;
        	if (stat[charID, 2] >= 5) {
        		amount = 2;
        	}
        }
        if (charID == 5) {
        	amount = 4 + stat[charID, 2];
        }
        return amount;
    }
  
    /// <summary>
    /// The only full transition: sets the state, unpauses, zeroes stateFrame so the next tick runs
    /// setup as frame 1, fades the mask toward clear, starts the 60-count input cooldown, and
    /// re-enables the camera while hiding its wallpaper sprites.
    /// </summary>
    public static void setState(int newState) {
	    state = newState;
	    isPaused = false;
		stateFrame = 0;
		targetOpacityWhite = 0;
		blockButtonCount = 60;
		MyCamera.getInstance().GetComponentInChildren<Camera>().enabled = true;
		for (int i = 0; i < MyCamera.getInstance().wallPaper.Length; i++) {
		    if (MyCamera.getInstance().wallPaper[i]) {
				MyCamera.getInstance().wallPaper[i].GetComponent<SpriteRenderer>().enabled = false;
            }
        }
	}
    
    /// <summary>
    /// Pads coins to four digits like the game-over screen. It does nothing without objUI or a
    /// txtCoins object.
    /// </summary>
    void updateCoinUI() {
    	if (!objUI)
    		return;
		GameObject txtCoin = GameObject.Find("txtCoins");
		if (txtCoin) {
			if (myCoin < 10)
				txtCoin.GetComponent<Text>().text = "000" + myCoin;
			else if (myCoin < 100)
				txtCoin.GetComponent<Text>().text = "00" + myCoin;
			else if (myCoin < 1000)
				txtCoin.GetComponent<Text>().text = "0" + myCoin;
			else
				txtCoin.GetComponent<Text>().text = "" + myCoin;
        }
    }

    /// <summary>
    /// Pads continues to three digits: 5 shows as "005".
    /// </summary>
    void updateHeartUI() {
    	if (!objUI)
    		return;
		GameObject txtHearts = GameObject.Find("txtHearts");
		if (txtHearts) {
			if (myContinue < 10)
				txtHearts.GetComponent<Text>().text = "00" + myContinue;
			else if (myContinue < 100)
				txtHearts.GetComponent<Text>().text = "0" + myContinue;
			else
				txtHearts.GetComponent<Text>().text = "" + myContinue;
        }
    }

    /// <summary>
    /// Highlights the title button that matches difficulty exactly: 0 Normal, 0.5 Hard, 1 Gamer.
    /// Any other value leaves all three plain. Needs the title objUI.
    /// </summary>
    public static void updateDifficulty() {
        objUI.transform.Find("uiTitle/btnNormal").GetComponent<Image>().sprite = Resources.Load<Sprite>("btnbeige");
        objUI.transform.Find("uiTitle/btnHard").GetComponent<Image>().sprite = Resources.Load<Sprite>("btnbeige");
        objUI.transform.Find("uiTitle/btnGamer").GetComponent<Image>().sprite = Resources.Load<Sprite>("btnbeige");
        if (difficulty == 0) {
            objUI.transform.Find("uiTitle/btnNormal").GetComponent<Image>().sprite = Resources.Load<Sprite>("btnyellowsquare");
        }
        if (difficulty == 0.5F) {
            objUI.transform.Find("uiTitle/btnHard").GetComponent<Image>().sprite = Resources.Load<Sprite>("btnyellowsquare");
        }
        if (difficulty == 1) {
            objUI.transform.Find("uiTitle/btnGamer").GetComponent<Image>().sprite = Resources.Load<Sprite>("btnyellowsquare");
        }
    }
    
    /// <summary>
    /// Stage buttons up to the slot's unlocked stage are white and later ones grey. btnEnd lights
    /// only after every stage is cleared.
    /// </summary>
    public static void updateStageIcon() {
      Button btnEnd = GameObject.Find("btnEnd").GetComponent<Button>();
      ColorBlock colorBlock = btnEnd.colors;
      if (unlockedStage[saveRecordID] > MAX_LEVEL) {
        colorBlock.normalColor = new Color(1f, 1f, 1f, 1f);
      } else {
        colorBlock.normalColor = new Color(.7F, .7F, .7F, 1);
      }
      btnEnd.colors = colorBlock;
      
      // Expects buttons btnStage1 to btnStage10 to exist in the scene.
      for (int i=1; i <= MAX_LEVEL; i++) {
        Button btn = GameObject.Find("btnStage" + i).GetComponent<Button>();
        ColorBlock colorBlock2 = btn.colors;
        if (i <= unlockedStage[saveRecordID]) {
          colorBlock2.normalColor = new Color(1f, 1f, 1f, 1f);
        } else {
          colorBlock2.normalColor = new Color(.7F, .7F, .7F, 1);
        }
        btn.colors = colorBlock2;
      }

    }

    /// <summary>
    /// Used as 0, 0.5 or 1, mapping to modes 1, 2 and 3 through 1+round(difficulty*2) in
    /// getLocation.
    /// </summary>
    public static float difficulty = 0;

    //Joy stick variables
    public static float[] joyStartX = new float[MAX_JOY];
    /// <summary>
    /// Per-joystick arrays sized MAX_JOY. Play input writes ±50 into index 0 for the on-screen
    /// knob.
    /// </summary>
    public static float[] joyStartY = new float[MAX_JOY];
    public static float[] joyX = new float[MAX_JOY];
    public static float[] joyY = new float[MAX_JOY];
    public static float[] joyAngle = new float[MAX_JOY];
    public static float[] joyDist = new float[MAX_JOY];
    public static int[] joyPress = new int[MAX_JOY];
    public static int[] joyRelease = new int[MAX_JOY];
    public static int[] touchID = new int[MAX_JOY];
    /// <summary>
    /// Replaced by 23% of screen height when ST_GAME sees a width change.
    /// </summary>
    public static float joySize = 110.0f;

    /// <summary>
    /// Set by CheckForControllers. Nearly every controller path and focusSelectedButton check it
    /// first.
    /// </summary>
    public static bool isControllerControl = false;
    /// <summary>
    /// Some maps share or remap tracks. Any map not listed uses "bgm"+mapID.
    /// </summary>
    string getBGM(int mapID) {
      if (mapID == 1) {
        return "bgmcasino";
      }
      if (mapID == 3) {
        return "bgm6";
      }
      if (mapID == 6) {
        return "bgm1";
      }
      if (mapID == 7) {
        return "bgm6";
      }
      if (mapID == 8) {
        return "bgm2";
      }
      if (mapID == 10) {
        return "bgm4";
      }
      return "bgm" + mapID;
  }

    /// <summary>
    /// Expects a name with a three-character prefix, as in the "map"+mapID names sent to Photon:
    /// "map7" parses to 7. A non-numeric tail makes int.Parse throw.
    /// </summary>
    public static string getMapName(string name) {
        int i = int.Parse (name.Substring (3));
        return getMapName(i);
    }

    /// <summary>
    /// Display names for stages 1 to 10. Other IDs give "".
    /// </summary>
    public static string getMapName(int mapID) {
      if (mapID == 1) {
        return "Village";
      }
      if (mapID == 2) {
        return "Space Mine";
      }
      if (mapID == 3) {
        return "Wasted City";
      }
      if (mapID == 4) {
        return "Bio Lab";
      }
      if (mapID == 5) {
        return "The Fleet";
      }
      if (mapID == 6) {
        return "Molten Furnace";
      }
      if (mapID == 7) {
        return "Decayed Jungle";
      }
      if (mapID == 8) {
        return "Scrapyard";
      }
      if (mapID == 9) {
        return "The Den";
      }
      if (mapID == 10) {
        return "Vortex";
      }
      return "";
    }

    /// <summary>
    /// Sprite resource names for pets 0 to 7, in the same order as getPetName.
    /// </summary>
    public static string getPetPngName(int petID) {
        if (petID == 0) {
            return "uipetlaserpup";
        }
        if (petID == 1) {
            return "uipetlaserdog";
        }
        if (petID == 2) {
            return "uipetbomberorange";
        }
        if (petID == 3) {
            return "uipetcrushy";
        }
        if (petID == 4) {
            return "uipetregenerist";
        }
        if (petID == 5) {
            return "uipetspinningkoji";
        }
        if (petID == 6) {
            return "uipetwingman";
        }
        if (petID == 7) {
            return "uipetmonfurious";
        }
        return "";
    }

    public static string getPetName(int petID) {
        if (petID == 0) {
            return "Laser Pup";
        }
        if (petID == 1) {
            return "Laser Dog";
        }
        if (petID == 2) {
            return "Bomber Orange";
        }
        if (petID == 3) {
            return "Crushy";
        }
        if (petID == 4) {
            return "Regenerist";
        }
        if (petID == 5) {
            return "Spinning Koji";
        }
        if (petID == 6) {
            return "Wingman";
        }
        if (petID == 7) {
            return "Monfurious";
        }
        return "";
    }
    
    /// <summary>
    /// Lowercase keys used to build resource and sound names such as "uichar"+key and
    /// "char"+key+"level". Unknown IDs give "", which produces names without a key.
    /// </summary>
    public static string getCharMapName(int charID) {
      if (charID == 0) {
        return "otis";
      }
      if (charID == 1) {
        return "ben";
      }
      if (charID == 2) {
        return "angelica";
      }
      if (charID == 3) {
        return "bigted";
      }
      if (charID == 4) {
        return "yolo";
      }
      if (charID == 5) {
        return "paul";
      }
      return "";
    }
    /// <summary>
    /// Display names for IDs 0 to 5, and "No Name" otherwise. The auto and super tables below use
    /// the same ID order.
    /// </summary>
    public static string getCharName(int charID) {
      if (charID == 0) {
        return "Otis";
      }
      if (charID == 1) {
        return "Ben";
      }
      if (charID == 2) {
        return "Angelica";
      }
      if (charID == 3) {
        return "Big Ted";
      }
      if (charID == 4) {
        return "Yolo Creed";
      }
      if (charID == 5) {
        return "Paul";
      }
      return "No Name";
    }

    static string getAutoName(int charID) {
      if (charID == 0) {
        return "Bomb";
      }
      if (charID == 1) {
        return "Plasma";
      }
      if (charID == 2) {
        return "Surfer Missile";
      }
      if (charID == 3) {
        return "Crawler Laser";
      }
      if (charID == 4) {
        return "Bomb";
      }
      if (charID == 5) {
        return "Rear Burst";
      }
      return "No Name";
    }

    static string getSuperName(int charID) {
      if (charID == 0) {
        return "Missile";
      }
      if (charID == 1) {
        return "Ring";
      }
      if (charID == 2) {
        return "Pulse";
      }
      if (charID == 3) {
        return "Heal";
      }
      if (charID == 4) {
        return "Air Strike";
      }
      if (charID == 5) {
        return "Napalm";
      }
      return "No Name";
    }

    /// <summary>
    /// Long text for the locked-character panel.
    /// </summary>
    public static string getCharDescription(int charID) {
      if (charID == 0) {
        return "Otis blah blah";
      }
      if (charID == 1) {
        return "A fresh grad from the Rebel Space Academy, Ben has built planes out of scrap in the fight against the growing Federation and Alien threat. He engineered one for himself with a few ‘perks’";
      }
      if (charID == 2) {
        return "A freelancer of the first war, Angelica blew her earnings on handbags and skincare. Now back to work to replenish her coffers or risk having to take public transport to get around town.";
      }
      if (charID == 3) {
        return "If someone asked if you believe in UFO’s you’d gaze into the distance and say you believe in Big Ted. The medical bear traverses the galaxy in search of causes worth fighting for.";
      }
      if (charID == 4) {
        return "A spice trader and infamous privateer, Yolo has the experience and silky tongue to smooth his way out of trouble. He shortcuts to maximize profits and lives on the edge. What a charmer.";
      }
      if (charID == 5) {
        return "A veteran taxi driver. His reputation built on flying through warzones and pirate territories. Smart people stay on his good side, the rest end up in a recycling bin.";
      }
      return "No Name";
    }

    public static string getCharShortDescription(int charID) {
      if (charID == 0) {
        return "";
      }
      if (charID == 1) {
        return "";
      }
      if (charID == 2) {
        return "";
      }
      if (charID == 3) {
        return "";
      }
      if (charID == 4) {
        return "";
      }
      if (charID == 5) {
        return "";
      }
      return "No Name";
    }
    
    /// <summary>
    /// Pet summaries in pet ID order.
    /// </summary>
    public static string getPetShortDescription(int petID) {
      if (petID == 0) {
        return "Short Laser";
      }
      if (petID == 1) {
        return "Forward Laser";
      }
      if (petID == 2) {
        return "Drops Bombs";
      }
      if (petID == 3) {
        return "Homing Missiles";
      }
      if (petID == 4) {
        return "Restores Health";
      }
      if (petID == 5) {
        return "360 Orbit bullets";
      }
      if (petID == 6) {
        return "Follows Your Lead";
      }
      if (petID == 7) {
        return "rapid Fire";
      }
      return "";
    }

    /// <summary>
    /// Starts at 1 and adjusts by map. Example: map 7 gives 1.2, map 6 gives 0.8, and map 23 gives
    /// 3.
    /// </summary>
    float getMapVal(int mapID) {
      float multi = 1;
      
      if (mapID == 6) {
          multi -= 0.2f;
      }
      if (mapID == 7) {
          multi += 0.2f;
      }
      if (mapID == 8) {
          multi += 0.2f;
      }
      if (mapID == 10) {
          multi += 0.2f;
      }
      
      if (mapID == 11) {
        multi += 0.2f;
      }

	    if (mapID == 13) {
          multi -= 0.2f;
      }
	    if (mapID == 14) {
			multi -= 0.2f;
      }
      if (mapID == 15) {
			multi -= 0.2f;
      }
      
      if (mapID == 23) {
        multi *= 3;
      }
      
      return multi;
    }
	
	/// <summary>
	/// Sprite names for the auto weapon icon on the unlock panel. The super-weapon table follows.
	/// </summary>
	string getAutoImage(int charID) {
      if (charID == 0) {
        return "fxbomb1";
      } 
      if (charID == 1) {
        return "fxplasma1";
      }
      if (charID == 2) {
        return "fxsurfer";
      }
      if (charID == 3) {
        return "fxcrawler";
      }
      if (charID == 4) {
        return "fxbomb1";
      } 
      if (charID == 5) {
        return "fxrear";
      }
	  return "";
	}

    string getSuperImage(int charID) {
      if (charID == 0) {
        return "fxhoming1";
      } 
      if (charID == 1) {
        return "fxring1";
      }
      if (charID == 2) {
        return "fxdiagonal2";
      }
      if (charID == 3) {
        return "fxheart";
      }
      if (charID == 4) {
        return "airstrike";
      } 
      if (charID == 5) {
        return "fxnapalm1";
      }
	  return "";
	}

    /// <summary>
    /// Unlock price shown on the character panel.
    /// </summary>
    public static int getCharPrice(int charID) {
      if (charID == 0) {
        return 5000;
      }
      if (charID == 1) {
        return 8000;
      }
      if (charID == 2) {
        return 12000;
      }
      if (charID == 3) {
        return 20000;
      }
      if (charID == 4) {
        return 30000;
      }
      if (charID == 5) {
        return 50000;
      }
      return 0;
    }
    
    /// <summary>
    /// Pet 0 and unknown IDs cost 0.
    /// </summary>
    public static int getPetPrice(int petID) {
      if (petID == 1) {
        return 2000;
      }
      if (petID == 2) {
        return 3000;
      }
      if (petID == 3) {
        return 5000;
      }
      if (petID == 4) {
        return 7000;
      }
      if (petID == 5) {
        return 8000;
      }
      if (petID == 6) {
        return 10000;
      }
      if (petID == 7) {
        return 12000;
      }
      return 0;
    }
    
    /// <summary>
    /// Short labels that must stay in step with getPetPrice: 2000 shows as "2k".
    /// </summary>
    public static string getPetPriceShort(int petID) {
      if (petID == 1) {
        return "2k";
      }
      if (petID == 2) {
        return "3k";
      }
      if (petID == 3) {
        return "5k";
      }
      if (petID == 4) {
        return "7k";
      }
      if (petID == 5) {
        return "8k";
      }
      if (petID == 6) {
        return "10k";
      }
      if (petID == 7) {
        return "12k";
      }
      return "";
    }

    /// <summary>
    /// Price for the next upgrade from the current level: 1 costs 1000 and 4 costs 6000. Level 5 or
    /// above returns 0, and updateStat shows MAX then instead.
    /// </summary>
    public static int getUpgradePrice(int charID, int type) {
      int lvl = stat[charID, type];
      if (lvl == 1) {
        return 1000;
      }
      if (lvl == 2) {
        return 2500;
      }
      if (lvl == 3) {
        return 4000;
      }
      if (lvl == 4) {
        return 6000;
      }
      return 0;
    }

    /// <summary>
    /// Stage blurbs for stage select, matched to getMapName by ID.
    /// </summary>
    public static string getMapDescription(int mapID) {
      if (mapID == 1) {
        return "A nearby village has been overrun by a new weapon known as the Crushinator";
      }
      if (mapID == 2) {
        return "Federation miners have been harvesting crystals to power their devastating laser weapons";
      }
      if (mapID == 3) {
        return "Sweep through the smoldering ruins to save what's left of a once great city";
      }
      if (mapID == 4) {
        return "Using mysterious alien tech, a new breed of bioweapon are being engineered";
      }
      if (mapID == 5) {
        return "A large Federation force is approaching";
      }
      if (mapID == 6) {
        return "Journey across the fiery sea of alien world";
      }
      if (mapID == 7) {
        return "An alien jungle where swarms threaten to grow out of control";
      }
      if (mapID == 8) {
        return "The factory where war machines are reclaimed, rebuilt and relaunched";
      }
      if (mapID == 9) {
        return "Home and breeding ground of the aliens";
      }
      if (mapID == 10) {
        return "A huge derelict battlecruiser has been missing for years";
      }
      return "";
	}
}
