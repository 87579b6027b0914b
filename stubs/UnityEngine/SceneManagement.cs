// Stands in for the Unity engine's UnityEngine.SceneManagement (SceneManager, LoadSceneMode), its
// UnityEngine.AsyncOperation, and the namespace UnityEngine.SocialPlatforms. There are no scene files: loading a
// scene runs the builder that the host registered under its name in Player.SceneBuilders.
namespace UnityEngine
{
	// A scene load: done at the end of the frame in which it was asked for; while allowSceneActivation is false it
	// stays at progress 0.9 and is not done.
	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		internal SceneManagement.LoadSceneMode mode;

		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive,
	}

	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!Player.SceneBuilders.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings (no builder in Player.SceneBuilders).");
				return null;
			}
			AsyncOperation op = new AsyncOperation { sceneName = sceneName, mode = mode };
			Engine.pendingLoads.Add(op);
			return op;
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	// Only imported by the game (AchievManager); one type so that the namespace exists.
	public interface ISocialPlatform { }
}
