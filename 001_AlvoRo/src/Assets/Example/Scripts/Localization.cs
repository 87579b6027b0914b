/*
 * Steps through and inspects the SDK's localizations from scene buttons. Each method calls one
 * Localization query and puts the returned index or names into an SDK popup. Moving to the next or
 * previous localization also reports the index that is active afterwards.
 */
namespace Assets.Example.Scripts
{
    using System.Text;
    using UnityEngine;
    using TalriNixSDK.API;

    public class Localization : MonoBehaviour
    {
        public void GetIndexOfNextLocalization()
        {
            // ActivateNext switches the localization and returns the index now active, so the
            // popup shows the new position rather than the old one.
            int res = TalriNixSDK.API.Localization.ActivateNext();
            TalriNixSDK.API.GUI.ShowPopUp("Current index of localization is  " + res);
        }

        public void GetIndexOfPrevLocalization()
        {
            int res = TalriNixSDK.API.Localization.ActivatePrev();
            TalriNixSDK.API.GUI.ShowPopUp("Current index of localization is  " + res);
        }

        public void GetIndexOfActiveLocalization()
        {
            int res = TalriNixSDK.API.Localization.GetActiveLocalizationIndex();
            TalriNixSDK.API.GUI.ShowPopUp("Current index of localization is  " + res);
        }

        public void GetShortNameOfActiveLocalization()
        {
            string res = TalriNixSDK.API.Localization.GetActiveLocalizationShort();
            TalriNixSDK.API.GUI.ShowPopUp("Short name of localization is  " + res);
        }

        public void GetShortNames()
        {
            string[] res = TalriNixSDK.API.Localization.GetShortNames();
            StringBuilder sb = new StringBuilder();
            // Joins the names with a trailing space each, e.g. {"en","ru"} gives "en ru "; an
            // empty array leaves only the "Short names: " prefix.
            foreach (string str in res)
            {
                sb.Append(str + " ");
            }

            TalriNixSDK.API.GUI.ShowPopUp("Short names: " + sb.ToString());
        }

        public void GetFullNameOfActiveLocalization()
        {
            // The active localization's full name comes back as an array, so it is joined the same
            // way as the short names.
            string[] res = TalriNixSDK.API.Localization.GetActiveLocalizationFullName();
            StringBuilder sb = new StringBuilder();
            foreach (string str in res)
            {
                sb.Append(str + " ");
            }

            TalriNixSDK.API.GUI.ShowPopUp("Full names: " + sb.ToString());
        }
    }
}
