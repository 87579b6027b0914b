/*
 * Drives a collapsible menu: the switch button slides the open-goldbox and settings buttons
 * between a hidden local Y of 25 and their shown positions, fading a background in or out. The
 * shop, goldbox and settings buttons each open their menu and snap the list shut without
 * animation. isBlocked is held while a show or hide coroutine runs, so clicks cannot start
 * overlapping tweens, and isOpened decides which way the switch goes. Gold box badges follow
 * GlobalInventory's change event, and Escape opens the exit menu.
 */
namespace DS.Viewer
{
    using DS.UI;
    using DG.Tweening;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    public class PdaList : MonoBehaviour
    {
        /// <summary>
        /// Seconds taken by each slide and fade tween.
        /// </summary>
        private const float ShowDuration = 0.1f;
        
        [SerializeField]
        private Button buttonSwitch = null;

        [SerializeField]
        private Button buttonOpenGoldbox = null;

        [SerializeField]
        private Button buttonSettings = null;

        [SerializeField]
        private Button buttonShop = null;

        [SerializeField]
        private TextV2 openGoldboxNotifCount = null;

        [SerializeField]
        private TextV2 mainButtonNotifCount = null;

        [SerializeField]
        private Image background = null;

        [SerializeField]
        private OpenGoldboxMenu openGoldboxMenu;

        [SerializeField]
        private SettingsMenu settingsMenu;

        [SerializeField]
        private ShopMenu shopMenu;

        [SerializeField]
        private ExitMenu exitMenu;

        private bool isOpened = false;
        /// <summary>
        /// Set at the start of each coroutine and cleared when it ends; every click handler returns
        /// early while it is true.
        /// </summary>
        private bool isBlocked = false;

        /// <summary>
        /// Shown local Y targets: index 0 for the open-goldbox button, index 1 for the settings
        /// button.
        /// </summary>
        private float[] finalPositions = new float[] { 73f, 49f };

        void Start()
        {
            buttonSwitch.onClick.AddListener(OnButtonSwitchClicked);
            buttonOpenGoldbox.onClick.AddListener(OnButtonOpenGoldboxClicked);
            buttonSettings.onClick.AddListener(OnButtonSettingsClicked);
            buttonShop.onClick.AddListener(OnButtonShopClicked);
            // Called once so the badges show the current count before the first change event
            // arrives.
            OnGoldBoxesChanged(DS.Model.GlobalInventory.Instance.GoldBoxes);

            DS.Model.GlobalInventory.Instance.OnGoldBoxesChanged += OnGoldBoxesChanged;
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape only opens the exit menu, and only while the goldbox button's object is
                // active and the exit menu is not already shown.
                if (buttonOpenGoldbox.gameObject.activeSelf && !exitMenu.gameObject.activeSelf)
                    exitMenu.gameObject.SetActive(true);
            }
        }

        private void OnDestroy()
        {
            DS.Model.GlobalInventory.Instance.OnGoldBoxesChanged -= OnGoldBoxesChanged;
        }

        private void OnGoldBoxesChanged(int actualCount)
        {
            // A count of zero blanks both badges rather than showing "0"; a count of 3 shows "3"
            // on both.
            if (actualCount == 0)
            {
                openGoldboxNotifCount.text = string.Empty;
                mainButtonNotifCount.text = string.Empty;
            }
            else
            {
                openGoldboxNotifCount.text = actualCount.ToString();
                mainButtonNotifCount.text = actualCount.ToString();
            }
        }

        private void OnButtonSwitchClicked()
        {
            if (isBlocked)
                return;

            if (isOpened)
            {
                StartCoroutine(ProcessHideButtons());
            }
            else
            {
                StartCoroutine(ProcessShowButtons());
            }
        }

        private void OnButtonShopClicked()
        {
            if (isBlocked)
                return;

            shopMenu.gameObject.SetActive(true);
            // The menu is activated first, then the list is reset to its hidden state in the same
            // frame.
            InstantHideButtons();
        }

        private void OnButtonOpenGoldboxClicked()
        {
            if (isBlocked)
                return;

            openGoldboxMenu.gameObject.SetActive(true);
            InstantHideButtons();
        }

        private void OnButtonSettingsClicked()
        {
            if (isBlocked)
                return;

            settingsMenu.gameObject.SetActive(true);
            InstantHideButtons();
        }

        private IEnumerator ProcessShowButtons()
        {
            isBlocked = true;

            background.gameObject.SetActive(true);

            // Only this tween is awaited; all three use ShowDuration and start together, so
            // waiting on one covers the others.
            var openGoldboxTweener = buttonOpenGoldbox.transform.DOLocalMoveY(finalPositions[0], ShowDuration);
            buttonSettings.transform.DOLocalMoveY(finalPositions[1], ShowDuration);
            background.DOFade(1, ShowDuration);

            yield return openGoldboxTweener.WaitForCompletion();
            isOpened = true;
            isBlocked = false;
        }

        private IEnumerator ProcessHideButtons()
        {
            isBlocked = true;

            var openGoldboxTweener = buttonOpenGoldbox.transform.DOLocalMoveY(25, ShowDuration);
            var settingsTweener = buttonSettings.transform.DOLocalMoveY(25, ShowDuration);
            var backgroundTweener = background.DOFade(0, ShowDuration);

            yield return openGoldboxTweener.WaitForCompletion();
            yield return settingsTweener.WaitForCompletion();
            yield return backgroundTweener.WaitForCompletion();

            // The background is deactivated only after its fade to alpha 0 has finished.
            background.gameObject.SetActive(false);

            isOpened = false;
            isBlocked = false;
        }

        /// <summary>
        /// Produces the end state of ProcessHideButtons immediately. Alpha is reset to 0 so the
        /// next show fades in from transparent.
        /// </summary>
        private void InstantHideButtons()
        {
            buttonOpenGoldbox.transform.localPosition = new Vector3(buttonOpenGoldbox.transform.localPosition.x, 25, 0);
            buttonSettings.transform.localPosition = new Vector3(buttonSettings.transform.localPosition.x, 25, 0);
            background.color = new Color(1, 1, 1, 0);
            background.gameObject.SetActive(false);

            isOpened = false;
            isBlocked = false;
        }

    }
}
