/*
 * Debug popup whose buttons grant test resources through game singletons: unlock all mercenaries
 * or monsters, add 5000 credits, refill energy, add one gold box, or wipe saved progress. Back and
 * Escape close it, while the other handlers leave it open after acting.
 */
using AlvoRo.BusinessLogic;
using Inputs = UnityEngine.Input;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class DebugMenu : CommonMenu
    {
        [SerializeField]
        private Button backButton;

        [SerializeField]
        private Button unlockUnitsButton;

        [SerializeField]
        private Button unlockMonstersButton;

        [SerializeField]
        private Button getCreditsButton;

        [SerializeField]
        private Button getEnergyButton;

        [SerializeField]
        private Button getGoldboxButton;

        [SerializeField]
        private Button resetProgressButton;

        private void Start()
        {
            backButton.onClick.AddListener(OnBackButtonClicked);
            unlockUnitsButton.onClick.AddListener(OnUnlockUnitsButtonClicked);
            getCreditsButton.onClick.AddListener(OnGetCreditsButtonClicked);
            getEnergyButton.onClick.AddListener(OnGetEnergyButtonClicked);
            getGoldboxButton.onClick.AddListener(OnGetGoldboxButtonClicked);
            resetProgressButton.onClick.AddListener(OnResetProgressButtonClicked);
            unlockMonstersButton.onClick.AddListener(OnUnlockMonstersButtonClicked);
        }

        private void Update()
        {
            if (Inputs.GetKeyDown(KeyCode.Escape))
            {
                OnBackButtonClicked();
            }
        }

        private void OnBackButtonClicked()
        {
            menuManager.CloseMenu<DebugMenu>();
        }

        private void OnUnlockUnitsButtonClicked()
        {
            Singleton<Mercenaries>.Instance.UnlockAll();
        }

        private void OnGetCreditsButtonClicked()
        {
            // Each press adds another 5000 on top of the current balance.
            Singleton<Credits>.Instance.Value += 5000;
        }

        private void OnGetEnergyButtonClicked()
        {
            Singleton<EnergyManager>.Instance.Refill();
        }

        private void OnGetGoldboxButtonClicked()
        {
            // Adds exactly one gold box per press, the same counter the level-complete reward
            // raises.
            Singleton<GlobalInventory>.Instance.GoldBoxes++;
        }

        private void OnResetProgressButtonClicked()
        {
            // DeleteAll clears every PlayerPrefs key, the tutorial flag read on level complete
            // included. Quitting right away keeps the session from running on with in-memory state
            // that no longer matches the cleared prefs.
            PlayerPrefs.DeleteAll();
            Application.Quit();
        }

        private void OnUnlockMonstersButtonClicked()
        {
            Singleton<Monsters>.Instance.UnlockAll();
        }
    }
}
