/*
 * Fixed build flags and version strings; CurrentVersionFull appends a fixed code plus p or f,
 * depending on PlayerProfile.AdsLocked.
 */
using UnityEngine;

namespace AlvoRo
{
	public static class BuildConfiguration
	{
		public static bool Release { get { return true; } }
		public static bool Premium { get { return false; } }

		public static string CurrentVersion { get { return Application.version; }}
		public static string CurrentVersionFull { get {
			return CurrentVersion + " (10229" + ( PlayerProfile.AdsLocked ? "p" : "f") + ")";
		}}
	}
}
