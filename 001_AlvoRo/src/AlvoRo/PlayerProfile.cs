using UnityEngine;

namespace AlvoRo
{
	/// <summary>
	/// The player's lasting flags, kept in PlayerPrefs under "PlayerProfile.*".
	/// </summary>
	public static class PlayerProfile
	{
		public static int LaunchCount
		{
			get { return PlayerPrefs.GetInt("PlayerProfile.LaunchCount", 0); }
			set { PlayerPrefs.SetInt("PlayerProfile.LaunchCount", value); }
		}

		public static bool AdsLocked
		{
			get { return PlayerPrefs.GetInt("PlayerProfile.AdsLocked", 0) == 1; }
			set { PlayerPrefs.SetInt("PlayerProfile.AdsLocked", value ? 1 : 0); }
		}

		public static bool EndlessEnergy
		{
			get { return PlayerPrefs.GetInt("PlayerProfile.EndlessEnergy", 0) == 1; }
			set { PlayerPrefs.SetInt("PlayerProfile.EndlessEnergy", value ? 1 : 0); }
		}

		public static bool GameWasRated
		{
			get { return PlayerPrefs.GetInt("PlayerProfile.GameWasRated", 0) == 1; }
			set { PlayerPrefs.SetInt("PlayerProfile.GameWasRated", value ? 1 : 0); }
		}
	}
}
