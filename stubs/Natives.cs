// Stands in for the TalriNix native library (the device side of the TalriNix SDK) as 002_TalriNixSDK's
// ProfileManager and TalriNixSDK.API call it. It keeps what the device keeps (the game profiles and the
// active one, in the PlayerPrefs file; the signed-in networks, the app's store listing) and reaches no
// server: sign-in answers as a local player with no credentials, achievements are kept in the PlayerPrefs
// file as the game service would keep them, other server content (scores, friends, social data, saves,
// offers) is empty, and every purchase fails unpaid unless a test sets TestPurchasesSucceed. Answers come
// at once, through the callbacks that ProfileManager.registerCallbacks registered.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.Json;
using UnityEngine;

namespace TalriNix.SDK
{
	public static class Natives
	{
		/// <summary>
		/// Only a test sets this: purchases then succeed instead of failing unpaid.
		/// </summary>
		public static bool TestPurchasesSucceed;

		// Purchase states as ProfileManager.PurchaseStates numbers them.
		private const int PurchaseStatePurchased = 0;
		private const int PurchaseStateCanceled = 1;

		private const int ResultOk = 0;

		/// <summary>
		/// The app's store listing: the product id is the index.
		/// </summary>
		private static readonly string[] productSkus =
		{
			"com.talrinix.alvoro.1cases",
			"com.talrinix.alvoro.3cases",
			"com.talrinix.alvoro.5cases",
			"com.talrinix.alvoro.10cases",
			"com.talrinix.alvoro.energy"
		};
		private const string ProductPrice = "0.99 USD";
		private static readonly int[] productCounts = new int[productSkus.Length];

		private const string ProfilesKey = "TalriNix.profiles";
		private const string ActiveProfileKey = "TalriNix.activeProfile";
		private const string AchievementKey = "TalriNix.achievement.";

		private static List<string> profiles;
		private static int activeProfile = -1;
		private static readonly HashSet<int> loginedNetworks = new HashSet<int>();

		private static Action<int, int, IntPtr, IntPtr, int> purchaseCallback;
		private static Action<IntPtr, IntPtr, int> productsInfoCallback;
		private static Action<int, IntPtr, IntPtr, IntPtr, int, int> getScoresCallback;
		private static Action<int, IntPtr, IntPtr, int> syncAchievementsCallback;
		private static Action<int, int> loginCallback;
		private static Action<int, int> logoutCallback;
		private static Action<IntPtr, IntPtr, IntPtr, IntPtr> friendListCallback;
		private static Action<int> showAchievementsCallback;

		public static bool Available()
		{
			return true;
		}

		// The profiles and the active index are read from the PlayerPrefs file at first use, and written
		// to it whenever the active index is set.
		private static void LoadProfiles()
		{
			if (profiles != null)
				return;
			profiles = JsonSerializer.Deserialize<List<string>>(PlayerPrefs.GetString(ProfilesKey, "[]"));
			activeProfile = PlayerPrefs.GetInt(ActiveProfileKey, -1);
		}

		private static void SaveProfiles()
		{
			PlayerPrefs.SetString(ProfilesKey, JsonSerializer.Serialize(profiles));
			PlayerPrefs.SetInt(ActiveProfileKey, activeProfile);
		}

		private static List<string> Profiles
		{
			get { LoadProfiles(); return profiles; }
		}

		private static int ActiveProfile
		{
			get { LoadProfiles(); return activeProfile; }
			set { activeProfile = value; SaveProfiles(); }
		}

		// Callbacks
		// -----------------------------

		public static void profileRegisterPurchaseCallback(Action<int, int, IntPtr, IntPtr, int> cb)
		{
			purchaseCallback = cb;
		}

		public static void profileRegisterProductsInfoLoadedCallback(Action<IntPtr, IntPtr, int> cb)
		{
			productsInfoCallback = cb;
		}

		public static void RegisterOnGetScoresCallBack(Action<int, IntPtr, IntPtr, IntPtr, int, int> cb)
		{
			getScoresCallback = cb;
		}

		public static void RegisterSyncAchievementsCallBack(Delegate cb)
		{
			syncAchievementsCallback = (Action<int, IntPtr, IntPtr, int>)Delegate.CreateDelegate(
				typeof(Action<int, IntPtr, IntPtr, int>), cb.Target, cb.Method);
		}

		public static void profileRegisterNetworkLoginCallBack(Action<int, int> cb)
		{
			loginCallback = cb;
		}

		public static void profileRegisterNetworkLogoutCallBack(Action<int, int> cb)
		{
			logoutCallback = cb;
		}

		public static void profileRegisterFriendListCallBack(Action<IntPtr, IntPtr, IntPtr, IntPtr> cb)
		{
			friendListCallback = cb;
		}

