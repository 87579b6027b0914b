/*
 * Builds the mercenary roster screen from Mercenaries.Instance.GetAll(), with one MercIcon per
 * mercenary, and keeps it in step with unlock events and spaceship level-ups. Pressing a locked
 * icon shakes the gold box. Pressing an unlocked one remembers its type in currentMercenarie and
 * opens a fade overlay with an actions panel beside the icon. The panel's raid and upgrade buttons
 * then close the overlay and open their menu for that remembered mercenary.
 */
namespace DS.Viewer
{
    using System.Linq;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using DS.UI;

    using Model;

    public class MercenariesListViewer : MonoBehaviour
    {
        [SerializeField] private DS.Utils.SpriteHolder unitSpriteHolder;
        [SerializeField] private Button raidButton;
        [SerializeField] private Button upgradeButton;
        [SerializeField] private RaidMenu raidMenu;
        [SerializeField] private MercenarieMenu mercMenu;
        [SerializeField] private SpaceshipMenu spaceshipMenu;
        [SerializeField] private MercIcon mercIconPrefab;
        [SerializeField] private Transform mercIconsParent;
        [SerializeField] private Image fade;
        [SerializeField] private Image selectedMercIcon;
        [SerializeField] private Button fadeButton;
        [SerializeField] private MercActionsPanel mercActionsPanel;
        [SerializeField] private GoldboxShaker goldboxShaker;
        [SerializeField] private Button debugButton;

        [SerializeField] private Button spaceshipButton;
        [SerializeField] private Image spaceship;
        [SerializeField] private DS.Utils.SpriteHolder spaceshipSpHolder;

        [SerializeField] private StartTutorial startTutorial;

        /// <summary>
        /// Filled in GetAll order, one entry per mercenary; every lookup by type uses First, which
        /// throws if no icon has that type.
        /// </summary>
        private List<MercIcon> mercIcons;

        /// <summary>
        /// Written only by OnMercPressed for unlocked mercenaries and read by the raid and upgrade
        /// handlers; before any press it holds the enum's default value.
        /// </summary>
        private Mercenarie.MercType currentMercenarie;

        #region Privates

        private void Start()
        {
            fadeButton.onClick.AddListener(OnFadePressed);
            raidButton.onClick.AddListener(OnRaidButtonClicked);
            upgradeButton.onClick.AddListener(OnUpgradeClicked);
            debugButton.onClick.AddListener(OnDebugButtonClicked);
            spaceshipButton.onClick.AddListener(OnSpaceshipButtonClicked);

            // Both subscriptions are removed in OnDestroy, so the singletons stop calling into
            // this viewer once it is destroyed.
            Mercenaries.Instance.OnUnlocked += OnMerkUnlocked;
            Spaceship.Instance.OnNextLevelGained += OnSpaceshipLevelGained;

            // Called once directly so the sprite matches the current level before any level-up
            // event; at level 2 the key is "spaceship_level_2".
            OnSpaceshipLevelGained();

            mercIcons = new List<MercIcon>();

            foreach (var m in Mercenaries.Instance.GetAll())
            {
                var clone = Instantiate(mercIconPrefab);
                var mercIcon = clone.GetComponent<MercIcon>();
                mercIcon.Init(m.Type, m.IsUnlocked);
                mercIcon.OnPressed += OnMercPressed;
                // Passing false keeps the prefab's local position, rotation and scale under the
                // new parent instead of preserving its world placement.
                clone.transform.SetParent(mercIconsParent, false);

                mercIcons.Add(mercIcon);
            }
        }

        private void OnDestroy()
        {
            Mercenaries.Instance.OnUnlocked -= OnMerkUnlocked;
            Spaceship.Instance.OnNextLevelGained -= OnSpaceshipLevelGained;

            debugButton.onClick.RemoveAllListeners();
        }

        private void OnMercPressed(Mercenarie.MercType mercType)
        {
            SoundManager.Instance.ButtonClick();

            // A locked press returns before currentMercenarie is touched, so the previous
            // selection and the closed panel stay as they were.
            if (!Mercenaries.Instance.IsUnlocked(mercType))
            {
                goldboxShaker.Shake();
                return;
            }

            currentMercenarie = mercType;
            var icon = mercIcons.First(m => m.MercenarieType == mercType);

            mercActionsPanel.UpdateLabel(Mercenaries.Instance.GetAll().First(m => m.Type == currentMercenarie));

            fade.gameObject.SetActive(true);
            mercActionsPanel.gameObject.SetActive(true);
            selectedMercIcon.sprite = unitSpriteHolder.GetSprite("unit_" + mercType.ToString().ToLower());
            // The highlight is copied to the pressed icon's world position. The panel is then
            // placed at the highlight's local x, 42 units above its local y.
            selectedMercIcon.transform.position = icon.transform.position;
            mercActionsPanel.transform.localPosition = new Vector3(selectedMercIcon.transform.localPosition.x, selectedMercIcon.transform.localPosition.y + 42, 0);
        }

        private void OnMerkUnlocked(Mercenarie.MercType merc)
        {
            var icon = mercIcons.First(m => m.MercenarieType == merc);
            // Reusing Init with true reloads the sprite and clears the grayscale on the existing
            // icon; no new icon is created.
            icon.Init(merc, true);
        }

        private void OnDebugButtonClicked()
        {
            Credits.Instance.Value += 1000;
            GlobalInventory.Instance.GoldBoxes += 3;
        }

        private void OnSpaceshipLevelGained()
        {
            spaceship.sprite = spaceshipSpHolder.GetSprite("spaceship_level_" + Spaceship.Instance.CurrentLevel);
        }

        private void OnSpaceshipButtonClicked()
        {
            spaceshipMenu.NormalMode();
            spaceshipMenu.gameObject.SetActive(true);
        }

        private void OnRaidButtonClicked()
        {
            // Closing goes through OnFadePressed, whose guards can leave the panel open during a
            // tutorial. The raid menu opens in either case.
            OnFadePressed();

            raidMenu.SetMercenarie(Mercenaries.Instance.GetAll().First(m => m.Type == currentMercenarie));
            raidMenu.gameObject.SetActive(true);
        }

        private void OnUpgradeClicked()
        {
            OnFadePressed();

            mercMenu.SetMerc(currentMercenarie);
            mercMenu.gameObject.SetActive(true);
        }

        private void OnFadePressed()
        {
            // While a tutorial is active the overlay cannot be dismissed here; the second guard
            // skips the click sound when the overlay is already hidden.
            if (startTutorial.isActiveTutorial) return;
            if (!fade.gameObject.activeSelf) return;
            SoundManager.Instance.ButtonClick();

            mercActionsPanel.gameObject.SetActive(false);
            fade.gameObject.SetActive(false);
        }

        #endregion
    }
}
