/*
 * Shows the mercenary roster as a row of icons and opens a detail card when an unlocked one is
 * pressed. Init binds icons to mercenaries, and pressing an icon builds the card, prepares the
 * arsenal button and registers the Android back handler; closing the card or pressing back tears
 * this down and refreshes the icons. A self-restarting coroutine ticks the shared speed-up timer
 * once per second, and every path that changes timer or alive state stops all coroutines before
 * starting it again, so only one tick loop runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class MercenariesListViewer : MonoBehaviour
    {
        [SerializeField] private SpriteHolder unitSpriteHolder;
        [SerializeField] private Button raidButton;
        [SerializeField] private Button upgradeButton;
        [SerializeField] private Image fade;
        [SerializeField] private Image selectedMercIcon;
        [SerializeField] private Button fadeButton;
        [SerializeField] private SpeedUpButton speedUpButton;
        [SerializeField] private MercActionsPanel mercActionsPanel;
        [SerializeField] private GoldboxShaker goldboxShaker;
        [SerializeField] private List<MercIcon> mercIcons;
        [SerializeField] private Object mercenarieCardPrefab;
        [SerializeField] private Text speedUpTimerText;
        private MercenarieCard mercenarieCard;

        [SerializeField] private Object capsulePrefab;

        private Mercenarie.MercType currentMercenarieType;

        private IMenuManager menuManager;

        public void Init(IMenuManager manager)
        {
            menuManager = manager;
            // Icons are paired with mercenaries by position in GetAll order, so mercIcons needs at
            // least as many entries as there are mercenaries or the indexing throws; any extra
            // icons stay uninitialised.
            int i = 0;

            foreach (Mercenarie merc in Singleton<Mercenaries>.Instance.GetAll())
            {
                mercIcons[i].OnPressed += OnMercPressed;
                mercIcons[i++].Init(merc, merc.IsUnlocked);
            }
        }

        private void Start()
        {
            fadeButton.onClick.AddListener(OnBackPressed);

            MenuManager.Instance.MenuClosed += OnMenuClosed;

            this.StartCoroutine("checkSpeedUpTimer");
        }


        public void OnSpeedUpButtonPressed()
        {
            Singleton<Timers>.Instance.setSpeedUpStartTime(System.DateTime.Now);
            StopAllCoroutines();
            this.StartCoroutine("checkSpeedUpTimer");
        }


        /// <summary>
        /// Each run starts a fresh copy of itself by name after a one second wait instead of
        /// looping, which lets StopAllCoroutines cancel the chain at any point.
        /// </summary>
        IEnumerator checkSpeedUpTimer()
        {
            int secondsLeft = Singleton<Timers>.Instance.speedTimeLeft;
            Singleton<Timers>.Instance.cacheUpTimeNow();
            // The capsule extra shows only on dead mercenaries and only while the timer still has
            // time, so all capsules clear when it reaches zero.
            foreach (MercIcon mercIcon in this.mercIcons)
            {
                mercIcon.setCapsuleExtra(!mercIcon.isAlive && secondsLeft > 0);
            }

            // Zero or negative means the speed-up has run out: the button stops and the chain ends
            // until something restarts it.
            if (secondsLeft <= 0)
            {
                this.speedUpButton.Stop();
                yield break;
            }
            this.speedUpButton.SetSeconds(secondsLeft);
            yield return new WaitForSeconds(1f);
            this.StartCoroutine("checkSpeedUpTimer");

        }

        /// <summary>
        /// Recomputes each icon's alive flag and then restarts the tick loop, so capsule flags are
        /// rebuilt right away from the new alive values rather than on the next tick.
        /// </summary>
        public void UpdateMercs()
        {
            foreach (MercIcon mercIcon in this.mercIcons) {
                bool isMercAlive = Singleton<Timers>.Instance.isMercAlive(mercIcon.MercenarieType);
                mercIcon.isAlive = isMercAlive;
            }

            SharedPanel.Instance.setVisibleForMoneyBars(true, true);
            StopAllCoroutines();
            this.StartCoroutine("checkSpeedUpTimer");
        }

        private void OnEnable()
        {
            Debug.Log("MercenariesListViewer On Enable");
            // Cancels the delayed PreHeat call, which is tweened with this gameObject as its
            // target.
            DOTween.Kill(gameObject);
            
            if (mercenarieCard != null && mercenarieCard.gameObject.activeSelf)
            {
                // Removing before adding keeps the back handler registered once when the card was
                // still open as the viewer is re-enabled.
                AndroidInputManager.removeEvent(OnBackPressed);
                AndroidInputManager.addEvent(OnBackPressed);
            }
        }

        /// <summary>
        /// Builds the card only once and reuses it until a close path destroys it and nulls the
        /// field; it is parented under fade, so hiding fade also hides the card.
        /// </summary>
        private void addMercenarieCard(Mercenarie merc)
        {
            if (mercenarieCard != null)
            {
                return;
            }

            GameObject mercenarieCardObj = (GameObject)Instantiate(mercenarieCardPrefab as GameObject);
            mercenarieCardObj.transform.SetParent(fade.transform);
            mercenarieCardObj.transform.localScale = Vector3.one;
            mercenarieCardObj.transform.localPosition = Vector3.zero;

            mercenarieCard = mercenarieCardObj.GetComponent<MercenarieCard>();
        }

        private void OnMercPressed(Mercenarie merc)
        {
            // Drops a PreHeat still pending from an earlier press so it cannot fire on the card
            // being set up now.
            DOTween.Kill(gameObject);

            // Swaps the pressed icon's mercenary for the current one of the same type before the
            // lock check and everything below.
            merc = Singleton<Mercenaries>.Instance.getCurrentMercenarieByType(merc.Type);
            if (!Singleton<Mercenaries>.Instance.IsUnlocked(merc.Type))
            {
                SoundManager.Instance.EmptyAttack();
                return;
            }
            SoundManager.Instance.ButtonClick();
            SharedPanel.Instance.setVisibleForArsenalButton(true, true);

            currentMercenarieType = merc.Type;
            Weapon actualWeaponNew = Singleton<GlobalInventory>.Instance.GetActualWeaponNew(merc);
            // Adds one copy of the weapon when it is missing, so the arsenal button is never set
            // up with a weapon the inventory lacks.
            if (!Singleton<GlobalInventory>.Instance.haveWeapon(actualWeaponNew.Type))
            {
                Singleton<GlobalInventory>.Instance.AddWeapon(actualWeaponNew.Type, false, 1);
            }
            // First throws if GetAll holds no mercenary of this type.
            ArsenalButton.Instance.Init(actualWeaponNew, (from m in Singleton<Mercenaries>.Instance.GetAll() where m.Type == currentMercenarieType select m).First(), menuManager);

            fade.gameObject.SetActive(true);

            addMercenarieCard(merc);
            AndroidInputManager.removeEvent(OnBackPressed);
            AndroidInputManager.addEvent(OnBackPressed);

            mercenarieCard.gameObject.transform.localScale = Vector3.one;
            mercenarieCard.reset();
            mercenarieCard.Init(merc, false);

            // PreHeat runs half a second after the card opens; because it targets this gameObject,
            // a disable, destroy or new press kills it first.
            Tween delay = DOVirtual.DelayedCall(0.5f, () => {
                mercenarieCard.PreHeat();
            }).SetTarget(gameObject);

            mercenarieCard.gameObject.SetActive(true);
            mercenarieCard.OnClose = OnMercClosed;
            selectedMercIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Setting the field to null makes the next press create a new card through
        /// addMercenarieCard.
        /// </summary>
        private void OnMercClosed()
        {
            UpdateMercs();
            if (mercenarieCard != null)
            {
                Destroy(mercenarieCard.gameObject);
            }

            mercenarieCard = null;
            HideMercPanel();

            AndroidInputManager.removeEvent(OnBackPressed);
        }

        private void OnRaidButtonClicked()
        {
            HideMercPanel();
            RaidMenu raidMenu = menuManager.OpenMenu<RaidMenu>() as RaidMenu;
            // Passes the mercenary of the type last opened in the card.
            raidMenu.SetMercenarie((from m in Singleton<Mercenaries>.Instance.GetAll() where m.Type == currentMercenarieType select m).First());
            SharedPanel.Instance.setVisibleForArsenalButton(false, true);
        }

        private void OnUpgradeClicked()
        {
            MercenarieMenu mercenarieMenu = menuManager.OpenMenu<MercenarieMenu>() as MercenarieMenu;
            mercenarieMenu.SetMerc(currentMercenarieType);
        }

        private void OnBackPressed()
        {
            // With fade hidden no card is open, so back does nothing here.
            if (!fade.gameObject.activeSelf)
            {
                return;
            }
            SoundManager.Instance.ButtonClick();
            HideMercPanel();
            UpdateMercs();
            if (mercenarieCard != null)
            {
                Destroy(mercenarieCard.gameObject);
            }

            mercenarieCard = null;

        }

        private void OnMenuClosed(CommonMenu menu)
        {
            // Only when the upgrade menu closes is the action panel label refreshed, using the
            // mercenary of the current type.
            if (menu is MercenarieMenu)
            {
                mercActionsPanel.UpdateLabel((from m in Singleton<Mercenaries>.Instance.GetAll() where m.Type == currentMercenarieType select m).First());
            }
        }

        private void HideMercPanel()
        {
            fade.gameObject.SetActive(false);
            SharedPanel.Instance.setVisibleForArsenalButton(false, true);
        }

        private void OnDisable()
        {
            // Kills tweens on this object so the delayed PreHeat cannot run once the viewer is
            // inactive.
            DOTween.Kill(gameObject);
        }
        private void OnDestroy()
        {
            if (menuManager != null)
            {
                menuManager.MenuClosed -= OnMenuClosed;
            }

            DOTween.Kill(gameObject);
        }

        public void MainMenuDestroyed()
        {
            // Clears the callback so a later card close does not call OnMercClosed on this viewer.
            if (mercenarieCard != null)
            {
                mercenarieCard.OnClose = null;
            }
        }
    }
}
