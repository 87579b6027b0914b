// Stands in for the Unity player loop. Used by the host (and tests) only, never by the game's scripts: it steps
// frames, loads scenes through the host's builders, feeds input and resets the whole engine stand-in.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Player
	{
		// Game time added by one frame (before Time.timeScale).
		public static float FrameTime = 1f / 30f;

		// Builders of the scenes by name: SceneManager.LoadSceneAsync(name) destroys the current scene's roots and calls
		// the builder, which creates the new roots; Awake and OnEnable run after it returns, as after a scene load.
		public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();

		// Where Resources.Load reads its files: <ResourcesPath>/<path>.*
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		// Set by Application.Quit().
		public static bool QuitRequested;

		// Exceptions thrown by scripts inside messages, coroutines and tween callbacks (logged and skipped, as in Unity).
		public static readonly List<Exception> Exceptions = new List<Exception>();

		// The scene's root objects in creation order.
		public static IEnumerable<GameObject> RootObjects { get { return Engine.roots.ToArray(); } }

		public static Vector3 MousePosition { get { return Input.mousePos; } set { Input.mousePos = value; } }

		// One frame: time, Start, Update, tweens, coroutines, LateUpdate, end-of-frame coroutines, due destroys and
		// scene loads.
		public static void Frame()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = FrameTime;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.unscaledTime += Time.unscaledDeltaTime;
			Time.time += Time.deltaTime;
			Input.BeginFrame();
			Engine.StartPending();
			Engine.UpdateAll(false);
			DG.Tweening.TweenManager.Update();
			Coroutines.Step(false);
			Engine.UpdateAll(true);
			Coroutines.Step(true);
			Engine.ProcessDestroys();
			Engine.ProcessLoads();
		}

		// Frames until that much unscaled time has passed.
		public static void Run(float seconds)
		{
			float end = Time.unscaledTime + seconds - FrameTime * 0.001f;
			while (Time.unscaledTime < end)
			{
				Frame();
			}
		}

		// Runs a builder as a scene load does (Awake and OnEnable once it has returned), without destroying anything.
		public static void Build(Action builder) { Engine.Build(builder); }

		// A key pressed for one frame: GetKeyDown in the next frame.
		public static void PressKey(KeyCode key) { Input.keys.Press(key); }

		// A key held down (true) or released (false) from the next frame on.
		public static void SetKey(KeyCode key, bool down) { Input.keys.Set(key, down); }

		// A mouse button (0 left) held down or released from the next frame on.
		public static void MouseButton(int button, bool down) { Input.buttons.Set(button, down); }

		// Unity's serialization rule for a field (public or [SerializeField], not static/readonly/[NonSerialized], of a
		// type Unity serializes).
		public static bool IsSerializedField(System.Reflection.FieldInfo field) { return Cloner.IsSerialized(field); }

		// Clears everything: objects (dropped without messages), scene builders, time, tweens, coroutines, input,
		// pending loads and destroys; PlayerPrefs are read again from PlayerPrefs.FilePath at their next use.
		public static void Reset()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject root in Engine.roots)
			{
				Engine.Subtree(root, all);
			}
			foreach (GameObject go in all)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
				}
			}
			Engine.roots.Clear();
			Engine.behaviours.Clear();
			Engine.pendingDestroys.Clear();
			Engine.pendingLoads.Clear();
			Engine.suspended = 0;
			Coroutines.all.Clear();
			DG.Tweening.TweenManager.Clear();
			SceneBuilders.Clear();
			Exceptions.Clear();
			QuitRequested = false;
			FrameTime = 1f / 30f;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Unload();
			EventSystems.EventSystem.current = null;
		}
	}
}
