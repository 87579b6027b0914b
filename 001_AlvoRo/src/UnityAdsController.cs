/*
 * Shows Unity Ads interstitial and rewarded placements. Game time is paused while an ad is up and
 * set back to normal when the result comes in. Init must succeed first, because ShowAdWhenReady
 * does nothing until Advertisement is initialized. The placement shown is kept in lastPlacement so
 * the shared result handler knows whether to report a reward through OnRewardedVideoEnded.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;
using AlvoRo;

public class UnityAdsController : SingletonMonoBehaviour<UnityAdsController>
{
    bool inited = false;

    /// <summary>
    /// Both callbacks default to no-op delegates, so they can be invoked without a null check
    /// unless a caller assigns null.
    /// </summary>
    public System.Action<bool> OnRewardedVideoEnded = (a) => { };
    public System.Action OnAnyAdClosed = () => { };

    string lastPlacement;
    string interstitialPlacement = "video";
    string rewardedPlacement = "rewardedVideo";

    public UnityAdsController() {
    }

    public void Init()
    {
        if (Advertisement.isSupported)
        {
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
            inited = true;
        }
        else { Debug.LogError("Advertisement.isSupported? " + Advertisement.isSupported); }
    }

    public void ShowInterstitial()
    {
        StartCoroutine(ShowAdWhenReady(interstitialPlacement));
    }

    public void ShowRewardedVideo()
    {
        StartCoroutine(ShowAdWhenReady(rewardedPlacement));
    }

    IEnumerator ShowAdWhenReady(string placement) {
        if (!Advertisement.isInitialized) {
            yield break;
        }
        // Setting timeScale to 0 freezes gameplay. HandleShowResult sets it back to 1.
        Time.timeScale = 0.0f;
        // The result callback does not receive the placement, so it is remembered here. A second
        // ad started before the first ends overwrites it.
        lastPlacement = placement;
        var options = new ShowOptions { resultCallback = HandleShowResult };
        Advertisement.Show(placement, options);
        AlvoRo.SoundManager.Instance.SetMusicSoundVolumeTo0 (false);
        Debug.Log("UnityAd Starting " + placement);
        yield break;
    }

    void HandleShowResult(ShowResult result)
    {
      // OnAnyAdClosed fires for every placement and result. A reward is reported only for the
      // rewarded placement: Finished passes true, while Skipped and Failed pass false.
      OnAnyAdClosed();
      Time.timeScale = 1.0f;
        if (lastPlacement == rewardedPlacement)
        {
            if (result == ShowResult.Finished)
            {
                Debug.Log("Video completed - Offer a reward to the player");
                OnRewardedVideoEnded(true);
            }
            else if (result == ShowResult.Skipped)
            {
                OnRewardedVideoEnded(false);
                Debug.LogWarning("Video was skipped - Do NOT reward the player");
            }
            else if (result == ShowResult.Failed)
            {
                OnRewardedVideoEnded(false);
                Debug.LogError("Video failed to show");
            }
        }
    }
}
