/*
 * Shows the current credits in a TextV2 counter, subscribing to Credits changes in Start and
 * unsubscribing in OnDestroy. A change of more than 1 is animated by a 0.5 s OutCubic tween from
 * the shown value to the new one. Each step goes through SetText, which stores displayValue and
 * writes the digits in groups split by spaces.
 */
using System.Globalization;
using DG.Tweening;
using GALRALIX.Model;
using GALRALIX.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GALRALIX.Viewer
{
    public class CreditsBar : MonoBehaviour
    {
        [SerializeField] private TextV2 counter;
        [SerializeField] private Image icon;

        public Image Icon
        {
            get { return icon; }
        }

        private int displayValue;

        private Tweener tween;

        private void Start()
        {
            Credits.Instance.OnChanged += OnCreditsChanged;
            SetText(Credits.Instance.Value);
        }

        private void OnDestroy()
        {
            if (tween != null)
                tween.Kill();
            Credits.Instance.OnChanged -= OnCreditsChanged;
        }

        private void OnCreditsChanged(int newValue)
        {
            if (newValue > 0)
                SoundManager.Instance.MoneyGain();
            // The running tween is killed first so that only one tween writes the counter at a
            // time.
            if (tween != null)
                tween.Kill();
            if (Mathf.Abs(newValue - displayValue) <= 1)
            {
                SetText(newValue);
                return;
            }
            tween = DOTween.To(() => displayValue, v => SetText(v), newValue, 0.5f)
                .SetEase(Ease.OutCubic)
                .OnKill(() => tween = null);
        }

        private void SetText(int newValue)
        {
            displayValue = newValue;
            counter.text = FormatMoney(newValue);
        }

        private string FormatMoney(int val)
        {
            var s = val.ToString(CultureInfo.InvariantCulture);
            // The array gets one extra slot per separator: 1234567 has 7 digits and (7 - 1) / 3 =
            // 2 spaces, giving 9 chars, "1 234 567".
            var sb = new char[(s.Length - 1)/3 + s.Length];
            var c = 0;
            for (var i = 0; i < s.Length; i++)
            {
                if ((s.Length - i)%3 == 0 && i != 0)
                {
                    sb[c++] = ' ';
                    sb[c++] = s[i];
                }
                else
                {
                    sb[c++] = s[i];
                }
            }
            return new string(sb);
        }
    }
}
