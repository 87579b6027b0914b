/*
 * Drives the SDK's ServerArticles feature from scene buttons, reporting each result in an SDK
 * popup. Init checks support first, then starts the feature on channel 0 with a callback that
 * shows the channel and quantity it gets back, and only after that activates the other controls.
 * ShowButton and HideButton each swap which of the two button controls is active, so only the
 * opposite action is offered. The remaining methods forward a single call and display what it
 * returns.
 */
using UnityEngine;
using TalriNixSDK.API;

public class Articles : MonoBehaviour
{
    public GameObject init;
    public GameObject showButton;
    public GameObject hideButton;
    public GameObject showArticles;
    public GameObject hideArticles;
    public GameObject isShown;
    public GameObject getQuantity;

    /// <summary>
    /// Receives the SDK's init result for the channel passed to ServerArticles.Init, e.g. channel
    /// 0, and shows both values in a popup.
    /// </summary>
    public void ServerArticlesInitCallBack(int channel, int Qty)
    {
        TalriNixSDK.API.GUI.ShowPopUp("ServerArticlesInitCallBack. channel = " + channel + " , Qty = " + Qty);
    }


    public void Init()
    {
        Debug.Log("Articles.Init()");
        // When unsupported, returns before touching any GameObject, so the init control stays
        // active and the other controls keep their current state.
        if (!ServerArticles.IsSupported())
        {
            TalriNixSDK.API.GUI.ShowPopUp("Articles is not supported!");
            Debug.Log("Articles is not supported!");
            return;
        }
        init.SetActive(false);
        // The callback is passed here, so the popup from ServerArticlesInitCallBack can arrive
        // after Init has returned and the controls are already active.
        ServerArticles.Init(0, ServerArticlesInitCallBack);
        showButton.SetActive(true);
        hideButton.SetActive(true);
        hideArticles.SetActive(true);
        showArticles.SetActive(true);
        isShown.SetActive(true);
        getQuantity.SetActive(true);
    }

    public void ShowButton()
    {
        Debug.Log("Articles.ShowButton()");
        // Places the articles button at offset 0,0 from the top-left anchor.
        ServerArticles.ShowButton(0, 0, ServerArticles.Anchor.TOP_LEFT);
        showButton.SetActive(false);
        hideButton.SetActive(true);
    }

    public void HideButton()
    {
        Debug.Log("Articles.HideButton()");
        ServerArticles.HideButton();
        showButton.SetActive(true);
        hideButton.SetActive(false);
    }

    public void ShowArticles()
    {
        Debug.Log("Articles.ShowArticles()");
        ServerArticles.Show();
    }

    public void HideArticles()
    {
        ServerArticles.Hide();
    }

    public void IsShown()
    {
        bool r = ServerArticles.IsShown();
        TalriNixSDK.API.GUI.ShowPopUp("ServerArticles IsShown() return " + r.ToString());
    }

    public void IsSupported()
    {
        bool r = ServerArticles.IsSupported();
        TalriNixSDK.API.GUI.ShowPopUp("ServerArticles.isSupported() return " + r.ToString());
    }

    public void GetArticlesQuantity()
    {
        int r = ServerArticles.GetQuantity(true);
        TalriNixSDK.API.GUI.ShowPopUp("ServerArticles.isSupported() return " + r);
    }
}
