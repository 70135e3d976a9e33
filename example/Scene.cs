// The scene's objects that the scripts sit on, as the Unity scene would hold them: the scene file is not written,
// so this builds its objects and blank placeholder prefabs, named as the code looks them up.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scene {
	static Dictionary<FieldInfo, object> initialStatics;
	public static HashSet<string> bound = new HashSet<string>();	// the handlers that some screen's button is bound to

	// the buttons of each screen prefab: "path=handler[:arg]", bound as the prefab binds them; a bare "path" is a plain object (txt* with a Text)
	static string[] titleButtons = { "btnstart=btnStart", "btnMulti=btnMulti", "btnOptions=btnOptions", "btnGetCoins=btnShop",
		"uiTitle/btnNormal=btnNormal", "uiTitle/btnHard=btnHard", "uiTitle/btnGamer=btnGamer", "upgradeIcon", "imageRemote" };
	static string[] optionButtons = { "btnQuality0=btnFast", "btnQuality1=btnGood", "btnQuality2=btnBest", "btnSensitivity1=btnSensitivity1",
		"btnSensitivity2=btnSensitivity2", "btnSensitivity3=btnSensitivity3", "btnLeft=btnLeft", "btnRight=btnRight", "btnSFXon=btnSFXOn",
		"btnSFXoff=btnSFXOff", "btnMusicOn=btnMusicOn", "btnMusicOff=btnMusicOff", "btnBack=btnBackOptions" };
	static string[] stageButtons = { "btnBack=btnBackStageSelect", "btnLaunch=btnSelectStage", "btnEnd=btnEnd",
		"tsuistageselect/popupStageLocked/btnOK=btnPopupFinish", "tsuistageselect/popupEndingLocked/btnOK=btnPopupFinish",
		"txtStageName", "txtStageDesc", "camerastageselect" };
	static string[] charButtons = { "btnBack=btnBackCharSelect", "btnLaunch=btnLaunch", "btnShop=btnShop", "btnHelp=btnHelp",
		"btnBuyHealth=btnBuy:0", "btnBuyWeapon=btnBuy:1", "btnBuyAmmo=btnBuy:2", "btnCharBuy=btnCharBuy",
		"tsuicharselect/petlayer/petslot0=btnPetSlot:0", "tsuicharselect/petlayer/petslot1=btnPetSlot:1",
		"tsuicharselect/popupUnlock/btnYes=btnCharBuyFinish:true", "tsuicharselect/popupUnlock/btnNo=btnCharBuyFinish:false",
		"tsuicharselect/popupNoMoney/btnYes=btnNoMoneyFinish:true", "tsuicharselect/popupNoMoney/btnNo=btnNoMoneyFinish:false",
		"tsuicharselect/popupUpgradeHealth/btnYes=btnBuyFinish:true", "tsuicharselect/popupUpgradeWeapon/btnYes=btnBuyFinish:true",
		"tsuicharselect/popupUpgradeAmmo/btnYes=btnBuyFinish:true", "txtCoins" };
	static string[] shopButtons = { "btnBack=btnShopBack", "tsuistore/btn1dollar=btnPurchaseCoin:1", "tsuistore/popupConnecting/btnOK=btnPopupFinish",
		"txtCoins", "txtHearts" };
	static string[] helpButtons = { "tsuihelp/btnBack=btnHelpBack", "scroll" };
	static string[] gameButtons = { "btnPause=btnPause" };
	static string[] pauseButtons = { "btnResume=btnResume", "btnQuit=btnQuit" };
	static string[] continueButtons = { "btnContinue=btnContinue", "btnEarn=btnEarn", "btnDontContinue=btnDontContinue",
		"popupwhoops/btnYes=btnPurchaseContinue", "popupwhoops/btnNo=btnContinueWhoopsCancel", "popupConnecting/btnOK=btnPurchaseContinueFail",
		"popupFinish/btnOK=btnPurchaseContinueFail" };
	static string[] popupButtons = { "btnOK=btnOKPopup" };
	static string[] dialogButtons = { "btnOK=btnDialogOK" };
	static string[] endButtons = { "btnFinish=btnFinish" };
	static string[] multiButtons = { "btnBack=btnBackMulti" };
	static string[] lobbyButtons = { };

	public static void Build() {
		resetStatics();
		Host.Reset();
		PhotonHost.Reset();
		UnityEngine.Purchasing.AppStore.Reset();
		Host.SetResource("Boulder Regular", new Font());
		for (int i = 1; i <= 10; i++) {
			Host.SetResource("map" + i, makeStage(i));
		}
		make("imgWhite", null).AddComponent<Image>();
		GameObject camera = make("MyCamera", null);
		camera.AddComponent<MyCamera>().wallPaper = new GameObject[0];
		make("Camera", camera).AddComponent<Camera>().fieldOfView = 30;
		make("Common", null).AddComponent<Common>();
		make("Purchaser", null).AddComponent<Purchaser>();
		GameObject photonMenu = make("PhotonMenu", null);
		photonMenu.AddComponent<PhotonMenu>();
		Prefabs.fill(make("MapManager", null).AddComponent<MapManager>());

		GameObject objUI = make("GameUI", null);
		GameUI ui = objUI.AddComponent<GameUI>();
		ui.objPhotonMenu = photonMenu;
		ui.objTitle = screen("objTitle", titleButtons);
		ui.objOptions = screen("objOptions", optionButtons);
		ui.objStageSelect = screen("objStageSelect", stageButtons);
		ui.objCharSelect = screen("objCharSelect", charButtons);
		ui.objShop = screen("objShop", shopButtons);
		ui.objHelp = screen("objHelp", helpButtons);
		ui.objGameUI = screen("objGameUI", gameButtons);
		ui.objPause = screen("objPause", pauseButtons);
		ui.objContinue = screen("objContinue", continueButtons);
		ui.objPopup = screen("objPopup", popupButtons);
		ui.objDialog = screen("objDialog", dialogButtons);
		ui.objMulti = screen("objMulti", multiButtons);
		ui.objLobbyBG = screen("objLobbyBG", lobbyButtons);
		ui.objEnd = ending();
		ui.animList = new AnimationClip[0];
	}

	static GameObject make(string name, GameObject parent) {
		GameObject obj = new GameObject(name);
		if (parent) {
			obj.transform.parent = parent.transform;
			obj.transform.localPosition = Vector3.zero;
		}
		return obj;
	}

	// the object at path under root, made with its parents where missing
	static GameObject path(GameObject root, string path) {
		GameObject obj = root;
		foreach (string part in path.Split('/')) {
			Transform t = null;
			for (int i = 0; i < obj.transform.childCount; i++) {
				if (obj.transform.GetChild(i).name == part) t = obj.transform.GetChild(i);
			}
			obj = t ? t.gameObject : make(part, obj);
			if (part.StartsWith("popup") && !t) obj.SetActive(false);
		}
		return obj;
	}

	// a blank screen prefab carrying a UICanvases at its root, with its buttons bound to their handlers
	static GameObject screen(string name, string[] buttons) {
		GameObject root = make(name, null);
		root.AddComponent<UICanvases>();
		foreach (string b in buttons) {
			string[] parts = b.Split('=');
			if (parts.Length == 1) {
				GameObject obj = path(root, b);
				if (obj.name.StartsWith("txt")) obj.AddComponent<Text>();
				continue;
			}
			string[] call = parts[1].Split(':');
			bind(path(root, parts[0]), call[0], call.Length > 1 ? call[1] : null);
		}
		if (name == "objStageSelect") {
			for (int i = 1; i <= 10; i++) bind(path(root, "btnStage" + i), "btnStage", "" + i);
		}
		if (name == "objCharSelect") {
			for (int i = 0; GameUI.getCharName(i) != "No Name"; i++) bind(path(root, "tsuicharselect/uichar" + i), "btnChar", "" + i);
			for (int i = 0; GameUI.getPetName(i) != ""; i++) bind(path(root, "tsuicharselect/petlayer/uistatboxpet" + i), "btnPet", "" + i);
		}
		return Host.MakePrefab(root);
	}

	static void bind(GameObject obj, string method, string arg) {
		obj.AddComponent<Image>();
		obj.AddComponent<Button>();
		Bind b = obj.AddComponent<Bind>();
		b.method = method;
		b.arg = arg;
		bound.Add(method);
	}

	// the ending: its camera with the ships it moves, the dialogue lines and the finish button
	static GameObject ending() {
		GameObject root = make("objEnd", null);
		root.AddComponent<UICanvases>();
		bind(make("btnFinish", root), "btnFinish", null);
		make("imgBlack", root).AddComponent<Image>();
		for (int i = 1; i <= 3; i++) make("txtDialog" + i, root).AddComponent<Text>();
		EndingCamera camera = make("endingcamera", root).AddComponent<EndingCamera>();
		camera.objShip = make("ship", root);
		camera.objPlayers = new GameObject[5];
		for (int i = 0; i < 5; i++) {
			GameObject ship = make("endingchar" + i, root);
			ship.transform.position = new Vector3(-10 + i * 5, 0, 0);
			ship.AddComponent<EndingChar>();
			camera.objPlayers[i] = ship;
		}
		return Host.MakePrefab(root);
	}

	// a stage: a row of camera bounds, a checkpoint under every fourth one
	static GameObject makeStage(int mapID) {
		GameObject root = make("map" + mapID, null);
		for (int i = 1; i <= 12; i++) {
			GameObject bound = make("camerabound" + (i < 10 ? "0" : "") + i, root);
			bound.transform.localPosition = new Vector3((i - 1) * 60, 0, 0);
			bound.AddComponent<CameraBound>();
			make("boundmesh", bound).AddComponent<MeshRenderer>();
			if (i % 4 == 0) {
				GameObject checkPoint = make("checkpoint", bound);
				checkPoint.AddComponent<CheckPoint>();
				make("checkpointSaved", checkPoint).SetActive(false);
				make("checkpointNotSaved", checkPoint);
			}
		}
		return Host.MakePrefab(root);
	}

	// the game keeps its state in static fields: each new scene starts them from their first values, as a new run of the game does
	static void resetStatics() {
		if (initialStatics == null) {
			initialStatics = new Dictionary<FieldInfo, object>();
			foreach (Type type in typeof(GameUI).Assembly.GetTypes()) {
				if (type.IsGenericTypeDefinition) continue;
				foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!f.IsLiteral && !f.IsInitOnly) initialStatics[f] = copy(f.GetValue(null));
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> e in initialStatics) e.Key.SetValue(null, copy(e.Value));
	}

	static object copy(object value) {
		if (value is Array) return ((Array)value).Clone();
		if (value is ArrayList) return ((ArrayList)value).Clone();
		if (value is Hashtable) return ((Hashtable)value).Clone();
		if (value is IList && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), value);
		return value;
	}
}

// binds a prefab's button to its screen's UICanvases handler, as the prefab's onClick entry does
public class Bind : MonoBehaviour {
	public string method;
	public string arg;

	void Awake() {
		GetComponent<Button>().onClick.AddListener(click);
	}

	void click() {
		Commands.call(GetComponentInParent<UICanvases>(), method, arg);
	}
}
