using System;
using TalriNixSDK.Extern;

namespace TalriNixSDK.Banners
{
	/// <summary>
	/// The small TalriNix banner. Its pictures come from the server, which is never called, so showing and
	/// stopping it are printed to stdout as one line each; Stop prints only for a banner that plays.
	/// </summary>
	public static class TalriNixSmall
	{
		private static bool playing;

		public static void Initialize(TalrinixAD.MoveType moveType, TalrinixAD.Align align, int x, int y)
		{
		}

		public static void Play()
		{
			playing = true;
			Console.WriteLine("TalriNixSDK small banner shown");
		}

		public static void Stop()
		{
			if (playing) Console.WriteLine("TalriNixSDK small banner stopped");
			playing = false;
		}
	}

	/// <summary>
	/// The full-screen TalriNix banner; like the small one, it is printed when shown and when stopped.
	/// </summary>
	public static class TalriNixFull
	{
		private static bool playing;

		public static void Initialize(TalrinixAD.MoveType moveType)
		{
		}

		public static void Play()
		{
			playing = true;
			Console.WriteLine("TalriNixSDK full-screen banner shown");
		}

		public static void Stop()
		{
			if (playing) Console.WriteLine("TalriNixSDK full-screen banner stopped");
			playing = false;
		}
	}
}
