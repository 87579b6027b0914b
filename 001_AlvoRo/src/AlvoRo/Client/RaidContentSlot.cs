/*
 * One monster slot in a raid menu. It shows a monster portrait or an unknown-monster sprite, a
 * gold or black button background depending on whether the monster is a quest target, and a
 * notification for monsters not yet viewed. SetMonster updates instantly; ProcessRotateIcons spins
 * random portraits before landing on the monster and sets isWorking so clicks are ignored
 * meanwhile. Clicking a known monster marks it viewed, asks the raid menu to refresh slot
 * notifications and opens the monster info menu. Init must supply the RaidMenu and IMenuManager
 * before any click.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using AlvoRo.BusinessLogic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class RaidContentSlot : MonoBehaviour
    {
        [SerializeField]
        Image buttonIcon;

        [SerializeField]
        Image icon1;
        [SerializeField]
        Image icon2;

        [SerializeField]
        SpriteHolder monsterSpriteHolder;

        [SerializeField]
        GameObject notification;

        [SerializeField]
        Sprite unknownMonsterSprite;

        [SerializeField]
        Sprite blackIcon;

        [SerializeField]
        Sprite goldIcon;

        [SerializeField]
        Button button;

        IMenuManager menuManager;
        RaidMenu raidMenu;

        /// <summary>
        /// True only while ProcessRotateIcons runs.
        /// </summary>
        bool isWorking;

        /// <summary>
        /// MnType.None means no known monster: the unknown sprite is shown, no notification appears
        /// and clicks do nothing.
        /// </summary>
        Monster.MnType monster;

        void Start()
        {
            button.onClick.AddListener(OnButtonClicked);
        }

        void OnButtonClicked()
        {
            if (!isWorking)
            {
                if (monster != Monster.MnType.None)
                {
                    // Only the first click on an unviewed monster records the view and updates
                    // notifications; later clicks just open the menu.
                    if (Monsters.Instance.IsMonsterViewed(monster) == false)
                    {
                        Monsters.Instance.MakeMonsterViewed(monster);
                        notification.gameObject.SetActive(false);
                        raidMenu.UpdateSlotMonsterNotification();
                    }

                    MonsterInfoMenu menu = menuManager.OpenMenu<MonsterInfoMenu>() as MonsterInfoMenu;
                    // LINQ First throws InvalidOperationException if no monster of this type is in
                    // the list.
                    menu.monster = Monsters.Instance.GetAll().First(m => m.Type == monster);
                }
            }
        }

        /// <summary>
        /// Only hides the notification; showing it is left to SetMonster and the end of the spin.
        /// </summary>
        public void UpdateMonsterNotification()
        {
            if (Monsters.Instance.IsMonsterViewed(monster))
                notification.gameObject.SetActive(false);
        }

        public void Init(RaidMenu raid, IMenuManager manager)
        {
            raidMenu = raid;
            menuManager = manager;
        }

        public void SetMonster(Monster.MnType finalMonster)
        {
            monster = finalMonster;

            // icon1 becomes the visible icon at the centre, and icon2 waits above at 35, the same
            // layout the spin starts from.
            icon2.transform.localPosition = new Vector3(0, 35, 0);
            icon1.transform.localPosition = new Vector3(0, 0, 0);

            if (monster == Monster.MnType.None) // специальная иконка
            {
                icon1.sprite = unknownMonsterSprite;
            }
            else
            {
                icon1.sprite = monsterSpriteHolder.GetSprite("unit_" + finalMonster.ToString().ToLower());
            }
            icon1.SetNativeSize();
            buttonIcon.sprite = Quests.Instance.IsQuestMonster(finalMonster) ? goldIcon : blackIcon;

            // Hidden first, then shown again only for a known monster that has not been viewed.
            notification.gameObject.SetActive(false);

            if (monster != Monster.MnType.None && !Monsters.Instance.IsMonsterViewed(finalMonster))
            {
                notification.gameObject.SetActive(true);
            }
        } 

        /// <summary>
        /// Works like LevelCompleteSlot's spin, but with a 35 offset and waiting on both tweens.
        /// During the spin the button background is black and the notification hidden; after it
        /// both are set as SetMonster sets them.
        /// </summary>
        public IEnumerator ProcessRotateIcons(float rotateTime, Monster.MnType finalMonster)
        {
            float startTime = Time.fixedTime;

            // Stored up front, so the slot already refers to the final monster while the spin is
            // still running.
            monster = finalMonster;

            isWorking = true;

            icon2.transform.localPosition = new Vector3(0, 35, 0);
            icon1.transform.localPosition = new Vector3(0, 0, 0);

            Image toCenter = icon2;
            Image toBottom = icon1;

            buttonIcon.sprite = blackIcon;
            notification.gameObject.SetActive(false);

            while (true)
            {
                bool needStop = (Time.fixedTime - startTime) > rotateTime;

                // With None the last sprite is the unknown sprite, while the random frames still
                // come from the monster holder.
                Sprite final = monster == Monster.MnType.None ? 
                    unknownMonsterSprite : monsterSpriteHolder.GetSprite("unit_" + finalMonster.ToString().ToLower());
                toCenter.sprite = needStop ? final : monsterSpriteHolder.GetRandomSprite();
                toBottom.sprite = monsterSpriteHolder.GetRandomSprite();

                toCenter.SetNativeSize();
                toBottom.SetNativeSize();

                var toCenterTweener = toCenter.transform.DOLocalMoveY(needStop ? -6 : 0f, 0.125f);
                var toBottomTweener = toBottom.transform.DOLocalMoveY(-35, 0.125f);

                yield return toCenterTweener.WaitForCompletion();
                yield return toBottomTweener.WaitForCompletion();

                if (needStop)
                {
                    toCenterTweener = toCenter.transform.DOLocalMoveY(0f, 0.125f);
                    yield return toCenterTweener.WaitForCompletion();
                }

                var temp = toCenter;
                toCenter = toBottom;
                toBottom = temp;

                toCenter.transform.localPosition = new Vector3(0, 35, 0);

                if (needStop)
                    break;
            }

            buttonIcon.sprite = Quests.Instance.IsQuestMonster(finalMonster) ? goldIcon : blackIcon;
            if (monster != Monster.MnType.None && !Monsters.Instance.IsMonsterViewed(finalMonster))
            {
                notification.gameObject.SetActive(true);
            }
            // Cleared only when the loop completes; a coroutine stopped midway leaves the slot
            // ignoring clicks.
            isWorking = false;
        }
    }
}
