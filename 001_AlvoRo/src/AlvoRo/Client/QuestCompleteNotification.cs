/*
 * Shows a slide-in notification for each completed quest, one at a time, and keeps the main menu's
 * red quest label in sync. Awake subscribes to quest completion and menu open and close events,
 * and OnDestroy removes those subscriptions. A completion refreshes the label, then either starts
 * the show coroutine or queues the quest if one is already showing. When the coroutine ends it
 * clears isShowing and feeds the oldest queued quest back through OnQuestCompleted, so quests
 * appear in completion order.
 */
using AlvoRo.BusinessLogic;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class QuestCompleteNotification : MonoBehaviour
    {
        [SerializeField] private MenuManager menuManager;
        [SerializeField] private Image shadow;
        [SerializeField] private GameObject notificationPanel;
        [SerializeField] private Text questDesc;
        [SerializeField] private float shadowAppearTimeInSeconds;
        [SerializeField] private float showTimeInSeconds;
        [SerializeField] private float panelLifeTimeInSeconds;
        [SerializeField] private float hideTimeInSeconds;
        [SerializeField] private float panelDefaultY;
        [SerializeField] private float panelFinalY;

        List<Quest> questsToShow;
        Image redLabel;
        bool isShowing;

        public void UpdateLabelState()
        {
            // Only an opened main menu carries the label; otherwise the method returns and leaves
            // the label as it was.
            MainMenu menu = menuManager.GetOpenedMenu<MainMenu>() as MainMenu;
            if (menu == null) return;
            redLabel = menu.questNotificationLabel;
            if (redLabel == null) return;

            // Any single completed quest among the actual quests is enough to turn the label on.
            foreach (Quest quest in Quests.Instance.ActualQuests)
            {
                if (quest.IsCompleted)
                {
                    redLabel.gameObject.SetActive(true);
                    return;
                }
            }
            redLabel.gameObject.SetActive(false);
        }

        void Awake()
        {
            questsToShow = new List<Quest>();
            Quests.Instance.OnQuestCompleted += OnQuestCompleted;
            menuManager.MenuOpened += OnMenuOpened;
            menuManager.MenuClosed += OnMenuClosed;
        }

        void OnDestroy()
        {
            Quests.Instance.OnQuestCompleted -= OnQuestCompleted;
            menuManager.MenuOpened -= OnMenuOpened;
            menuManager.MenuClosed -= OnMenuClosed;
        }

        void OnQuestCompleted(Quest quest)
        {
            UpdateLabelState();
            // While a notification is on screen, later completions wait in the list instead of
            // overwriting the text.
            if (isShowing)
            {
                questsToShow.Add(quest); return;
            }
            questDesc.text = QuestPanel.GetQuestDescription(quest);
            StartCoroutine(ProcessShowNotification());
        }

        void OnMenuOpened(CommonMenu menu)
        {
            // The label is refreshed when the main menu opens or the quest menu closes.
            if (menu is MainMenu) UpdateLabelState();
        }

        void OnMenuClosed(CommonMenu menu)
        {
            if (menu is QuestMenu) UpdateLabelState();
        }

        IEnumerator ProcessShowNotification()
        {
            isShowing = true;
            shadow.gameObject.SetActive(true);
            // The shadow fade is not awaited, so it runs alongside the panel slide.
            shadow.DOFade(1f, shadowAppearTimeInSeconds);

            SoundManager.Instance.QuestComplete();

            // Slides in, holds, then slides back to panelDefaultY while the shadow fades out over
            // the same time it took to appear; with show 0.3, life 2 and hide 0.3 the panel is
            // busy for 2.6s.
            Tween movePanelTweener = notificationPanel.transform.DOLocalMoveY(panelFinalY, showTimeInSeconds);
            yield return movePanelTweener.WaitForCompletion();
            yield return new WaitForSeconds(panelLifeTimeInSeconds);
            movePanelTweener = notificationPanel.transform.DOLocalMoveY(panelDefaultY, hideTimeInSeconds);
            shadow.DOFade(0f, shadowAppearTimeInSeconds);
            yield return movePanelTweener.WaitForCompletion();
            shadow.gameObject.SetActive(false);
            isShowing = false;
            // Removes the oldest queued quest and replays it. isShowing is already false by then,
            // so OnQuestCompleted starts a new coroutine instead of queueing the quest again.
            if (questsToShow.Count > 0)
            {
                Quest quest = questsToShow[0];
                questsToShow.RemoveAt(0);
                OnQuestCompleted(quest);
            }
        }
    }
}
