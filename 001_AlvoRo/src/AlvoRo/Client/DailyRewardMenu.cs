/*
 * Daily reward popup. On Start it builds one panel per entry in the DailyRewards list, then marks
 * each panel as taken, claimable or pending from the current reward index. Taking the reward, by
 * button or Escape, claims it, refreshes the panels, may show an ad and closes the menu.
 */
using AlvoRo.BusinessLogic;
using System.Collections.Generic;
using Inputs = UnityEngine.Input;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class DailyRewardMenu : CommonMenu
    {
        [SerializeField]
        private Button takeRewardButton;

        [SerializeField]
        private DailyRewardPanel dailyRewardPrefab;

        [SerializeField]
        private Transform rewardsParent;

        private AdsManager adsManager;

        private List<DailyRewardPanel> rewardPanels;

        private void Start()
        {
            adsManager = blackboard.GetObject<AdsManager>();
            takeRewardButton.onClick.AddListener(OnTakeRewardButtonClicked);
            InitRewards();
        }

        private void Update()
        {
            if (Inputs.GetKeyDown(KeyCode.Escape))
            {
                // Escape claims the reward as well, since taking it is the only path in this class
                // that closes the menu.
                OnTakeRewardButtonClicked();
            }
        }

        private void OnTakeRewardButtonClicked()
        {
            Singleton<DailyRewards>.Instance.TakeReward();
            UpdateRewards();
            if (adsManager.NeedShowAds())
            {
                adsManager.ShowAds();
            }
            menuManager.CloseMenu<DailyRewardMenu>();
        }

        private void InitRewards()
        {
            // A second call only refreshes the existing panels instead of spawning duplicates.
            if (rewardPanels != null)
            {
                UpdateRewards();
                return;
            }
            rewardPanels = new List<DailyRewardPanel>();
            foreach (Pair<DailyRewards.RewardType, int> reward in Singleton<DailyRewards>.Instance.rewards)
            {
                DailyRewardPanel dailyRewardPanel = Instantiate(dailyRewardPrefab);
                // Passing false keeps the prefab's local layout values instead of preserving its
                // world position under the new parent.
                dailyRewardPanel.transform.SetParent(rewardsParent, false);
                dailyRewardPanel.Init(reward.X, reward.Y);
                rewardPanels.Add(dailyRewardPanel);
            }
            UpdateRewards();
        }

        private void UpdateRewards()
        {
            bool canTakeReward = Singleton<DailyRewards>.Instance.CanTakeReward();
            int currentRewardId = Singleton<DailyRewards>.Instance.CurrentRewardId;
            int counter = 0;
            foreach (DailyRewardPanel rewardPanel in rewardPanels)
            {
                // Panels before the current index count as taken, and the one at the index is
                // highlighted only if it can be claimed now. With index 2 and a claim available,
                // panels 0 and 1 show as taken and panel 2 as active.
                rewardPanel.UpdateState(counter < currentRewardId, counter == currentRewardId && canTakeReward);
                counter++;
            }
        }
    }
}
