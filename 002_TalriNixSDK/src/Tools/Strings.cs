namespace TalriNix.SDK.Tools
{
	/// <summary>
	/// The SDK's string properties. No properties file is shipped with the game, so none is set.
	/// </summary>
	public static class Strings
	{
		public static string getProperty(string key)
		{
			return null;
		}
	}
}
