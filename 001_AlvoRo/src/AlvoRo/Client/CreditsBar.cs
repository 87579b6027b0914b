/*
 * Shows the player's credit total with spaces between thousands and animates the number toward
 * each new value. It subscribes to Credits.OnChanged in Start and unsubscribes in OnDestroy. The
 * number on screen is kept in displayValue, which the running tween updates every frame.
 */
using AlvoRo.BusinessLogic;
using DG.Tweening;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
	public class CreditsBar : MonoBehaviour
    {
        [SerializeField]
        private Text counter;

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
            {
                tween.Kill(false);
            }

            Credits.Instance.OnChanged -= OnCreditsChanged;
        }

        private void OnCreditsChanged(int newValue, int delta)
        {
            // Plays the gain sound only for increases, and only while the bar is visible.
            if (delta > 0 && gameObject.activeInHierarchy)
            {
                SoundManager.Instance.MoneyGain();
            }

            // Kills any running count, so a new change starts from the number now on screen.
            if (tween != null)
            {
                tween.Kill(false);
            }

            // Changes of 0 or 1 are set at once. Larger ones count up or down over 0.5 s with a
            // cubic ease-out.
            if (Mathf.Abs(newValue - displayValue) <= 1)
            {
                SetText(newValue);
            }
            else
            {
                tween = DOTween.To(() => displayValue, (v) => { SetText(v); }, newValue, 0.5f).SetEase(Ease.OutCubic).OnKill(() => tween = null);
            }
        }

        private void SetText(int newValue)
        {
            displayValue = newValue;

            counter.text = FormatMoney(newValue);
        }

        private string FormatMoney(int val)
        {
            var tmpStr = val.ToString(CultureInfo.InvariantCulture);

            // The buffer has room for one extra character per three digits, enough for every
            // separator.
            var tmpCharArr = new char[tmpStr.Length / 3 + tmpStr.Length];
            var ri = 0;

            for (var i = 0; i < tmpStr.Length; i++)
            {
                // A space goes before each digit whose remaining count is a multiple of three, so
                // 1234567 gives "1 234 567".
                if ((tmpStr.Length - i) % 3 == 0 && i != 0)
                {
                    tmpCharArr[ri++] = ' ';
                    tmpCharArr[ri++] = tmpStr[i];
                }
                else
                {
                    tmpCharArr[ri++] = tmpStr[i];
                }
            }

            return new string(tmpCharArr, 0, ri);
        }
    }
}
