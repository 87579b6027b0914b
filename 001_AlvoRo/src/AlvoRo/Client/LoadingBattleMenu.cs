/*
 * Full-screen fade used while a battle loads. It fades in, fires OnMiddleLoading while the screen
 * is covered, holds about 0.1 s, fades out and closes itself. When Init asks for pause, the waits
 * and tweens run on real time, so they keep going while game time is stopped.
 */
using AlvoRo.BusinessLogic;
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class LoadingBattleMenu : CommonMenu
    {
        [SerializeField]
        private Image fade;

        private bool pause;

        /// <summary>
        /// Starts with an empty handler, so Invoke never meets a null delegate.
        /// </summary>
        public event Action OnMiddleLoading = () => {};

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
            fade.color = new Color(1f, 1f, 1f, 0f);
            if (pause)
            {
                float waitTime = 0.5f;
                DateTime startTime2 = DateTime.Now;
                // Elapsed time is measured with DateTime rather than Time, so the 0.5 s wait does
                // not depend on the time scale.
                while ((DateTime.Now - startTime2).TotalSeconds <= waitTime)
                {
                    yield return null;
                }
            }
            Tweener fadeTween = fade.DOFade(1f, 0.25f).SetUpdate(pause);
            yield return fadeTween.WaitForCompletion();
            OnMiddleLoading.Invoke();
            float waitTime2 = 0.1f;
            DateTime startTime3 = DateTime.Now;
            while ((DateTime.Now - startTime3).TotalSeconds <= waitTime2)
            {
                yield return null;
            }
            fadeTween = fade.DOFade(0f, 0.5f).SetUpdate(pause);
            yield return fadeTween.WaitForCompletion();
            menuManager.CloseMenu<LoadingBattleMenu>();
        }
    }
}
