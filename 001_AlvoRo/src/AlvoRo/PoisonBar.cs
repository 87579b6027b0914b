/*
 * Blinks the bar image while enabled by fading its alpha between 0 and 1 every 0.3 seconds in an
 * endless yoyo loop, which is killed on disable and on destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace AlvoRo
{
    public class PoisonBar : MonoBehaviour
    {
        [SerializeField]
        Image bar;

        private Tweener blickTweener;

        private void OnEnable()
        {
            if (blickTweener != null)
                blickTweener.Kill();

            // Starts fully transparent so that each enable begins the blink from the same point.
            bar.color = new Color(1f, 1f, 1f, 0f);

            blickTweener = bar
                .DOColor(new Color(1f, 1f, 1f, 1f), 0.3f)
                .SetTarget(gameObject)
                .SetLoops(-1, LoopType.Yoyo)
                .OnKill(() => blickTweener = null);
        }

        private void OnDisable()
        {
            if (blickTweener != null)
                blickTweener.Kill();

            DOTween.Kill(gameObject);
        }

        private void OnDestroy()
        {
            DOTween.Kill(gameObject);
        }
    }
}
