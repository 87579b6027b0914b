/*
 * Sends analytics to Amplitude, Facebook and AppsFlyer and keeps two counters in PlayerPrefs. Each
 * event or purchase first refreshes Amplitude user properties from the currency, progress,
 * mercenary, weapon and ammo singletons, so every log carries a current snapshot. Events go to
 * Amplitude and, when the Facebook SDK is initialized, to Facebook along with a debug popup
 * listing the options. Purchases go to all three services. The ads code also reads the purchase
 * counter to turn interstitials off.
 */
using AlvoRo;
using AlvoRo.Mission;
using AlvoRo.Player;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo.Analytics
{
	public class AnalyticsWrapper : Singleton<AnalyticsWrapper>
    {
		/// <summary>
		/// Held only in memory, so each app run computes it afresh; Amplitude's set-once call keeps
		/// the first value ever sent for the user.
		/// </summary>
		public static string cohort_day;

		public static int last_level_attempts
		{
			get
			{
				return PlayerPrefs.GetInt("LastLevelAttempts", 0);
			}
			set
			{
				PlayerPrefs.SetInt("LastLevelAttempts", value);
			}
		}

		/// <summary>
		/// Persisted per install in PlayerPrefs; a non-zero value blocks interstitials and makes
		/// AdsManager.Start lock ads.
		/// </summary>
		public static int count_purchases
		{
			get
			{
				return PlayerPrefs.GetInt("PurchasesThisInstall", 0);
			}
			set
			{
				PlayerPrefs.SetInt("PurchasesThisInstall", value);
			}
		}

		public void EnsureUserProperties()
		{
			// One time fields.
			if (cohort_day == null)
			{
				cohort_day = System.DateTime.Now.ToString("yyyyMMdd");
			}
			Amplitude.Instance.setOnceUserProperty("cohort_day", cohort_day);
			
			// Arbitrary updated fields.
			Amplitude.Instance.setUserProperty("count_purchases", count_purchases);
			Amplitude.Instance.setUserProperty("credits_balance", Credits.Instance.Value);
			Amplitude.Instance.setUserProperty("dna_balance", DNAs.Instance.Value);
			Amplitude.Instance.setUserProperty("level", PlayerProgressManager.Instance.CurrentRaidId);
			Amplitude.Instance.setUserProperty("spaceship_level", Spaceship.Instance.CurrentLevel);
			foreach (var mercenary in Mercenaries.Instance.GetAllUnlocked())
			{
				// Property names join the enum name with a suffix, so each unlocked mercenary type
				// gets its own level, exp and timer keys.
				Amplitude.Instance.setUserProperty(mercenary.Type + "_level", mercenary.Level);
				Amplitude.Instance.setUserProperty(mercenary.Type + "_exp", mercenary.ExpCurrent);
				// Clamps a negative remaining time to zero, for example -30 becomes 0.
				int secondsTillRespawn = Math.Max(0, 
					Timers.Instance.secondsTillRespawn(mercenary.Type));
				Amplitude.Instance.setUserProperty(mercenary.Type + "_timer", secondsTillRespawn);
			}
			foreach (var weapon in GlobalInventory.Instance.GetWeapons())
			{
				Weapon.WpType weaponType = weapon.Key;
				int weaponLevel = GlobalInventory.Instance.getCurrentLevelForWeaponType(weaponType);
				Amplitude.Instance.setUserProperty(weaponType + "_level", weaponLevel);
				Amplitude.Instance.setUserProperty(weaponType + "_cards", weapon.Value);
			}
			foreach (IngameItem.AmmoType ammoType in System.Enum.GetValues(typeof(IngameItem.AmmoType)))
			{
				// DEFAULT and Melee are excluded, so only the remaining ammo kinds get a round_
				// property.
				if (ammoType == IngameItem.AmmoType.DEFAULT || ammoType == IngameItem.AmmoType.Melee)
					continue;
				Amplitude.Instance.setUserProperty("round_" + ammoType, GlobalInventory.Instance.GetAmmo(ammoType));
			}
		}

		public void LogEvent(string eventName,
			Dictionary<string, object> options = null)
		{
			EnsureUserProperties();
			if (options != null)
            {
				// Mutates the caller's dictionary; Dictionary.Add throws if a timestamp key is
				// already present, which happens when one dictionary is reused across calls.
				options.Add("timestamp", System.DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss"));
			}

			// String copies of the option values feed only the debug popup text.
			var optionsStr = new Dictionary<string,string>();
			if (options == null)
			{
				Amplitude.Instance.logEvent(eventName);
			}
            else
            {
				Amplitude.Instance.logEvent(eventName, options);
				foreach(var i in options)
                {
					optionsStr.Add(i.Key, i.Value.ToString());
                }
            }
			if(Facebook.Unity.FB.IsInitialized)
			{
				// Facebook receives the object dictionary with the timestamp added, or null when
				// no options were given.
				Facebook.Unity.FB.LogAppEvent(eventName, null, options);
				string optionsStroga = string.Empty;
				foreach(var key in optionsStr.Keys)
				{
					optionsStroga += key+":"+optionsStr[key]+"\n";
				}
				DSPopup.CreateSystem("FB LOG EVENT - "+eventName,optionsStroga,false);

			}
		}

		public void LogPurchase(string productId, int quantity, double relativeUSD,
			double price, string currency, string signature)
		{
			DSPopup.CreateSystem("Log purchase "+productId,
			price+" "+currency+"\nrelativeUSD ="+
			relativeUSD+"\nreal price = "+currency
			,false);
			EnsureUserProperties();
			// Amplitude revenue is logged only on Android and iOS; other platforms skip it.
			if (Application.platform == RuntimePlatform.Android)
			{
				Amplitude.Instance.logRevenue(productId, 1, relativeUSD, signature, null);
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				Amplitude.Instance.logRevenue(productId, 1, relativeUSD, "receipt", signature);
			}

			// The double price is narrowed to float for the Facebook and AppsFlyer calls.
			float convertedprice = Convert.ToSingle(price);
			
			var param = new Dictionary<string, object> { { "SKU", productId } };
			Facebook.Unity.FB.LogPurchase(convertedprice,currency, param);


			Dictionary<string, string> analyticsArgs = new Dictionary<string, string>();

			// Formatted with the invariant culture, so the decimal separator is the same on every
			// device locale.
			analyticsArgs.Add("af_revenue", convertedprice.ToString(System.Globalization.CultureInfo.InvariantCulture));
			analyticsArgs.Add("af_currency", currency);
			analyticsArgs.Add("af_content_id", productId);
			analyticsArgs.Add("af_quantity",quantity.ToString());
			analyticsArgs.Add("af_receipt_id", signature);
			AppsFlyer.trackRichEvent ("af_purchase", analyticsArgs);
		}
	}
}
