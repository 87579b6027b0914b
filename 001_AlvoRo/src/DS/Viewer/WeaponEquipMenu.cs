/*
 * Shows a swipeable three-card carousel of weapons for one mercenary, where equipping, unequipping
 * and selling move weapons between that mercenary and the shared inventory. The list is rebuilt on
 * every enable from the mercenary's weapons, excluding axes, followed by one entry per unit held
 * in the shared inventory. SetMerc must run before the object is enabled, because OnEnable and
 * HaveWeapons read currentMercenarie. The equipped set stores list positions rather than weapon
 * ids, so every change to the weapons list must also adjust those positions.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

namespace DS.Viewer {
    public class WeaponEquipMenu : CommonMenu {
        /// <summary>
        /// Shift applied to content when the page changes, so the new middle card starts from the
        /// drag position before the tween pulls content back to 0.
        /// </summary>
        const float DistanceBetweenElements = 103;
        /// <summary>
        /// Credits added for each weapon sold, whatever its type.
        /// </summary>
        private const int WeaponPrice = 100;
        [SerializeField]
        private Button
            backButton,
            sellButton,
            showSellButton,
            equipButton;

        [SerializeField]
        private DS.UI.TextV2 buttonTakeCaption;

        [SerializeField]
        private Card
            leftCard,
            middleCard,
            rightCard;

        [SerializeField]
        private Image borderShineLeft,
                      borderShineMiddle,
                      borderShineRight;

        [SerializeField]
        private DS.UI.TextV2 currentPage;

        [SerializeField]
        private DS.UI.SwitchMenuScroll swipeHandler;

        [SerializeField]
        private Transform content;

        [SerializeField]
        private Image takeButtonBg;

        [SerializeField]
        private Sprite takeButtonNormalBg;

        [SerializeField]
        private Sprite takeButtonGreenBg;

        [SerializeField]
        private GameObject showSellContent;

        [SerializeField]
        private GameObject sellContent;

        [SerializeField]
        private MercenarieMenu mercMenu;

        private Model.Mercenarie currentMercenarie;

        /// <summary>
        /// Each entry pairs the list position assigned at build time (X) with the weapon type (Y);
        /// X is not renumbered after a sale, and the code reads only Y.
        /// </summary>
        private List<Pair<int, Model.Weapon.WpType>> weapons;

        /// <summary>
        /// Positions in weapons, not X values or types, of entries currently held by the mercenary;
        /// after an equip it holds exactly one position.
        /// </summary>
        private List<int> equipedWeaponIds;

        private int currentIndex;

        public void SetMerc(Model.Mercenarie merc) {
            currentMercenarie = merc;
        }

        /// <summary>
        /// True if the shared inventory has at least one entry, or if the mercenary holds more than
        /// one weapon of any kind, axes included.
        /// </summary>
        public bool HaveWeapons() {
            return Singleton<Model.GlobalInventory>.Instance.GetWeapons().ToList().Count > 0 ||
                    Singleton<Model.GlobalInventory>.Instance.GetAllWeapons(currentMercenarie.Type).Count > 1;
        }

        private void Awake() {
            swipeHandler.IsEnabled = true;
            swipeHandler.OnFlick += OnFlick;
            swipeHandler.OnFlickEnded += OnFlickEnded;
            backButton.onClick.AddListener(OnBackButtonClicked);
            equipButton.onClick.AddListener(OnEquipButtonClicked);
            sellButton.onClick.AddListener(OnSellButtonClicked);
            showSellButton.onClick.AddListener(OnShowSellButtonClicked);
        }

        /// <summary>
        /// Resetting to the first card and rebuilding discards any list and selection left over
        /// from the previous opening.
        /// </summary>
        protected override void OnEnable() {
            base.OnEnable();
            currentIndex = 0;
            InitWeapons();
        }

        /// <summary>
        /// Mercenary weapons come first and are marked equipped by position; inventory entries are
        /// then expanded by their count. Example: a mercenary with a pistol and an axe, plus an
        /// inventory of (rifle, 2), gives weapons [pistol, rifle, rifle] and equipped [0].
        /// </summary>
        private void InitWeapons() {
            var index = 0;
            weapons = new List<Pair<int, Model.Weapon.WpType>>();
            equipedWeaponIds = new List<int>();
            var allWeapons = Singleton<Model.GlobalInventory>.Instance.GetWeapons();
            var mercWeapons = Singleton<Model.GlobalInventory>.Instance.GetAllWeapons(currentMercenarie.Type);
            foreach (var type in mercWeapons) {
                if (Model.Weapon.IsAxe(type))
                    continue; // cant remove axe
                weapons.Add(new Pair<int, Model.Weapon.WpType>(index, type));
                equipedWeaponIds.Add(index++);
            }
            foreach (var weapon in allWeapons) {
                for (var i = 0; i < weapon.Y; i++) {
                    weapons.Add(new Pair<int, Model.Weapon.WpType>(index++, weapon.X));
                }
            }
            UpdateWeapons();
        }

        private void Update() {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                OnBackButtonClicked();
            }
        }

        /// <summary>
        /// Redraws the card at currentIndex and its neighbours, and collapses the sell panel again.
        /// Each card looks up its weapon model by type with First. The shine, the take caption and
        /// the button sprite all follow whether the position is in the equipped set.
        /// </summary>
        private void UpdateWeapons() {
            showSellContent.gameObject.SetActive(true);
            sellContent.gameObject.SetActive(false);
            middleCard.Init(Singleton<Model.Weapons>.Instance.GetAll().First(w => (w.Type == weapons[currentIndex].Y)));
            borderShineMiddle.gameObject.SetActive(equipedWeaponIds.Contains(currentIndex));
            buttonTakeCaption.text = LocalizationManager.Instance.Get(equipedWeaponIds.Contains(currentIndex) ? "ui.weaponequip.untake" : "ui.weaponequip.take");
            takeButtonBg.sprite = equipedWeaponIds.Contains(currentIndex) ? takeButtonNormalBg : takeButtonGreenBg;
            if (CanMoveLeft()) {
                leftCard.gameObject.SetActive(true);
                leftCard.Init(Singleton<Model.Weapons>.Instance.GetAll().First(w => (w.Type == weapons[currentIndex - 1].Y)));
                borderShineLeft.gameObject.SetActive(equipedWeaponIds.Contains(currentIndex - 1));
            } else {
                leftCard.gameObject.SetActive(false);
            }

            if (CanMoveRight()) {
                rightCard.gameObject.SetActive(true);
                rightCard.Init(Singleton<Model.Weapons>.Instance.GetAll().First(w => (w.Type == weapons[currentIndex + 1].Y)));
                borderShineRight.gameObject.SetActive(equipedWeaponIds.Contains(currentIndex + 1));
            } else {
                rightCard.gameObject.SetActive(false);
            }
            // Page label is 1-based: index 2 of 5 entries shows "3/5".
            currentPage.text = (currentIndex + 1) + "/" + weapons.Count;
        }

        private void OnBackButtonClicked() {
            gameObject.SetActive(false);
            mercMenu.gameObject.SetActive(true);
        }

        /// <summary>
        /// Unequipping returns the weapon to the shared inventory. When equipping, any weapon
        /// already equipped is first returned and the set is cleared, so the mercenary ends up with
        /// only the newly chosen weapon from this list.
        /// </summary>
        private void OnEquipButtonClicked() {
            if (equipedWeaponIds.Contains(currentIndex)) {
                Singleton<Model.GlobalInventory>.Instance.RemoveWeapon(currentMercenarie.Type, weapons[currentIndex].Y);
                Singleton<Model.GlobalInventory>.Instance.AddWeapon(weapons[currentIndex].Y);
                equipedWeaponIds.Remove(currentIndex);
                UI.SoundManager.Instance.ReloadWeapon();
                UpdateWeapons();
            } else {
                if (equipedWeaponIds.Count < 1) {          
                    Singleton<Model.GlobalInventory>.Instance.AddWeapon(currentMercenarie.Type, weapons[currentIndex].Y);
                    Singleton<Model.GlobalInventory>.Instance.RemoveWeapon(weapons[currentIndex].Y);
                } else {
                    // Only equipedWeaponIds[0] is returned here, because the Clear on the next
                    // lines drops any other positions without touching the inventory.
                    Singleton<Model.GlobalInventory>.Instance.RemoveWeapon(currentMercenarie.Type, weapons[equipedWeaponIds[0]].Y);
                    Singleton<Model.GlobalInventory>.Instance.AddWeapon(weapons[equipedWeaponIds[0]].Y);
                    equipedWeaponIds.Clear();
                    Singleton<Model.GlobalInventory>.Instance.AddWeapon(currentMercenarie.Type, weapons[currentIndex].Y);
                    Singleton<Model.GlobalInventory>.Instance.RemoveWeapon(weapons[currentIndex].Y);
                }
                equipedWeaponIds.Add(currentIndex);
                UI.SoundManager.Instance.ReloadWeapon();
                UpdateWeapons();
            }
        }

        /// <summary>
        /// Removes the weapon from whichever side holds it, deletes the entry, and credits
        /// WeaponPrice.
        /// </summary>
        private void OnSellButtonClicked() {
            if (equipedWeaponIds.Contains(currentIndex)) {
                Singleton<Model.GlobalInventory>.Instance.RemoveWeapon(currentMercenarie.Type, weapons[currentIndex].Y);
                equipedWeaponIds.Remove(currentIndex);
            } else {
                Singleton<Model.GlobalInventory>.Instance.RemoveWeapon(weapons[currentIndex].Y);
            }
            weapons.RemoveAt(currentIndex);
            // Positions after the removed entry shift down by one so they still point at the same
            // weapons. Example: equipped [3] becomes [2] after selling index 1.
            for (var i = 0; i < equipedWeaponIds.Count; i++) {
                if (equipedWeaponIds[i] > currentIndex)
                    equipedWeaponIds[i]--;
            }
            Singleton<Model.Credits>.Instance.Value += WeaponPrice;
            // Selling the last entry closes the menu, because UpdateWeapons would have no entry to
            // show.
            if (weapons.Count == 0) {
                gameObject.SetActive(false);
                mercMenu.gameObject.SetActive(true);
                return;
            }
            // Selling the final entry moves the selection back. Example: with 3 entries, selling
            // index 2 leaves 2 entries and selects index 1.
            if (currentIndex == weapons.Count) {
                currentIndex--;
            }
            UpdateWeapons();
        }

        private void OnShowSellButtonClicked() {
            showSellContent.gameObject.SetActive(false);
            sellContent.gameObject.SetActive(true);
        }

        /// <summary>
        /// Drags content horizontally with the finger, limited to 75 units either side.
        /// </summary>
        private void OnFlick(Vector2 currentPosition, Vector2 delta) {
            content.localPosition = new Vector3(Mathf.Clamp(content.localPosition.x + delta.x, -75,75), 0, 0);
        }

        /// <summary>
        /// A drag beyond 25 units changes the page only if a neighbour exists. Example: releasing
        /// at x=50 moves to the left card and sets x to 50-103=-53. Any nonzero position is then
        /// tweened back to 0 over 0.3 seconds, including drags too short to change the page.
        /// </summary>
        private void OnFlickEnded() {
            if ((content.localPosition.x > 25) && CanMoveLeft()) {
                UI.SoundManager.Instance.CardTouched();
                content.localPosition = new Vector3(content.localPosition.x - DistanceBetweenElements, 0, 0);
                currentIndex--;
                UpdateWeapons();
            } else if ((content.localPosition.x < -25) && CanMoveRight()) {
                UI.SoundManager.Instance.CardTouched();
                content.localPosition = new Vector3(content.localPosition.x + DistanceBetweenElements, 0, 0);
                currentIndex++;
                UpdateWeapons();
            }
            if (content.localPosition.x != 0) {
                content.transform.DOLocalMoveX(0, 0.3f);
            }
        }

        /// <summary>
        /// Keeps the selection on the last entry at most; also decides whether the right card is
        /// shown.
        /// </summary>
        private bool CanMoveRight() {
            return currentIndex < weapons.Count - 1;
        }

        /// <summary>
        /// Stops the selection at the first entry; also decides whether the left card is shown.
        /// </summary>
        private bool CanMoveLeft() {
            return currentIndex > 0;
        }
    }
}
