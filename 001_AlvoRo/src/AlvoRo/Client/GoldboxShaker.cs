/*
 * Plays a short horizontal shake on the gold box and ignores further requests until the current
 * tween completes and clears isWorking.
 */
namespace AlvoRo.Client
{
    using DG.Tweening;
    using UnityEngine;

    public class GoldboxShaker : MonoBehaviour
    {
        [SerializeField]
        private Transform goldbox;

        private bool isWorking = false;

        public void Shake()
        {
            if (this.isWorking)
            {
                return;
            }

            this.isWorking = true;

            // The shake lasts half a second, moves 10 units on x only, and uses zero randomness.
            this.goldbox.DOShakePosition(0.5f, new Vector3(10, 0, 0), 15, 0f).OnComplete(() =>
            {
                this.isWorking = false;
            });
        }
    }
}
