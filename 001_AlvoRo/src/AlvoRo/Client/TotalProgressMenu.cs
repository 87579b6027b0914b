/*
 * Shows the total-progress screen and refreshes every stat panel each time it is enabled, so the
 * figures are current whenever it opens. Back and Escape close it through the menu manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class TotalProgressMenu : CommonMenu
    {
        [SerializeField] private Button backButton;
        [SerializeField] private List<StatPanel> statPanels;

        private void Start()
        {
            backButton.onClick.AddListener(OnBackButtonClicked);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                OnBackButtonClicked();
        }

        private void OnBackButtonClicked()
        {
            menuManager.CloseMenu<TotalProgressMenu>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            foreach (var panel in statPanels)
            {
                panel.UpdateState();
            }
        }
    }
}
