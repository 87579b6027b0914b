/*
 * Shows one QuestPanel per current quest. After a reward is claimed, every panel is rebuilt from
 * Quests.Instance.ActualQuests. The OK button, the alternative back button and Android back all
 * close the menu.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
	public class QuestMenu : CommonMenu
	{
		[SerializeField]
		private Button buttonOk;

        [SerializeField]
        private Button altBackButton;

        [SerializeField]
        private QuestPanel[] questPanels;

        [SerializeField]
        GameObject tutorialQuest;

		private void Start()
		{
			
			buttonOk.onClick.AddListener(OnButtonOkClicked);
			altBackButton.onClick.AddListener(OnButtonOkClicked);

            foreach (QuestPanel questPanel in questPanels)
            {
                questPanel.OnRewardGained += OnRewardGained;
            }

            // The tutorial quest overlay appears only on the first opening; the flag is stored
            // before the overlay is shown.
            if (PlayerPrefs.GetInt("TutorialQuest.passed", 0) == 0)
            {
                PlayerPrefs.SetInt("TutorialQuest.passed", 1);
                tutorialQuest.SetActive(true); 
            }

            // Panels map to ActualQuests by index, so it needs at least as many entries as there
            // are panels.
            for (int i = 0; i < questPanels.Length; ++i)
            {
                QuestPanel questPanel = questPanels[i];
                Quest actualQuest = Quests.Instance.ActualQuests[i];
                questPanel.Init(actualQuest,true);
              
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            AndroidInputManager.addEvent(OnButtonOkClicked);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            AndroidInputManager.removeEvent(OnButtonOkClicked);
        }

        private void OnButtonOkClicked()
        {
            menuManager.CloseMenu<QuestMenu>();
		}

        /// <summary>
        /// Grants the reward, then re-reads every quest index so each panel shows whatever quest
        /// now sits at its position.
        /// </summary>
        private void OnRewardGained(Quest quest)
        {
            Debug.Log(quest.ToString() + " quest OnRewardGained");
            Quests.Instance.GainRewardForQuest(quest);
            for (int i = 0; i < questPanels.Length; ++i)
            {
                QuestPanel questPanel = questPanels[i];
                Quest actualQuest = Quests.Instance.ActualQuests[i];
                questPanel.Init(actualQuest, true);

            }
        }
    }
}
