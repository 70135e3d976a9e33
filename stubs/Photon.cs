// Stand-in for Photon PUN classic 1.51: an in-process lobby (the Photon servers can't be reached here).
using System;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
	public class Hashtable : System.Collections.Hashtable
	{
		public Hashtable() { }
		public Hashtable(System.Collections.IDictionary d) : base(d) { }
	}

	public class PhotonPeer
	{
		public string ServerAddress { get; internal set; }
	}
}

public enum PeerState { PeerCreated, ConnectingToMasterserver, JoinedLobby, Joined, Disconnecting }

public enum CloudRegionCode { eu, us, asia, jp }

public enum ReceiverGroup { Others, All, MasterClient }

public class RaiseEventOptions
{
	public ReceiverGroup Receivers;
}

public class ServerSettings
{
	public CloudRegionCode PreferredRegion = CloudRegionCode.eu;
}

public class PhotonPlayer
{
	public int ID { get; internal set; }
	public readonly bool isLocal;
	internal string playerName;
	internal Room inRoom;

	internal PhotonPlayer(bool isLocal, int id, string name) { this.isLocal = isLocal; ID = id; playerName = name; }

	public string name { get { return isLocal ? PhotonNetwork.playerName : playerName; } }
	public bool isMasterClient { get { return inRoom != null && inRoom.Master() == this; } }
	public override string ToString() { return "#" + ID.ToString("00") + " '" + name + "'"; }
}

public class RoomInfo
{
	public string name { get; protected set; }
	public int maxPlayers { get; set; }
	public bool open { get; set; }
	public bool visible { get; set; }
	public Hashtable customProperties { get; protected set; }
	internal List<PhotonPlayer> players = new List<PhotonPlayer>();
	public int playerCount { get { return players.Count; } }
	public override string ToString() { return "Room: '" + name + "' " + (visible ? "visible" : "hidden") + "," + (open ? "open" : "closed") + " " + playerCount + "/" + maxPlayers + " players."; }
}

public class Room : RoomInfo
{
	internal int nextActor = 1;

	internal Room(string name, bool visible, bool open, int maxPlayers, Hashtable props)
	{
		this.name = name; this.visible = visible; this.open = open; this.maxPlayers = maxPlayers;
		customProperties = props == null ? new Hashtable() : new Hashtable(props);
	}

	internal PhotonPlayer Master()
	{
		PhotonPlayer m = null;
		foreach (PhotonPlayer p in players)
			if (m == null || p.ID < m.ID) m = p;
		return m;
	}

	internal void Add(PhotonPlayer p) { p.ID = nextActor++; p.inRoom = this; players.Add(p); }

	// Removes p; the room closes when empty. Tells the local client, if it stays in this room.
	internal void Remove(PhotonPlayer p)
	{
		PhotonPlayer oldMaster = Master();
		players.Remove(p);
		p.inRoom = null;
		if (players.Count == 0) PhotonNetwork.rooms.Remove(this);
		if (PhotonNetwork.room != this) return;
		PhotonNetwork.Send("OnPhotonPlayerDisconnected", p);
		if (oldMaster == p && Master() != null) PhotonNetwork.Send("OnMasterClientSwitched", Master());
	}

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		foreach (System.Collections.DictionaryEntry e in new Hashtable(propertiesToSet))
		{
			if (e.Value == null) customProperties.Remove(e.Key);
			else customProperties[e.Key] = e.Value;
		}
		if (PhotonNetwork.room == this) PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged");
	}
}

public static class PhotonNetwork
{
	public delegate void EventCallback(byte eventCode, object content, int senderId);
	public static EventCallback OnEventCall;

	internal static List<Room> rooms = new List<Room>();
	static PhotonPlayer local = new PhotonPlayer(true, -1, "");
	static string nick = "";
	static int connectFrame = -1;   // frame of a pending ConnectUsingSettings, -1 if none
	static int disconnectFrame = -1;   // frame of a pending Disconnect, -1 if none
	static PhotonHandler handler;

	public static bool connected { get; private set; }
	public static bool connecting { get { return connectFrame >= 0; } }
	public static bool automaticallySyncScene { get; set; }
	public static ServerSettings PhotonServerSettings { get; private set; } = new ServerSettings();
	public static ExitGames.Client.Photon.PhotonPeer networkingPeer { get; private set; } = new ExitGames.Client.Photon.PhotonPeer();
	public static string ServerAddress { get { return networkingPeer.ServerAddress; } }
	public static PhotonPlayer player { get { return local; } }
	public static Room room { get { return local.inRoom; } }
	public static string playerName { get { return nick; } set { nick = value; } }

	public static PeerState connectionStateDetailed
	{
		get { return connected ? (room != null ? PeerState.Joined : PeerState.JoinedLobby) : connecting ? PeerState.ConnectingToMasterserver : disconnectFrame >= 0 ? PeerState.Disconnecting : PeerState.PeerCreated; }
	}

	public static PhotonPlayer[] playerList
	{
		get
		{
			if (room == null) return new PhotonPlayer[0];
			List<PhotonPlayer> l = new List<PhotonPlayer>(room.players);
			l.Sort((a, b) => a.ID.CompareTo(b.ID));
			return l.ToArray();
		}
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (connected || connecting || disconnectFrame >= 0) return false;
		connectFrame = Host.frame;
		networkingPeer.ServerAddress = "in-process lobby (" + PhotonServerSettings.PreferredRegion + ")";
		if (handler == null) handler = new GameObject("PhotonMono").AddComponent<PhotonHandler>();
		return true;
	}

