/*
 * Handles Google Play Games sign-in and decides how local progress relates to the signed-in
 * account's cloud save. Init checks that Play Services are available, trying to resolve them if
 * not. Unless it is called for achievements, it skips sign-in when the player refused before.
 * StartIntegration signs in and reports the outcome through OnSuccessfulConnection or
 * OnUserRefused, while OnPlayerChanged keeps the static CurrentPlayer in step with the sign-in
 * client. checkNames compares that player's id with the locally stored account to set the static
 * cloudIntegrationStatus, asking the user through a popup when the choice is open. The refusal
 * flag persists in PlayerPrefs, while Clear resets connectionAttempted and the status.
 */
using System;
using System.Collections;
using System.Linq;
using Helpers;
using SA.Android.App;
using SA.Android.Content;
using SA.Android.GMS.Common;
using SA.Android.GMS.Games;
using UnityEngine;
using SA.CrossPlatform.GameServices;
using AlvoRo;
using SA.Foundation.Templates;
using DG.Tweening;

namespace AlvoRo
{
public class Integration : SingletonMonoBehaviour<Integration>
{
    /// <summary>
    /// Raised only from ActionPlayerConnected, that is, after a sign-in not started from
    /// achievements.
    /// </summary>
    public Action OnSuccessfulConnection;
    public Action OnUnsuccessfulConnection;
    /// <summary>
    /// Raised from UserRefused, which covers failed sign-in, failed Play Services resolution, a
    /// missing player and an earlier stored refusal.
    /// </summary>
    public Action OnUserRefused;

    /// <summary>
    /// Static so the static Id and DisplayName properties can read it; null makes both return empty
    /// strings.
    /// </summary>
    static SA.CrossPlatform.GameServices.UM_iPlayer CurrentPlayer;
    private DSPopup popup;
    private bool userAnswered;

    private static string refuseTag = "ConnectionRefused";
    /// <summary>
    /// Stored as 1 or 0 under refuseTag; a missing key reads as false.
    /// </summary>
    public static bool userRefused
    {
        get
        {
            if (PlayerPrefs.HasKey(refuseTag))
            {
	            return PlayerPrefs.GetInt(refuseTag, 0) == 1 ? true : false;
            }

            return false;
        }

        set
        {
            PlayerPrefs.SetInt(refuseTag, value ? 1 : 0);
        }
    }

    /// <summary>
    /// Set true once any sign-in outcome or refusal has been reached, and reset only by Clear.
    /// </summary>
    public static bool connectionAttempted = false;

    /// <summary>
    /// Resets state so a later Init starts fresh: status back to unknown, connectionAttempted
    /// false, cloud saver and achievements cleared, and the player listener detached. The stored
    /// userRefused value is left unchanged.
    /// </summary>
    public void Clear()
    {
        cloudIntegrationStatus = CloudIntegrationStatus.unknown;
        connectionAttempted = false;
        Singleton<CloudSaver>.Instance.Clear();
        Singleton<AchievManager>.Instance.Clear();
        UM_GameService.SignInClient.OnPlayerUpdated.RemoveListener(OnPlayerChanged);
    }

    private void DestroyIntegrationObjectsAndStatics()
    {
	    DSPopup.CreateSystem(String.Empty, "DestroyIntegrationObjectsAndStatics", false);
    }

    public void Init(bool fromAchievements = false)
    {
	    int response = AN_GoogleApiAvailability.IsGooglePlayServicesAvailable();

	    // A call from the achievements screen ignores an earlier refusal, so the player can still
	    // opt in from there.
	    if (!fromAchievements)
	    {
		    if (userRefused)
		    {
			    UserRefused();
			    return;
		    }
	    }

	    if (response == (int)AN_ConnectionResult.SUCCESS)
	    {
		    StartIntegration(fromAchievements);
	    }
	    else
	    {
		    Debug.Log("Google Api not avaliable on current device, trying to resolve");
		    // If resolution fails, the player is treated as having refused, and that refusal is
		    // saved.
		    AN_GoogleApiAvailability.MakeGooglePlayServicesAvailable(result =>
		    {
			    if (result.IsSucceeded)
			    {
				    StartIntegration(fromAchievements);
			    }
			    else
			    {
				    UserRefused();
			    }
		    });
	    }
    }

