/*
 * Picks the social network for the running platform and starts a login at construction, unless the
 * build is premium or an earlier login failed. A failed login is remembered in PlayerPrefs through
 * NeedLogin, so later sessions skip the automatic attempt. Server articles are handled separately:
 * InitNews requests them, and ArticlesAvailable becomes true only after the init callback reports
 * at least one article, when OnArticlesInitializated fires.
 */
using System;
using UnityEngine;
using TalriNixSDK.API;

namespace AlvoRo.Client
{
    
    public class SocialManager : Singleton<SocialManager>
    {
        public SocialNetwork.SocialNetworkProfiler ActualSocialNetwork { get; private set; }
        public bool ArticlesAvailable { get; private set; }
        
        public SocialManager()
        {
            InitSocialNetwork();
        }
        
        public void Init()
        {
        }
        
        public event Action OnArticlesInitializated = () => {};
        /// <summary>
        /// True while the failure key is absent; setting false writes the key, and setting true
        /// deletes it.
        /// </summary>
        public bool NeedLogin
        {
            get
            {
                return !PlayerPrefs.HasKey("SocialManager.loginFailed");
            }
            set
            {
                if (value)
                {
                    PlayerPrefs.DeleteKey("SocialManager.loginFailed");
                }
                else
                {
                    PlayerPrefs.SetInt("SocialManager.loginFailed", 1);
                }
            }
        }
        
        public void InitSocialNetwork()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                ActualSocialNetwork = SocialNetwork.SocialNetworkProfiler.GameCenter;
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                ActualSocialNetwork = SocialNetwork.SocialNetworkProfiler.GooglePlay;
            }
            else
            {
                // Every platform other than iPhone and Android falls back to this network.
                ActualSocialNetwork = SocialNetwork.SocialNetworkProfiler.Amazon;
            }

            if (BuildConfiguration.Premium || !NeedLogin)
                return;
            
            TalriNixSDK.API.SocialNetwork.RegisterLoginCallback(LoginCallBack);
            TalriNixSDK.API.SocialNetwork.ProfileSocialNetworkLogin(ActualSocialNetwork, false, false);
        }
        
        public void InitNews()
        {
            if (!ServerArticles.IsSupported())
            {
                Debug.LogError("SocialManager error: Server articles not supported via config.");
                
                ArticlesAvailable = false;
            }
            else
            {
                ServerArticles.Init(0, ServerArticlesInitCallBack);
            }
        }
        
        public void ShowArticles()
        {
            if (ArticlesAvailable)
            {
                ServerArticles.Show();
            }
        }

        public bool IsLogined()
        {
            return TalriNixSDK.API.SocialNetwork.IsLogined(ActualSocialNetwork);
        }
        
        
        public void LoginCallBack(int result, int network)
        {
            // Any nonzero result counts as a failure and turns off automatic login for later
            // sessions.
            if (result != 0)
            {
                NeedLogin = false;
                Debug.LogErrorFormat("SocialManager error: Cannot login to network with id {0}.", network);
            }
        }
        
        public void ServerArticlesInitCallBack(int channel, int Qty)
        {
            Debug.Log("ServerArticlesInitCallBack. channel = " + channel + " , Qty = " + Qty);
            
            // Zero articles leaves ArticlesAvailable false, so ShowArticles does nothing, but the
            // event still fires.
            ArticlesAvailable = Qty > 0;
            
            OnArticlesInitializated();
        }
    }
}
