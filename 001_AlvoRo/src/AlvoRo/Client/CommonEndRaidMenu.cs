/*
 * Gives end-of-raid menus animation helpers that return their DOTween tweens as YieldInstructions,
 * so a subclass coroutine can yield on them and resume when the animation ends.
 * ProcessShowContinueButton fades the continue button in over 0.1 s. ProcessShowFade puts a sprite
 * on the fade image and fades it in over 0.35 s. ProcessHideFade fades it out, then deactivates it
 * with alpha reset to 0 for the next show.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class CommonEndRaidMenu : CommonMenu
    {
        [SerializeField]
        private CanvasGroup continueButtonGroup;

        [SerializeField]
        private Image nextLevelFade;

        protected bool IsAnimationActive { get; set; }

        protected YieldInstruction ProcessShowContinueButton()
        {
            continueButtonGroup.gameObject.SetActive(true);
            continueButtonGroup.alpha = 0;
            var hideScreenTween = continueButtonGroup.DOFade(1, 0.1f);
            return hideScreenTween.WaitForCompletion();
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
            var showFadeTween = nextLevelFade.DOFade(1, 0.35f);
            return showFadeTween.WaitForCompletion();
        }

        protected YieldInstruction ProcessHideFade()
        {
            var showFadeTween = nextLevelFade.DOFade(0, 0.35f).OnComplete(() =>
            {
                nextLevelFade.gameObject.SetActive(false);
                nextLevelFade.color = new Color(1, 1, 1, 0);
            });
            return showFadeTween.WaitForCompletion();
        }
    }
}
