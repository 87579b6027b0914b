/*
 * Exercises the SDK's social network features against one network at a time, chosen by the enum in
 * NETWORK_FOR_TEST. Most actions register a callback first and then start the request, so results
 * arrive later in the matching handler and are logged or shown in a popup. Login and logout
 * results, and switching networks, decide which buttons are active: the login control when logged
 * out, and all the others when logged in. Submitting and fetching data use the same field name, so
 * a submitted string can be read back through GetData.
 */
using System.Collections.Generic;
using System.Text;
using AOT;
using UnityEngine;
using System;
using TalriNixSDK.API;

public class SocialNetworks : MonoBehaviour {

    public GameObject loginBut;
    public GameObject logoutBut;
    public GameObject publishBut;
    public GameObject getFriendListBut;
    public GameObject getUserDataBut;
    public GameObject getScoresBut;
    public GameObject invite;
    public GameObject submitData;
    public GameObject getData;

    /// <summary>
    /// Not assigned anywhere else, so it starts at the enum value 0 and changes only through
    /// NextNetwork.
    /// </summary>
    private SocialNetwork.SocialNetworkProfiler NETWORK_FOR_TEST;

    private const string GET_DATA_TEST_FIELD = "test";


    public void IsLogined()
    {
        bool res = SocialNetwork.IsLogined(NETWORK_FOR_TEST);
        TalriNixSDK.API.GUI.ShowPopUp("nativeIsLogined return " + res);
    }

    public void GetNetworkName()
    {
        string res = SocialNetwork.GetSocialNetworkName(NETWORK_FOR_TEST);
        TalriNixSDK.API.GUI.ShowPopUp("Current network is " + res);
        Debug.Log("Current network is " + res);
    }

    public void NetworkSupported()
    {
        bool res = SocialNetwork.NetworkSupported(NETWORK_FOR_TEST);
        TalriNixSDK.API.GUI.ShowPopUp("NetworkSupported return " + res);
    }

    [MonoPInvokeCallback(typeof(SocialNetwork.NetworkResultCallback))]
    public void NetworkCB(int result, int network)
    {
        TalriNixSDK.API.GUI.ShowPopUp("NetworkCB result = " + result + " network = " + network);
    }

    public void LoginCB(int result, int network)
    {
        TalriNixSDK.API.GUI.ShowPopUp("LoginCB result = " + result + " network = " + network);
        // A result of 0 is treated as success and enables the logged-in controls.
        if (result == 0)
        {
            ShowButtons();
        }
    }

    public void Login()
    {
        // Stops before registering the callback when the network is unsupported, so no login
        // request is made.
        if(!SocialNetwork.NetworkSupported(NETWORK_FOR_TEST))
        {
            TalriNixSDK.API.GUI.ShowPopUp("Login failed, network unavailable");
            return;
        }

        SocialNetwork.RegisterLoginCallback(LoginCB);
        SocialNetwork.ProfileSocialNetworkLogin(NETWORK_FOR_TEST, true, true);
    }

    [MonoPInvokeCallback(typeof(SocialNetwork.NetworkResultCallback))]
    public void LogoutCB(int result, int network)
    {
        TalriNixSDK.API.GUI.ShowPopUp("LogoutCB result = " + result + " network = " + network);
        // A result of 0 hides the logged-in controls and brings the login control back.
        if (result == 0)
        {
            HideButtons();
        }
    }

    public void Logout()
    {
        if (!SocialNetwork.NetworkSupported(NETWORK_FOR_TEST))
        {
            TalriNixSDK.API.GUI.ShowPopUp("Login failed, network unavailable");
            return;
        }

        SocialNetwork.RegisterLogoutCallback(LogoutCB);
        SocialNetwork.ProfileSocialNetworkLogout(NETWORK_FOR_TEST, true, true);
    }

    public void Publish()
    {
        // Publish results go to NetworkCB, which shows the raw result and network codes.
        SocialNetwork.RegisterPublishCB(NetworkCB);
        SocialNetwork.Publish(NETWORK_FOR_TEST, "https://images.example/sample/picture.jpg", "Name", "caption", "description",
            "https://images.example/sample/picture.jpg", true, true);
    }

    static public void FriendListCB(SocialNetwork.SNUser[] users)
    {
        Debug.Log("FriendListCB.");
        foreach(SocialNetwork.SNUser user in users)
        {
            Debug.Log("user.name = " + user.name + " user.id = " + user.id);
        }

    }

    public void GetFriendList()
    {
        // Only registers the friend-list callback; FriendListCB runs when the SDK delivers a list.
        SocialNetwork.RegisterFriendListCallback(FriendListCB);
    }

    public void GetUserData()
    {
        // The friend-list callback is registered here as well, before the profile info request for
        // the current network.
        SocialNetwork.RegisterFriendListCallback(FriendListCB);
        TalriNixSDK.API.Profile.GetActiveProfileInfo(NETWORK_FOR_TEST);
    }

