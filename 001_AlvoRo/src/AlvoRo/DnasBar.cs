/*
 * Shows the DNA count and counts toward each new value that DNAs reports through OnChanged,
 * playing the gain sound on increases while the bar is active. Start subscribes and writes the
 * current value; OnDestroy kills the tween and unsubscribes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace AlvoRo
{
    public class DnasBar : MonoBehaviour
    {
        [SerializeField]
        Text counter;

        private RectTransform iconRect;

        /// <summary>
        /// Last number shown; both the tween and the small-change check read it.
        /// </summary>
        private int displayValue;

        private Tweener tween;

        private void Start()
        {
            iconRect = transform.Find("Icon").GetComponent<RectTransform>();

            Singleton<DNAs>.Instance.OnChanged += OnDnasChanged;
            SetText(Singleton<DNAs>.Instance.Value);
        }

        /// <summary>
        /// Returns the icon rect found in Start, so it is null if called before Start has run.
        /// </summary>
        public RectTransform getIconRect()
        {
           return iconRect;
        }

        private void OnDestroy()
        {
            if (tween != null)
                tween.Kill();

            Singleton<DNAs>.Instance.OnChanged -= OnDnasChanged;
        }

        private void OnDnasChanged(int newValue, int delta)
        {
            if (delta > 0 && gameObject.activeInHierarchy)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.MoneyGain();
            }

            if (tween != null)
                tween.Kill();

            // A difference of one or less is written at once. Larger ones count over 0.5 seconds
            // with an OutCubic ease, for example from 100 up to 140.
            if (Mathf.Abs(newValue - displayValue) <= 1)
                SetText(newValue);
            else
            {
                tween = DOTween
                    .To(() =>
                    {
                        return displayValue;
                    }, v => {
                        SetText(v);
                    }, newValue, 0.5f)
                    .SetTarget(gameObject)
                    .SetEase(Ease.OutCubic)
                    .OnKill(() => tween = null);
            }
        }

        private void SetText(int newValue)
        {
            displayValue = newValue;
            counter.text = newValue.ToString();
        }
    }
}
