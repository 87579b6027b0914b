using UnityEngine;
using DS.Utils;

#if UNITY_ANDROID
using ChartboostSDK;
#endif

namespace DS.Services
{
    public class AdsManager : MonoBehaviour
    {
        private const int RaidWithoutAdsCount = 5;
        private int currentRaidCount;

        public bool NeedShowAds()
        {
            return currentRaidCount >= RaidWithoutAdsCount && !PlayerPrefs.HasKey("AdsLocked");
        }

        public bool NeedShowRateMenu()
        {
            return !PlayerPrefs.HasKey("GameWasRated") && currentRaidCount == RaidWithoutAdsCount - 1;
        }

        public void GameRated()
        {
            PlayerPrefs.SetInt("GameWasRated", 1);
        }

        public void IncreaseRaidCount()
        {
            currentRaidCount++;
        }

        public void ShowAds()
        {
#if UNITY_ANDROID
            Chartboost.showInterstitial(CBLocation.HomeScreen);
#endif
        }
    }
}
