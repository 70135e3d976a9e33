// The start of the game: builds the scene the scripts sit on, then runs the player loop by the commands read from standard input.
using System;

static class Program {
	static void Main() {
		Scene.Build();
		string line;
		while ((line = Console.ReadLine()) != null) {
			if (!Commands.Run(line, Console.WriteLine)) break;
		}
	}
}
