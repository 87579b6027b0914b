/*
 * Starts the SDK from a scene button and, on success, creates a profile and moves the UI to stage
 * 1. Initialize sets the extra properties and registers the callback before calling
 * Core.Initialize, so both are in place before the init result arrives.
 */
using UnityEngine;
using TalriNixSDK.API;
using TalriNixSDK.Extern;

public class Core : MonoBehaviour
{
    public GameObject initButton;

    /// <summary>
    /// On failure, returns after logging, so no profile is created and the UI stays on its current
    /// stage.
    /// </summary>
    public void InitializeCallBack(bool initResult)
    {
        Debug.Log("Инициализация HCSDK завершилась с результатом " + initResult);
        if (initResult == false)
        {
            Debug.LogError("Инициализация СДК завершилась с ошибкой!");
            return;
        }
        
        Debug.Log("Инициализация завершилась успешно");

        int profileID = TalriNixSDK.API.Profile.Create();
        // Only results below -1 count as failure here; -1 and above continue to stage 1.
        if (profileID < -1)
        {
            Debug.LogError("создание профиля завершилось ошибкой: " + profileID);
            return;
        }

        TalriNixSDK.API.GUI.SetActionParams(false, false);
        Debug.Log("Создание профиля завершилась успешно");
        // Relies on HCSDKGUI.Start having already run, because SetStageST goes through its static
        // instance.
        HCSDKGUI.SetStageST(1);
    }


    public void Initialize()
    {
        Debug.Log("Init HCSDK");
        // Hides the button first, so a second press cannot start initialization again.
        initButton.SetActive(false);
        Properties.SetExtra();
        TalriNixSDK.API.Core.RegisterInitCallback(InitializeCallBack);
        TalriNixSDK.API.Core.Initialize(string.Empty, false, 0, 10, 161, true, false);
    }

    public void Draw(bool setState)
    {
        TalriNixSDK.API.Core.SDKDraw = setState;
    }

    public void UpdateHCSDK(bool setState)
    {
        TalriNixSDK.API.Core.SDKUpdate = setState;
    }

    public void StopHCSDK()
    {
        TalriNixSDK.API.Core.Terminate();
    }
}
