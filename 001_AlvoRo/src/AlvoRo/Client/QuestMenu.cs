/*
 * Shows the current quests in fixed panels and closes on OK or Escape. Start and every reward
 * claim fill the panels in order from Quests.ActualQuests. A claim is granted through Quests
 * before the panels are refilled.
 */
using AlvoRo.BusinessLogic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class QuestMenu : CommonMenu
    {
        [SerializeField]
        Button buttonOk;

        [SerializeField]
        QuestPanel[] questPanels;

        [SerializeField]
        GameObject tutorialQuest;

        void Start()
        {
            buttonOk.onClick.AddListener(OnButtonOkClicked);

            foreach (var item in questPanels)
            {
                item.OnRewardGained += OnRewardGained;
            }

            // The tutorial quest appears only on the first open. The PlayerPrefs flag is set at
            // once, so later opens skip it.
            var showTutorialQuest = PlayerPrefs.GetInt("TutorialQuest.passed", 0) == 0;

            if (showTutorialQuest)
            {
                PlayerPrefs.SetInt("TutorialQuest.passed", 1);
                tutorialQuest.SetActive(true);
            }

            int count = 0;

            foreach (var item in Singleton<Quests>.Instance.ActualQuests)
            {
                questPanels[count++].Init(item);
            }
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnButtonOkClicked();
            }
        }

        void OnButtonOkClicked()
        {
            menuManager.CloseMenu<QuestMenu>();
        }

        /// <summary>
        /// The panels are refilled after granting so they show the updated quest list.
        /// </summary>
        void OnRewardGained(Quest quest)
        {
            Singleton<Quests>.Instance.GainRewardForQuest(quest);

            int count = 0;

            foreach (var item in Singleton<Quests>.Instance.ActualQuests)
            {
                questPanels[count++].Init(item);
            }
        }
    }
}
