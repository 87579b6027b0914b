/*
 * Shows the daily reward strip and lets the player claim today's reward. Start builds one panel
 * per entry in DailyRewards.Instance.rewards, then marks each panel from the current reward index.
 * The take button, the alternate back button and the Android back key all run the same handler: it
 * claims the reward, repaints the panels and closes the menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo {
	public class DailyRewardMenu : CommonMenu {
		[SerializeField]
		private Button takeRewardButton;
		[SerializeField]
		private Button altBackButton;
		[SerializeField]
		private DailyRewardPanel dailyRewardPrefab;
		[SerializeField]
		private Transform rewardsParent;

		private AdsManager adsManager;

		/// <summary>
		/// Null until InitRewards first runs; after that it is reused, so panels are built only
		/// once.
		/// </summary>
		private List<DailyRewardPanel> rewardPanels;

		private void Start() {
			adsManager = blackboard.GetObject<AdsManager>();
			takeRewardButton.onClick.AddListener(OnTakeRewardButtonClicked);
			altBackButton.onClick.AddListener(OnTakeRewardButtonClicked);
			InitRewards();
		}

		protected override void OnEnable() {
			base.OnEnable();
			AndroidInputManager.addEvent(OnTakeRewardButtonClicked);
		}

		protected override void OnDisable() {
			base.OnDisable();
			AndroidInputManager.removeEvent(OnTakeRewardButtonClicked);
		}

		private void OnTakeRewardButtonClicked() {
			DailyRewards.Instance.TakeReward();
			UpdateRewards();
			// Unhooked here as well as in OnDisable, so a second back press before the menu closes
			// cannot claim again.
			AndroidInputManager.removeEvent(OnTakeRewardButtonClicked);
			menuManager.CloseMenu <DailyRewardMenu>();
		}

		private void InitRewards() {
			// If the panels already exist, only refresh their state instead of building a second
			// set.
			if (rewardPanels != null) {
				UpdateRewards();
				return;
			}
			rewardPanels = new List<DailyRewardPanel>();
			foreach (var item in DailyRewards.Instance.rewards) {
				var panel = Instantiate(dailyRewardPrefab);
				// Passing false keeps the prefab's local layout under rewardsParent instead of its
				// world position.
				panel.transform.SetParent(rewardsParent, false);
				panel.Init(item.X, item.Y);
				rewardPanels.Add(panel);
			}
			UpdateRewards();
		}

		private void UpdateRewards() {
			var canTake = DailyRewards.Instance.CanTakeReward();
			var nextReward = DailyRewards.Instance.nextRewardId;
			var count = 0;
			foreach (var rPanel in rewardPanels) {
				// Panels before nextRewardId show as taken, and only the panel at that index is
				// claimable, and only while a claim is allowed. With nextRewardId 2 and canTake
				// true, panels 0 and 1 are taken, panel 2 is claimable and later panels are
				// neither.
				rPanel.UpdateState(count < nextReward, count == nextReward && canTake);
				count += 1;
			}
		}
	}
}
