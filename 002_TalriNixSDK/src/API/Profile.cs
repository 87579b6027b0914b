/*
 * Static facade over the device's game profiles that keeps no state of its own, and each call
 * returns the result it forwards unchanged. Create, Activate, the name-to-index lookup, the name
 * check and GetActiveProfileInfo go through ProfileManager. Deleting, renaming, stepping, and the
 * index, name and count queries call Natives directly.
 */
using TalriNix.SDK;

namespace TalriNixSDK.API
{
	/// <summary>
	/// The game profiles, which the native library keeps on the device.
	/// </summary>
	public static class Profile
	{
		public static int Create()
		{
			return ProfileManager.createProfile();
		}

		public static int Create(string name)
		{
			return ProfileManager.createProfile(name);
		}

		public static int Delete()
		{
			return Natives.profileDeleteProfile();
		}

		public static bool ProfileRenameActiveProfile(string name)
		{
			return Natives.profileRenameActiveProfile(name);
		}

		public static bool Activate(int index)
		{
			return ProfileManager.activateProfile(index);
		}

		public static int ActivateNext()
		{
			return Natives.profileActivateNext();
		}

		public static int ActivatePrev()
		{
			return Natives.profileActivatePrev();
		}

		public static int GetActiveProfileIndex()
		{
			return Natives.profileGetActiveProfileIndex();
		}

		public static int GetProfileIndexByName(string name)
		{
			return ProfileManager.getProfileIndexByName(name);
		}

		public static string ProfileGetNameByIndex(int index)
		{
			return Natives.profileGetNameByIndex(index);
		}

		public static int GetQuantity()
		{
			return Natives.profileGetProfileQty();
		}

		public static bool ProfileNameExists(string name)
		{
			return ProfileManager.profileNameExists(name);
		}

		/// <summary>
		/// The answer comes through the callback of SocialNetwork.RegisterFriendListCallback.
		/// </summary>
		public static void GetActiveProfileInfo(SocialNetwork.SocialNetworkProfiler network)
		{
			// The enum cast converts by underlying number, so each SocialNetworkProfiler member
			// maps to the ProfileManager member with the same value.
			ProfileManager.getActiveProfileInfo((ProfileManager.SocialNetworkProfiler)network);
		}
	}
}
