using System.Collections.Generic;
using TalriNix.SDK;

namespace TalriNixSDK.API
{
	/// <summary>
	/// Purchases through ProfileManager. The store fails every purchase unpaid (see Natives.TestPurchasesSucceed).
	/// </summary>
	public static class Purchases
	{
		/// <summary>
		/// The default state is the success: Client/ShopHandler counts any other state as a failed purchase.
		/// </summary>
		public enum PurchaseStates
		{
			PURCHASE_SUCCESS,
			PURCHASE_FAILED
		}

		public delegate void PurchaseStateDelegate(int product, PurchaseStates state, Dictionary<string, string> additionalParams);

		private static PurchaseStateDelegate purchaseCallback;

		public static void RegisterPurchaseCallback(PurchaseStateDelegate callback)
		{
			purchaseCallback = callback;
			ProfileManager.registerPurchaseCallback(OnPurchase);
		}

		/// <summary>
		/// Returns whether the purchase started; its result comes through the registered callback.
		/// </summary>
		public static bool PurchaseProduct(int product, Dictionary<string, string> additionalParams)
		{
			return ProfileManager.purchaseProduct(product, additionalParams);
		}

		/// <summary>
		/// No purchase has been paid in the store, so there is nothing to restore and no answer.
		/// </summary>
		public static void RestoreTransactions(bool flag)
		{
		}

		private static void OnPurchase(int product, ProfileManager.PurchaseStates state, Dictionary<string, string> dict)
		{
			if (purchaseCallback == null)
				return;
			// Canceled, refunded and unfinished purchases all count as failed.
			purchaseCallback(product, state == ProfileManager.PurchaseStates.PURCHASE_STATE_PURCHASED ?
				PurchaseStates.PURCHASE_SUCCESS : PurchaseStates.PURCHASE_FAILED, dict);
		}
	}
}
