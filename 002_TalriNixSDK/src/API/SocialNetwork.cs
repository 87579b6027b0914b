using System;
using System.Collections.Generic;
using TalriNix.SDK;

namespace TalriNixSDK.API
{
	/// <summary>
	/// Sign-in, friends, data and achievements of the platform networks, through ProfileManager and the
	/// native library. Every network signs in as a local player with no credentials; the network's server
	/// is never called, so it has no data, and publishing fails.
	/// </summary>
	public static class SocialNetwork
	{
		public enum SocialNetworkProfiler
		{
			GameCenter,
			GooglePlay,
			Amazon
		}

		/// <summary>
		/// A result of 0 is a success.
		/// </summary>
		public delegate void NetworkResultCallback(int result, int network);

		public struct SNUser
		{
			public string name;
			public string id;
		}

		public delegate void FriendListCallback(SNUser[] users);

		private const int ResultNotPublished = 1;

		private static NetworkResultCallback publishCallback;
		private static FriendListCallback friendListCallback;

		public static bool NetworkSupported(SocialNetworkProfiler network)
		{
			return true;
		}

		public static string GetSocialNetworkName(SocialNetworkProfiler network)
		{
			return network.ToString();
		}

		public static bool IsLogined(SocialNetworkProfiler network)
		{
			return Natives.nativeIsLogined((int)network);
		}

		public static void RegisterLoginCallback(NetworkResultCallback callback)
		{
			ProfileManager.registerLoginCallback(new ProfileManager.NetworkResultCallback(callback));
		}

		/// <summary>
		/// The flags choose how the network's own dialogs show; it has none here.
		/// </summary>
		public static void ProfileSocialNetworkLogin(SocialNetworkProfiler network, bool flag1, bool flag2)
		{
			Natives.profileSocialNetworkLogin((int)network);
		}

		public static void RegisterLogoutCallback(NetworkResultCallback callback)
		{
			ProfileManager.registerLogoutCallback(new ProfileManager.NetworkResultCallback(callback));
		}

		public static void ProfileSocialNetworkLogout(SocialNetworkProfiler network, bool flag1, bool flag2)
		{
			Natives.profileSocialNetworkLogout((int)network);
		}

		public static void RegisterPublishCB(NetworkResultCallback callback)
		{
			publishCallback = callback;
		}

		public static void Publish(SocialNetworkProfiler network, string picture, string name, string caption,
			string description, string link, bool flag1, bool flag2)
		{
			if (publishCallback != null) publishCallback(ResultNotPublished, (int)network);
		}

		public static void Invite(SocialNetworkProfiler network, string message, bool flag1, bool flag2)
		{
			ProfileManager.Invite((ProfileManager.SocialNetworkProfiler)network, message, new TalriNix.SDK.SNUser[0]);
		}

		public static void RegisterFriendListCallback(FriendListCallback callback)
		{
			friendListCallback = callback;
			ProfileManager.registerFriendListCallback(OnFriendList);
		}

		public static void RegisterGetDataCallback(ProfileManager.SocialDataCallBack callback)
		{
			ProfileManager.registerGetDataCallback(callback);
		}

		public static void SubmitData(SocialNetworkProfiler network, string key, byte[] data, bool flag1, bool flag2)
		{
			ProfileManager.SubmitData((ProfileManager.SocialNetworkProfiler)network, key, data);
		}

		public static void GetData(SocialNetworkProfiler network, string[] keys, bool flag1, bool flag2)
		{
			ProfileManager.GetData((ProfileManager.SocialNetworkProfiler)network, keys);
		}

		public static void RegisterSynchAchievementsCallBack(ProfileManager.SynchAchievementsCallBack callback)
		{
			ProfileManager.RegisterSynchAchievementsCallBack(callback);
		}

		/// <summary>
		/// The table sent to the network is printed to stdout as one line ("id=percent" for each achievement);
		/// the merged table comes back through the callback of RegisterSynchAchievementsCallBack.
		/// </summary>
		public static void ProfileSyncAchievements(SocialNetworkProfiler network, Dictionary<int, int> achievements,
			bool flag1, bool flag2)
		{
			int[] ids = new int[achievements.Count];
			int[] values = new int[achievements.Count];
			achievements.Keys.CopyTo(ids, 0);
			achievements.Values.CopyTo(values, 0);
			string[] pairs = new string[ids.Length];
			for (int i = 0; i < ids.Length; i++)
				pairs[i] = ids[i] + "=" + values[i];
			Console.WriteLine("TalriNixSDK achievements synced: " + network + " " + string.Join(" ", pairs));
			Natives.profileSyncAchievements((int)network, ids, values);
		}

		public static void RegisterShowAchievementsCallBack(ProfileManager.ShowAchievementsCallBack callback)
		{
			ProfileManager.RegisterShowAchievementsCallBack(callback);
		}

		/// <summary>
		/// The network's achievements window is printed to stdout as one line and closed at once.
		/// </summary>
		public static void ShowAchievements(SocialNetworkProfiler network, bool flag1, bool flag2)
		{
			Console.WriteLine("TalriNixSDK achievements window: " + network);
			Natives.profileShowAchievements((int)network);
		}

		private static void OnFriendList(TalriNix.SDK.SNUser[] friends)
		{
			if (friendListCallback == null)
				return;
			SNUser[] users = new SNUser[friends.Length];
			for (int i = 0; i < friends.Length; i++)
			{
				users[i].name = friends[i].name;
				users[i].id = friends[i].id;
			}
			friendListCallback(users);
		}
	}
}
