/*
 * Quit confirmation popup: the exit button quits the application, while the cancel button and
 * Escape only close the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Inputs = UnityEngine.Input;

namespace AlvoRo.Client
{
    public class ExitMenu : CommonMenu
    {
        [SerializeField]
        private Button exitButton;

        [SerializeField]
        private Button cancelButton;

        private void Start()
        {
            exitButton.onClick.AddListener(OnExitButtonClicked);
            cancelButton.onClick.AddListener(OnCancelButtonClicked);
        }

        private void Update()
        {
            if (Inputs.GetKeyDown(KeyCode.Escape))
            {
                // Escape maps to cancel, so pressing it while the prompt is open dismisses the
                // prompt instead of quitting.
                OnCancelButtonClicked();
            }
        }

        private void OnExitButtonClicked()
        {
            Application.Quit();
        }

        private void OnCancelButtonClicked()
        {
            menuManager.CloseMenu<ExitMenu>();
        }
    }
}
