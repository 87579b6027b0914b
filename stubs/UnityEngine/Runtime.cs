// Stands in for the Unity engine's runtime services: Time (a virtual clock stepped by Player.Frame), Input (set by
// the host through Player), Debug (to stderr), Random (seedable), Application, Screen and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		private static float scale = 1f;

		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		// One fixed step per frame.
		public static float fixedTime { get { return time; } }

		public static float timeScale
		{
			get { return scale; }
			set
			{
				if (value < 0f)
				{
					throw new ArgumentException("Time.timeScale can't be negative.");
				}
				scale = value;
			}
		}

		internal static void Reset()
		{
			scale = 1f;
			time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
			frameCount = 0;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled,
	}

	public struct Touch
	{
		public TouchPhase phase { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float pressure { get; set; }
		public float maximumPossiblePressure { get; set; }
	}

	public static class Input
	{
		// Keys or buttons: the Down/Up ones last one frame; a pressed one is released in the frame after.
		internal sealed class States<T>
		{
			internal readonly HashSet<T> held = new HashSet<T>();
			internal HashSet<T> down = new HashSet<T>();
			internal HashSet<T> up = new HashSet<T>();
			private HashSet<T> nextDown = new HashSet<T>();
			private HashSet<T> nextUp = new HashSet<T>();
			private HashSet<T> tapped = new HashSet<T>();

			internal void Press(T key)
			{
				Set(key, true);
				tapped.Add(key);
			}

			internal void Set(T key, bool isDown)
			{
				if (isDown)
				{
					nextUp.Remove(key);
					nextDown.Add(key);
				}
				else
				{
					nextDown.Remove(key);
					nextUp.Add(key);
				}
			}

			internal void Begin()
			{
				down = nextDown;
				up = nextUp;
				held.UnionWith(down);
				held.ExceptWith(up);
				nextDown = new HashSet<T>();
				nextUp = tapped;
				tapped = new HashSet<T>();
			}

			internal void Reset()
			{
				held.Clear();
				down.Clear();
				up.Clear();
				nextDown.Clear();
				nextUp.Clear();
				tapped.Clear();
			}
		}

		internal static readonly States<KeyCode> keys = new States<KeyCode>();
		internal static readonly States<int> buttons = new States<int>();
		internal static Vector3 mousePos;

		public static Vector3 mousePosition { get { return mousePos; } }
		/// <summary>
		/// Always 0 here, so the game never sees a touch, while Unity gives the number of touches
		/// on the screen.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static bool touchPressureSupported { get { return false; } }

		public static bool GetKeyDown(KeyCode key) { return keys.down.Contains(key); }
		public static bool GetMouseButton(int button) { return buttons.held.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return buttons.down.Contains(button); }

		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }

		internal static void BeginFrame()
		{
			keys.Begin();
			buttons.Begin();
		}

		internal static void Reset()
		{
			keys.Reset();
			buttons.Reset();
			mousePos = Vector3.zero;
		}
	}

	// Writes to stderr with the level in front, so that stdout stays the player's view.
	public static class Debug
	{
		private static void Write(string level, object message)
		{
			Console.Error.WriteLine(level + ": " + message);
		}

		public static void Log(object message) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		/// <summary>
		/// The context object is ignored here; Unity ties the logged message to that object.
		/// </summary>
		public static void LogError(object message, Object context) { Write("Error", message); }
		public static void LogErrorFormat(string format, params object[] args) { Write("Error", string.Format(format, args)); }
		public static void LogException(Exception exception) { Write("Exception", exception); }
	}

	public static class Random
	{
		private static System.Random random = new System.Random();

		public static void InitState(int seed) { random = new System.Random(seed); }

		// In [0, 1], both ends included.
		public static float value { get { return (float)(random.Next(int.MaxValue) / (double)(int.MaxValue - 1)); } }

		// The max is excluded; min is returned when max equals min; with max below min the result lies in (max, min].
		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			return min < max ? random.Next(min, max) : max + 1 + random.Next(min - max);
		}

		// Both ends included.
		public static float Range(float min, float max) { return min + (max - min) * value; }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
	}

	public enum SystemLanguage
	{
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Portuguese = 28,
		Russian = 30,
		Spanish = 34,
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork,
	}

	// The values the game reads are settable so that the host and tests can pick them.
	public static class Application
	{
		public static string version { get; set; } = "1.0";
		public static string identifier { get; set; } = "com.talrinix.alvoro";
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		// Reachable, so that the ad stand-ins are offered; no address is ever called.
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool isEditor { get; set; }
		/// <summary>
		/// Always true here; Unity gives false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// Only prints the URL to standard output, where Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

		/// <summary>
		/// Only sets Player.QuitRequested and returns; Unity shuts the player down.
		/// </summary>
		public static void Quit() { Player.QuitRequested = true; }
	}

	public enum ScreenOrientation
	{
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
	}

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
	}

	public class TextAsset : Object
	{
		private readonly byte[] data;

		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }

		internal TextAsset(byte[] data) { this.data = data; }

		public byte[] bytes { get { return data; } }

		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(data);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
	}

	// Reads <Player.ResourcesPath>/<path>.* as a TextAsset; null when there is no such file.
	public static class Resources
	{
		public static Object Load(string path)
		{
			string full = Path.Combine(Player.ResourcesPath, path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			string[] files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
			if (files.Length == 0)
			{
				return null;
			}
			Array.Sort(files, StringComparer.Ordinal);
			TextAsset asset = new TextAsset(File.ReadAllBytes(files[0]));
			asset.name = Path.GetFileName(full);
			return asset;
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
	}
}