		public static void RegisterShowAchievementsCallBack(Action<int> cb)
		{
			showAchievementsCallback = cb;
		}

		// Scores are never sent, saves never go to or come from the server and there are no offers, so
		// these callbacks are never called.

		public static void RegisterSubmitScoreCallBack(Delegate cb)
		{
		}

		public static void profileRegisterLoadCallback(Delegate cb)
		{
		}

		public static void profileRegisterSaveCallback(Delegate cb)
		{
		}

		public static void profileRegisterLoadFromServerCallback(Delegate cb)
		{
		}

		public static void profileRegisterIsServerSaveExistsCallback(Delegate cb)
		{
		}

		public static void nativeGetOffersCompletedRegisterCB(Action<int, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr> cb)
		{
		}

		// Profiles
		// -----------------------------

		/// <summary>
		/// Creates the profile and makes it active. Returns its index, or -1 when the name is taken.
		/// </summary>
		public static int profileNewProfile(string name)
		{
			if (Profiles.Contains(name))
				return -1;
			Profiles.Add(name);
			ActiveProfile = Profiles.Count - 1;
			return ActiveProfile;
		}

		public static bool profileNameExists(IntPtr name)
		{
			return Profiles.Contains(Marshal.PtrToStringUTF8(name));
		}

		public static int profileGetIndexByName(IntPtr name)
		{
			return Profiles.IndexOf(Marshal.PtrToStringUTF8(name));
		}

		public static bool profileActivateProfile(int index)
		{
			if (index < 0 || index >= Profiles.Count)
				return false;
			ActiveProfile = index;
			return true;
		}

		public static int profileGetActiveProfileIndex()
		{
			return ActiveProfile;
		}

		public static int profileGetProfileQty()
		{
			return Profiles.Count;
		}

		public static string profileGetNameByIndex(int index)
		{
			return index >= 0 && index < Profiles.Count ? Profiles[index] : null;
		}

		public static bool profileRenameActiveProfile(string name)
		{
			if (ActiveProfile < 0 || Profiles.Contains(name))
				return false;
			Profiles[ActiveProfile] = name;
			SaveProfiles();
			return true;
		}

		/// <summary>
		/// Activates the next profile, after the last one the first. Returns the new index, -1 without profiles.
		/// </summary>
		public static int profileActivateNext()
		{
			if (Profiles.Count == 0)
				return -1;
			ActiveProfile = (ActiveProfile + 1) % Profiles.Count;
			return ActiveProfile;
		}

		public static int profileActivatePrev()
		{
			if (Profiles.Count == 0)
				return -1;
			ActiveProfile = ActiveProfile <= 0 ? Profiles.Count - 1 : ActiveProfile - 1;
			return ActiveProfile;
		}

		/// <summary>
		/// Deletes the active profile and activates the first one left. Returns 0, or -1 without an active profile.
		/// </summary>
		public static int profileDeleteProfile()
		{
			if (ActiveProfile < 0)
				return -1;
			Profiles.RemoveAt(ActiveProfile);
			ActiveProfile = Profiles.Count > 0 ? 0 : -1;
			return 0;
		}

		/// <summary>
		/// The game keeps its own data, so there is nothing to save here.
		/// </summary>
		public static void profileSave()
		{
		}

		public static int profileGetScore(int table_id)
		{
			return 0;
		}

		// Server saves: there is no server.
		// -----------------------------

		public static void profileIsServerSaveExists()
		{
		}

		public static void profileSaveToServer()
		{
		}

		public static void profileLoadFromServer()
		{
		}

		public static void profileDeleteServerSave()
		{
		}

		// Social networks
		// -----------------------------

		public static void profileSocialNetworkLogin(int network)
		{
			loginedNetworks.Add(network);
			if (loginCallback != null) loginCallback(ResultOk, network);
		}

		public static void profileSocialNetworkLogout(int network)
		{
			loginedNetworks.Remove(network);
			if (logoutCallback != null) logoutCallback(ResultOk, network);
		}

		public static bool nativeIsLogined(int network)
		{
			return loginedNetworks.Contains(network);
		}

		/// <summary>
		/// Answers through the friend list callback with the local player: the active profile's name, no id.
		/// </summary>
		public static void profileActiveProfileGetInfo(Enum network)
		{
			if (friendListCallback == null)
				return;
			IntPtr name = Marshal.StringToCoTaskMemUTF8(ActiveProfile >= 0 ? Profiles[ActiveProfile] : string.Empty);
			IntPtr empty = Marshal.StringToCoTaskMemUTF8(string.Empty);
			friendListCallback(name, empty, empty, empty);
			Marshal.FreeCoTaskMem(name);
			Marshal.FreeCoTaskMem(empty);
		}

