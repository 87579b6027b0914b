/*
 * Limits free video ads to maxVideoPer24hours per 24-hour window. The count and the window start
 * are kept in PlayerPrefs under caller-supplied keys, so the limit survives restarts. The
 * constructor restores both values and resets the count once 24 hours have passed.
 * FreeVideoAvailable also needs an internet connection, and Purchase records a view only when it
 * returns true.
 */
using System;
using UnityEngine;

namespace AlvoRo.Client
{
    public class VideoAds
    {
        public VideoAdType VideoType;
        private string lastVideoPurchasedKey;
        private string videoPurchasedKey;
        private DateTime lastFreeVideoPurchased;
        private int videoPurchased;
        private int maxVideoPer24hours;

        public VideoAds(VideoAdType videoType, string lastVidKey, string vidKey, int maxVideo)
        {
            VideoType = videoType;
            lastVideoPurchasedKey = lastVidKey;
            videoPurchasedKey = vidKey;
            maxVideoPer24hours = maxVideo;

           
            if (PlayerPrefs.HasKey(lastVideoPurchasedKey))
            {
                // The timestamp is stored as the string form of DateTime.ToBinary.
                lastFreeVideoPurchased = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(lastVideoPurchasedKey)));
            }
            else
            {
                lastFreeVideoPurchased = DateTime.Now;
                PlayerPrefs.SetString(lastVideoPurchasedKey, lastFreeVideoPurchased.ToBinary().ToString());
            }

            if (PlayerPrefs.HasKey(videoPurchasedKey))
            {
                videoPurchased = PlayerPrefs.GetInt(videoPurchasedKey);
            }
            
            if ((DateTime.Now - lastFreeVideoPurchased).TotalHours >= 24)
            {
                videoPurchased = 0;
                lastFreeVideoPurchased = DateTime.Now;
                PlayerPrefs.SetString(lastVideoPurchasedKey, lastFreeVideoPurchased.ToBinary().ToString());
                PlayerPrefs.SetInt(videoPurchasedKey, videoPurchased);
            }
        }
        
        public bool FreeVideoAvailable()
        {
            // Each Purchase moves lastFreeVideoPurchased to now, so the 24 hours count from the
            // latest view. For example, with max 3, count 3 and the last view 25 h ago, a video is
            // available through the second test.
            return ((videoPurchased < maxVideoPer24hours || (DateTime.Now - lastFreeVideoPurchased).TotalHours >= 24) 
                        && InternetChecker.IsInternetAvailable);
        }
        
        public void Purchase()
        {
            if (!FreeVideoAvailable())
                return;
            
            lastFreeVideoPurchased = DateTime.Now;
            PlayerPrefs.SetString(lastVideoPurchasedKey, lastFreeVideoPurchased.ToBinary().ToString());
            videoPurchased++;
            PlayerPrefs.SetInt(videoPurchasedKey, videoPurchased);
        }
    }
}
