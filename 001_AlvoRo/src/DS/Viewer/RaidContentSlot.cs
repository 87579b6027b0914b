/*
 * Animates a reel of two images that scroll random monster sprites downward and stop on a given
 * monster. SetMonster skips the animation and shows the final monster at once. ProcessRotateIcons
 * must be run as a coroutine.
 */
namespace DS.Viewer
{
    using System.Collections;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    using DS.Model;

    public class RaidContentSlot : MonoBehaviour
    {
        [SerializeField] private Image icon1;
        [SerializeField] private Image icon2;
        [SerializeField] private Utils.SpriteHolder monsterSpriteHolder;

        public void SetMonster(Monster.MnType finalMonster)
        {
            // The second image waits above at y 35 while the first sits centred at y 0, the same
            // layout the reel starts from.
            icon2.transform.localPosition = new Vector3(0, 35, 0);
            icon1.transform.localPosition = new Vector3(0, 0, 0);

            icon1.sprite = monsterSpriteHolder.GetSprite("unit_" + finalMonster.ToString().ToLower());
            icon1.SetNativeSize();
        }

        public IEnumerator ProcessRotateIcons(float rotateTime, Monster.MnType finalMonster)
        {
            var startTime = Time.fixedTime;

            icon2.transform.localPosition = new Vector3(0, 35, 0);
            icon1.transform.localPosition = new Vector3(0, 0, 0);

            // In each step, toCenter moves from 35 to the centre and toBottom moves from the
            // centre down to -35; their roles then swap.
            var toCenter = icon2;
            var toBottom = icon1;

            while (true)
            {
                // The check happens once per step, so after rotateTime seconds of fixed time
                // exactly one more step runs, carrying the final sprite.
                var needStop = (Time.fixedTime - startTime) > rotateTime;

                var final = monsterSpriteHolder.GetSprite("unit_" + finalMonster.ToString().ToLower());
                toCenter.sprite = (needStop) ? final : monsterSpriteHolder.GetRandomSprite();

                toBottom.sprite = monsterSpriteHolder.GetRandomSprite();

                toCenter.SetNativeSize();
                toBottom.SetNativeSize();

                // On the last step the final sprite overshoots to -6 and then settles back at 0,
                // each move taking 0.125 s.
                var toCenterTweener = toCenter.transform.DOLocalMoveY((needStop) ? -6 : 0, 0.125f);
                toBottom.transform.DOLocalMoveY(-35, 0.125f);

                yield return toCenterTweener.WaitForCompletion();

                if (needStop)
                {
                    toCenterTweener = toCenter.transform.DOLocalMoveY(0, 0.125f);
                    yield return toCenterTweener.WaitForCompletion();
                }

                var temp = toCenter;
                toCenter = toBottom;
                toBottom = temp;

                // After the swap, the image that just left at -35 jumps back to 35 ready for the
                // next step; on the last step the final image stays centred.
                toCenter.transform.localPosition = new Vector3(0, 35, 0);

                if (needStop) break;
            }

        }
    }
}