	// Called once a frame: a disconnection or a connection asked for in an earlier frame is made, as PUN's are.
	internal static void Tick()
	{
		if (disconnectFrame >= 0 && disconnectFrame != Host.frame)
		{
			disconnectFrame = -1;
			PhotonNetwork.Send("OnDisconnectedFromPhoton");
		}
		if (connectFrame < 0 || connectFrame == Host.frame) return;
		connectFrame = -1;
		connected = true;
		PhotonNetwork.Send("OnConnectedToPhoton");
		PhotonNetwork.Send("OnJoinedLobby");
	}

	public static void Disconnect()
	{
		if (!connected && !connecting) return;
		Room r = room;
		if (r != null)
		{
			r.Remove(local);
			local.ID = -1;
		}
		connected = false;
		connectFrame = -1;
		disconnectFrame = Host.frame;
	}

	public static RoomInfo[] GetRoomList()
	{
		if (!connected) return new RoomInfo[0];
		return rooms.FindAll(r => r.visible && r != room).ToArray();
	}

	public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
	{
		if (!connected || room != null) return false;
		if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
		if (rooms.Exists(r => r.name == roomName))
		{
			PhotonNetwork.Send("OnPhotonCreateRoomFailed");
			return true;
		}
		Room nr = new Room(roomName, isVisible, isOpen, maxPlayers, customRoomProperties);
		rooms.Add(nr);
		nr.Add(local);
		PhotonNetwork.Send("OnCreatedRoom");
		PhotonNetwork.Send("OnJoinedRoom");
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (!connected || room != null) return false;
		Room r = rooms.Find(x => x.name == roomName);
		if (r == null || !r.open || (r.maxPlayers > 0 && r.playerCount >= r.maxPlayers))
		{
			PhotonNetwork.Send("OnPhotonJoinRoomFailed");
			return true;
		}
		r.Add(local);
		PhotonNetwork.Send("OnJoinedRoom");
		return true;
	}

	public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
	{
		if (room == null) return false;
		PhotonHost.Sent.Add((eventCode, eventContent));
		ReceiverGroup g = options == null ? ReceiverGroup.Others : options.Receivers;
		if (OnEventCall != null && (g == ReceiverGroup.All || (g == ReceiverGroup.MasterClient && local.isMasterClient)))
			OnEventCall(eventCode, eventContent, local.ID);
		return true;
	}

	// PUN's SendMonoMessage: every MonoBehaviour on an active object gets the callback, enabled or not (as SendMessage does).
	internal static void Send(string method, params object[] args)
	{
		foreach (MonoBehaviour b in World.Snapshot())
			if (!b.destroyed && b._go.activeInHierarchy) World.Call(b, method, args);
	}

	internal static void Reset()
	{
		rooms.Clear();
		local = new PhotonPlayer(true, -1, "");
		nick = "";
		connected = false;
		connectFrame = disconnectFrame = -1;
		automaticallySyncScene = false;
		PhotonServerSettings = new ServerSettings();
		networkingPeer = new ExitGames.Client.Photon.PhotonPeer();
		OnEventCall = null;
	}
}

// PUN's hidden "PhotonMono" object: it runs the network each frame.
internal class PhotonHandler : MonoBehaviour
{
	void Update() { PhotonNetwork.Tick(); }
}

public static class GameObjectExtensions
{
	public static bool GetActive(this GameObject target) { return target.activeInHierarchy; }
}

// The host's (and tests') side of the lobby: the other clients, which exist only through these calls.
public static class PhotonHost
{
	public static List<(byte code, object content)> Sent = new List<(byte code, object content)>();

	public static void Reset()
	{
		PhotonNetwork.Reset();
		Sent.Clear();
	}

	// A room made by another player (named as the room), who is its master client.
	public static Room AddRoom(string roomName, Hashtable props)
	{
		if (PhotonNetwork.rooms.Exists(r => r.name == roomName)) throw new InvalidOperationException("room exists: " + roomName);
		Room r = new Room(roomName, true, true, 0, props);
		PhotonNetwork.rooms.Add(r);
		r.Add(new PhotonPlayer(false, 0, roomName));
		return r;
	}

	// Another player joins my room; null if it is full or closed.
	public static PhotonPlayer JoinAs(string playerName)
	{
		Room r = PhotonNetwork.room;
		if (r == null) throw new InvalidOperationException("the local client is in no room");
		if (!r.open || (r.maxPlayers > 0 && r.playerCount >= r.maxPlayers)) return null;
		PhotonPlayer p = new PhotonPlayer(false, 0, playerName);
		r.Add(p);
		PhotonNetwork.Send("OnPhotonPlayerConnected", p);
		return p;
	}

	// That player (in my room, else in any room) leaves; the master client passes on.
	public static void Leave(string playerName)
	{
		PhotonPlayer p = Find(playerName);
		if (p != null) p.inRoom.Remove(p);
	}

	// That player, in my room, raises an event: the local client gets it at once.
	public static void RaiseAs(string playerName, byte code, object content)
	{
		PhotonPlayer p = Find(playerName);
		if (p == null || p.inRoom != PhotonNetwork.room) throw new InvalidOperationException("no player " + playerName + " in my room");
		if (PhotonNetwork.OnEventCall != null) PhotonNetwork.OnEventCall(code, content, p.ID);
	}

	// The connection is lost: out of the room, disconnected, OnDisconnectedFromPhoton on the next frame.
	public static void DropConnection()
	{
		PhotonNetwork.Disconnect();
	}

	static PhotonPlayer Find(string playerName)
	{
		if (PhotonNetwork.room != null)
			foreach (PhotonPlayer p in PhotonNetwork.room.players)
				if (!p.isLocal && p.name == playerName) return p;
		foreach (Room r in PhotonNetwork.rooms)
			foreach (PhotonPlayer p in r.players)
				if (!p.isLocal && p.name == playerName) return p;
		return null;
	}
}
