namespace TalriNix.SDK
{
	/// <summary>
	/// Whether the SDK core runs, as ProfileManager checks it. TalriNixSDK.API.Core starts and stops it.
	/// </summary>
	public static class Core
	{
		private static bool initialized;

		public static bool Initialized()
		{
			return initialized;
		}

		internal static void SetInitialized(bool value)
		{
			initialized = value;
		}
	}
}
