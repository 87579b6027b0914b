/*
 * Cycles through a fixed two-language list, tracking the active index in one static field that
 * starts at 0 and lasts for the run.
 */
namespace TalriNixSDK.API
{
	/// <summary>
	/// The SDK's languages and the active one, the first at start.
	/// </summary>
	public static class Localization
	{
		private static readonly string[] shortNames = { "en", "ru" };
		private static readonly string[] fullNames = { "English", "Русский" };

		private static int active;

		public static int ActivateNext()
		{
			active = (active + 1) % shortNames.Length;
			return active;
		}

		public static int ActivatePrev()
		{
			// Adding Length first keeps the sum non-negative: from 0 with two languages, (0 + 2 -
			// 1) % 2 = 1, so stepping back wraps to the last entry.
			active = (active + shortNames.Length - 1) % shortNames.Length;
			return active;
		}

		public static int GetActiveLocalizationIndex()
		{
			return active;
		}

		public static string GetActiveLocalizationShort()
		{
			return shortNames[active];
		}

		public static string[] GetShortNames()
		{
			// Returns a copy, so callers cannot change the stored names.
			return (string[])shortNames.Clone();
		}

		public static string[] GetActiveLocalizationFullName()
		{
			return new string[] { fullNames[active] };
		}
	}
}
