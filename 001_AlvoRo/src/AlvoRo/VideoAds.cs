/*
 * Counts video views for one ad type over a 24-hour window, kept in PlayerPrefs under two keys
 * supplied by the caller. One key holds the last view time as a DateTime.ToBinary string, and the
 * other holds the count. The constructor loads both and resets the count once 24 hours have passed
 * since the last view. Purchase records a view.
 */
using UnityEngine;
using System;
using AlvoRo;
using SA.Foundation.Templates;
using SA.Android.Vending.Billing;

namespace AlvoRo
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

      if (PlayerPrefs.HasKey(lastVideoPurchasedKey)) {
          // With no saved time, the window starts now and is saved right away.
          lastFreeVideoPurchased = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(lastVideoPurchasedKey)));
      }
      else { 
          lastFreeVideoPurchased = DateTime.Now;
          PlayerPrefs.SetString(lastVideoPurchasedKey, lastFreeVideoPurchased.ToBinary().ToString());
      }

      if (PlayerPrefs.HasKey(videoPurchasedKey)) {
          videoPurchased = PlayerPrefs.GetInt(videoPurchasedKey);
      }

      // For example, a last view at 10:00 yesterday seen at 11:00 today is 25 hours old, so the
      // count drops to 0 and the window restarts now.
      if ((DateTime.Now - lastFreeVideoPurchased).TotalHours >= 24) {
          videoPurchased = 0;
          lastFreeVideoPurchased = DateTime.Now;
          PlayerPrefs.SetString(lastVideoPurchasedKey, lastFreeVideoPurchased.ToBinary().ToString());
          PlayerPrefs.SetInt(videoPurchasedKey, videoPurchased);
      }
    }

    /// <summary>
    /// Availability depends only on the internet check, not on videoPurchased or
    /// maxVideoPer24hours.
    /// </summary>
    public bool FreeVideoAvailable() {
        return (InternetChecker.InternetIsON);
    }

    public void Purchase() {

        if (!FreeVideoAvailable())
        { return; }

        // Every view moves the stored time, so the 24-hour reset counts from the most recent view.
        lastFreeVideoPurchased = DateTime.Now;
        PlayerPrefs.SetString(lastVideoPurchasedKey, lastFreeVideoPurchased.ToBinary().ToString()); 
        videoPurchased++;
        PlayerPrefs.SetInt(videoPurchasedKey, videoPurchased);
    }
  }
}
