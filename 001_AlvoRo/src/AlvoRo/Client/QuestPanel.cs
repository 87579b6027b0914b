/*
 * Shows one quest as a panel and turns a click on a finished quest into a reward animation. Init
 * fills the description, progress bar and icon from a Quest and keeps it in currentQuest; the
 * button works only while that quest is completed. Its click runs ProcessAnimateNewQuest, which
 * reads currentQuest and the animated reward copy that Init created. OnRewardGained is raised in
 * the middle of that animation, while the white overlay covers the panel and the body sits at x
 * -160, before the body slides back to x 0.
 */
using System;
using System.Collections;
using AlvoRo.BusinessLogic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class QuestPanel : MonoBehaviour
    {
        [SerializeField]
        private Transform panelBody;

        [SerializeField]
        private Button button;

        [SerializeField]
        private Text questDesc;

        [SerializeField]
        private Text progressText;

        [SerializeField]
        private Text completedText;

        [SerializeField]
        private Text rewardValue;

        [SerializeField]
        private GameObject progress;

        [SerializeField]
        private Image rewardIcon;

        [SerializeField]
        private Image whitefade;

        [SerializeField]
        private Image progressFilled;

        [SerializeField]
        private FxAnimatedItem fxAnimatedItem;

        [SerializeField]
        private FlyingObjsManager flyingObjsManager;

        [SerializeField]
        private Sprite goldboxSprite;

        [SerializeField]
        private Sprite creditsSprite;

        [SerializeField]
        private Sprite boxSprite;

        [SerializeField]
        private Sprite upgradeSprite;

        [SerializeField]
        private Sprite passSectorSprite;

        [SerializeField]
        private Sprite sendSpaceshipSprite;

        [SerializeField]
        private Sprite corpseSprite;

        [SerializeField]
        private Sprite useSpecialPerkSprite;

        [SerializeField]
        private Sprite sellWeaponsSprite;

        [SerializeField]
        private Sprite upgradeSpaceshipSprite;

        [SerializeField]
        private SpriteHolder monsterSpHolder;

        [SerializeField]
        private SpriteHolder itemSpHolder;

        private Quest currentQuest;
        /// <summary>
        /// The looping reward animation made for a completed quest, kept so that a later Init for
        /// an unfinished quest, or the click animation, can destroy it.
        /// </summary>
        private FxAnimatedItem animatedItemInst;

        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event Action<Quest> OnRewardGained = a => { };

        /// <summary>
        /// Builds the text from the localized template "quest.&lt;type in lower case&gt;" with
        /// MaxProgress as the first argument, so a MaxProgress of 5 fills {0} with 5. Kill quests
        /// also pass, as the second argument, the localized monster name found by casting
        /// TargetType to Monster.MnType.
        /// </summary>
        public static string GetQuestDescription(Quest quest)
        {
            if (quest.Type == Quest.QtType.KillMonster)
            {
                var monsterName = Singleton<LocalizationManager>.Instance.Get(
                    $"monster.{((Monster.MnType) quest.TargetType).ToString().ToLower()}");
                return string.Format(
                    Singleton<LocalizationManager>.Instance.Get($"quest.{quest.Type.ToString().ToLower()}"),
                    quest.MaxProgress, monsterName);
            }

            return string.Format(Singleton<LocalizationManager>.Instance.Get($"quest.{quest.Type.ToString().ToLower()}"),
                quest.MaxProgress);
        }

        private void Start()
        {
            button.onClick.AddListener(OnButtonClicked);
        }

        public void Init(Quest quest)
        {
            currentQuest = quest;
            questDesc.text = GetQuestDescription(quest);
            progress.gameObject.SetActive(!quest.IsCompleted);
            progressText.text = quest.CurrentProgress + "/" + quest.MaxProgress;
            // The float cast keeps the fraction: 3 of 10 gives 0.3, where integer division would
            // give 0.
            progressFilled.fillAmount = (float) quest.CurrentProgress/quest.MaxProgress;

            completedText.gameObject.SetActive(quest.IsCompleted);
            // Disabling the Button component stops clicks on unfinished quests, so the reward
            // animation can only start for a completed one.
            button.enabled = quest.IsCompleted;
            if (quest.IsCompleted)
            {
                // A Reward of -1 shows a gold box with no number, at y 0. Any other value shows
                // the credits icon raised to y 3, with the amount shown as text.
                if (quest.Reward == -1)
                {
                    rewardIcon.sprite = goldboxSprite;
                    rewardIcon.transform.localPosition = new Vector3(rewardIcon.transform.localPosition.x,
                        0, 0);
                    rewardValue.gameObject.SetActive(false);
                }
                else
                {
                    rewardIcon.sprite = creditsSprite;
                    rewardValue.gameObject.SetActive(true);
                    rewardIcon.transform.localPosition = new Vector3(rewardIcon.transform.localPosition.x,
                        3, 0);
                    rewardValue.text = quest.Reward.ToString();
                }
                // The reward icon is copied into an animated effect placed first among r
                // rewardIcon's children. rewardIcon itself is then made fully transparent, so only
                // the animated copy is seen.
                var fxItem = Instantiate(fxAnimatedItem);
                fxItem.transform.SetParent(rewardIcon.transform, false);
                fxItem.transform.SetAsFirstSibling();
                fxItem.itemIcon.sprite = rewardIcon.sprite;
                animatedItemInst = fxItem;
                fxItem.Animate();
                rewardIcon.color = new Color(0, 0, 0, 0);
            }
            else
            {
                // Removes the animation left by an earlier completed state, restores full opacity
                // and shows the quest's target instead of a reward, with no value text.
                if (animatedItemInst != null)
                {
                    Destroy(animatedItemInst.gameObject);
                }
                rewardIcon.color = new Color(1, 1, 1, 1);
                rewardIcon.transform.localPosition = new Vector3(rewardIcon.transform.localPosition.x,
                    0, 0);
                rewardValue.gameObject.SetActive(false);
                switch (quest.Type)
                {
                    case Quest.QtType.KillMonster:
                        // Monster and ammo quests find their icon by name from TargetType: "unit_"
                        // plus the lower-case monster type, or "item_" plus the lower-case type of
                        // the item that Items links to that ammo type. A quest type with no case
                        // here keeps the previous sprite.
                        rewardIcon.sprite = monsterSpHolder.GetSprite("unit_" + ((Monster.MnType) quest.TargetType).
                            ToString().ToLower());
                        break;
                    case Quest.QtType.UseSpecialPerk:
                        rewardIcon.sprite = useSpecialPerkSprite;
                        break;
                    case Quest.QtType.GatherCredits:
                        rewardIcon.sprite = creditsSprite;
                        break;
                    case Quest.QtType.SellWeapons:
                        rewardIcon.sprite = sellWeaponsSprite;
                        break;
                    case Quest.QtType.GatherAmmo:
                        rewardIcon.sprite = itemSpHolder.GetSprite("item_" +
                            Singleton<Items>.Instance.GetItemByAmmoType((IngameItem.AmmoType) quest.TargetType).
                            Type.ToString().ToLower());
                        break;
                    case Quest.QtType.DestroyBox:
                        rewardIcon.sprite = boxSprite;
                        break;
                    case Quest.QtType.UpgradeMercenarie:
                        rewardIcon.sprite = upgradeSprite;
                        break;
                    case Quest.QtType.PassSector:
                        rewardIcon.sprite = passSectorSprite;
                        break;
                    case Quest.QtType.SearchCorpse:
                        rewardIcon.sprite = corpseSprite;
                        break;
                    case Quest.QtType.UpgradeSpaceship:
                        rewardIcon.sprite = upgradeSpaceshipSprite;
                        break;
                    case Quest.QtType.SendSpaceship:
                        rewardIcon.sprite = sendSpaceshipSprite;
                        break;
                }
            }
            // Runs after both branches, so the icon takes the pixel size of whichever sprite was
            // set.
            rewardIcon.SetNativeSize();
        }

        private void OnButtonClicked()
        {
            StartCoroutine(ProcessAnimateNewQuest());
        }

        private IEnumerator ProcessAnimateNewQuest()
        {
            // Credits fly only for money rewards, where Reward is not -1. Their start point adds
            // the panel's local position to the icon's local position.
            if (currentQuest.Reward != -1)
            {
                var finalX = transform.localPosition.x + rewardIcon.transform.localPosition.x;
                var finalY = transform.localPosition.y + rewardIcon.transform.localPosition.y;
                flyingObjsManager.SpawnCredits(finalX,finalY);   
            }

            // Fades the white overlay to opaque in 0.08 s and waits. The icon removal, the jump of
            // the body to x -160 and the OnRewardGained call all happen while the overlay covers
            // the panel.
            var whitefadeTweener = whitefade.DOFade(1, 0.08f);
            yield return whitefadeTweener.WaitForCompletion();
            if (animatedItemInst != null)
            {
                Destroy(animatedItemInst.gameObject);
            }
            panelBody.localPosition = new Vector3(-160, 0, 0);
            OnRewardGained(currentQuest);
            // The overlay then collapses vertically in 0.1 s. The slide back to x 0 over 0.3 s is
            // not awaited, and the overlay is reset to scale 1 with an alpha of 1/255 so the next
            // click can fade it in again.
            whitefadeTweener = whitefade.transform.DOScaleY(0, 0.1f);
            yield return whitefadeTweener.WaitForCompletion();
            panelBody.DOLocalMoveX(0, 0.3f, false);
            whitefade.color = new Color(1, 1, 1, 1f / 255);
            whitefade.transform.localScale = new Vector3(1,1,1);
        }
    }
}
