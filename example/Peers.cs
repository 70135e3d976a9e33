// The host's Photon calls: `peer room NAME [MAP]`, `peer join NAME`, `peer send ...`, `peer leave NAME`: the other players of a co-op game.
using System;
using UnityEngine;

public static class Peers {
	public static void Run(string[] w, Action<string> output) {
		output("peer: not yet");
	}

	public static void Status(Action<string> output) {
	}
}