    public void StartIntegration(bool fromAchievements = false)
    {
	    AndroidJNIHelper.debug = false;

	    // Starting sign-in clears the stored refusal; UserRefused sets it again on failure.
	    userRefused = false;

	    // Removing before adding leaves exactly one OnPlayerChanged listener however often this
	    // runs.
	    UM_GameService.SignInClient.OnPlayerUpdated.RemoveListener(OnPlayerChanged);
	    UM_GameService.SignInClient.OnPlayerUpdated.AddListener(OnPlayerChanged);
	    
	    UM_GameService.SignInClient.SingIn(result =>
	    {
		    Debug.Log("SignIn IsSucceeded: " + result.IsSucceeded);
		    if (result.IsSucceeded)
		    {
			    Debug.Log("SignIn Succeeded " + CurrentDisplayName);
			    DSPopup.CreateSystem("Connected " + CurrentDisplayName, "from Achievements ? " + fromAchievements, true);
			    // On the achievements path, cloud saving and achievements are initialised after a
			    // 0.3 s unscaled delay and the achievements UI opens; OnSuccessfulConnection is
			    // not raised on this path.
			    if (fromAchievements)
			    {
				    DOVirtual.DelayedCall(0.3f, () =>
				    {
					    DSPopup.CreateSystem("Connected from Achievements" + CurrentDisplayName, "opening achievements UI", true);
					    
					    Singleton<CloudSaver>.Instance.Init();
					    Singleton<AchievManager>.Instance.Init();
					    ShowAchievementsUI();
				    }, true);
			    }
			    else
			    {
				    ActionPlayerConnected();
			    }
		    }
		    else
		    {
			    DSPopup.CreateSystem("Login Error", "code : " + result.Error.Code, true);
				    
			    // Retries with the same flag; the return skips setting connectionAttempted, which
			    // the retry's own callback sets.
			    if (result.Error.Code == 8) // server error, try again
			    {
				    StartIntegration(fromAchievements);
				    return;
			    }

			    // These codes only add a diagnostic popup; every failure that is not retried ends
			    // in UserRefused.
			    if (result.Error.Code == 12501 || result.Error.Code == 16)
			    {
				    DSPopup.CreateSystem("Юзер действительно отказался от логина", "Продолжаем игру оффлайн", true);
			    }
			    
			    UserRefused();
		    }

		    connectionAttempted = true;
	    });
    }

    private void ActionPlayerConnected()
    {
	    connectionAttempted = true;
	    OnSuccessfulConnection?.Invoke();
    }

    /// <summary>
    /// Saves the refusal, switches the status to continueWithoutSaving so cloudEnabled turns false,
    /// and writes PlayerPrefs to disk right away.
    /// </summary>
    private void UserRefused()
    {
	    connectionAttempted = true;
	    userRefused = true;
	    cloudIntegrationStatus = CloudIntegrationStatus.continueWithoutSaving;
	    PlayerPrefs.Save();
	    OnUserRefused?.Invoke();
    }

    /// <summary>
    /// Runs on each player update from the sign-in client; a null player is handled as a refusal.
    /// </summary>
    private void OnPlayerChanged()
    {
	    CurrentPlayer = UM_GameService.SignInClient.PlayerInfo.Player;
	    if (CurrentPlayer != null)
	    {
		    DSPopup.CreateSystem("OnPlayerChanged!", CurrentDisplayName + " : " + CurrentId, true);
	    }
	    else
	    {
		    connectionAttempted = true;
		    DSPopup.CreateSystem("OnPlayerChanged!", "NO LOGIN!", true);
		    UserRefused();
	    }
    }

	public static string CurrentId
	{
		get { return (CurrentPlayer == null) ? string.Empty : CurrentPlayer.Id; }
	}

	public static string CurrentDisplayName
	{
		get { return (CurrentPlayer == null) ? string.Empty : CurrentPlayer.DisplayName; }
	}

	//--------------------------------------
	// ACHIEVEMENT
	//--------------------------------------

	public enum CloudIntegrationStatus
	{
		unknown = 0,
		samePlayer,
		newPlayerClaimProgress,
		newPlayerClearProgress,
		continueWithoutSaving
	}

	/// <summary>
	/// When not connected, it falls back to Init(true), whose successful sign-in calls this method
	/// again after initialising cloud and achievements.
	/// </summary>
	public void ShowAchievementsUI()
	{
		if (IsConnected)
		{
			AN_AchievementsClient client = AN_Games.GetAchievementsClient();
			client.GetAchievementsIntent(result =>
			{
				if (result.IsSucceeded)
				{
					AN_Intent intent = result.Intent;

					AN_ProxyActivity proxy = new AN_ProxyActivity();
					proxy.StartActivityForResult(intent, intentResult =>
					{
						// The proxy activity is finished in its result callback, whatever the
						// result.
						proxy.Finish();
						DSPopup.CreateSystem("Achievements window closed: ", "previously logged user\n" + CurrentDisplayName, true);
					});
				}
				else
				{
					Debug.Log("Failed to Get Achievements Intent " + result.Error.FullMessage);
				}
			});

			Debug.Log("Showing Achievements UI");
		}
		else
		{
			Init(true);
		}
	}

