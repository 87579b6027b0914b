using System;

namespace TalriNixSDK.API
{
	/// <summary>
	/// Starts and stops the SDK. The native library answers at once, so Initialize calls the registered
	/// callback with true before it returns.
	/// </summary>
	public static class Core
	{
		private static Action<bool> initCallback;

		/// <summary>
		/// Whether the SDK draws and updates its own windows over the game.
		/// </summary>
		public static bool SDKDraw { get; set; }
		public static bool SDKUpdate { get; set; }

		public static void RegisterInitCallback(Action<bool> callback)
		{
			initCallback = callback;
		}

		/// <summary>
		/// The key, numbers and flags set up the SDK's server side, which is not called, so they are not kept.
		/// </summary>
		public static void Initialize(string key, bool flag1, int value1, int value2, int value3, bool flag2, bool flag3)
		{
			TalriNix.SDK.Core.SetInitialized(true);
			TalriNix.SDK.ProfileManager.registerCallbacks();
			if (initCallback != null) initCallback(true);
		}

		/// <summary>
		/// No SDK window is ever open, so the touch is never the SDK's.
		/// </summary>
		public static bool TouchLocked()
		{
			return false;
		}

		public static void Terminate()
		{
			TalriNix.SDK.Core.SetInitialized(false);
		}
	}
}
