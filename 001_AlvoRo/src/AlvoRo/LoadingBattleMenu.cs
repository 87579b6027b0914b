/*
 * Covers a battle transition. After an optional pause the fade image goes opaque in 0.15 s,
 * OnMiddleLoading fires while the screen is covered, and after a short hold the image fades out
 * and the menu closes itself.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace AlvoRo
{
    public class LoadingBattleMenu : CommonMenu
    {
        [SerializeField] private Image fade;

        /// <summary>
        /// Starts with an empty handler, so it can be raised with no subscribers.
        /// </summary>
        public event Action OnMiddleLoading = delegate { };

        private static float animationTime = 0.15f;
        private bool pause;

        /// <summary>
        /// Must be called before Start for the pause to apply.
        /// </summary>
        public void Init(bool pauseOnShow)
        {
            pause = pauseOnShow;
        }

        private void Start()
        {
            StartCoroutine(ProcessShow());
        }

        private IEnumerator ProcessShow()
        {
            fade.color = new Color(1, 1, 1, 0);

            // The pause is measured with DateTime.Now and checked once per physics step: 2 * 0.15
            // + 0.05 gives 0.35 seconds.
            if (pause == true)
            {
                float waitTime = 2 * animationTime + 0.05f;
                DateTime startTime = DateTime.Now;
                while ((DateTime.Now - startTime).TotalSeconds <= waitTime)
                {
                    yield return new WaitForFixedUpdate();
                }
            }

            

                Tweener fadeTween = fade.DOFade(1, animationTime).SetTarget(gameObject);
                SharedPanel.Instance.setVisibleForMoneyBars(false, true, 0, false);
                yield return fadeTween.WaitForCompletion();

         OnMiddleLoading();

                float waitTime2 = 0.05f;
                DateTime startTime2 = DateTime.Now;
                while ((DateTime.Now - startTime2).TotalSeconds <= waitTime2)
                {
                    yield return new WaitForFixedUpdate();
                }

                fadeTween = fade.DOFade(0, animationTime).SetTarget(gameObject);
                yield return fadeTween.WaitForCompletion();

                menuManager.CloseMenu(typeof(LoadingBattleMenu));
        }
    }
}
