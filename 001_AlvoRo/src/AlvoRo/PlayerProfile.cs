/*
 * Reads and writes the launch count and three on-off flags straight through PlayerPrefs on every
 * access, with nothing cached. A missing key reads as 0, so a fresh install has zero launches and
 * every flag off.
 */
using UnityEngine;

namespace AlvoRo
{
	/// <summary>
	/// The player's lasting flags, kept in PlayerPrefs under the keys that CloudSaver lists.
	/// </summary>
	public static class PlayerProfile
	{
		public static int LaunchCount
		{
			get { return PlayerPrefs.GetInt("Game.LaunchCount", 0); }
			set { PlayerPrefs.SetInt("Game.LaunchCount", value); }
		}

		public static bool AdsLocked
		{
			// Flags are stored as 1 or 0, and only a stored 1 reads as true.
			get { return PlayerPrefs.GetInt("AdsLocked", 0) == 1; }
			set { PlayerPrefs.SetInt("AdsLocked", value ? 1 : 0); }
		}

		public static bool EndlessEnergy
		{
			get { return PlayerPrefs.GetInt("EndlessEnergy", 0) == 1; }
			set { PlayerPrefs.SetInt("EndlessEnergy", value ? 1 : 0); }
		}

		public static bool GameWasRated
		{
			get { return PlayerPrefs.GetInt("GameWasRated", 0) == 1; }
			set { PlayerPrefs.SetInt("GameWasRated", value ? 1 : 0); }
		}
	}
}
