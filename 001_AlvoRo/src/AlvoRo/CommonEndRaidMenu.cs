/*
 * Helpers for end-of-raid menus: showing and hiding the continue button, and fading a full-screen
 * image in and out. The fade methods return the tween's completion instruction so a caller
 * coroutine can yield on it. Every tween targets this gameObject, so the base OnDisable kills
 * them.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
public class CommonEndRaidMenu : CommonMenu
{
    [SerializeField]
    private CanvasGroup continueButtonGroup;
    [SerializeField]
    private Image nextLevelFade;

    protected bool IsAnimationActive { get; set; }

    protected IEnumerator ProcessShowContinueButton()
    {
        continueButtonGroup.gameObject.SetActive(true);
        continueButtonGroup.alpha = 0;
        continueButtonGroup.DOFade(1, 0.1f).SetTarget(gameObject);
        // Ends in the same frame; the caller does not wait for the 0.1 s fade.
        yield break;
    }

    protected void HideContinueButton()
    {
        continueButtonGroup.gameObject.SetActive(false);
    }

    protected YieldInstruction ProcessShowFade(Sprite fade)
    {
        nextLevelFade.sprite = fade;
        nextLevelFade.gameObject.SetActive(true);
        nextLevelFade.color = new Color(1, 1, 1, 0);
        var tween = nextLevelFade.DOFade(1, 0.35f).SetTarget(gameObject);
        return tween.WaitForCompletion();
    }

    protected YieldInstruction ProcessHideFade()
    {
        var tween = nextLevelFade.DOFade(0, 0.35f).SetTarget(gameObject)
            .OnComplete(() =>
            {
                nextLevelFade.gameObject.SetActive(false);
                // Alpha is reset after hiding so the next ProcessShowFade starts from transparent.
                nextLevelFade.color = new Color(1, 1, 1, 0);
            });
        return tween.WaitForCompletion();
    }
}
}
