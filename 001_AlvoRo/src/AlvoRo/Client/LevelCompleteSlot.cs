/*
 * Runs one reward slot on a level-complete screen: a slot-machine spin of two stacked item icons
 * that lands on a given item, and two flip animations that either reveal a reward or reset the
 * slot to a question mark. The coroutines are meant to be started by an owning script. icon1 and
 * icon2 trade places between the visible centre (y 0) and a waiting spot above (y 25). Clicks
 * reach OnSlotClicked only while IsAnimationActive is false, a flag left to outside code to set.
 */
using System;
using System.Collections;
using DG.Tweening;
using AlvoRo.BusinessLogic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class LevelCompleteSlot : MonoBehaviour
    {
        /// <summary>
        /// The empty default delegate lets the event be raised with no subscribers without a null
        /// check.
        /// </summary>
        public event Action<LevelCompleteSlot> OnSlotClicked = delegate { };

        [SerializeField]
        Image icon1;
        [SerializeField]
        Image icon2;

        [SerializeField]
        Button button;

        [SerializeField]
        SpriteHolder itemSpriteHolder;

        [SerializeField]
        Sprite questionSprite;

        public bool IsAnimationActive { get; set; }

        void Start()
        {
            button.onClick.AddListener(OnButtonClicked);
        }

        void OnButtonClicked()
        {
            // A click made while the flag is set is dropped, not queued.
            if (IsAnimationActive == false)
                OnSlotClicked(this);
        }

        #region Processing

        /// <summary>
        /// Each pass drops the upper icon into the centre while the centre icon slides down to -25,
        /// both over 0.125s, then swaps their roles. With rotateTime 1 that gives roughly eight
        /// random passes. The first pass that finds the time exceeded shows the final item,
        /// overshoots to -6 and settles at 0.
        /// </summary>
        public IEnumerator ProcessRotateIcons(float rotateTime, IngameItem.ItType finalItem)
        {
            // Scale is reset because HideSlot and the flips shrink X to 0.
            transform.localScale = new Vector3(1f, 1f, 1f);
            float startTime = Time.fixedTime;

            icon2.transform.localPosition = new Vector3(0, 25, 0);
            icon1.transform.localPosition = new Vector3(0, 0, 0);

            Image toCenter = icon2;
            Image toBottom = icon1;

            while (true)
            {
                bool needStop = Time.fixedTime - startTime > rotateTime;

                Sprite final = itemSpriteHolder.GetSprite("item_" + finalItem.ToString().ToLower());
                toCenter.sprite = needStop ? final : itemSpriteHolder.GetRandomSprite();
                toBottom.sprite = itemSpriteHolder.GetRandomSprite();

                toCenter.SetNativeSize();
                toBottom.SetNativeSize();

                var toCenterTweener = toCenter.transform.DOLocalMoveY(needStop ? -6 : 0f, 0.125f);
                toBottom.transform.DOLocalMoveY(-25, 0.125f);

                // Only the centre tween is awaited; the lower tween has the same duration, so both
                // end together.
                yield return toCenterTweener.WaitForCompletion();

                if (needStop)
                {
                    toCenterTweener = toCenter.transform.DOLocalMoveY(0f, 0.125f);
                    yield return toCenterTweener.WaitForCompletion();
                }

                var temp = toCenter;
                toCenter = toBottom;
                toBottom = temp;

                // After the swap, toCenter is the icon that just left at -25; parking it at 25
                // makes it the next one to drop in.
                toCenter.transform.localPosition = new Vector3(0, 25, 0);

                if (needStop)
                    break;
            }
        }

        /// <summary>
        /// The sprite changes while the slot is edge-on, between a 0.15s shrink and a 0.2s expand,
        /// so the swap is hidden.
        /// </summary>
        public IEnumerator ProcessSelectReward(IngameItem.ItType finalItem)
        {
            Tweener tweener = transform.DOScaleX(0f, 0.15f);
            yield return tweener.WaitForCompletion();

            icon2.transform.localPosition = new Vector3(0, 25, 0);
            icon1.transform.localPosition = new Vector3(0, 0, 0);

            icon1.sprite = itemSpriteHolder.GetSprite("item_" + finalItem.ToString().ToLower());

            icon1.SetNativeSize();

            tweener = transform.DOScaleX(1f, 0.2f);
            yield return tweener.WaitForCompletion();
        }

        public IEnumerator ProcessRollSlot()
        {
            Tweener tweener = transform.DOScaleX(0f, 0.15f);
            yield return tweener.WaitForCompletion();

            icon2.transform.localPosition = new Vector3(0, 25, 0);
            icon1.transform.localPosition = new Vector3(0, 0, 0);

            icon1.sprite = questionSprite;

            icon1.SetNativeSize();

            tweener = transform.DOScaleX(1f, 0.2f);
            yield return tweener.WaitForCompletion();
        }

        /// <summary>
        /// Not awaited, so X stays at 0 until another animation restores it.
        /// </summary>
        public void HideSlot()
        {
            transform.DOScaleX(0f, 0.15f);
        }

        #endregion
    }
}
