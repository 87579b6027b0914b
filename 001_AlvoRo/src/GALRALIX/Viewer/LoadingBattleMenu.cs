/*
 * Covers a battle start or end with a short fade: the screen fades in over 0.2 s, Game starts or
 * ends the battle behind it, then it fades out over 0.2 s and the menu deactivates itself. Ending
 * waits 0.65 s before fading.
 */
using UnityEngine;
using System.Collections;
using GALRALIX.Model;
using DG.Tweening;
using UnityEngine.UI;

namespace GALRALIX.Viewer
{
    public class LoadingBattleMenu : MonoBehaviour
    {
        [SerializeField]
        private Image fade;

        public void StartBattle()
        {
            // StartCoroutine needs this object to be active, so the caller activates the menu
            // first.
            StartCoroutine(ProcessShow(true));
        }

        public void EndBattle()
        {
            StartCoroutine(ProcessShow(false));
        }

        private IEnumerator ProcessShow(bool startBattle)
        {
            if (!startBattle)
            {
                // Only the end-of-battle path waits before covering the screen.
                yield return new WaitForSeconds(0.65f);
            }
            fade.color = new Color(1, 1, 1, 0);
            Tweener fadeTween = fade.DOFade(1f, 0.2f);
            yield return fadeTween.WaitForCompletion();
            if (startBattle)
            {
                Game.Instance.StartBattle();
            } 
            else
            {
                Game.Instance.EndBattle();
            }
            fadeTween = fade.DOFade(0f, 0.2f);
            yield return fadeTween.WaitForCompletion();
            // The menu turns itself off when done, so each transition needs it reactivated.
            gameObject.SetActive(false);
        }
    }

}