		public static void profileSocialNetworkInvite(int network, string message, Array users)
		{
		}

		public static void profileSocialNetworkSubmitData(int network, string key, byte[] data)
		{
		}

		public static void profileSocialNetworkGetData(int network, string[] keys, string userId, Action<IntPtr, IntPtr, IntPtr> cb)
		{
			cb(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
		}

		/// <summary>
		/// Keeps, per network, the highest value sent for each achievement, and answers with the kept table.
		/// </summary>
		public static void profileSyncAchievements(int network, int[] ids, int[] values)
		{
			int[] kept = new int[ids.Length];
			for (int i = 0; i < ids.Length; i++)
			{
				string key = AchievementKey + network + "." + ids[i];
				int stored = PlayerPrefs.GetInt(key, 0);
				kept[i] = Math.Max(values[i], stored);
				if (kept[i] != stored) PlayerPrefs.SetInt(key, kept[i]);
			}
			if (syncAchievementsCallback == null)
				return;
			IntPtr idsPtr = AllocInts(ids);
			IntPtr valuesPtr = AllocInts(kept);
			syncAchievementsCallback(ResultOk, idsPtr, valuesPtr, ids.Length);
			Marshal.FreeHGlobal(idsPtr);
			Marshal.FreeHGlobal(valuesPtr);
		}

		public static void profileShowAchievements(int network)
		{
			if (showAchievementsCallback != null) showAchievementsCallback(ResultOk);
		}

		public static void profileGetScores(int table_id, int network)
		{
			if (getScoresCallback != null) getScoresCallback(ResultOk, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0, 0);
		}

		public static bool isExternalNetworkURLAvailable(int network)
		{
			return false;
		}

		public static void openExternalNetworkURL(int network)
		{
		}

		public static bool profileIsExternalNetworkSupported(int network)
		{
			return false;
		}

		public static bool profileIsMoreGamesSupported()
		{
			return false;
		}

		// Store
		// -----------------------------

		public static bool profileIsProductSupported(int product)
		{
			return product >= 0 && product < productSkus.Length;
		}

		public static int profileGetProductIndexBySKU(string sku)
		{
			return Array.IndexOf(productSkus, sku);
		}

		public static int profileGetProductsCount(int product)
		{
			return profileIsProductSupported(product) ? productCounts[product] : 0;
		}

		/// <summary>
		/// Answers with the SKU and price of every listed product among those asked for.
		/// </summary>
		public static void RequestProductsInfo(IntPtr productsId, int count)
		{
			if (productsInfoCallback == null)
				return;
			List<IntPtr> ids = new List<IntPtr>();
			List<IntPtr> prices = new List<IntPtr>();
			for (int i = 0; i < count; i++)
			{
				int product = Marshal.ReadInt32(productsId, i * sizeof(int));
				if (profileIsProductSupported(product))
				{
					ids.Add(Marshal.StringToHGlobalAuto(productSkus[product]));
					prices.Add(Marshal.StringToHGlobalAuto(ProductPrice));
				}
			}
			IntPtr idsPtr = AllocPointers(ids);
			IntPtr pricesPtr = AllocPointers(prices);
			productsInfoCallback(pricesPtr, idsPtr, ids.Count);
			foreach (IntPtr ptr in ids) Marshal.FreeHGlobal(ptr);
			foreach (IntPtr ptr in prices) Marshal.FreeHGlobal(ptr);
			Marshal.FreeHGlobal(idsPtr);
			Marshal.FreeHGlobal(pricesPtr);
		}

		/// <summary>
		/// Starts the purchase of a listed product and answers it at once: canceled (unpaid), or purchased
		/// when a test has set TestPurchasesSucceed. Returns false for a product that is not listed.
		/// </summary>
		public static bool profilePurchaseProduct(int product, Dictionary<string, string> dict)
		{
			if (!profileIsProductSupported(product))
				return false;
			int state = PurchaseStateCanceled;
			if (TestPurchasesSucceed)
			{
				state = PurchaseStatePurchased;
				productCounts[product]++;
			}
			if (purchaseCallback != null) purchaseCallback(product, state, IntPtr.Zero, IntPtr.Zero, 0);
			return true;
		}

		private static IntPtr AllocInts(int[] values)
		{
			IntPtr ptr = Marshal.AllocHGlobal(Math.Max(1, values.Length) * sizeof(int));
			Marshal.Copy(values, 0, ptr, values.Length);
			return ptr;
		}

		private static IntPtr AllocPointers(List<IntPtr> values)
		{
			IntPtr ptr = Marshal.AllocHGlobal(Math.Max(1, values.Count) * IntPtr.Size);
			Marshal.Copy(values.ToArray(), 0, ptr, values.Count);
			return ptr;
		}
	}
}
