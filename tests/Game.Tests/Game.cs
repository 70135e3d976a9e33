// Starts the game through the example's own scene, with a saved record of its own, and drives it by the example's commands.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game {
	public static List<string> output = new List<string>();

	// a new saved record: an empty PlayerPrefs file of this test's own
	public static void NewRecord() {
		string file = Path.Combine(Path.GetTempPath(), "toonshooters2-tests-" + Environment.ProcessId, "playerprefs.txt");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.Delete(file);
		Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", file);
		Host.Reset();
	}

	// starts the game as the example does, then runs the commands
	public static void Start(params string[] commands) {
		Scene.Build();
		Run(commands);
	}

	public static List<string> Run(params string[] commands) {
		output.Clear();
		foreach (string c in commands) Commands.Run(c, output.Add);
		return output;
	}
}
