/*
 * Decides whether ads may be shown and alternates interstitials between the Fyber controller and
 * Chartboost. It also counts raids to decide when to offer the rate prompt. Start builds one
 * VideoAds tracker per rewarded video type and forwards the Fyber controller's rewarded-video
 * event to this class's own subscribers. FreeVideoAvailable and PurchaseFreeVideo read videoAds,
 * which stays null until Start has run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo.Client
{
public enum VideoAdType : byte
{
	EnergyVideo = 0,
	FreeAmmoVideo,
	SecondLifeVideo,
}

public class AdsManager : MonoBehaviour
{
	private const int LaunchCountWithoutAds = 2;
	private const int ShowRateGameMenuRaidNum = 4;

    [SerializeField]
    private FyberController fyber;

	private int currentRaidCount;
	private int bannersShowed;

	private Dictionary<VideoAdType, VideoAds> videoAds;

	public event System.Action OnRewardedVideoShowed = delegate { };

	public bool NeedShowAds()
	{
		// Ads begin only after more than two launches: a LaunchCount of 3 passes, 2 does not.
		// AdsLocked blocks ads at any launch count.
		return (PlayerProfile.LaunchCount > LaunchCountWithoutAds) &&
			!PlayerProfile.AdsLocked;
	}

	public bool NeedShowRateMenu()
	{
		// The raid count is compared for equality, so the rate menu is offered only while the
		// count is exactly 4. It is also skipped whenever ads are due or the build is Premium.
		return !PlayerProfile.GameWasRated && currentRaidCount == ShowRateGameMenuRaidNum && !NeedShowAds() && !BuildConfiguration.Premium;
	}

	public bool FreeVideoAvailable(VideoAdType type)
	{
		return videoAds.ContainsKey(type) ? videoAds[type].FreeVideoAvailable() : false;
	}

	public void PurchaseFreeVideo(VideoAdType type)
	{
		if (videoAds.ContainsKey(type))
		{
			videoAds[type].Purchase();
		}
	}

	public void IncreaseRaidCount()
	{
		++currentRaidCount;
	}

	public void ShowAds()
	{
		if (!NeedShowAds())
		{
			return;
		}

		// Even counts (0, 2, 4…) go to Fyber and odd counts go to Chartboost. The counter only
		// advances when ads are allowed.
		if (bannersShowed % 2 == 0)
		{
            fyber.ShowInterstitial();
		}
		else
		{
			ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.HomeScreen);
		}

		++bannersShowed;
	}

	public void ShowVideoAds()
	{
		fyber.ShowRewardedVideo();
	}

	private void Start()
	{
		videoAds = new Dictionary<VideoAdType, VideoAds>();
		videoAds.Add(VideoAdType.EnergyVideo, new VideoAds(VideoAdType.EnergyVideo, "AdsManager.lastFreeVideoPurchased",
			"AdsManager.videoPurchased", 3));
		videoAds.Add(VideoAdType.FreeAmmoVideo, new VideoAds(VideoAdType.FreeAmmoVideo, "AdsManager.lastFreeAmmoVideoPurchased",
			"AdsManager.videoFreeAmmoPurchased", 3));
		videoAds.Add(VideoAdType.SecondLifeVideo, new VideoAds(VideoAdType.SecondLifeVideo, "AdsManager.lastSecondLifeVideoPurchased",
			"AdsManager.videoSecondLifePurchased", 3));

		if (!PlayerProfile.AdsLocked)
		{
			// Chartboost's HomeScreen interstitial is cached up front so that ShowAds has one
			// ready, unless ads are locked.
			ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.HomeScreen);
		}

		// OnDestroy removes this subscription again.
		fyber.OnRewardedVideoShowed += Fyber_OnRewardedVideoShowed;
	}

	private void OnDestroy()
	{
		fyber.OnRewardedVideoShowed -= Fyber_OnRewardedVideoShowed;
	}

	private void Fyber_OnRewardedVideoShowed()
	{
		OnRewardedVideoShowed();
	}
}
}
