using System.Collections.Generic;
using UnityEngine;

namespace TalriNixSDK.API
{
	/// <summary>
	/// Key-value properties: plain ones last for the run, permanent ones are kept in PlayerPrefs, extra
	/// ones go with the SDK's start.
	/// </summary>
	public static class Properties
	{
		private const string PermanentPrefix = "TalriNixSDK.Properties.";

		private static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		private static readonly Dictionary<string, string> extras = new Dictionary<string, string>();

		public static void Set(string key, string value)
		{
			values[key] = value;
		}

		public static string Get(string key, string defaultValue)
		{
			string value;
			return values.TryGetValue(key, out value) ? value : defaultValue;
		}

		/// <summary>
		/// The value is kept on the device whatever the flag says.
		/// </summary>
		public static void SetPermanent(string key, string value, bool flag)
		{
			PlayerPrefs.SetString(PermanentPrefix + key, value);
			PlayerPrefs.Save();
		}

		public static string GetPermanent(string key)
		{
			return PlayerPrefs.GetString(PermanentPrefix + key, string.Empty);
		}

		public static void SetExtra(Dictionary<string, string> extra)
		{
			foreach (KeyValuePair<string, string> pair in extra)
			{
				extras[pair.Key] = pair.Value;
			}
		}
	}
}
