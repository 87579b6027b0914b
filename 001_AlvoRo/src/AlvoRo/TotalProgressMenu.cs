/*
 * A menu for overall progress: each time it is enabled it refreshes every panel in its stat list.
 * Both on-screen back buttons and the Android back input close it through the menu manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{

    public class TotalProgressMenu : CommonMenu
    {
        [SerializeField]
        private Button backButton, altBackButton;

        [SerializeField]
        private List<StatPanel> statPanels;

        private void Start()
        {
            // Button listeners are added once here, while the Android back input follows the
            // enable state.
            backButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnBackButtonClicked));
            altBackButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnBackButtonClicked));
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // It is registered here and removed in OnDisable, so the two calls stay paired each
            // time the menu is shown and hidden.
            AndroidInputManager.addEvent(new AndroidInputManager.EventHandler(OnBackButtonClicked));

            // The panels are refreshed on each enable, so reopening the menu shows current values.
            foreach (StatPanel panel in statPanels)
            {
                panel.UpdateState();
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            AndroidInputManager.removeEvent(new AndroidInputManager.EventHandler(OnBackButtonClicked));
        }

        private void OnBackButtonClicked()
        {
            menuManager.CloseMenu<TotalProgressMenu>();
        }
    }
}
