/*
 * Shows a purchase offer for either ammo or healing and reports the player's choice through
 * OnTerminalClosed. InitAmmo or InitHeal must run before the offer is shown, because they set the
 * mode that GetCurrentCost reads. Both fill in the text and icon and set the buy button's look
 * from the cost. Buying only checks the price against the balance and raises the event with true.
 * This class does not subtract credits or hand out the item itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using AlvoRo.BusinessLogic;

namespace AlvoRo.Client
{
    public class TerminalMenu : CommonMenu
    {
        [SerializeField] private Button backButton;
        [SerializeField] private Button altBackButton;
        [SerializeField] private Button buyButton;
        [SerializeField] private Text desc;
        [SerializeField] private Text buyCost;
        [SerializeField] private Text availableCount;
        [SerializeField] private Image contentIcon;
        [SerializeField] private Image buyButtonBg;
        [SerializeField] private SpriteHolder itemSpHolder;
        [SerializeField] private Sprite activeButtonBg;
        [SerializeField] private Sprite inactiveButtonBg;

        private TerminalMode currentMode;
        /// <summary>
        /// Read only in Ammo mode, where it is the key into the ammo cost table.
        /// </summary>
        private IngameItem.ItType currentAmmo;

        /// <summary>
        /// Starts with an empty handler, so invoking it without subscribers does not throw. Passes
        /// true for a confirmed purchase and false for back or Escape.
        /// </summary>
        public event Action<bool> OnTerminalClosed = (a) => { };

        private void Start()
        {
            backButton.onClick.AddListener(OnBackButtonClicked);
            altBackButton.onClick.AddListener(OnBackButtonClicked);
            buyButton.onClick.AddListener(OnBuyButtonClicked);
        }

        public void InitAmmo(IngameItem.ItType ammoType)
        {
            currentMode = TerminalMode.Ammo;
            currentAmmo = ammoType;

            desc.text = Singleton<LocalizationManager>.Instance.Get("ui.terminal.buyammo");
            contentIcon.sprite = itemSpHolder.GetSprite("item_" + currentAmmo.ToString().ToLower());
            contentIcon.SetNativeSize();
            availableCount.text = Singleton<Items>.Instance.GetAmmoValue(currentAmmo).ToString();
            UpdateButtonState(GetCurrentCost());
        }

        public void InitHeal()
        {
            currentMode = TerminalMode.Health;

            desc.text = Singleton<LocalizationManager>.Instance.Get("ui.terminal.restorehealth");
            contentIcon.sprite = itemSpHolder.GetSprite("item_medkit");
            contentIcon.SetNativeSize();
            availableCount.text = String.Empty;
            UpdateButtonState(GetCurrentCost());
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                OnBackButtonClicked();
        }

        private void OnBackButtonClicked()
        {
            OnTerminalClosed(false);
        }

        /// <summary>
        /// Uses the same rule as the button background: the purchase goes through when cost &lt;=
        /// balance. With 50 credits and a cost of 50 it goes through. With 40 it plays the miss
        /// sound and the terminal stays open.
        /// </summary>
        private void OnBuyButtonClicked()
        {
            int cost = GetCurrentCost();
            if (cost <= Singleton<Credits>.Instance.Value)
            {
                OnTerminalClosed(true);
            }
            else
                SoundManager.Instance.MissAttack();
        }

        private int GetCurrentCost()
        {
            return currentMode == TerminalMode.Ammo ? Singleton<AmmoTerminalData>.Instance.AmmoCosts[currentAmmo] : Singleton<GlobalParamsManager>.Instance.HealTerminalCost;
        }

        /// <summary>
        /// The sprite is set only when the offer is initialised, so a balance change while the
        /// terminal is open does not update it.
        /// </summary>
        private void UpdateButtonState(int cost)
        {
            buyCost.text = cost.ToString();
            buyButtonBg.sprite = Singleton<Credits>.Instance.Value < cost ? inactiveButtonBg : activeButtonBg;
        }

        public enum TerminalMode
        {
            Ammo,
            Health
        }
    }
}
