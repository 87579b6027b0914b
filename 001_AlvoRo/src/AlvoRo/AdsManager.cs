/*
 * Decides whether and which ads to show, and mutes music around them. Interstitials alternate
 * between Unity Ads and Chartboost through a shared counter, while rewarded videos go only through
 * the Unity Ads controller. Both show paths save and zero the music volume, wait 0.3 seconds in a
 * coroutine, then show the ad. The close, dismiss, failure and rewarded-end callbacks wired up in
 * Start restore the volume. Gating reads persisted player and purchase state, so interstitials
 * stop once any purchase is recorded.
 */
using System.Collections;
using System.Collections.Generic;
using ChartboostSDK;
using UnityEngine;
using UnityEngine.Advertisements;

using AlvoRo.Analytics;

namespace AlvoRo
{
	public class AdsManager : SingletonMonoBehaviour<AdsManager>
	{
		/// <summary>
		/// LaunchCount must be greater than this, so with 1 the first launch shows no interstitials
		/// and the second launch can.
		/// </summary>
		private const int LaunchCountWithoutAds = 1;

		private const string ChartboostAppId = "YOUR_CHARTBOOST_APP_ID";
		private const string ChartboostAppSignature = "YOUR_CHARTBOOST_APP_SIGNATURE";

		[SerializeField]
		GameObject chartb;

		private const int ShowRateGameMenuRaidNum = 4;

		public event System.Action OnRewardedVideoStart = () =>
		{
		};

		public event System.Action<bool> OnRewardedVideoEnded = (a) =>
		{
		};

		[SerializeField]
		UnityAdsController unityAds;
		int currentRaidCount = 0;
		int bannersShowed = 0;

		private Dictionary<VideoAdType, VideoAds> videoAds;

		private static AdsManager _instance;
		/// <summary>
		/// Lazily looks up the component on the scene object named exactly AdsManager, then caches
		/// it for later calls.
		/// </summary>
		public static AdsManager Instance
		{
			get
			{
				if (_instance == null)
					_instance = GameObject.Find("AdsManager").GetComponent<AdsManager>();
				return _instance;
			}
		}

		/// <summary>
		/// Points the controller's rewarded-end callback back at this manager's handler, undoing
		/// the null that OnDestroy assigns.
		/// </summary>
		public void Clear()
		{
			unityAds.OnRewardedVideoEnded = UnityAds_OnRewardedVideoShowed;
		}

		public bool CanShowAds()
		{
			return PlayerProfile.LaunchCount > LaunchCountWithoutAds && !PlayerProfile.AdsLocked && AnalyticsWrapper.count_purchases == 0;
		}

		/// <summary>
		/// The raid count is only ever incremented, so the equality with 4 can hold during one raid
		/// only, and only while ads are off.
		/// </summary>
		public bool NeedShowRateMenu()
		{
			return !PlayerProfile.GameWasRated && currentRaidCount == ShowRateGameMenuRaidNum &&
				!CanShowAds();
		}

		/// <summary>
		/// FreeAmmoVideo is the only type registered in Start, so every other type reports false.
		/// </summary>
		public bool FreeVideoAvailable(VideoAdType type)
		{
			if (videoAds.ContainsKey(type))
				return videoAds[type].FreeVideoAvailable();
			else
				return false;
		}

		public void PurchaseFreeVideo(VideoAdType type)
		{
			if (videoAds.ContainsKey(type))
				videoAds[type].Purchase();
		}

		

		public void IncreaseRaidCount()
		{
			currentRaidCount++;
		}

		public void ShowAds(int index)
		{
			string msg =
			(isChartboost ? "Chatrboost" : "UnityAds") +
				"\nAdsLocked? " + PlayerProfile.AdsLocked +
				"\nInternet is On? " + InternetChecker.InternetIsON +
				"\nLaunchCount >? LaunchCountWithoutAds  " + PlayerProfile.LaunchCount + ">?" + LaunchCountWithoutAds +
				"\nCanShowAds? " + CanShowAds();
			Debug.Log("<color=yellow>TRY SHOW AD</color> " + msg);
			DSPopup.CreateSystem("Trying to show ad " + (isChartboost ? "Chatrboost" : "UnityAds"), msg, false);

			// The log and popup above still appear when ads are blocked, and this early return
			// leaves the rate-window flag untouched.
			if (!CanShowAds())
				return;

			// Without internet no ad is attempted, but the rate-window flag below is still
			// cleared.
			if (InternetChecker.InternetIsON)
			{
				StartCoroutine("showAd");
			}
			PlayerProfile.readyToShowRateWindow = false;
		}

