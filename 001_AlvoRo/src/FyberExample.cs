/*
 * Starts the Fyber SDK when the scene begins, asks for one interstitial and one rewarded video,
 * and lets an on-screen button show each one once the SDK has delivered it. Ads arrive
 * asynchronously through FyberCallback events, which are hooked in OnEnable and unhooked in
 * OnDisable. The handlers keep the delivered Ad in one field per format. A field is non-null only
 * from its AdAvailable until it is shown, started or reported unavailable. Finishing an ad
 * requests the next one of the same format, and errors are only logged.
 */
using UnityEngine;

using FyberPlugin;

public class FyberExample : MonoBehaviour
{
    /// <summary>
    /// Filled by OnAdAvailable; null means no interstitial is ready, so its button does nothing.
    /// </summary>
    private Ad interstitialAd;
    private Ad rewardedVideoAd;

    public void ShowInterstitial()
    {
        if (interstitialAd != null)
        {
            // The field is cleared right after Start so a second press cannot start the same ad
            // again before AdStarted arrives.
            this.interstitialAd.Start();
            this.interstitialAd = null;
        }
    }

    public void ShowRewardedVideo()
    {
        if (rewardedVideoAd != null)
        {
            this.rewardedVideoAd.Start();
            this.rewardedVideoAd = null;
        }
    }

    public void RequestAd()
    {
        // Nothing is returned here; the ad comes back later through AdAvailable, or the request
        // ends in AdNotAvailable or RequestFail.
        InterstitialRequester
            .Create()
            .Request();
    }

    public void RequestVideoAd()
    {
        RewardedVideoRequester
            .Create()
            .Request();
    }

    void Start()
    {
        // The SDK is started before the two requests below are sent to it.
        InitFyber();

        RequestAd();
        RequestVideoAd();
    } 

    void OnGUI()
    {
        if (GUILayout.Button("Show Interstitial")) {
            this.ShowInterstitial();
        }

        if (GUILayout.Button("Show Rewarded video")) {
            this.ShowRewardedVideo();
        }
    }     

    /// <summary>
    /// Unity runs OnEnable before Start, so these handlers are attached before the first requests
    /// can answer.
    /// </summary>
    void OnEnable()
    {
        FyberCallback.NativeError += OnNativeExceptionReceivedFromSDK;

        FyberCallback.AdAvailable += OnAdAvailable;
        FyberCallback.AdNotAvailable += OnAdNotAvailable;
        FyberCallback.RequestFail += OnRequestFail;
        FyberCallback.AdStarted += OnAdStarted;
        FyberCallback.AdFinished += OnAdFinished;
    }

    void OnDisable()
    {
        // Detaching mirrors OnEnable, so a disabled or destroyed component receives no further
        // callbacks.
        FyberCallback.NativeError -= OnNativeExceptionReceivedFromSDK;

        FyberCallback.AdAvailable -= OnAdAvailable;
        FyberCallback.AdNotAvailable -= OnAdNotAvailable;
        FyberCallback.RequestFail -= OnRequestFail;
        FyberCallback.AdStarted -= OnAdStarted;
        FyberCallback.AdFinished -= OnAdFinished;

    }

    void InitFyber()
    {
        Debug.Log("Trying init fyber");

        string appId = "YOUR_APP_ID";  
        string securityToken = "YOUR_SECURITY_TOKEN";


        Fyber
            .With(appId)
            .WithSecurityToken(securityToken)
            .WithManualPrecaching()
            .Start();

        Debug.Log("Fyber inited.");
    }

    void OnNativeExceptionReceivedFromSDK(string message)
    {
        Debug.LogError("Fyber error: " + message);
    }

    void OnAdAvailable(Ad ad)
    {
        // Formats other than these two fall through the switch, and no field changes.
        switch(ad.AdFormat)
        {
            case AdFormat.INTERSTITIAL:
                Debug.Log("Fyber: ad available.");
                this.interstitialAd = ad;

                break;       

            case AdFormat.REWARDED_VIDEO:
                Debug.Log("Fyber: rewarded video available.");
                this.rewardedVideoAd = ad;

                break;
        }
    }

    void OnAdNotAvailable(AdFormat adFormat)
    {
        // Only the slot for the reported format is cleared; an ad already ready in the other slot
        // stays usable.
        switch(adFormat)
        {
            case AdFormat.INTERSTITIAL:
                Debug.Log("Fyber: ad not available.");
                this.interstitialAd = null;

                break;

            case AdFormat.REWARDED_VIDEO:
                Debug.Log("Fyber: rewarded video not available.");
                this.rewardedVideoAd = null;

                break;
        }
    }

    void OnRequestFail(RequestError error)
    {
        // Fields are left as they are and no retry is made; a new request is sent only from
        // OnAdFinished.
        Debug.LogError("Fyber OnRequestError: " + error.Description);
    }

    void OnAdStarted(Ad ad)
    {
        // Clearing the started format's slot means a started ad cannot be offered through the
        // button a second time.
        switch(ad.AdFormat)
        {
        case AdFormat.INTERSTITIAL:
            this.interstitialAd = null;

            break;

        case AdFormat.REWARDED_VIDEO:
            this.rewardedVideoAd = null;

            break;
        }
    }

    void OnAdFinished(AdResult result)
    {
        switch(result.AdFormat)
        {
            case AdFormat.INTERSTITIAL:
                // Every result asks for a new ad, which a later AdAvailable hands to the button.
                RequestAd();

                Debug.Log("interstitial closed with result: " + result.Status  + "and message: " + result.Message);

                break;

            case AdFormat.REWARDED_VIDEO:
                // Rewarded videos follow the same refill path as interstitials.
                RequestVideoAd();

                Debug.Log("rewarded video closed with result: " + result.Status + "and message: " + result.Message);
                break;
        }
    }
}
