/*
 * Shop screen that sells packs of 1, 3, 5 or 10 gold boxes as store products. Start shows each
 * product's price from ShopHandler, and button clicks go to it as purchase requests. Results
 * arrive through OnProductPurchased, which is subscribed in Start and removed in OnDestroy. Each
 * successful result raises GlobalInventory's gold box count by the pack size, and the shop
 * tutorial object is switched on each time the menu is enabled.
 */
using AlvoRo.BusinessLogic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class ShopMenu : CommonMenu
    {
        [SerializeField]
        private Button  backButton;

        [SerializeField]
        private Button  cases1Button;

        [SerializeField]
        private Button  cases3Button;

        [SerializeField]
        private Button  cases5Button;

        [SerializeField]
        private Button  cases10Button;

        [SerializeField]
        private Text    cases1Cost;

        [SerializeField]
        private Text    cases3Cost;

        [SerializeField]
        private Text    cases5Cost;

        [SerializeField]
        private Text    cases10Cost;

        [SerializeField]
        private GameObject tutorialShop;

        private void Start()
        {
            backButton.onClick      .AddListener(OnBackButtonClicked);
            cases1Button.onClick    .AddListener(OnCases1Clicked);
            cases3Button.onClick    .AddListener(OnCases3Clicked);
            cases5Button.onClick    .AddListener(OnCases5Clicked);
            cases10Button.onClick   .AddListener(OnCases10Clicked);

            // Prices come from ShopHandler using the same product IDs that the click handlers and
            // OnProductPurchased compare against, so all three places must stay in step.
            cases1Cost.text         = ShopHandler.Instance.GetProductCost("com.talrinix.alvoro.1cases");
            cases3Cost.text         = ShopHandler.Instance.GetProductCost("com.talrinix.alvoro.3cases");
            cases5Cost.text         = ShopHandler.Instance.GetProductCost("com.talrinix.alvoro.5cases");
            cases10Cost.text        = ShopHandler.Instance.GetProductCost("com.talrinix.alvoro.10cases");

            ShopHandler.Instance.OnProductPurchased += OnProductPurchased;
        }

        protected override void OnEnable()
        {
            // Runs the base menu's enable logic first, then shows the tutorial again on each
            // enable, not only the first.
            base.OnEnable();
            this.tutorialShop.SetActive(true);
        }


        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                OnBackButtonClicked();
        }

        private void OnDestroy()
        {
            ShopHandler.Instance.OnProductPurchased -= OnProductPurchased;
        }

        private void OnBackButtonClicked()
        {
            menuManager.CloseMenu<ShopMenu>();
        }

        private void OnCases1Clicked()
        {
            ShopHandler.Instance.PurchaseProduct("com.talrinix.alvoro.1cases");
        }

        private void OnCases3Clicked()
        {
            ShopHandler.Instance.PurchaseProduct("com.talrinix.alvoro.3cases");
        }

        private void OnCases5Clicked()
        {
            ShopHandler.Instance.PurchaseProduct("com.talrinix.alvoro.5cases");
        }

        private void OnCases10Clicked()
        {
            ShopHandler.Instance.PurchaseProduct("com.talrinix.alvoro.10cases");
        }

        /// <summary>
        /// Receives every purchase result that ShopHandler reports while this menu is subscribed,
        /// including purchases this menu did not start.
        /// </summary>
        private void OnProductPurchased(string productID, bool hasErrors)
        {
            if (hasErrors)
                return;

            // Written for any purchase without errors, including an ID that matches none of the
            // packs below.
            PlayerPrefs.SetInt("AdsLocked", 1);

            // Each ID matches at most one branch; e.g. a successful 5-pack adds 5 to GoldBoxes,
            // and an unknown ID adds nothing.
            if (productID == "com.talrinix.alvoro.1cases")
                GlobalInventory.Instance.GoldBoxes++;

            if (productID == "com.talrinix.alvoro.3cases")
                GlobalInventory.Instance.GoldBoxes += 3;

            if (productID == "com.talrinix.alvoro.5cases")
                GlobalInventory.Instance.GoldBoxes += 5;

            if (productID == "com.talrinix.alvoro.10cases")
                GlobalInventory.Instance.GoldBoxes += 10;
        }
    }
}
