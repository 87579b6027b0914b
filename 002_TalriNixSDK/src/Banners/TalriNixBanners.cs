using TalriNixSDK.Extern;

namespace TalriNixSDK.Banners
{
	/// <summary>
	/// The small TalriNix banner. Its pictures come from the server, which is never called, so nothing is
	/// shown.
	/// </summary>
	public static class TalriNixSmall
	{
		public static void Initialize(TalrinixAD.MoveType moveType, TalrinixAD.Align align, int x, int y)
		{
		}

		public static void Play()
		{
		}

		public static void Stop()
		{
		}
	}

	/// <summary>
	/// The full-screen TalriNix banner; like the small one, it has nothing to show.
	/// </summary>
	public static class TalriNixFull
	{
		public static void Initialize(TalrinixAD.MoveType moveType)
		{
		}

		public static void Play()
		{
		}

		public static void Stop()
		{
		}
	}
}
