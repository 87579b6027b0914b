/*
 * Forwards button presses to the SDK's GUI API: shows the rate-me window and reports whether it
 * appeared, shows a fixed popup, and passes the error and progress-bar flags through unchanged.
 */
namespace Assets.Example.Scripts
{
    using UnityEngine;
    using TalriNixSDK.API;

    public class GUI : MonoBehaviour
    {
        public void ShowRateMe()
        {
            bool result = TalriNixSDK.API.GUI.ShowRateMe();
            TalriNixSDK.API.GUI.ShowPopUp("window is shown:  " + result);
        }

        public void ShowPopUp()
        {
            TalriNixSDK.API.GUI.ShowPopUp("Example PopUp");
        }

        public void SetActionParams(bool error, bool progressBar)
        {
            TalriNixSDK.API.GUI.SetActionParams(error, progressBar);
        }
    }
}
