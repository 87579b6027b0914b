/*
 * Runs the startup screen. It fades the logo in, initialises localization and asks for GDPR
 * consent until it is stored in PlayerPrefs. Meanwhile it loads the loader scene additively with
 * activation held back. Check polls until loading is ready and consent equals 1, then activates
 * the loader and destroys this object a second later. OnDestroy then unloads the initial scene.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using AlvoRo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InitialLoader : SingletonMonoBehaviour<InitialLoader> {
    #pragma warning disable 649
    [SerializeField] private Image logo;
    #pragma warning restore 649

    private AsyncOperation sceneLoading;
    private DSPopup popup;
    private bool answered;

    private IEnumerator Start() {
        logo.color = new Color(1, 1, 1, 0);
        yield return new WaitForSeconds(0.25f);
        yield return new WaitForEndOfFrame();
        logo.DOColor(new Color(1, 1, 1, 1), 0.5f);
        yield return new WaitForSeconds(0.5f);
        // Localization must be ready before the GDPR popup reads its texts.
        LocalizationManager.Instance.Init();
        Debug.Log("Localization Init " + LocalizationManager.Instance.Get("upgrade.msg1"));
        yield return new WaitForSeconds(0.2f);
        if (PlayerPrefs.GetInt("GDPR", 0) == 0) StartCoroutine(GDPR());
        yield return new WaitForEndOfFrame();
        sceneLoading = SceneManager.LoadSceneAsync("loader", LoadSceneMode.Additive);
        // Holds the loader scene at its last step until Check lets it activate.
        sceneLoading.allowSceneActivation = false;
        yield return new WaitForEndOfFrame();
        yield return StartCoroutine(Check());
    }

    private IEnumerator Check() {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.3f, 0.5f));
        // While activation is held, Unity's progress stops at 0.9, so 0.9 means fully loaded.
        if (sceneLoading != null && sceneLoading.progress >= 0.9f && PlayerPrefs.GetInt("GDPR", 0) == 1) {
            // This also ends the GDPR retry loop.
            StopAllCoroutines();
            sceneLoading.allowSceneActivation = true;
            DOVirtual.DelayedCall(1, () => Destroy(gameObject));
            yield break;
        }
        // Polls again after another random 0.3 to 0.5 s wait.
        yield return StartCoroutine(Check());
    }

    private void OnDestroy() {
        SceneManager.UnloadSceneAsync("initial");
    }

    private IEnumerator GDPR() {
        yield return new WaitForFixedUpdate();
        // Skips making a second popup while one is open or after acceptance; the stored flag lags
        // acceptance by 0.5 s.
        if (popup == null && !answered) {
            Debug.Log("Showing GDPR Popup" + Time.time);
            popup = DSPopup.Create(LocalizationManager.Instance.Get("gdpr_title"), LocalizationManager.Instance.Get("gdpr_body"), LocalizationManager.Instance.Get("gdpr_accept"), LocalizationManager.Instance.Get("gdpr_read"), true, null);
            popup.YesCallback = () => { 
                answered = true; 
                DOVirtual.DelayedCall(0.5f, () => PlayerPrefs.SetInt("GDPR", 1));
            };
            popup.NoCallback = () => { Application.OpenURL("https://www.publisher.example/privacy/"); };
            // Clearing popup lets a later pass of this loop create a new one while consent is
            // still missing.
            popup.AnyCallback = () => popup = null;
        }
        yield return new WaitForSeconds(0.5f);
        // Repeats every half second until consent is stored.
        if (PlayerPrefs.GetInt("GDPR", 0) == 0) yield return StartCoroutine(GDPR());
    }
}