    public void GetScoresCB(int error, Scores.Score[] scores)
    {
        Debug.Log("GetScoresCB. error = " + error);
        foreach (Scores.Score score in scores)
        {
            Debug.Log("score.Name = " + score.Name + " score.Position = " + score.Position);
            // Logs an extra line for scores that have the User flag set.
            if(score.User)
            {
                Debug.Log("score.user == true!!!");
            }
        }
    }

    public void GetScores()
    {
        Scores.RegisterGetScoresCallBack(GetScoresCB);
        // Submits a score of 0 and then requests scores, so the results reaching GetScoresCB can
        // include the new submission.
        Scores.SubmitScores(0, 0, NETWORK_FOR_TEST, true, true);
        Scores.GetScores(0, NETWORK_FOR_TEST, 0, 10, 10, 10, true, true);
    }

    static public void SyncAchievementsCB(int result, Dictionary<int, int> achievements)
    {
        Debug.Log("SyncAchievementsCB");
        foreach(KeyValuePair<int,int> ach in achievements)
        {
            Debug.Log("achievements index = " + ach.Key + " value = " + ach.Value);

        }
    }

    public void SyncAchievements()
    {
        SocialNetwork.RegisterSynchAchievementsCallBack(SyncAchievementsCB);
        Dictionary<int, int> achievements = new Dictionary<int, int>();
        // Sends one achievement, index 0 with value 100; the callback logs each index and value it
        // receives.
        achievements.Add(0, 100);
        SocialNetwork.ProfileSyncAchievements(NETWORK_FOR_TEST, achievements, true, true); 
    }

    public void SubmitData()
    {
        // Encodes the text as UTF-8 bytes; GetDataCB decodes with UTF-8 as well, so the string
        // round-trips.
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes("тестовая строка test string");
        SocialNetwork.SubmitData(NETWORK_FOR_TEST, GET_DATA_TEST_FIELD, bytes, true, true);
    }

    static public void GetDataCB(Dictionary<string, byte[]> dataPair)
    {
        Debug.Log("GetDataCB");
        // A null dictionary is logged and skipped; an empty one logs only the header line.
        if(dataPair == null)
        {
            Debug.Log("GetDataCB dataPair is null");
            return;
        }

        foreach (KeyValuePair<string, byte[]> kvp in dataPair)
        {
            string strVal = System.Text.Encoding.UTF8.GetString(kvp.Value);
            Debug.Log("Key = " + kvp.Key + " Value = " + strVal);
        }
    }

    public void GetData()
    {
        SocialNetwork.RegisterGetDataCallback(GetDataCB);
        string[] fields = { GET_DATA_TEST_FIELD };
        SocialNetwork.GetData(NETWORK_FOR_TEST, fields, true, true);
    }

    private void ShowAchievementsCB(int result)
    {
        Debug.Log("ShowAchievementsCB result = " + result);
        TalriNixSDK.API.GUI.ShowPopUp("ShowAchievementsCB result = " + result);
    }

    public void ShowAchievements()
    {
        SocialNetwork.RegisterShowAchievementsCallBack(ShowAchievementsCB);
        SocialNetwork.ShowAchievements(NETWORK_FOR_TEST, true, true);
    }

    public void Invite()
    {
        SocialNetwork.Invite(NETWORK_FOR_TEST, "Invite!", true, true);
    }

    public void NextNetwork()
    {
        // Steps to the next enum value and wraps to 0 when it reaches the number of names, e.g.
        // with 3 names it cycles 0, 1, 2, 0. This relies on the values running from 0 without
        // gaps.
        NETWORK_FOR_TEST+=1;
        if(Enum.GetNames(typeof(SocialNetwork.SocialNetworkProfiler)).Length == (int)NETWORK_FOR_TEST)
        {
            NETWORK_FOR_TEST = 0;
        }

        // Sets the buttons to match the new network's login state, so the controls always reflect
        // the currently selected network.
        if (SocialNetwork.IsLogined(NETWORK_FOR_TEST))
        {
            ShowButtons();
        }
        else
        {
            HideButtons();
        }

        GetNetworkName();
    }

    private void HideButtons()
    {
        loginBut.SetActive(true);
        logoutBut.SetActive(false);
        publishBut.SetActive(false);
        getFriendListBut.SetActive(false);
        getUserDataBut.SetActive(false);
        getScoresBut.SetActive(false);
        invite.SetActive(false);
        submitData.SetActive(false);
        getData.SetActive(false);
    }

    private void ShowButtons()
    {
        loginBut.SetActive(false);
        logoutBut.SetActive(true);
        publishBut.SetActive(true);
        getFriendListBut.SetActive(true);
        getUserDataBut.SetActive(true);
        getScoresBut.SetActive(true);
        invite.SetActive(true);
        submitData.SetActive(true);
        getData.SetActive(true);
    }
}
