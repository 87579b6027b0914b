/*
 * Shows the credits balance with space-separated thousands, counts toward each new value, sizes
 * itself to the text, and opens the shop when clicked. Start subscribes to Credits.OnChanged and
 * caches the icon rect, its own rect and the DNA bar rect, which updateRectSize then resizes
 * together. Clicked opens the ShopMenu from the first opened menu, or, if no menu is open, from
 * the first active screen. When the shop closes, it restores the arsenal button's earlier
 * visibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace AlvoRo
{
    public class CreditsBar : MonoBehaviour
    {
        [SerializeField]
        Text counter;

        [SerializeField]
        RectTransform clickZone;

        [SerializeField]
        RectTransform cloudSaveStatusTransform;

        private RectTransform iconRect;
        private RectTransform selfRect;
        private RectTransform dnaBar;

        /// <summary>
        /// Last value written to the counter; the tween starts from it.
        /// </summary>
        private int displayValue;

        private Tweener tween;

        private void Start()
        {
            selfRect = GetComponent<RectTransform>();
            iconRect = selfRect.Find("Icon").GetComponent<RectTransform>();

            Singleton<Credits>.Instance.OnChanged += OnCreditsChanged;
            SetText(Singleton<Credits>.Instance.Value);

            // The DNA bar is given the same size as this bar on every resize.
            dnaBar = SharedPanel.Instance.GetDnaBar().GetComponent<RectTransform>();

            updateRectSize();
        }

        public RectTransform getIconRect()
        {
            return iconRect;
        }

        public void Clicked()
        {
            // Ignores clicks while the enclosing CanvasGroup is not fully opaque.
            if (GetComponentInParent<CanvasGroup>().alpha < 1f)
            {
                return;
            }

            SoundManager.Instance.SwapWeapon();

            MenuManager mm = FindObjectOfType<MenuManager>();
            List<CommonMenu> openedMenus = mm.GetOpenedMenus();

            // Captured before the shop opens so that OnClose can restore it.
            bool ArsenalButtonVisible = SharedPanel.Instance.getVisibleForArsenalButton();

            // The shop receives the type name of the first opened menu as its origin. Only when no
            // menu is open does it fall back to an active screen.
            if (openedMenus.Count >= 1)
            {
                ShopMenu.CreateFrom(openedMenus.FirstOrDefault().GetType().ToString(), mm).OnClose = () =>
                {
                    SharedPanel.Instance.setVisibleForArsenalButton(ArsenalButtonVisible);
                };

                return;
            }


            ScreenManager sm = FindObjectOfType<ScreenManager>();
            Dictionary<Type, CommonScreen> sc = sm.activeScreens;
            if (sc.Values.Count >= 1)
            {
                ShopMenu.CreateFrom(sc.Values.FirstOrDefault().GetType().ToString(), mm).OnClose = () =>
                {
                    SharedPanel.Instance.setVisibleForArsenalButton(ArsenalButtonVisible);
                };
            }
        }

        private void OnDestroy()
        {
            if (tween != null)
                tween.Kill();

            Singleton<Credits>.Instance.OnChanged -= OnCreditsChanged;
        }

        private void OnCreditsChanged(int newValue, int delta)
        {
            // The gain sound plays only for increases, and only while the bar is active in the
            // hierarchy.
            if (delta > 0 && gameObject.activeInHierarchy)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.MoneyGain();
            }

            if (tween != null)
                tween.Kill();

            // A change of one or less is shown at once; larger ones count over 0.5 seconds with an
            // OutCubic ease.
            if (Mathf.Abs(newValue - displayValue) <= 1)
                SetText(newValue);
            else
           
                tween = DOTween
                    .To(() =>
                    {
                        return displayValue;
                    }, v => {
                        SetText(v);
                    }, newValue, 0.5f)
                    .SetTarget(gameObject)
                    .SetEase(Ease.OutCubic)
                    .OnKill(() => tween = null)
                    .OnComplete(updateRectSize);
            // Runs right away and again when the tween completes, because the text width keeps
            // changing while the number counts.
            updateRectSize();
        }

        private void updateRectSize()
        {
            // Width is the text's preferred width plus 28, but at least 50. For example, a
            // preferred width of 60 gives a width of 88, a click zone of 98, and the cloud-save
            // status at x = -108.
            float newWidth = Mathf.Max(50, counter.preferredWidth + 28);
            selfRect.sizeDelta = new Vector2(newWidth, selfRect.sizeDelta.y);
            dnaBar.sizeDelta = selfRect.sizeDelta;
            clickZone.sizeDelta = new Vector2(newWidth + 10, clickZone.sizeDelta.y);
            cloudSaveStatusTransform.anchoredPosition = new Vector2(- clickZone.sizeDelta.x - 10, 0);
        }

        private void SetText(int newValue)
        {
            displayValue = newValue;
            counter.text = FormatMoney(newValue);
        }

        private string FormatMoney(int val)
        {
            var str = val.ToString(CultureInfo.InvariantCulture);
            // Adds one extra slot for each full group of three digits after the first: "1234567"
            // has length 7 and gets 9 slots.
            var charArray = new char[(str.Length - 1) / 3 + str.Length];

            int k = 0;
            for (int i = 0; i < str.Length; i++)
            {
                // Add space after every 3 digits if are not first in number
                if ((str.Length - i) % 3 == 0 && i != 0)
                {
                    charArray[k++] = ' ';
                    charArray[k++] = str[i];
                }
                else
                {
                    charArray[k++] = str[i];
                }
            }
            // For "1234567", spaces go in before indices 1 and 4, giving "1 234 567".
            return new string(charArray);
        }
    }
}
