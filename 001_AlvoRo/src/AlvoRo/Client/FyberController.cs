/*
 * Wraps the Fyber SDK. Start launches the SDK with manual precaching. Show methods only send
 * requests, and OnAdAvailable starts whatever ad the SDK reports as ready. SDK callbacks are
 * attached only while the component is enabled. A finished rewarded video raises
 * OnRewardedVideoShowed, which AdsManager relays.
 */
using FyberPlugin;
using UnityEngine;

namespace AlvoRo.Client
{
public class FyberController : MonoBehaviour {

    /// <summary>
    /// The empty default delegate lets the event be raised without a null check.
    /// </summary>
    public event System.Action OnRewardedVideoShowed = delegate { };

    public void ShowInterstitial()
    {
        // This only sends a request; the ad plays later, when OnAdAvailable is called back.
        InterstitialRequester.Create().Request();
    }

    public void ShowRewardedVideo()
    {
        RewardedVideoRequester.Create().Request();
    }

    private void Start () 
    {
        InitFyber();
    }

    private void OnEnable()
    {
        // Handlers are attached here and removed in OnDisable, so a disabled controller gets no
        // SDK events.
        FyberCallback.NativeError += OnNativeExceptionReceivedFromSDK;

        FyberCallback.AdAvailable += OnAdAvailable;
        FyberCallback.AdNotAvailable += OnAdNotAvailable;
        FyberCallback.RequestFail += OnRequestFail;

        FyberCallback.AdStarted += OnAdStarted;
        FyberCallback.AdFinished += OnAdFinished;
    }

    private void OnDisable()
    {
        FyberCallback.NativeError -= OnNativeExceptionReceivedFromSDK;

        FyberCallback.AdAvailable -= OnAdAvailable;
        FyberCallback.AdNotAvailable -= OnAdNotAvailable;
        FyberCallback.RequestFail -= OnRequestFail;

        FyberCallback.AdStarted -= OnAdStarted;
        FyberCallback.AdFinished -= OnAdFinished;
    }

    private void InitFyber()
    {
        string appID = "YOUR_FYBER_APP_ID";
        string securityToken = "YOUR_FYBER_SECURITY_TOKEN";

        FyberLogger.EnableLogging(true);

        Fyber.With(appID)
        .WithSecurityToken(securityToken)
        .WithManualPrecaching()
        .Start();
    }

    private void OnNativeExceptionReceivedFromSDK(string message)
    {
        Debug.LogError("Fyber error: " + message);
    }

    private void OnAdAvailable(Ad ad)
    {
        switch (ad.AdFormat)
        {
            case AdFormat.INTERSTITIAL:
                // Both formats start as soon as they are available, so a successful request leads
                // straight to display.
                ad.Start();
                break;

            case AdFormat.REWARDED_VIDEO:
                ad.Start();
                break;
        }
    }

    private void OnAdNotAvailable(AdFormat adFormat)
    {
        switch (adFormat)
        {
            case AdFormat.INTERSTITIAL:
                // An unavailable ad is only logged; no event is raised, so callers waiting for a
                // reward get nothing.
                Debug.Log("Fyber: ad not available.");
                break;

            case AdFormat.REWARDED_VIDEO:
                Debug.Log("Fyber: rewarded video not available.");
                break;
        }
    }

    private void OnRequestFail(RequestError error)
    {
        Debug.LogError("Fyber OnRequestError: " + error.Description);
    }

    private void OnAdStarted(Ad ad)
    {
        switch (ad.AdFormat)
        {
            case AdFormat.INTERSTITIAL:
                break;

            case AdFormat.REWARDED_VIDEO:
                break;
        }
    }

    private void OnAdFinished(AdResult result)
    {
        switch (result.AdFormat)
        {
            case AdFormat.INTERSTITIAL:
                Debug.Log("interstitial closed with result: " + result.Status + "and message: " + result.Message);
                break;

            case AdFormat.REWARDED_VIDEO:
                // The reward fires only when the status is OK and the message is "CLOSE_FINISHED".
                // Any other outcome is only logged.
                if (result.Status == AdStatus.OK && result.Message == "CLOSE_FINISHED")
                {
                    OnRewardedVideoShowed();
                }
                Debug.Log("rewarded video closed with result: " + result.Status + "and message: " + result.Message);
                break;
        }
    }
}
}