		/// <summary>
		/// Even counts pick Unity Ads and odd counts pick Chartboost: 0 gives Unity Ads, 1 gives
		/// Chartboost, 2 gives Unity Ads again.
		/// </summary>
		bool isChartboost
		{
			get
			{
				return ! (bannersShowed % 2 == 0);
			}
		}

		IEnumerator showAd()
		{
			SoundManager.Instance.SaveMusicSoundVolume();
			SoundManager.Instance.SetMusicSoundVolumeTo0();
			yield return new WaitForSeconds(0.3f);
			if (isChartboost)
			{
				Chartboost.showInterstitial(CBLocation.Default);
				// Requests the next Chartboost interstitial right after showing one; the request
				// is skipped while ads are locked.
				CacheInterstitial();
			}
			else 
				unityAds.ShowInterstitial();
			// Counted after the show call, so the next interstitial goes to the other network.
			bannersShowed++;
		}

		/// <summary>
		/// Unlike ShowAds, this does not consult CanShowAds, so rewarded videos stay reachable
		/// after purchases.
		/// </summary>
		public void ShowVideoAds(int index)
		{
			if (InternetChecker.InternetIsON)
			{
				StartCoroutine("showVideoAd");
			}
			PlayerProfile.readyToShowRateWindow = false;
		}

		

		IEnumerator showVideoAd()
		{
			// Listeners are notified before the 0.3 second delay and before the controller is
			// asked to show.
			OnRewardedVideoStart();
			SoundManager.Instance.SaveMusicSoundVolume();
			SoundManager.Instance.SetMusicSoundVolumeTo0();
			yield return new WaitForSeconds(0.3f);
			unityAds.ShowRewardedVideo();
		}


		void Start()
		{
			DontDestroyOnLoad(gameObject);
			
			Chartboost.CreateWithAppId(ChartboostAppId, ChartboostAppSignature);
            chartb.SetActive(true);
			Chartboost.didDismissInterstitial += didDismissInterstitial;
			Chartboost.didCloseInterstitial += didCloseInterstitial;
			Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
			Chartboost.setAutoCacheAds(true);

			// Replaces the serialized reference with the controller singleton before the callbacks
			// are hooked.
			unityAds = UnityAdsController.Instance;
			unityAds.OnRewardedVideoEnded = UnityAds_OnRewardedVideoShowed;
			unityAds.OnAnyAdClosed = () =>
			{
				SoundManager.Instance.RestoreMusicSoundVolume();
			};
			unityAds.Init();

			videoAds = new Dictionary<VideoAdType, VideoAds>();
			videoAds.Add(VideoAdType.FreeAmmoVideo, new VideoAds(VideoAdType.FreeAmmoVideo,
				"AdsManager.lastFreeAmmoVideoPurchased", "AdsManager.videoFreeAmmoPurchased", 100));

			CacheInterstitial();
			// Locks ads for players who have already bought something in this install.
			if (AnalyticsWrapper.count_purchases > 0)
			{
				PlayerProfile.AdsLocked = true;
			}
		}

		void OnDestroy()
		{
			unityAds.OnRewardedVideoEnded = null;
		}

		void UnityAds_OnRewardedVideoShowed(bool isSuccess)
		{
			OnRewardedVideoEnded(isSuccess);
			SoundManager.Instance.RestoreMusicSoundVolume();
		}

		#region Chatrboost

		void CacheInterstitial()
		{
			if (!PlayerProfile.AdsLocked)
			{
				Chartboost.cacheInterstitial(CBLocation.Default);
			}
		}

		void didCloseInterstitial(CBLocation location)
		{
			SoundManager.Instance.RestoreMusicSoundVolume();
		}

		/// <summary>
		/// Routes failures to the dismiss handler so the muted music comes back even when no ad was
		/// shown.
		/// </summary>
		void didFailToLoadInterstitial(CBLocation location, CBImpressionError error)
		{
			Debug.LogError("Ошибка показа CB Interstitial" + error);
			didDismissInterstitial(location);
		}

		void didDismissInterstitial(CBLocation location)
		{
			SoundManager.Instance.RestoreMusicSoundVolume();
		}
		#endregion
	}
}
