/*
 * Shows one day's reward icon and marks it as claimed or current. Init picks the sprite by reward
 * type and reads value as an item or weapon enum; UpdateState dims and ticks visited days and
 * outlines the current one.
 */
using AlvoRo.BusinessLogic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class DailyRewardPanel : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private Image okay;
        [SerializeField] private Image border;
        [SerializeField] private SpriteHolder itemSpHolder;
        [SerializeField] private Sprite goldboxSprite;

        public void Init(DailyRewards.RewardType rewardType, int value)
        {
            switch(rewardType)
            {
                case DailyRewards.RewardType.Goldbox:
                    icon.sprite = goldboxSprite;
                    break;
                case DailyRewards.RewardType.Item:
                    // value is cast straight to the item enum. Item sprites carry an "item_"
                    // prefix, while weapon sprites use the bare lowercased type name; any unlisted
                    // reward type keeps the previous sprite.
                    IngameItem.ItType itemType = (IngameItem.ItType)value;
                    icon.sprite = itemSpHolder.GetSprite("item_" + itemType.ToString().ToLower());
                    break;
                case DailyRewards.RewardType.Weapon:
                    Weapon.WpType weaponType = (Weapon.WpType)value;
                    icon.sprite = itemSpHolder.GetSprite(weaponType.ToString().ToLower());
                    break;
            }
            icon.SetNativeSize();
        }

        public void UpdateState(bool wasVisited, bool isCurrent)
        {
            if (wasVisited)
            {
                // Visited rewards drop to half alpha and show the tick; the border depends only on
                // isCurrent.
                icon.color = new Color(1f, 1f, 1f, 0.5f);
                okay.gameObject.SetActive(true);
            }
            else
            {
                icon.color = new Color(1f, 1f, 1f, 1f);
                okay.gameObject.SetActive(false);
            }
            border.gameObject.SetActive(isCurrent);
        }
	}
}
