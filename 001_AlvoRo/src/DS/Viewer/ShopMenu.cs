/*
 * Shop popup that sells four packs of gold boxes through the shop handler. Start wires the
 * buttons, fills each price label from the handler and subscribes to purchase results. Pressing a
 * pack only requests the purchase, and the inventory is credited later in the purchase callback,
 * which maps each product ID to 1, 3, 5 or 10 boxes. A first-visit tutorial overlay is shown once
 * and tracked in PlayerPrefs.
 */
using DS.Model;
using DS.Services;
using DS.UI;
using UnityEngine;
using UnityEngine.UI;

namespace DS.Viewer
{
    public class ShopMenu : CommonMenu
    {
        [SerializeField]
        private Button backButton;
        [SerializeField]
        private Button cases1Button;
        [SerializeField]
        private Button cases3Button;
        [SerializeField]
        private Button cases5Button;
        [SerializeField]
        private Button cases10Button;
        [SerializeField]
        private TextV2 cases1Cost;
        [SerializeField]
        private TextV2 cases3Cost;
        [SerializeField]
        private TextV2 cases5Cost;
        [SerializeField]
        private TextV2 cases10Cost;
        [SerializeField]
        private Button tutorialShopButton;

        void Start()
        {
            backButton.onClick.AddListener(OnBackButtonClicked);
            cases1Button.onClick.AddListener(OnCases1Clicked);
            cases3Button.onClick.AddListener(OnCases3Clicked);
            cases5Button.onClick.AddListener(OnCases5Clicked);
            cases10Button.onClick.AddListener(OnCases10Clicked);

            // Prices arrive as display strings from the shop handler and are read only once, in
            // Start, so they are not refreshed while this menu exists.
            cases1Cost.text = ShopHandler.Instance.GetProductCost("com.talrinix.alvoro.1cases");
            cases3Cost.text = ShopHandler.Instance.GetProductCost("com.talrinix.alvoro.3cases");
            cases5Cost.text = ShopHandler.Instance.GetProductCost("com.talrinix.alvoro.5cases");
            cases10Cost.text = ShopHandler.Instance.GetProductCost("com.talrinix.alvoro.10cases");

            // Removed in OnDestroy rather than OnDisable, so a purchase that completes while the
            // menu is hidden still credits its boxes.
            ShopHandler.Instance.OnProductPurchased += OnProductPurchased;

            var isPassed = PlayerPrefs.GetInt("TutorialShop.passed", 0) != 0;
            if (!isPassed)
            {
                tutorialShopButton.gameObject.SetActive(true);

                // The flag is saved as soon as the overlay is shown, so the overlay appears on
                // only one visit even if it is never tapped.
                PlayerPrefs.SetInt("TutorialShop.passed", 1);

                tutorialShopButton.onClick.AddListener(OnTutorialShopButtonClicked);
            }
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBackButtonClicked();
            }
        }

        void OnTutorialShopButtonClicked()
        {
            tutorialShopButton.gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            ShopHandler.Instance.OnProductPurchased -= OnProductPurchased;
        }

        void OnBackButtonClicked()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Only sends the request; the boxes are added in OnProductPurchased once the handler
        /// reports the result.
        /// </summary>
        void OnCases1Clicked()
        {
            ShopHandler.Instance.PurchaseProduct("com.talrinix.alvoro.1cases");
        }

        void OnCases3Clicked()
        {
            ShopHandler.Instance.PurchaseProduct("com.talrinix.alvoro.3cases");
        }        

        void OnCases5Clicked()
        {
            ShopHandler.Instance.PurchaseProduct("com.talrinix.alvoro.5cases");
        }

        void OnCases10Clicked()
        {
            ShopHandler.Instance.PurchaseProduct("com.talrinix.alvoro.10cases");
        }

        void OnProductPurchased(string productID, bool hasErrors)
        {
            // A failed purchase changes nothing: it adds no boxes and does not set the ads flag.
            if (hasErrors)
            {
                return;
            }

            // Set on every successful purchase, including IDs that match none of the four packs
            // below.
            PlayerPrefs.SetInt("AdsLocked", 1);

            // IDs are compared exactly against the same strings used to start the purchase; for
            // example, a successful 5-pack adds 5 to GoldBoxes.
            if (productID == "com.talrinix.alvoro.1cases")
            {
                GlobalInventory.Instance.GoldBoxes += 1;
            }

            if (productID == "com.talrinix.alvoro.3cases")
            {
                GlobalInventory.Instance.GoldBoxes += 3;
            }

            if (productID == "com.talrinix.alvoro.5cases")
            {
                GlobalInventory.Instance.GoldBoxes += 5;
            }

            if (productID == "com.talrinix.alvoro.10cases")
            {
                GlobalInventory.Instance.GoldBoxes += 10;
            }
        }
    }
}
