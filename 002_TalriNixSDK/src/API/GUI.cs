using System;

namespace TalriNixSDK.API
{
	/// <summary>
	/// The SDK's own dialogs. A dialog is printed to stdout as one line and closed at once, so input is
	/// never blocked.
	/// </summary>
	public static class GUI
	{
		private static bool actionError;
		private static bool actionProgressBar;

		public static void ShowPopUp(string text)
		{
			Console.WriteLine("TalriNixSDK pop-up: " + text);
		}

		public static bool ShowRateMe()
		{
			Console.WriteLine("TalriNixSDK rate-me window");
			return true;
		}

		/// <summary>
		/// Whether SDK actions show their errors and a progress bar.
		/// </summary>
		public static void SetActionParams(bool error, bool progressBar)
		{
			actionError = error;
			actionProgressBar = progressBar;
		}

		public static bool IsInputBlocked()
		{
			return false;
		}
	}
}
