/*
 * Animates a slot-machine style reel from two images. Each step slides a new sprite down from y 25
 * to the centre while the old one slides down to y -25, then the two images swap roles. Random
 * sprites are shown until rotateTime has passed, and then the sprite for finalItem settles at the
 * centre and the coroutine ends.
 */
using System;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DS.Model;
using DS.Utils;

namespace DS.Viewer
{
    public class LevelCompleteSlot : MonoBehaviour
    {
        [SerializeField]
        private Image icon1;

        [SerializeField]
        private Image icon2;

        [SerializeField]
        private SpriteHolder itemSpriteHolder;

        /// <summary>
        /// Run this as a coroutine. Each random step takes 0.125 s and the final step takes 0.25 s.
        /// </summary>
        public IEnumerator ProcessRotateIcons(float rotateTime, IngameItem.ItType finalItem)
        {
            float startTime = Time.fixedTime;

            icon2.transform.localPosition = new Vector3(0, 25, 0);
            icon1.transform.localPosition = new Vector3(0, 0, 0);
            Image toCenter = icon2;
            Image toBottom = icon1;

            while (true)
            {
                // The check runs before each step, and the elapsed time is 0 on the first pass. So
                // at least one random step always plays, even when rotateTime is 0.
                bool needStop = Time.fixedTime - startTime > rotateTime;

                // The sprite key is the lower-cased enum name prefixed with "item_".
                Sprite final = itemSpriteHolder.GetSprite("item_" + finalItem.ToString().ToLower());
                toCenter.sprite = needStop ?
                    final :
                    itemSpriteHolder.GetRandomSprite();
                toBottom.sprite = itemSpriteHolder.GetRandomSprite();

                toCenter.SetNativeSize();
                toBottom.SetNativeSize();

                // On the final step the image overshoots to -6 and then settles back to 0.
                var toCenterTweener = toCenter.transform.DOLocalMoveY(needStop ? -6 : 0, 0.125f);
                toBottom.transform.DOLocalMoveY(-25, 0.125f);

                yield return toCenterTweener.WaitForCompletion();

                if (needStop)
                {
                    toCenterTweener = toCenter.transform.DOLocalMoveY(0, 0.125f);
                    yield return toCenterTweener.WaitForCompletion();
                }


                // The image that just moved out becomes the next incoming one and is parked above
                // at y 25.
                Image temp = toCenter;
                toCenter = toBottom;
                toBottom = temp;

                toCenter.transform.localPosition = new Vector3(0, 25, 0);

                if (needStop)
                {
                    break;
                }

            }
        }
    }
}
