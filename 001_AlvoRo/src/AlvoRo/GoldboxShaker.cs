/*
 * Shakes an assigned transform sideways with DOTween, ignoring calls while a shake is still
 * running.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace AlvoRo
{
    public class GoldboxShaker : MonoBehaviour
    {
        [SerializeField] private Transform goldbox;
        private bool isWorking;

        public void Shake()
        {
            if(isWorking)
            {
                return;
            }
            isWorking = true;
            // Tagging the tween with this object lets OnDestroy kill it, and OnComplete clears the
            // busy flag.
            goldbox.DOShakePosition(0.5f, new Vector3(10,0,0), 15, 0, false, true).SetTarget(this.gameObject).OnComplete(() => {
                isWorking = false;
            }); ;
        }

        private void OnDestroy()
        {
            DOTween.Kill(this.gameObject);
        }
    }
}
