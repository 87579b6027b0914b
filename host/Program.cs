// The host that plays the Unity player's part for the game's scripts: it builds the loader scene, runs the frame loop
// (the scene "alvoro" is built when the Loader asks for it) and reads typed commands from standard input (Commands.cs).
// Start: dotnet run --project host -- [--prefs FILE] [--fresh] [--seed N] [--sample]
// --prefs: the PlayerPrefs file (default $ALVORO_PREFS, else playerprefs.json in the current directory); --fresh:
// deletes it first (a new player); --seed: seeds UnityEngine.Random; --sample: builds the SDK sample's scene
// (SampleScene.cs) instead of the game's loader scene. Debug logs go to standard error.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		private static int exceptionsShown;

		public static int Main(string[] args)
		{
			string prefs = PlayerPrefs.FilePath;
			bool fresh = false;
			bool sample = false;
			int seed = Environment.TickCount;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--prefs": prefs = args[++i]; break;
					case "--fresh": fresh = true; break;
					case "--seed": seed = int.Parse(args[++i]); break;
					case "--sample": sample = true; break;
					default: Console.Error.WriteLine("usage: Host [--prefs FILE] [--fresh] [--seed N] [--sample]"); return 2;
				}
			}
			prefs = Path.GetFullPath(prefs);
			if (fresh && File.Exists(prefs))
			{
				File.Delete(prefs);
			}
			PlayerPrefs.FilePath = prefs;
			UnityEngine.Random.InitState(seed);

			Player.SceneBuilders["alvoro"] = AlvoroScene.BuildAlvoro;
			Player.Build(sample ? SampleScene.Build : AlvoroScene.BuildLoader);
			Commands.Run(Commands.SettleSeconds);
			Report();

			string line;
			while (!Player.QuitRequested && (line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0)
				{
					continue;
				}
				if (line == "quit")
				{
					break;
				}
				try
				{
					Commands.Run(line);
				}
				catch (Exception e)
				{
					Console.WriteLine("error: " + e.Message);
				}
				Report();
			}
			if (Player.QuitRequested)
			{
				Console.WriteLine("the game quit (Application.Quit)");
			}
			PlayerPrefs.Save();
			return 0;
		}

		// Exceptions thrown by the game's scripts (logged and skipped, as in Unity) are shown to the player too.
		private static void Report()
		{
			for (; exceptionsShown < Player.Exceptions.Count; exceptionsShown++)
			{
				Exception e = Player.Exceptions[exceptionsShown];
				Console.WriteLine("exception: " + e.GetType().Name + ": " + e.Message);
			}
		}
	}
}
