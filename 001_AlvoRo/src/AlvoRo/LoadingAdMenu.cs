/*
 * Shows a loading overlay while the menu is enabled: the image restarts at zero alpha and pulses
 * to full and back every second with money bars hidden, and disabling the menu shows the bars
 * again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class LoadingAdMenu : CommonMenu
    {
        [SerializeField] private Image loadingImage;

        protected override void OnEnable()
        {
            base.OnEnable();
            loadingImage.color = new Color(loadingImage.color.r, loadingImage.color.g, loadingImage.color.b, 0.0f);
            loadingImage.DOFade(1, 1.0f).SetTarget(gameObject).SetLoops(-1, LoopType.Yoyo);
            SharedPanel.Instance.setVisibleForMoneyBars(false, true, 0, false);
        }


        protected override void OnDisable()
        {
            base.OnDisable();
            SharedPanel.Instance.setVisibleForMoneyBars(true, true, 0, false);
        }

    }
}
