// Runs the built host (the program that plays the Unity player's part) as a child process with its own prefs file
// and a fixed seed, types the commands into it and returns what it printed. One process per run: the engine stand-in
// and the game's singletons are static.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Tests
{
	public sealed class HostRun : IDisposable
	{
		public readonly string Prefs = Path.Combine(Path.GetTempPath(), "alvoro-prefs-" + Guid.NewGuid().ToString("N") + ".txt");

		public int Seed = 1;

		// Starts the SDK sample (--sample) instead of the game.
		public bool Sample;

		private static readonly string HostDll = typeof(HostRun).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "HostDll").Value;

		// Starts the host on this player's prefs, types the commands (then quit) and returns standard output.
		public string Run(params string[] commands)
		{
			ProcessStartInfo info = new ProcessStartInfo("dotnet")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
				WorkingDirectory = Path.GetDirectoryName(HostDll),
			};
			foreach (string arg in new[] { HostDll, "--prefs", Prefs, "--seed", Seed.ToString() }.Concat(Sample ? new[] { "--sample" } : new string[0]))
			{
				info.ArgumentList.Add(arg);
			}
			using (Process process = Process.Start(info))
			{
				process.ErrorDataReceived += (s, e) => { };
				process.BeginErrorReadLine();
				foreach (string command in commands.Append("quit"))
				{
					process.StandardInput.WriteLine(command);
				}
				process.StandardInput.Close();
				string output = process.StandardOutput.ReadToEnd();
				if (!process.WaitForExit(60000))
				{
					process.Kill();
				}
				return output;
			}
		}

		// Saves a value on this player's prefs before a run, as the game would have saved it.
		public void SetPref(string key, int value)
		{
			UnityEngine.PlayerPrefs.FilePath = Prefs;
			UnityEngine.PlayerPrefs.SetInt(key, value);
		}

		public void SetPref(string key, string value)
		{
			UnityEngine.PlayerPrefs.FilePath = Prefs;
			UnityEngine.PlayerPrefs.SetString(key, value);
		}

		public string GetPref(string key)
		{
			UnityEngine.PlayerPrefs.FilePath = Prefs;
			return UnityEngine.PlayerPrefs.HasKey(key) ? UnityEngine.PlayerPrefs.GetString(key, UnityEngine.PlayerPrefs.GetInt(key).ToString()) : null;
		}

		// A value saved encrypted by T, with the password T's own class encrypts with.
		public static string Enc<T>(string value)
		{
			return AlvoRo.B64X.Encrypt(value, Key<T>());
		}

		public static string Dec<T>(string value)
		{
			return AlvoRo.B64X.Decrypt(value, Key<T>());
		}

		private static string Key<T>()
		{
			return (string)typeof(T).GetField("EncriptionPassword", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		}

		public void Dispose()
		{
			File.Delete(Prefs);
		}
	}
}
