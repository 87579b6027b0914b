/*
 * Plays the title intro: a white overlay covers the screen, and after 0.3 s the background starts
 * scrolling and the caption starts pulsing forever. 1.7 s later the music starts while the overlay
 * fades out over 2 s and is then hidden.
 */
using System.Collections;
using DG.Tweening;
using AlvoRo.Client;
using UnityEngine;
using UnityEngine.UI;

namespace GALRALIX.Viewer
{
    public class AnimatedTitle : MonoBehaviour
    {
        [SerializeField] private Image loopBackground;
        [SerializeField] private Image caption;
        [SerializeField] private Image fade;

        private void Start()
        {
            StartCoroutine(ProcessTitleAnimation());
        }

        private IEnumerator ProcessTitleAnimation()
        {
            fade.gameObject.SetActive(true);
            fade.color = new Color(1, 1, 1, 1);
            yield return new WaitForSeconds(0.3f);
            loopBackground.transform.DOLocalMoveY(138, 15f).SetEase(Ease.Linear).SetLoops(-1);
            // The caption fades in over 0–2.5 s and out over 8.5–11 s, then waits 4 s, so each
            // loop lasts 15 s, the same as the background scroll.
            DOTween.Sequence()
                .Insert(0, caption.DOFade(1, 2.5f))
                .Insert(8.5f, caption.DOFade(0, 2.5f))
                .AppendInterval(4)
                .SetLoops(-1);
            yield return new WaitForSeconds(1.7f);
            SoundManager.Instance.PlayMusic();
            fade.DOFade(0, 2f).OnComplete(() => { fade.gameObject.SetActive(false); });
        }
    }
}
