// The host's commands, one a line: they drive the engine stand-in as a player's keys, pads, clicks and typing would, and print what the game shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Commands {
	public static bool Run(string line, Action<string> output) {
		try {
			return run(line, output);
		} catch (Exception e) {
			output("bad command: " + line.Trim() + " (" + e.Message + ")");
			return true;
		}
	}

	static bool run(string line, Action<string> output) {
		string[] w = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		switch (w[0]) {
		case "quit":
			return false;
		case "frames":
			Host.Frames(w.Length > 1 ? int.Parse(w[1]) : 1);
			break;
		case "key":
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
			if (w.Length > 2 && w[2] == "up") Host.KeyUp(key); else Host.KeyDown(key);
			break;
		case "button":
			if (w.Length > 2 && w[2] == "up") Host.ActionUp(w[1]); else Host.ActionDown(w[1]);
			break;
		case "pad":
			if (w.Length > 1 && w[1] == "disconnect") Host.PadDisconnect(); else Host.PadConnect();
			break;
		case "click":
			Host.Click(number(w[1]), number(w[2]));
			break;
		case "type":
			Host.Type(line.Trim().Substring(4).Trim());
			break;
		case "ui":
			ui(w[1], w.Length > 2 ? w[2] : null, output);
			break;
		case "text":
			output(w[1] + ": " + text(w[1]));
			break;
		case "status":
			status(output);
			break;
		case "spawn":
			Spawner.Run(w, output);
			break;
		case "peer":
			Peers.Run(w, output);
			break;
		default:
			output("unknown command: " + w[0]);
			break;
		}
		return true;
	}

	static float number(string s) {
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	// the newest screen on show: its UICanvases gets the handler call, as its button would
	static UICanvases current() {
		UICanvases found = null;
		foreach (GameObject root in Host.Roots()) {
			if (!root.activeInHierarchy) continue;
			foreach (UICanvases c in root.GetComponentsInChildren<UICanvases>()) found = c;
		}
		return found;
	}

	// a handler that a screen's button is bound to is reached only by a click on such a button on show, as a player's would
	static void ui(string method, string arg, Action<string> output) {
		if (Scene.bound.Contains(method)) {
			foreach (GameObject g in Host.All()) {
				Bind b = g.GetComponent<Bind>();
				Button button = g.GetComponent<Button>();
				if (b && b.method == method && b.arg == arg && button.isActiveAndEnabled && button.interactable) {
					button.onClick.Invoke();
					return;
				}
			}
			output("no button for " + method + (arg == null ? "" : " " + arg) + " on show");
			return;
		}
		UICanvases target = current();
		if (target == null) output("no screen");
		else call(target, method, arg);
	}

	public static void call(UICanvases target, string method, string arg) {
		MethodInfo m = typeof(UICanvases).GetMethod(method);
		if (m == null) {
			Debug.Log("no handler " + method);
			return;
		}
		ParameterInfo[] p = m.GetParameters();
		object[] args = new object[p.Length];
		for (int i = 0; i < p.Length; i++) {
			args[i] = arg == null ? null : Convert.ChangeType(arg, p[i].ParameterType, CultureInfo.InvariantCulture);
		}
		m.Invoke(target, args);
	}

	static string text(string name) {
		foreach (GameObject root in Host.Roots()) {
			foreach (Transform t in root.GetComponentsInChildren<Transform>()) {
				if (t.name != name) continue;
				Text txt = t.GetComponent<Text>();
				if (txt) return txt.text;
				TextMesh mesh = t.GetComponent<TextMesh>();
				if (mesh) return mesh.text;
			}
		}
		return "";
	}

	static string stateName(int state) {
		foreach (FieldInfo f in typeof(GameUI).GetFields(BindingFlags.Static | BindingFlags.Public)) {
			if (f.Name.StartsWith("ST_") && f.FieldType == typeof(int) && (int)f.GetValue(null) == state) return f.Name;
		}
		return "" + state;
	}

	static string v(Vector3 p) {
		return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0})", p.x, p.y);
	}

	// the overlay on show, with the popups on show inside it
	static string overlay(GameObject obj) {
		if (!obj || !obj.activeInHierarchy) return "none";
		string s = obj.name;
		foreach (Transform t in obj.GetComponentsInChildren<Transform>()) {
			if (t != obj.transform && t.name.StartsWith("popup")) s += " " + t.name;
		}
		return s;
	}

	static void status(Action<string> output) {
		output(string.Format(CultureInfo.InvariantCulture, "state {0} frame {1} stage {2} difficulty {3} coins {4} continues {5} power {6} ammo {7} checkpoint {8} xp {9:0} level {10}{11}",
			stateName(GameUI.state), GameUI.stateFrame, GameUI.mapID, GameUI.difficulty, GameUI.myCoin, GameUI.myContinue,
			GameUI.powerLv, GameUI.myAmmo, GameUI.checkPointID, GameUI.charXP[GameUI.myCharID], GameUI.charLevel[GameUI.myCharID],
			GameUI.isPaused ? " paused" : ""));
		output("overlay " + overlay(GameUI.objOverlay) + " selected " + (GameUI.selectedButton ? GameUI.selectedButton.name : "none"));
		output("camera " + v(MapManager.targetCamPos) + " bound " + (GameUI.camBound ? GameUI.camBound.name : "none"));
		int objects = 0;
		foreach (DictionaryEntry e in MapManager.objectMap) {
			GameObj obj = e.Value as GameObj;
			if (!obj) continue;
			objects++;
			string kind = obj is Player ? "player" : obj is Enemy ? (obj.isBoss ? "boss" : "enemy") : null;
			if (kind != null) output(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} hp {3:0}/{4:0} at {5}", kind, e.Key, obj.name, obj.hp, obj.maxHP, v(obj.transform.position)));
		}
		int shots = 0, enemyShots = 0, pets = 0;
		foreach (GameObject g in Host.All()) {
			Weapon w = g.GetComponent<Weapon>();
			if (!w || !g.activeInHierarchy) continue;
			if (g.name.StartsWith("pet")) pets++;
			else if (w.teamID == 2) enemyShots++;
			else shots++;
		}
		output("objects " + objects + " shots " + shots + " enemy shots " + enemyShots + " pets " + pets);
		Peers.Status(output);
	}
}
