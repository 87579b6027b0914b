/*
 * Shows a bobbing arrow while the panel is active, and shows or hides a label depending on whether
 * a mercenary has any upgrades available.
 */
using DG.Tweening;
using DS.Model;
using UnityEngine;
using UnityEngine.UI;

namespace DS.Viewer
{
    public class MercActionsPanel : MonoBehaviour
    {
        [SerializeField]
        private Image arrow;
        [SerializeField]
        private GameObject label;

        /// <summary>
        /// Created on the first enable and reused afterwards, so enabling the panel again resumes
        /// the same looping tween rather than starting another one.
        /// </summary>
        private Tweener arrowTweener;
        public void UpdateLabel (Mercenarie merc){
            var cnt = merc.GetAvailableUpgradeCount();
            label.SetActive(cnt > 0);
        }

        void OnEnable()
        {
            if (arrowTweener == null)
            arrowTweener = arrow.transform.DOLocalMoveY(arrow.transform.localPosition.y - 3f,
                    0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
            else
                arrowTweener.Play();
        }

        void OnDisable()
        {
            arrowTweener.Pause();
        }
    }
}
