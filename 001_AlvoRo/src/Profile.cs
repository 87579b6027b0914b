/*
 * A Unity component whose public parameterless methods each make one call into the SDK's profile
 * API and show the returned value, concatenated into a text label, in a pop-up. The only shared
 * state is a static counter that gives created profiles distinct names.
 */
using UnityEngine;
using API = TalriNixSDK.API;

public class Profile : MonoBehaviour
{
    public const string PROFILE_PREFIX = "TestProfile";
    public const string DEF_PROFILE = "defaultUnityName";

    /// <summary>
    /// Static, so all instances share one sequence: the first call names "TestProfile0", the next
    /// "TestProfile1".
    /// </summary>
    static int NewProfileIndexindex = 0;
    public void NewProfile()
    {
        
        int ret = API.Profile.Create(PROFILE_PREFIX + NewProfileIndexindex);
        // Incremented whatever Create returned, so a name whose creation failed is not retried.
        NewProfileIndexindex++;
        API.GUI.ShowPopUp("createProfile() return " + ret);
    }

    public void GetActiveProfileIndex()
    {
        int ret = API.Profile.GetActiveProfileIndex();
        API.GUI.ShowPopUp("Natives.profileGetActiveProfileIndex() return " + ret);
    }

    public void GetIndexByProfileName()
    {
        int ret = API.Profile.GetProfileIndexByName(DEF_PROFILE);
        API.GUI.ShowPopUp("getProfileIndexByName() return " + ret);
    }

    public void GetProfileNameByIndex()
    {
        // Looks up the name of whichever profile is active at the moment of the call.
        string ret = API.Profile.ProfileGetNameByIndex(API.Profile.GetActiveProfileIndex());
        API.GUI.ShowPopUp("getProfileIndexByName() return " + ret);
    }

    public void GetProfileQty()
    {
        int ret = API.Profile.GetQuantity();
        API.GUI.ShowPopUp("profileGetProfileQty() return " + ret);
    }

    public void ProfileNameExists()
    {
        bool ret = API.Profile.ProfileNameExists(DEF_PROFILE);
        API.GUI.ShowPopUp("profileNameExists() return " + ret);
    }

    public void RenameActiveProfile()
    {
        // Uses the same fixed name on every call.
        bool ret = API.Profile.ProfileRenameActiveProfile("RenameName");
        API.GUI.ShowPopUp("RenameActiveProfile() return " + ret);
    }

    public void ActivateNextProfile()
    {
        int ret = API.Profile.ActivateNext();
        API.GUI.ShowPopUp("ActivateNextProfile() return " + ret);
    }

    public void ActivatePrevProfile()
    {
        int ret = API.Profile.ActivatePrev();
        API.GUI.ShowPopUp("ActivatePrevProfile() return " + ret);
    }

    public void ActivateProfile()
    {
        // Always targets index 0, not the current or next profile.
        bool ret = API.Profile.Activate(0);
        API.GUI.ShowPopUp("ActivateProfile() return " + ret);
    }

    public void DeleteProfile()
    {
        int ret = API.Profile.Delete();
        API.GUI.ShowPopUp("DeleteProfile() return " + ret);
    }
}
