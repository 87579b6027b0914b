/*
 * Toggles the small and full-screen banners. Each press re-initializes the banner and then either
 * plays or stops it based on a per-banner flag.
 */
using UnityEngine;
using TalriNixSDK.Banners;
using TalriNixSDK.Extern;

public class Baners : MonoBehaviour
{
    /// <summary>
    /// Both flags start false, so the first press calls Stop and the second calls Play.
    /// </summary>
    bool hcSmall;
    bool hcFull;

    public void HCSmall()
    {
        TalriNixSDK.Banners.TalriNixSmall.Initialize(TalrinixAD.MoveType.SQUISH, TalrinixAD.Align.BOTTOM_CENTER, 0, 0);
        if (hcSmall)
        {
            TalriNixSDK.Banners.TalriNixSmall.Play();
        }
        else
        {
            TalriNixSDK.Banners.TalriNixSmall.Stop();
        }

        hcSmall = !hcSmall;
    }

    public void HCFull()
    {
        TalriNixSDK.Banners.TalriNixFull.Initialize(TalrinixAD.MoveType.NONE);
        if (hcFull)
        {
            TalriNixSDK.Banners.TalriNixFull.Play();
        }
        else
        {
            TalriNixSDK.Banners.TalriNixFull.Stop();
        }

        hcFull = !hcFull;
    }
}
