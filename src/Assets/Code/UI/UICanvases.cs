/*
 * Turns UI button, touch and drag callbacks into changes of static game state for the title,
 * options, stage, character, pet, shop, pause and continue screens. Most handlers play a click
 * sound, write fields on GameUI and then move its state machine with setState, or open and close
 * popups with setOverlay and removeOverlay. Buying and unlocking takes two steps: a first handler
 * checks coins and opens a popup, storing the choice in popupType or tempPetID, and a matching
 * Finish handler checks the price again, deducts coins and saves the record. Static press flags
 * and frame counters record how long on-screen buttons are held, so other code can poll them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class UICanvases : MonoBehaviour
{
	public GameObject[] skillType;
	GameObject[] skillSlot = new GameObject[6];
	public GameObject[] playerDisplay;
	public GameObject[] btnList;
	public GameObject objCharSelect;
	/// <summary>
	/// Each flag is set true by its press handler and false by its release handler below. They are
	/// static, so callers can read them without a reference to this component.
	/// </summary>
	public static bool isPressA;
	public static bool isPressB;
	public static bool isPressX;
	public static bool isPressY;
	public static bool isPressPlus;
	public static bool isPressOK;
	/// <summary>
	/// Holds the frame count at which Play was pressed, or 0 once it is released. A nonzero value
	/// means the button is held, and the current frame minus this value gives the hold length.
	/// </summary>
	public static int pressPlayFrame;
	public static int pressMultiFrame;
	/// <summary>
	/// Upgrade kind chosen in btnBuy (0 health, 1 weapon, 2 ammo by popup name) and read back by
	/// btnBuyFinish; btnCharBuy also resets it to 0.
	/// </summary>
	int popupType;
	/// <summary>
	/// -1 means the shared unlock popup is buying a character; btnPet stores a pet id here so
	/// btnCharBuyFinish buys that pet instead.
	/// </summary>
	int tempPetID = -1;
	/// <summary>
	/// Assigned in Start, so it is null until this component has started, and the last started
	/// instance wins.
	/// </summary>
	public static UICanvases instance;
	/// <summary>
	/// Set when a continue purchase starts so that repeat purchase taps and cancel taps are
	/// ignored; cleared again when the whoops popup opens.
	/// </summary>
	public bool isBlockBtnContinueBuy; 
	void Start()
	{
		instance = this;
	}
		
    /// <summary>
    /// Throws if called before any UICanvases has run Start, because instance is still null.
    /// </summary>
    public static Transform getTransform()
	{
		return instance.transform;
	}
    
    /// <summary>
    /// Acts only in the disconnect-lobby state. It disconnects, drops the overlay and saves before
    /// returning to the title.
    /// </summary>
    public void btnOKPopup()
	{
		if(GameUI.state == GameUI.ST_DISCONNECTLOBBY)
		{
			PhotonMenu.getInstance().Disconnect();
			Destroy(GameUI.objOverlay);
			GameUI.saveRecord();
			GameUI.setState(GameUI.ST_TITLE);
			
		}
		
	}
	
	/// <summary>
	/// Only the title-state popup leads to the rate action; in other states the Yes button does
	/// nothing.
	/// </summary>
	public void btnYesPopup()
	{
		if(GameUI.state == GameUI.ST_TITLE)
		{
			Destroy(GameUI.objOverlay);
			GameUI.doRate();
		}
	}
	
	public void btnNoPopup()
	{
		Destroy(GameUI.objOverlay);
	}
	
	/// <summary>
	/// Leaves the network session and the multiplayer UI object before going back to the lobby
	/// state.
	/// </summary>
	public void btnBackMulti()
	{
		PhotonMenu.getInstance().Disconnect();
		Destroy(GameUI.objUI);
		Common.PlayForcedSound("click");
		GameUI.setState(GameUI.ST_LOBBY);
	}

	/// <summary>
	/// The Left and Right buttons swap highlight sprites so that only one shows yellow, and they
	/// set the horizontal control direction to -1 or +1.
	/// </summary>
	public void btnLeft()
	{
		Common.PlayForcedSound("click");
		transform.Find("btnLeft").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare",typeof(Sprite)) as Sprite;
		transform.Find("btnRight").GetComponent<Image>().sprite = Resources.Load("btnbeige",typeof(Sprite)) as Sprite;
		GameUI.controlDirX = -1f;
	}

	public void btnRight()
	{
		Common.PlayForcedSound("click");
		transform.Find("btnLeft").GetComponent<Image>().sprite = Resources.Load("btnbeige",typeof(Sprite)) as Sprite;
		transform.Find("btnRight").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare",typeof(Sprite)) as Sprite;
		GameUI.controlDirX = 1f;
	}

	/// <summary>
	/// The three sensitivity buttons highlight one of three images and set sensitivity to 1, 1.5 or
	/// 2.
	/// </summary>
	public void btnSensitivity1()
	{
		Common.PlayForcedSound("click");
		transform.Find("btnSensitivity1").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare",typeof(Sprite)) as Sprite;
		transform.Find("btnSensitivity2").GetComponent<Image>().sprite = Resources.Load("btnbeige",typeof(Sprite)) as Sprite;
		transform.Find("btnSensitivity3").GetComponent<Image>().sprite = Resources.Load("btnbeige",typeof(Sprite)) as Sprite;
        GameUI.sensitivity = 1f;
	}
	public void btnSensitivity2()
	{
		transform.Find("btnSensitivity1").GetComponent<Image>().sprite = Resources.Load("btnbeige",typeof(Sprite)) as Sprite;
		transform.Find("btnSensitivity2").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare",typeof(Sprite)) as Sprite;
		transform.Find("btnSensitivity3").GetComponent<Image>().sprite = Resources.Load("btnbeige",typeof(Sprite)) as Sprite;
		Common.PlayForcedSound("click");
        GameUI.sensitivity = 1.5f;
	}
	public void btnSensitivity3()
	{
		transform.Find("btnSensitivity1").GetComponent<Image>().sprite = Resources.Load("btnbeige",typeof(Sprite)) as Sprite;
		transform.Find("btnSensitivity2").GetComponent<Image>().sprite = Resources.Load("btnbeige",typeof(Sprite)) as Sprite;
		transform.Find("btnSensitivity3").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare",typeof(Sprite)) as Sprite;
		Common.PlayForcedSound("click");
        GameUI.sensitivity = 2f;
	}
    
    /// <summary>
    /// The ending needs the unlocked stage count of the current save slot to reach 11. For example,
    /// with 10 unlocked the locked popup is shown instead.
    /// </summary>
    public void btnEnd()
	{
		Common.PlayForcedSound("click");
        if (GameUI.unlockedStage[GameUI.saveRecordID] < 11)
        {
            Common.PlayForcedSound("noammo");
            GameUI.setOverlay(transform.Find("tsuistageselect/popupEndingLocked").gameObject, "btnOK");
        }
        else
        {
            GameUI.setState(GameUI.ST_END);
        }
	}
	
	/// <summary>
	/// Raises difficulty one step, capped at 1: 0 becomes 0.5, 0.5 becomes 1, and 1 stays 1. In
	/// single player the save slot then follows difficulty*2, giving slots 0, 1 or 2.
	/// </summary>
	public void btnFinish()
	{
		Common.PlayForcedSound("click");
		if(GameUI.difficulty < 1f) GameUI.difficulty += .5f;
		if(!GameUI.isMulti) GameUI.saveRecordID = (int)(GameUI.difficulty*2);
		GameUI.setState(GameUI.ST_STAGESELECT);
	}
    
    public void btnEarn()
    {
        Common.PlayForcedSound("click");
        GameUI.CustomLog("btnEarnContinue");
        GameUI.showContinueAd();
    }
    
    /// <summary>
    /// With a continue left, time resumes, one continue is used, and msgBoxStatus tells the game to
    /// continue. With none left, the whoops popup opens and time is frozen at 0.
    /// </summary>
    public void btnContinue()
    {
        if(GameUI.myContinue > 0)
        {
			Common.PlayForcedSound("click");
            Time.timeScale = 1f;
            GameUI.myContinue--;
			GameUI.msgBoxStatus = "continue";
        GameUI.CustomLog("btnContinue");
        }
        else 
        {
			Common.PlayForcedSound("noammo");
			GameUI.msgBoxStatus = "continueWhoops";
			// The popup is activated before the Find call because GameObject.Find returns only
			// active objects, so btnYes inside it would not be found otherwise.
			transform.Find("popupwhoops").gameObject.SetActive(true);
			GameUI.selectedButton = GameObject.Find("btnYes").GetComponent<Selectable>();
			GameUI.focusSelectedButton();
            Time.timeScale = 0;
			isBlockBtnContinueBuy = false;
        }
    }
	
	/// <summary>
	/// Ignored while a continue purchase is in progress. Otherwise it closes the whoops popup and
	/// moves focus back to the Continue button.
	/// </summary>
	public void btnContinueWhoopsCancel()
	{
		if(isBlockBtnContinueBuy)return;
		Common.PlayForcedSound("click");
		GameUI.msgBoxStatus = "continueWhoopsCancel";
		transform.Find("popupwhoops").gameObject.SetActive(false);
		GameUI.selectedButton = GameObject.Find("btnContinue").GetComponent<Selectable>();
		GameUI.focusSelectedButton();
	}
    
    public void btnDontContinue()
    {
		Common.PlayForcedSound("click");
        Time.timeScale = 1;
		GameUI.msgBoxStatus = "dontContinue";
        GameUI.CustomLog("btnDontContinue");
    }
    
    /// <summary>
    /// The block flag is set before the purchase request and the connecting popup is shown, so a
    /// second tap cannot start a second purchase. The flag is cleared only when btnContinue opens
    /// the whoops popup again.
    /// </summary>
    public void btnPurchaseContinue()
    {
		if(isBlockBtnContinueBuy)return;
		Common.PlayForcedSound("click");   
		isBlockBtnContinueBuy = true;
        transform.Find("popupConnecting").gameObject.SetActive(true);
        Purchaser.GetInstance().BuyProductID("toonshooters2continue",false);
        GameUI.CustomLog("btnPurchaseContinue");
    }
    
    /// <summary>
    /// Closes both the finish and whoops popups and points keyboard or pad selection at the Don't
    /// Continue button.
    /// </summary>
    public void btnPurchaseContinueFail()
    {
        transform.Find("popupFinish").gameObject.SetActive(false);
        transform.Find("popupwhoops").gameObject.SetActive(false);
        GameUI.selectedButton = GameObject.Find("btnDontContinue").GetComponent<Button>();
    }
    
	/// <summary>
	/// Casts to PointerEventData, so this must be wired only to pointer drag events; another event
	/// type makes the cast throw. The per-event pointer delta is copied into dragVel.
	/// </summary>
	public void OnDragZone(UnityEngine.EventSystems.BaseEventData baseData) {
		UnityEngine.EventSystems.PointerEventData pointerData = (UnityEngine.EventSystems.PointerEventData)baseData;
		GameUI.dragVel.x = pointerData.delta.x;
		GameUI.dragVel.y = pointerData.delta.y;
	}
	
	/// <summary>
	/// The Fast, Good and Best buttons map qualityLevel 0, 1 and 2 to project quality levels 6, 7
	/// and 8. The true argument also applies the expensive settings changes.
	/// </summary>
	public void btnFast()
	{
		Common.PlayForcedSound("click");
		transform.Find("btnQuality0").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare",typeof(Sprite)) as Sprite;
		transform.Find("btnQuality1").GetComponent<Image>().sprite = Resources.Load("btnbeige",typeof(Sprite)) as Sprite;
		transform.Find("btnQuality2").GetComponent<Image>().sprite = Resources.Load("btnbeige",typeof(Sprite)) as Sprite;
		Common.PlayForcedSound("btnclick");
		GameUI.qualityLevel = 0;

		QualitySettings.SetQualityLevel(6+GameUI.qualityLevel, true);
	}
	
	public void btnGood()
	{
		Common.PlayForcedSound("click");
		transform.Find("btnQuality0").GetComponent<Image>().sprite = Resources.Load("btnbeige",typeof(Sprite)) as Sprite;
		transform.Find("btnQuality1").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare",typeof(Sprite)) as Sprite;
		transform.Find("btnQuality2").GetComponent<Image>().sprite = Resources.Load("btnbeige",typeof(Sprite)) as Sprite;
		Common.PlayForcedSound("btnclick");
		GameUI.qualityLevel = 1;

		QualitySettings.SetQualityLevel(6+GameUI.qualityLevel, true);
	}
	
	public void btnBest()
	{
		Common.PlayForcedSound("click");
		transform.Find("btnQuality0").GetComponent<Image>().sprite = Resources.Load("btnbeige",typeof(Sprite)) as Sprite;
		transform.Find("btnQuality1").GetComponent<Image>().sprite = Resources.Load("btnbeige",typeof(Sprite)) as Sprite;
		transform.Find("btnQuality2").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare",typeof(Sprite)) as Sprite;
		Common.PlayForcedSound("btnclick");
		GameUI.qualityLevel = 2;

		QualitySettings.SetQualityLevel(6+GameUI.qualityLevel, true);
	}
	
	/// <summary>
	/// The sound and music buttons only flip the GameUI flags and highlights; they are saved when
	/// the player leaves options through btnBackOptions.
	/// </summary>
	public void btnSFXOn()
	{
		Common.PlayForcedSound("click");
		transform.Find("btnSFXon").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare",typeof(Sprite)) as Sprite;
		transform.Find("btnSFXoff").GetComponent<Image>().sprite = Resources.Load("btnbeige",typeof(Sprite)) as Sprite;
		GameUI.hasSound = true;
	}
	
	public void btnSFXOff()
	{
		Common.PlayForcedSound("click");
		transform.Find("btnSFXon").GetComponent<Image>().sprite = Resources.Load("btnbeige",typeof(Sprite)) as Sprite;
		transform.Find("btnSFXoff").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare",typeof(Sprite)) as Sprite;
		GameUI.hasSound = false;
	}
	
	public void btnMusicOn()
	{
		Common.PlayForcedSound("click");
		transform.Find("btnMusicOn").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare",typeof(Sprite)) as Sprite;
		transform.Find("btnMusicOff").GetComponent<Image>().sprite = Resources.Load("btnbeige",typeof(Sprite)) as Sprite;
		GameUI.hasMusic =  true;
	}
	
	public void btnMusicOff()
	{
		Common.PlayForcedSound("click");
		transform.Find("btnMusicOn").GetComponent<Image>().sprite = Resources.Load("btnbeige",typeof(Sprite)) as Sprite;
		transform.Find("btnMusicOff").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare",typeof(Sprite)) as Sprite;
		GameUI.hasMusic = false;
	}
	
	public void btnBackOptions()
	{
		Common.PlayForcedSound("click");
		GameUI.saveRecord();
		GameUI.setState(GameUI.ST_TITLE);
	}
    
    /// <summary>
    /// The pause sound plays even when the game is already paused, but the guard stops a second
    /// pause menu from being created. Time is frozen only in single player, so a networked match
    /// keeps running.
    /// </summary>
    public void btnPause()
    {
		Common.PlayForcedSound("pause1");
        if(GameUI.isPaused)return;
        GameUI.isPaused = true;
		GameUI.objPauseMenu = Instantiate(GameUI.GetInstance().objPause, Vector3.zero, Quaternion.identity);
        if(!GameUI.isMulti)Time.timeScale = 0;
    }
    
    /// <summary>
    /// blockButtonCount is set to 100 when the game resumes. Time is restored only in single
    /// player, matching btnPause.
    /// </summary>
    public void btnResume()
    {
		Common.PlayForcedSound("click");
        GameUI.isPaused = false;
		GameUI.blockButtonCount = 100;
        Destroy(GameUI.objPauseMenu);
        if(!GameUI.isMulti)Time.timeScale = 1;
    }
    
    /// <summary>
    /// timeScale is reset before the scene objects are destroyed so that the next state runs at
    /// normal speed. Multiplayer then disconnects and goes to the lobby, while single player resets
    /// powerLv, saves and returns to stage select.
    /// </summary>
    public void btnQuit()
    {
		Common.PlayForcedSound("click");
		Common.music.Stop();
        if(!GameUI.isMulti)Time.timeScale = 1;
		Destroy(GameUI.objOverlay);
        Destroy(GameUI.objPauseMenu);
		Destroy(MapManager.rootRoom);
		if(GameUI.isMulti)
		{
			Destroy(GameUI.objUI);
			PhotonMenu.getInstance().Disconnect();
			GameUI.setState(GameUI.ST_LOBBY);
		}
		else
		{
			GameUI.powerLv = 0;
			GameUI.saveRecord();
        	GameUI.setState(GameUI.ST_STAGESELECT);
		}
    }
    
    /// <summary>
    /// Only sets the flag; this class never clears it.
    /// </summary>
    public void btnDialogOK()
    {
		Common.PlayForcedSound("click");
        isPressOK = true;
    }
	
	/// <summary>
	/// Play and Multi record the press frame and are cleared to 0 on release, so a nonzero value
	/// means the button is held.
	/// </summary>
	public void pressPlay()
	{
		pressPlayFrame = Common.FrameCount();
	}
	
	public void releasePlay()
	{
		pressPlayFrame = 0;
	}
	
	public void pressMulti()
	{
		pressMultiFrame = Common.FrameCount();
	}
	
	public void releaseMulti()
	{
		pressMultiFrame = 0;
	}
	
	public void pressPLus()
	{
		isPressPlus = true;
	}
	
	public void releasePlus()
	{
		isPressPlus = false;
	}
	
	public void pressA()
	{
		isPressA = true;
	}
	
	public void releaseA()
	{
		isPressA = false;
	}
	
	public void pressB()
	{
		isPressB = true;
	}
	
	public void releaseB()
	{
		isPressB = false;
	}
	
	public void pressX()
	{
		isPressX = true;
	}
	
	public void releaseX()
	{
		isPressX = false;
	}
	
	public void pressY()
	{
		isPressY = true;
	}
	
	public void releaseY()
	{
		isPressY = false;
	}
	
	/// <summary>
	/// Single-player start picks the save slot from difficulty (0, 0.5 or 1 gives slot 0, 1 or 2)
	/// and clears the title background and UI before stage select.
	/// </summary>
	public void btnStart()
	{
		Common.PlayForcedSound("click");
		GameUI.playerCount++;
		Destroy(GameUI.objBG);
		Destroy(GameUI.objUI);
		GameUI.isMulti = false;
		GameUI.saveRecordID = (int)(GameUI.difficulty*2);
		GameUI.opacityWhite = 1;
		GameUI.setState(GameUI.ST_STAGESELECT);
	}

	/// <summary>
	/// Multiplayer always uses save slot 3, apart from the difficulty-based single-player slots 0
	/// to 2.
	/// </summary>
	public void btnMulti()
	{
		Common.PlayForcedSound("click");
		Destroy(GameUI.objBG);
		Destroy(GameUI.objUI);
		GameUI.saveRecordID = 3;
		GameUI.isMulti = true;
		
		print("btnMulti");
		GameUI.setState(GameUI.ST_CHARSELECT);
	}

	public void btnOptions()
	{
		Common.PlayForcedSound("click");
		GameUI.setState(GameUI.ST_OPTIONS);
	}
	
	public void btnLogin()
	{
		Common.PlayForcedSound("click");
		GameUI.setState(GameUI.ST_LOGIN);
	}
	
	/// <summary>
	/// The three difficulty buttons set 0, 0.5 and 1, the values that btnFinish and btnStart turn
	/// into save slots.
	/// </summary>
	public void btnNormal()
	{
		Common.PlayForcedSound("click");
		GameUI.difficulty = 0;
		GameUI.updateDifficulty();
	}
	
	public void btnHard()
	{
		Common.PlayForcedSound("click");
		GameUI.difficulty = .5f;
		GameUI.updateDifficulty();
	}
	
	public void btnGamer()
	{
		Common.PlayForcedSound("click");
		GameUI.difficulty = 1f;
		GameUI.updateDifficulty();
	}

	/// <summary>
	/// Sounds play only after the state has run for more than 10 frames, so calls made right after
	/// entering the screen stay silent. An unlocked pet is put into the current slot and previewed.
	/// A locked pet the player can afford opens the unlock popup, and otherwise the no-money popup
	/// opens.
	/// </summary>
	public void btnPet(int petID)
	{
		if(GameUI.stateFrame>10)Common.PlayForcedSound("click");
		if(GameUI.unlockedPet[petID])
		{
			GameUI.myPetID[GameUI.petSlotID] = petID;
			if(GameUI.stateFrame>10)Common.PlayForcedSound("pickuppet");
			Transform petparent = transform.Find("tscharselect/uipets/petparent"+GameUI.petSlotID);
			Destroy(petparent.Find("petdummy").gameObject);
			// The old preview is replaced by a fresh instance, renamed petdummy so the next call
			// can find and destroy it. Its Weapon component is removed so the preview is only a
			// model.
			GameObject petToon = Instantiate(MapManager.GetInstance().petList[petID], petparent.position, petparent.rotation);
			Destroy(petToon.GetComponent<Weapon>());
			petToon.name = "petdummy";
			petToon.transform.parent = petparent;
			petToon.transform.localScale = Vector3.one;
		}
		else if(GameUI.myCoin >= GameUI.getPetPrice(petID))
		{
			GameObject popup = transform.Find("tsuicharselect/popupUnlock").gameObject;
			popup.transform.Find("txtCost").GetComponent<Text>().text = ""+GameUI.getPetPrice(petID);
			popup.transform.Find("txtUnlockChar").GetComponent<Text>().text = "Unlock "+GameUI.getPetName(petID)+"?";
			popup.transform.Find("txtDesc").GetComponent<Text>().text = GameUI.getPetShortDescription(petID);
			popup.transform.Find("imageChar").GetComponent<Image>().overrideSprite = Resources.Load<Sprite>(GameUI.getPetPngName(petID));
			popup.SetActive(true);
			// Remembered so that btnCharBuyFinish buys this pet rather than a character.
			tempPetID = petID;
			GameUI.setOverlay(popup,"btnYes");
		}
		else
		{
			GameUI.setOverlay(transform.Find("tsuicharselect/popupNoMoney").gameObject, "btnYes");
			Common.PlayForcedSound("noammo");
		}
	}

	public void btnPetSlot(int slotID)
	{
		Common.PlayForcedSound("click");
		GameUI.petSlotID = slotID;
	}
	
	/// <summary>
	/// selectedCharID is always updated so that a locked character can still be previewed and
	/// bought with btnCharBuy. myCharID and mySkinID change only for unlocked characters.
	/// </summary>
	public void btnChar(int charID)
	{
		if(GameUI.stateFrame>10)Common.PlayForcedSound("click");
		GameUI.selectedCharID = charID;
		if(GameUI.unlockedChar[charID])
		{
			GameUI.myCharID = charID;
			GameUI.mySkinID = charID;
		}
		
		Transform charparent = transform.Find("tscharselect/charparent");
		Destroy(charparent.Find("chardummy").gameObject);
		// As with pets, the preview drops its Player component and is named chardummy so the next
		// selection can replace it.
		GameObject charToon = Instantiate(MapManager.GetInstance().charList[charID], charparent.position, charparent.rotation);
		Destroy(charToon.GetComponent<Player>());
		charToon.name = "chardummy";
		charToon.transform.parent = charparent;
	}
	
	
	/// <summary>
	/// Sets the UI camera target to 26 units per map, so map 1 gives 0 and map 3 gives 52.
	/// </summary>
	public void btnStage(int mapID)
	{
		Common.PlayForcedSound("click");
		GameUI.targetUICamPos = (mapID-1)*26;
		GameUI.uiMorphSpeed = .01f;
		GameUI.updateStageIcon();
		GameUI.mapID = mapID;
	}
	
	public void btnPopupFinish()
	{
		Common.PlayForcedSound("click");
		GameUI.removeOverlay();
	}
	
	public void btnBackStageSelect()
	{
		Common.PlayForcedSound("click");
		GameUI.saveRecord();
		if(GameUI.isMulti)
		{
			PhotonMenu.getInstance().Disconnect();
			GameUI.setState(GameUI.ST_LOBBY);
		}
		else GameUI.setState(GameUI.ST_TITLE);
	}
	
	public void btnSelectStage()
	{
		Common.PlayForcedSound("click");
        
		// When the chosen map is past the unlocked count, the locked popup opens and the highest
		// unlocked stage button is clicked from code, which runs btnStage for it. For example,
		// with 4 unlocked and map 6 chosen, btnStage4 is clicked and the state does not change.
		if(GameUI.mapID <= GameUI.unlockedStage[GameUI.saveRecordID])
		{
		}
		else
		{
			Common.PlayForcedSound("noammo");
			GameUI.setOverlay(transform.Find("tsuistageselect/popupStageLocked").gameObject, "btnOK");
			GameObject btnStage = GameObject.Find("btnStage"+GameUI.unlockedStage[GameUI.saveRecordID]);
			btnStage.GetComponent<Button>().onClick.Invoke();
			return;
		}
		
		if(GameUI.isMulti)GameUI.setState(GameUI.ST_READY);
        else GameUI.setState(GameUI.ST_CHARSELECT);
		
	}
	
	/// <summary>
	/// Saves first. Multiplayer goes back to the title, and single player goes back to stage
	/// select.
	/// </summary>
	public void btnBackCharSelect()
	{
		Common.PlayForcedSound("click");
		GameUI.saveRecord();
		if(GameUI.isMulti) GameUI.setState(GameUI.ST_TITLE);
		else GameUI.setState(GameUI.ST_STAGESELECT);
	}
	
	/// <summary>
	/// The guard keeps repeated taps from re-entering the flyout state.
	/// </summary>
	public void btnLaunch()
	{
		if(GameUI.state != GameUI.ST_FLYOUT) 
		{
			GameUI.setState(GameUI.ST_FLYOUT);
		}
	}

	public void btnBuy(int type)
	{
		GameObject popup = null;
		if(type == 0)popup = transform.Find("tsuicharselect/popupUpgradeHealth").gameObject;
		else if(type == 1)popup = transform.Find("tsuicharselect/popupUpgradeWeapon").gameObject;
		else if(type == 2)popup = transform.Find("tsuicharselect/popupUpgradeAmmo").gameObject;
		popupType = type;
		// The price depends on the current character and on popupType, so popupType must be set
		// before this check.
		if(GameUI.myCoin >= GameUI.getUpgradePrice(GameUI.myCharID, popupType))
		{
			Common.PlayForcedSound("click");
			popup.transform.Find("txtUpgradeCost").GetComponent<Text>().text = ""+GameUI.getUpgradePrice(GameUI.myCharID, popupType);
			GameUI.setOverlay(popup, "btnYes");
		}
		else 
		{
			GameUI.setOverlay(transform.Find("tsuicharselect/popupNoMoney").gameObject, "btnYes");
			Common.PlayForcedSound("noammo");
		}
	}

	/// <summary>
	/// The price is checked again on Yes, so the coins shown in the popup are never taken unless
	/// the player still has them. The stat for this character and upgrade kind rises by one, and
	/// updateStat runs on both Yes and No.
	/// </summary>
	public void btnBuyFinish(bool isYes)
	{
		if(isYes)
		{
			Common.PlayForcedSound("upgrade");
			if(GameUI.myCoin >= GameUI.getUpgradePrice(GameUI.myCharID, popupType))
			{
				GameUI.myCoin -= GameUI.getUpgradePrice(GameUI.myCharID, popupType);
				GameUI.stat[GameUI.myCharID, popupType]++;
				GameUI.saveRecord();
			}
		}
		else Common.PlayForcedSound("click");
		GameUI.removeOverlay();
		GameUI.updateStat();
	}
	
	/// <summary>
	/// Yes on the no-money popup opens the shop; the overlay is removed either way.
	/// </summary>
	public void btnNoMoneyFinish(bool isYes)
	{
		Common.PlayForcedSound("click");
		if(isYes)
		{
			GameUI.setState(GameUI.ST_SHOP);
		}
		GameUI.removeOverlay();
	}
    
    /// <summary>
    /// Resets tempPetID to -1 and popupType to 0 so that the shared unlock popup confirms a
    /// character purchase.
    /// </summary>
    public void btnCharBuy()
    {
        Common.PlayForcedSound("click");
        if (GameUI.myCoin >= GameUI.getCharPrice(GameUI.selectedCharID))
        {
            GameObject popup = transform.Find("tsuicharselect/popupUnlock").gameObject;
            popup.transform.Find("txtCost").GetComponent<Text>().text = "" + GameUI.getCharPrice(GameUI.selectedCharID);
            popup.transform.Find("txtUnlockChar").GetComponent<Text>().text = "Unlock " + GameUI.getCharName(GameUI.selectedCharID) + "?";
            		popup.transform.Find("txtDesc").GetComponent<Text>().text = GameUI.getCharShortDescription(GameUI.selectedCharID);
			popup.transform.Find("imageChar").GetComponent<Image>().overrideSprite = Resources.Load<Sprite>("uichar"+GameUI.getCharMapName(GameUI.selectedCharID));
			popupType = 0;
			tempPetID = -1;
			GameUI.setOverlay(popup, "btnYes");
        }
        else
        {
            GameUI.setOverlay(transform.Find("tsuicharselect/popupNoMoney").gameObject, "btnYes");
            Common.PlayForcedSound("noammo");
        }
    }
    
    /// <summary>
    /// tempPetID chooses between a character purchase (-1) and a pet purchase, and each path checks
    /// the price again before spending. For a pet, btnPet is called after unlocking, so it takes
    /// the unlocked branch and equips the pet.
    /// </summary>
    public void btnCharBuyFinish(bool isYes)
    {
        
        if (isYes)
        {
            Common.PlayForcedSound("buy");
			if(tempPetID < 0)
			{
				if (GameUI.myCoin >= GameUI.getCharPrice(GameUI.selectedCharID))
				{
					GameUI.myCoin -= GameUI.getCharPrice(GameUI.selectedCharID);
					GameUI.unlockedChar[GameUI.selectedCharID] = true;
					GameUI.myCharID = GameUI.mySkinID = GameUI.selectedCharID;
                GameUI.CustomLog("buyChar" + GameUI.selectedCharID);
					GameUI.saveRecord();
					GameUI.updateUnlockChar();
				}
			}
			else
			{
				if (GameUI.myCoin >= GameUI.getPetPrice(tempPetID))
				{
					GameUI.myCoin -= GameUI.getPetPrice(tempPetID);
					GameUI.unlockedPet[tempPetID] = true;
					GameUI.saveRecord();
					GameUI.updateUnlockPet();
            GameUI.CustomLog("buyPet" + tempPetID);
                btnPet(tempPetID);
					// Reset so the next unlock popup defaults to a character unless btnPet sets it
					// again.
					tempPetID = -1;
				}
			}
        }
		// The overlay closes whether the purchase went through, failed the coin check or was
		// declined.
		GameUI.removeOverlay();
    }

	public void btnShop()
	{
		Common.PlayForcedSound("click");
		GameUI.setState(GameUI.ST_SHOP);
	}
	
	public void btnHelp()
	{
		Common.PlayForcedSound("click");
		GameUI.setState(GameUI.ST_HELP);
	}
    
    /// <summary>
    /// The product id is built from the pack number, so num 2 asks for "toonshooters2coinpack2".
    /// The connecting overlay has no focus button.
    /// </summary>
    public void btnPurchaseCoin(int num)
    {
		Common.PlayForcedSound("click");
		GameUI.setOverlay(transform.Find("tsuistore/popupConnecting").gameObject, "");
		Purchaser.GetInstance().BuyProductID("toonshooters2coinpack"+num,true);
        GameUI.CustomLog("btnPurchaseCoin_"+num);

	}
    
    public void btnPurchaseContinueInStore()
    {
		Common.PlayForcedSound("click");
		GameUI.setOverlay(transform.Find("tsuistore/popupConnecting").gameObject, "");
		Purchaser.GetInstance().BuyProductID("toonshooters2continue",true);
        GameUI.CustomLog("btnPurchaseContinueInStore");
    }
    public void btnPurchaseUpgradePack()
    {
		Common.PlayForcedSound("click");
		GameUI.setOverlay(transform.Find("tsuistore/popupConnecting").gameObject, "");
		Purchaser.GetInstance().BuyProductID("toonshooters2upgradepack",true);
        GameUI.CustomLog("btnPurchaseUpgradePack");
    }
    
    /// <summary>
    /// The video buttons only ask GameUI to show the ad; any reward is handled there.
    /// </summary>
    public void btnWatchVideoForCoin()
    {
		Common.PlayForcedSound("click");
        GameUI.showRewardAd();
        GameUI.CustomLog("btnWatchVideoForCoin");
    }
    
    public void btnWatchVideoForContinue()
    {
		Common.PlayForcedSound("click");
        GameUI.showEarnContinueAd();
        GameUI.CustomLog("btnWatchVideoForContinue");
    }
    
    /// <summary>
    /// Shows the connecting overlay while the store restores earlier purchases.
    /// </summary>
    public void btnPurchaseRestore()
    {
		Common.PlayForcedSound("click");
		GameUI.setOverlay(transform.Find("tsuistore/popupConnecting").gameObject, "");
		Purchaser.GetInstance().RestorePurchases();
        GameUI.CustomLog("btnPurchaseRestore");
    }
	
	/// <summary>
	/// The shop and help screens both return to character select.
	/// </summary>
	public void btnShopBack()
	{
		Common.PlayForcedSound("click");
		GameUI.setState(GameUI.ST_CHARSELECT);
	}
	
	public void btnHelpBack()
	{
		Common.PlayForcedSound("click");
		GameUI.setState(GameUI.ST_CHARSELECT);
	}
	void FixedUpdate()
	{
	}
}
