// The host's Photon calls: `peer room NAME [MAP]`, `peer join NAME`, `peer send NAME KIND ARGS...`, `peer leave NAME`, `peer drop`: the other players of a co-op game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class Peers {
	// the args of each of Common's messages, as its receiver reads them: s string, i int, f float
	static Dictionary<string, string> args = new Dictionary<string, string> {
		{ "action", "siffffff" }, { "pos", "sffffff" }, { "hp", "sf" }, { "super", "s" }, { "charge", "i" }, { "weapon", "si" },
		{ "spawnplayer", "ssii" }, { "remove", "s" }, { "respawn", "s" }, { "checkpoint", "i" }, { "stageclear", "" }, { "gameover", "" },
		{ "score", "ii" }, { "gamestatus", "ifiii" } };

	public static void Run(string[] w, Action<string> output) {
		string what = w.Length > 1 ? w[1] : "";
		string name = w.Length > 2 ? w[2] : null;
		try {
			if (what == "room" && name != null) {
				Hashtable props = new Hashtable();
				props["map"] = "map" + (w.Length > 3 ? w[3] : "1");
				props["rating"] = 1;
				props["maxPlayer"] = 2;
				props["gameMode"] = 0;
				PhotonHost.AddRoom(name, props);
				output("room '" + name + "' made by " + name + ", " + props["map"]);
			} else if (what == "join" && name != null) {
				PhotonPlayer p = PhotonHost.JoinAs(name);
				output(p == null ? name + " can't join: my room is full or closed" : name + " joined my room as #" + p.ID + ", ship p" + p.ID);
			} else if (what == "send" && name != null && w.Length > 3) {
				string kind = w[3].ToLowerInvariant();
				if (!args.ContainsKey(kind)) {
					output("kinds: " + string.Join(", ", args.Keys));
					return;
				}
				object[] content = parse(args[kind], w.Skip(4).ToArray());
				PhotonHost.RaiseAs(name, code(kind), content);
				output(name + " sent " + kind + " " + show(content));
			} else if (what == "leave" && name != null) {
				PhotonHost.Leave(name);
				output(name + " left");
			} else if (what == "drop") {
				PhotonHost.DropConnection();
				output("connection lost");
			} else {
				output("peer room NAME [MAP] | join NAME | send NAME KIND ARGS... | leave NAME | drop");
			}
		} catch (InvalidOperationException e) {
			output("peer: " + e.Message);
		} catch (FormatException e) {
			output("peer: " + e.Message);
		}
	}

	// missing trailing args are 0 (or "")
	static object[] parse(string types, string[] a) {
		object[] c = new object[types.Length];
		for (int i = 0; i < types.Length; i++) {
			string s = i < a.Length ? a[i] : null;
			if (types[i] == 's') c[i] = s ?? "";
			else if (types[i] == 'i') c[i] = s == null ? 0 : int.Parse(s, CultureInfo.InvariantCulture);
			else c[i] = s == null ? 0f : float.Parse(s, CultureInfo.InvariantCulture);
		}
		return c;
	}

	static byte code(string kind) {
		return (byte)typeof(Common).GetField("E_" + kind.ToUpperInvariant()).GetValue(null);
	}

	static string kindName(byte code) {
		foreach (FieldInfo f in typeof(Common).GetFields(BindingFlags.Public | BindingFlags.Static))
			if (f.Name.StartsWith("E_") && (byte)f.GetValue(null) == code) return f.Name.Substring(2).ToLowerInvariant();
		return "" + code;
	}

	static string show(object content) {
		object[] c = content as object[];
		if (c == null) return "" + content;
		return string.Join(" ", c.Select(o => o is float ? ((float)o).ToString("0.##", CultureInfo.InvariantCulture) : "" + o));
	}

	public static void Status(Action<string> output) {
		if (!GameUI.isMulti && !PhotonNetwork.connected) return;
		Room r = PhotonNetwork.room;
		string net = PhotonNetwork.connected ? "connected to " + PhotonNetwork.ServerAddress : PhotonNetwork.connecting ? "connecting" : "offline";
		output("photon " + net + " as '" + PhotonNetwork.playerName + "'" + (r == null ? "" : ", in room '" + r.name + "' " + r.customProperties["map"]));
		if (r == null && GameUI.state == GameUI.ST_LOBBY) {
			foreach (string d in GUI.drawn) if (!d.StartsWith("Label \"\"")) output("lobby " + d);
		}
		PhotonMenu menu = PhotonMenu.getInstance();
		foreach (PhotonPlayer p in PhotonNetwork.playerList) {
			int seat = menu ? menu.playerList.IndexOf(p) : -1;
			output("photon player #" + p.ID + " '" + p.name + "'" + (p.isLocal ? " (me)" : "") + (p.isMasterClient ? " master" : "") + " seat " + seat + " ship p" + p.ID);
		}
		foreach (System.Collections.DictionaryEntry e in MapManager.objectMap) {
			GameObj g = e.Value as GameObj;
			if (g && ((string)e.Key).StartsWith("respawn")) output("revive pickup " + e.Key + " for " + g.targetID + string.Format(CultureInfo.InvariantCulture, " at ({0:0.0}, {1:0.0})", g.transform.position.x, g.transform.position.y));
		}
		List<(byte code, object content)> sent = PhotonHost.Sent;
		if (sent.Count == 0) return;
		output("sent " + sent.Count + ": " + string.Join(", ", sent.GroupBy(s => kindName(s.code)).Select(g => g.Key + " " + g.Count())));
		var last = new List<string>();   // the last few, positions (sent every frame) left out
		for (int i = sent.Count - 1; i >= 0 && last.Count < 4; i--) {
			if (kindName(sent[i].code) != "pos") last.Insert(0, "sent " + kindName(sent[i].code) + " " + show(sent[i].content));
		}
		foreach (string s in last) output(s);
	}
}
