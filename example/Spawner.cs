// The host's `spawn PREFAB X Y [HP]`: places a placeholder enemy, boss, pickup or crate in the running stage.
using System;
using UnityEngine;

public static class Spawner {
	public static void Run(string[] w, Action<string> output) {
		output("spawn: not yet");
	}
}
