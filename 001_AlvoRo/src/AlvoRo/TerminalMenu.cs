/*
 * Runs a terminal popup that sells either ammo for credits or healing for DNA. InitAmmo or
 * InitHeal must run first to set the mode and fill the labels, cost and button look. The buy
 * button checks the cost against the matching currency. When the cost is covered it raises
 * OnTerminalClosed(true) without deducting anything itself; otherwise it plays a miss sound and
 * opens a shop menu. Both back buttons and the Android back event raise OnTerminalClosed(false).
 */
using System;
using Source;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
	public class TerminalMenu : CommonMenu
	{
		[SerializeField]
		private Button backButton;

		[SerializeField]
		private Button altBackButton;

		[SerializeField]
		private Button buyButton;

		[SerializeField]
		private Text desc;

		[SerializeField]
		private Text buyCost;

		[SerializeField]
		private Text availableCount;

		[SerializeField]
		private Image contentIcon;

		[SerializeField]
		private Image buyButtonBg;

		[SerializeField]
		private SpriteHolder itemSpHolder;

		[SerializeField]
		private Sprite activeButtonBg;

		[SerializeField]
		private Sprite inactiveButtonBg;

		[SerializeField]
		private Image buyIcon;

		[SerializeField]
		private Sprite creditIcon;

		[SerializeField]
		private Sprite dnaIcon;

		/// <summary>
		/// The empty default delegate lets the event be raised without a null check.
		/// </summary>
		public event Action<bool> OnTerminalClosed = delegate
		{
		};

		private void Start()
		{
			backButton.onClick.AddListener(OnBackButtonClicked);
			altBackButton.onClick.AddListener(OnBackButtonClicked);
			buyButton.onClick.AddListener(OnBuyButtonClicked);
			SharedPanel.Instance.setVisibleForMoneyBars(true, true, 0f, false);
		}

		public void InitAmmo(IngameItem.ItType ammoType)
		{
			currentMode = TerminalMode.Ammo;
			currentAmmo = ammoType;
			desc.text = Singleton<LocalizationManager>.Instance.Get("ui.terminal.buyammo");
			// The sprite key comes from the lowercased enum name, so each ammo type needs a
			// matching "item_" sprite in itemSpHolder.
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
			availableCount.text = string.Empty;
			UpdateButtonState(GetCurrentCost());
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// The handler is added here and removed in OnDisable, so the Android back event closes
			// the terminal only while it is enabled.
			AndroidInputManager.addEvent(OnBackButtonClicked);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			AndroidInputManager.removeEvent(OnBackButtonClicked);
		}

		private void OnBackButtonClicked()
		{
			OnTerminalClosed(false);
		}

		private void OnBuyButtonClicked()
		{
			int currentCost = GetCurrentCost();
			// Ammo is paid in credits and healing in DNA, and a cost equal to the balance counts
			// as affordable.
			bool flag = (currentMode == TerminalMode.Ammo && currentCost <= Singleton<Credits>.Instance.Value) || (currentMode == TerminalMode.Health && currentCost <= Singleton<DNAs>.Instance.Value);
			if (flag)
			{
				OnTerminalClosed(true);
			}
			else
			{
				SingletonMonoBehaviour<SoundManager>.Instance.MissAttack();
				float num = ((currentMode == TerminalMode.Ammo) ? 1f : 0.5f);
				// The shop name is built from the mode, giving "TerminalAmmo" or "TerminalHealth",
				// and num is 1 or 0.5 to match.
				ShopMenu.CreateFrom("Terminal" + currentMode.ToString(), null, num).OnClose = delegate
				{
					SharedPanel.Instance.setVisibleForArsenalButton(true, true, 0f, 0.05f, true);
				};
			}
		}

		private int GetCurrentCost()
		{
			return (currentMode == TerminalMode.Ammo) ? Singleton<AmmoTerminalData>.Instance.AmmoCosts[currentAmmo] : Singleton<GlobalParamsManager>.Instance.HealTerminalDnaCost;
		}

		private void UpdateButtonState(int cost)
		{
			buyCost.text = cost.ToString();
			int funds = (currentMode == TerminalMode.Ammo) ? Singleton<Credits>.Instance.Value : Singleton<DNAs>.Instance.Value;
			// For a cost of 50 with 40 funds, the inactive sprite is shown, but the button still
			// takes clicks, and OnBuyButtonClicked checks the funds again.
			buyButtonBg.sprite = ((funds < cost) ? inactiveButtonBg : activeButtonBg);
			buyIcon.sprite = ((currentMode == TerminalMode.Ammo) ? creditIcon : dnaIcon);
		}

		/// <summary>
		/// Until an Init method runs, this holds the enum default, Ammo.
		/// </summary>
		private TerminalMode currentMode;

		private IngameItem.ItType currentAmmo;

		public enum TerminalMode
		{
			Ammo,
			Health
		}
	}
}
