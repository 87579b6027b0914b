/*
 * Drives the mercenary roster screen: one icon per mercenary, plus a popup action panel for the
 * selected one offering raid, upgrade and arsenal. Init must supply the menu manager before Start,
 * since Start subscribes to its MenuClosed event. Pressing an unlocked icon stores its type in
 * currentMercenarie, which the raid, upgrade and menu-closed handlers all read; pressing a locked
 * one shakes the gold box. Unlock and level-up events from the Mercenaries singleton refresh the
 * matching icon in place.
 */
namespace AlvoRo.Client
{
    using System.Collections.Generic;
    using System.Linq;
    using BusinessLogic;
    using UnityEngine;
    using UnityEngine.UI;

    public class MercenariesListViewer : MonoBehaviour
    {
        [SerializeField]
        private SpriteHolder unitSpriteHolder;
        [SerializeField]
        private Button raidButton;
        [SerializeField]
        private Button upgradeButton;
        [SerializeField]
        private Image fade;
        [SerializeField]
        private Image selectedMercIcon;
        [SerializeField]
        private Button fadeButton;
        [SerializeField]
        private ArsenalButton arsenalButton;
        [SerializeField]
        private MercActionsPanel mercActionsPanel;
        [SerializeField]
        private GoldboxShaker goldboxShaker;

        [SerializeField]
        private List<MercIcon> mercIcons;
        
        private Mercenarie.MercType currentMercenarie;
        private IMenuManager menuManager;
        
        public void Init(IMenuManager manager)
        {
            this.menuManager = manager;
        }

        private void Start()
        {
            this.fadeButton.onClick.AddListener(this.OnFadePressed);
            this.raidButton.onClick.AddListener(this.OnRaidButtonClicked);
            this.upgradeButton.onClick.AddListener(this.OnUpgradeClicked);

            Singleton<Mercenaries>.Instance.OnUnlocked += this.OnMerkUnlocked;
            Singleton<Mercenaries>.Instance.OnLevelUp += this.OnMerkLevelUp;
            this.menuManager.MenuClosed += this.OnMenuClosed;

            // Icons are paired with mercenaries by position in GetAll order, so mercIcons needs at
            // least as many entries as there are mercenaries.
            int i = 0;

            foreach (var merc in Singleton<Mercenaries>.Instance.GetAll())
            {
                this.mercIcons[i].OnPressed += this.OnMercPressed;
                this.mercIcons[i++].Init(merc, merc.IsUnlocked);
            }
        }

        private void OnDestroy()
        {
            Singleton<Mercenaries>.Instance.OnUnlocked -= this.OnMerkUnlocked;
            Singleton<Mercenaries>.Instance.OnLevelUp -= this.OnMerkLevelUp;

            // menuManager stays null if Init was never called, so it is checked before
            // unsubscribing.
            if (menuManager != null)
            {
                this.menuManager.MenuClosed -= this.OnMenuClosed;
            }
        }

        private void OnMercPressed(Mercenarie.MercType mercType)
        {
            SoundManager.Instance.ButtonClick();

            if (!Singleton<Mercenaries>.Instance.IsUnlocked(mercType))
            {
                this.goldboxShaker.Shake();
                return;
            }

            this.currentMercenarie = mercType;

            // First throws if no icon matches, so every mercenary type needs an icon in the list.
            var mercIcon = this.mercIcons.First(m => m.MercenarieType == mercType);

            this.mercActionsPanel.UpdateLabel(Singleton<Mercenaries>.Instance.GetAll().First(m => m.Type == this.currentMercenarie));
            // This reads currentMercenarie, so it must follow the assignment above.
            this.arsenalButton.Init(Singleton<GlobalInventory>.Instance.GetActualWeapon(this.currentMercenarie), Singleton<Mercenaries>.Instance.GetAll().First(m => m.Type == this.currentMercenarie), this.menuManager);

            this.fade.gameObject.SetActive(true);
            this.mercActionsPanel.gameObject.SetActive(true);
            // The sprite key is unit_ plus the lowercased type name plus the current level, so a
            // level-2 mercenary resolves to unit_<name>2.
            this.selectedMercIcon.sprite = this.unitSpriteHolder.GetSprite("unit_" + mercType.ToString().ToLower() + Singleton<Mercenaries>.Instance.GetMerc(mercType).Level);
            this.selectedMercIcon.SetNativeSize();
            this.selectedMercIcon.transform.position = mercIcon.transform.position;
            // The action panel is placed 42 local units above the selected icon, which was just
            // moved onto the pressed icon.
            this.mercActionsPanel.transform.localPosition = new Vector3(this.selectedMercIcon.transform.localPosition.x, this.selectedMercIcon.transform.localPosition.y + 42, 0);
        }

        private void OnMerkUnlocked(Mercenarie.MercType merc)
        {
            var mercIcon = this.mercIcons.First(m => m.MercenarieType == merc);
            mercIcon.InitUnlocked(Singleton<Mercenaries>.Instance.GetMerc(merc));
        }

        private void OnMerkLevelUp(Mercenarie.MercType merc)
        {
            var mercIcon = this.mercIcons.First(m => m.MercenarieType == merc);

            mercIcon.InitLevelUp(Singleton<Mercenaries>.Instance.GetMerc(merc));
        }
        
        private void OnRaidButtonClicked()
        {
            // The panel is hidden before the raid menu opens. Upgrade leaves it open, so its label
            // can be refreshed when that menu closes.
            this.HideMercPanel();
            var raidMenu = this.menuManager.OpenMenu<RaidMenu>() as RaidMenu;
            raidMenu.SetMercenarie(Singleton<Mercenaries>.Instance.GetAll().First(m => m.Type == this.currentMercenarie));
        }

        private void OnUpgradeClicked()
        {
            var mercenarieMenu = this.menuManager.OpenMenu<MercenarieMenu>() as MercenarieMenu;

            mercenarieMenu.SetMerc(this.currentMercenarie);
        }

        private void OnFadePressed()
        {
            // Presses on the fade while it is hidden do nothing, so no click sound plays.
            if (!this.fade.gameObject.activeSelf)
            {
                return;
            }

            SoundManager.Instance.ButtonClick();
            this.HideMercPanel();
        }

        private void OnMenuClosed(CommonMenu menu)
        {
            // Only closing the upgrade menu refreshes the label, so the open panel shows the
            // selected mercenary's data after that menu.
            if (menu is MercenarieMenu)
            {
                this.mercActionsPanel.UpdateLabel(Singleton<Mercenaries>.Instance.GetAll().First(m => m.Type == this.currentMercenarie));
            }
        }

        private void HideMercPanel()
        {
            this.mercActionsPanel.gameObject.SetActive(false);
            this.fade.gameObject.SetActive(false);
        }
    }
}