	public static bool IsConnected
	{
		get
		{
			// Also needs a non-empty id, so it stays false until OnPlayerChanged has stored a
			// player.
			return UM_GameService.SignInClient.PlayerInfo.State == UM_PlayerState.SignedIn &&
			       CurrentId != String.Empty;
		}
	}

	// ----------------------------
	// CLOUD

	public static bool cloudEnabled
	{
		// Every status except continueWithoutSaving counts as enabled, including unknown.
		get { return cloudIntegrationStatus != CloudIntegrationStatus.continueWithoutSaving; }
	}

	public static CloudIntegrationStatus cloudIntegrationStatus = CloudIntegrationStatus.unknown;

	/// <summary>
	/// Equal ids give samePlayer, and an empty local id gives newPlayerClaimProgress. A different
	/// id gives newPlayerClearProgress when a cloud save existed at start, and otherwise leaves the
	/// status unknown until the user answers in CloudUserDialog.
	/// </summary>
	public void checkNames()
	{
		Debug.Log("Checking names!");
		string currentLocalID = PlayerProfile.accountId;
		DSPopup.CreateSystem("Checking names", currentLocalID + " и " + CurrentId, false);
		if (currentLocalID == CurrentId)
		{
			Debug.Log("Local Player Id == Google Player Id. Everything is good to go.");
			cloudIntegrationStatus = CloudIntegrationStatus.samePlayer;
			DSPopup.CreateSystem("OK", "Текущий локальный прогресс принадлежит " + PlayerProfile.accountName, true);
		}
		else
		{
			if (currentLocalID.Equals(string.Empty))
			{
				DSPopup.CreateSystem("Attention",
				                     "Текущий локальный прогресс никому не принадлежит. Присваиваем для " +
				                     CurrentDisplayName, true);
				cloudIntegrationStatus = CloudIntegrationStatus.newPlayerClaimProgress;
			}
			else
			{
				DSPopup.CreateSystem("Integration : Check Names " + Time.time,
				                     "Аккаунт сменился! \n" + PlayerProfile.accountName + " на " + CurrentDisplayName + "\n"
				                                                                                                      +
				                                                                                                      "cloudSaveAvailableOnStart = " + CloudSaver.cloudSaveAvailableOnStart, true);
				
				if (CloudSaver.cloudSaveAvailableOnStart)
				{
					cloudIntegrationStatus = CloudIntegrationStatus.newPlayerClearProgress;
				}
				else
				{
					StartCoroutine(CloudUserDialog());
				}
			}
		}
	}

	/// <summary>
	/// Creates the popup only while none is open, since AnyCallback clears the field. It then
	/// checks once a second by nesting itself until Yes sets newPlayerClearProgress or No sets
	/// continueWithoutSaving, moving the status off unknown.
	/// </summary>
	IEnumerator CloudUserDialog()
	{
		if (popup == null)
		{
            string cloudMessage = Singleton<LocalizationManager>.Instance.Get("cloud_message");
            string localPlayer = string.Format(cloudMessage,
                "<color=#fed004ff>" + PlayerProfile.accountName + "</color>",
                "<color=#fed004ff>" + CurrentDisplayName + "</color>");
            // In the localized text, "##" marks line breaks.
            localPlayer = localPlayer.Replace("##", "\n");

			popup = DSPopup.Create(Singleton<LocalizationManager>.Instance.Get("cloud_title"),
			                       localPlayer,
			                       Singleton<LocalizationManager>.Instance.Get("cloud_clear"),
			                       Singleton<LocalizationManager>.Instance.Get("ui.gameover.continue"),
			                       true, null);
			
			popup.YesCallback = () =>
			{
				DSPopup.CreateSystem("YES", "answered yes. sooooo.....", false);
				cloudIntegrationStatus = CloudIntegrationStatus.newPlayerClearProgress;
			};

			popup.NoCallback = () => { cloudIntegrationStatus = CloudIntegrationStatus.continueWithoutSaving; };
			popup.AnyCallback = () => { popup = null; };
		}

		yield return new WaitForSeconds(1f);

		if (cloudIntegrationStatus == CloudIntegrationStatus.unknown)
		{
			yield return StartCoroutine(CloudUserDialog());
		}
	}
}
}
