namespace TalriNixSDK.API
{
	/// <summary>
	/// The meta-data of the app's manifest. There is no manifest, so no key has a value.
	/// </summary>
	public static class ManifestMetadata
	{
		public static string GetManifestMetadata(string key)
		{
			return null;
		}
	}
}
