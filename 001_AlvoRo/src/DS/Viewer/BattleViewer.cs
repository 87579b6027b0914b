/*
 * Mirrors a running Battle on screen: a vertical stack of BattlePanel objects for monsters,
 * corpses and items, the hero's health, poison and white bars, the perk button, and sound and
 * label effects. Init must be called before any battle event arrives, because it subscribes every
 * handler; PrepareForNextUse unsubscribes the same set and destroys the panels, so the two form a
 * pair for each battle. Each panel is found by its integer id in the panels list, and its place in
 * that list sets its target height. Player input goes back out through OnPanelPressed and
 * OnPlayerPerkUsed.
 */
using DG.Tweening;
using DS.Core;
using DS.Model;
using DS.UI;
using DS.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DS.Viewer
{
    public class BattleViewer : MonoBehaviour
    {
        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event Action<int> OnPanelPressed = (a) => { };

        public event Action OnPlayerPerkUsed = () => { };

        /// <summary>
        /// Vertical step between stacked panels in local units, used for both spawn height and
        /// final slot height.
        /// </summary>
        private const float PanelHeight = 33;

        //UI
        public WeaponPanel weaponPanel;

        [SerializeField]
        private Image levelBackground;

        [SerializeField]
        private Image mercIcon;
        [SerializeField]
        private SpriteHolder mercSpHolder;

        [SerializeField]
        private SpriteHolder levelSpHolder;

        [SerializeField]
        private SpriteHolder corpseSpriteHolder;

        [SerializeField]
        private Button tutorialUltraButton;
        [SerializeField]
        private Button tutorialSwapWeaponButton;

        [SerializeField]
        private BattlePanel battlePanelPrefab;
        [SerializeField]
        private Transform panelsParent;
        /// <summary>
        /// New panels appear one PanelHeight above this height, unless a higher panel is already
        /// there.
        /// </summary>
        [SerializeField]
        private float upperPanelY;
        /// <summary>
        /// Base height of the stack; slot 0 is centred half a PanelHeight above it.
        /// </summary>
        [SerializeField]
        private float lowerPanelY;

        [SerializeField]
        private Button pauseButton;
        [SerializeField]
        private PauseMenu pauseMenu;

        [SerializeField]
        private ParticleSystem bloodParticleSystem;
        [SerializeField]
        private FlyingObjsManager flyingObjsManager;
        [SerializeField]
        private Image heroHealthBar;
        [SerializeField]
        private Image heroPoisonBar;
        [SerializeField]
        private TextV2 nymericHeroHealth;
        [SerializeField]
        private WhiteBar heroHealthWhiteBar;
        [SerializeField]
        private Image bloodFade;
        [SerializeField]
        private Image perk;
        [SerializeField]
        private Image perkBorder;
        [SerializeField]
        private Button playerIconButton;
        [SerializeField]
        private GameOverMenu gameOverMenu;

        private RaidData raidData;
        private Battle currentBattle;
        /// <summary>
        /// Order is layout order, with index 0 lowest. Handlers look panels up with First, which
        /// throws if no panel has the id and returns the earliest one if ids repeat.
        /// </summary>
        private List<BattlePanel> panels;
        /// <summary>
        /// Looping fade on the perk border; its OnKill callback clears this field so a finished
        /// tween is not killed again.
        /// </summary>
        private Tweener perkTweener;
        public void ShowTutorialUltra()
        {
            tutorialUltraButton.gameObject.SetActive(true);
        }
        public void ShowTutorialSwapWeapon()
        {
            tutorialSwapWeaponButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Expects a fresh call per battle after PrepareForNextUse; the level background is chosen
        /// with the key "sector" plus the location id.
        /// </summary>
        public void Init(Battle battle, RaidData data)
        {
            raidData = data;
            currentBattle = battle;

            levelBackground.sprite = levelSpHolder.GetSprite("sector" + data.CurrentLocation.Id);
            panels = new List<BattlePanel>();

            currentBattle.OnMonsterAdded += OnMonsterAdded;
            currentBattle.OnMonsterRemoved += OnMonsterRemoved;
            currentBattle.OnMonsterHealthUpdated += OnMonsterHealthUpdated;
            currentBattle.OnMonsterTurnedIntoCorpse += OnMonsterTurnedIntoCorpse;
            currentBattle.OnCorpseRemoved += OnCorpseRemoved;


            currentBattle.OnItemAdded += OnItemAdded;
            currentBattle.OnItemGainedAndRemoved += OnItemGainedAndRemoved;


            currentBattle.OnMonsterWhiteBarUpdated += OnMonsterWhiteBarUpdated;
            currentBattle.OnPlayerHealthUpdated += OnPlayerHealthUpdated;
            currentBattle.OnPlayerWhiteBarUpdated += OnPlayerWhiteBarUpdated;
            currentBattle.OnPlayerCritAttacked += OnPlayerCritAttacked;
            currentBattle.OnPlayerMissed += OnPlayerMissed;
            currentBattle.OnPlayerDied += OnPlayerDied;

            currentBattle.OnPlayerPoisonLevelChanged += OnPlayerPoisonLevelChanged;

            currentBattle.OnMonsterHealed += OnMonsterHealed;
            currentBattle.OnMonsterStoleLife += OnMonsterStoleLife;
            currentBattle.OnMonsterUseAbility += OnMonsterUsedAbility;
            currentBattle.OnMonsterRessurected += OnMonsterRessurected;
            currentBattle.OnMonsterMutatedToSecondShell += OnMonsterMutatedToDoubleShell;

            currentBattle.OnPlayerEmptyAttacked += OnPlayerEmptyAttacked;

            currentBattle.OnSkillCooldownUpdated += OnSkillCooldownUpdated;
            currentBattle.OnMonsterAttacked += OnMonsterAttacked;
            currentBattle.OnPlayerAttacked += OnPlayerAttacked;
            currentBattle.OnFreezePlayerWeapon += OnFreezePlayerWeapon;
            currentBattle.OnAllAbilitiesRemoved += OnMonsterAllAbilitiesRemoved;
            currentBattle.OnMonsterFreezed += OnMonsterFreezed;

            currentBattle.OnItemTurnToMoney += OnItemTurnToMoney;
            currentBattle.OnMonsterTurnToMoney += OnMonsterTurnToMoney;

            // Merc portrait key is "unit_" plus the lowercased merc type, then resized to the
            // sprite's own size.
            mercIcon.sprite = mercSpHolder.GetSprite("unit_" + data.CurrentMerc.Type.ToString().ToLower());
            mercIcon.SetNativeSize();
        }

        /// <summary>
        /// Must run while currentBattle still refers to the battle passed to Init, or the handlers
        /// stay attached to it. Destroy takes effect at the end of the frame, but the list is
        /// emptied at once.
        /// </summary>
        public void PrepareForNextUse()
        {
            currentBattle.OnMonsterAdded -= OnMonsterAdded;
            currentBattle.OnMonsterRemoved -= OnMonsterRemoved;
            currentBattle.OnMonsterHealthUpdated -= OnMonsterHealthUpdated;
            currentBattle.OnMonsterTurnedIntoCorpse -= OnMonsterTurnedIntoCorpse;
            currentBattle.OnCorpseRemoved -= OnCorpseRemoved;

            currentBattle.OnItemAdded -= OnItemAdded;
            currentBattle.OnItemGainedAndRemoved -= OnItemGainedAndRemoved;

            currentBattle.OnMonsterWhiteBarUpdated -= OnMonsterWhiteBarUpdated;
            currentBattle.OnPlayerHealthUpdated -= OnPlayerHealthUpdated;

            currentBattle.OnPlayerWhiteBarUpdated -= OnPlayerWhiteBarUpdated;
            currentBattle.OnPlayerCritAttacked -= OnPlayerCritAttacked;
            currentBattle.OnPlayerMissed -= OnPlayerMissed;
            currentBattle.OnPlayerDied -= OnPlayerDied;

            currentBattle.OnPlayerPoisonLevelChanged -= OnPlayerPoisonLevelChanged;

            currentBattle.OnMonsterHealed -= OnMonsterHealed;
            currentBattle.OnMonsterStoleLife -= OnMonsterStoleLife;
            currentBattle.OnMonsterUseAbility -= OnMonsterUsedAbility;
            currentBattle.OnMonsterRessurected -= OnMonsterRessurected;
            currentBattle.OnMonsterMutatedToSecondShell -= OnMonsterMutatedToDoubleShell;

            currentBattle.OnPlayerEmptyAttacked -= OnPlayerEmptyAttacked;
            currentBattle.OnSkillCooldownUpdated -= OnSkillCooldownUpdated;
            currentBattle.OnMonsterAttacked -= OnMonsterAttacked;
            currentBattle.OnPlayerAttacked -= OnPlayerAttacked;
            currentBattle.OnFreezePlayerWeapon -= OnFreezePlayerWeapon;
            currentBattle.OnAllAbilitiesRemoved -= OnMonsterAllAbilitiesRemoved;
            currentBattle.OnMonsterFreezed -= OnMonsterFreezed;

            currentBattle.OnItemTurnToMoney -= OnItemTurnToMoney;
            currentBattle.OnMonsterTurnToMoney -= OnMonsterTurnToMoney;

            foreach (var monster in panels)
            {
                Destroy(monster.gameObject);
            }
            panels.Clear();
        }

        /// <summary>
        /// Button listeners are added once per component lifetime rather than in Init, so reusing
        /// the viewer for several battles does not stack duplicate listeners.
        /// </summary>
        private void Start()
        {
            pauseButton.onClick.AddListener(OnPauseButtonClicked);
            playerIconButton.onClick.AddListener(OnPlayerButtonPressed);
            tutorialUltraButton.onClick.AddListener(OnTutorialUltraPressed);
            tutorialSwapWeaponButton.onClick.AddListener(OnTutorialSwapWeaponPressed);
        }

        private void OnTutorialUltraPressed()
        {
            tutorialUltraButton.gameObject.SetActive(false);
        }
        private void OnTutorialSwapWeaponPressed()
        {
            tutorialSwapWeaponButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Pressing the portrait also hides the ultra tutorial hint if it is showing, before the
        /// perk request goes out.
        /// </summary>
        private void OnPlayerButtonPressed()
        {
            if (tutorialUltraButton.gameObject.activeSelf)
                tutorialUltraButton.gameObject.SetActive(false);
            OnPlayerPerkUsed();
        }

        /// <summary>
        /// The panel is kept and re-initialized to show the item it turned into, with a long press
        /// feedback to draw attention.
        /// </summary>
        private void OnItemTurnToMoney(int id, IngameItem.ItType item)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);
            evaluatedPanel.Init(item);
            evaluatedPanel.LongPressFeedback();
        }

        private void OnMonsterTurnToMoney(int id, IngameItem.ItType item)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);
            evaluatedPanel.Init(item);
            evaluatedPanel.LongPressFeedback();
        }

        /// <summary>
        /// Fill rises as the cooldown runs down: current 3 of max 4 gives 0.25, and current 0 gives
        /// a full icon.
        /// </summary>
        private void OnSkillCooldownUpdated()
        {
            perk.fillAmount = 1 - (float)raidData.CurrentSkillCooldown / (float)raidData.MaxSkillCooldown;
            if (raidData.CanUsePerk)
            {
                // Any running fade is killed first so two looping tweens never drive the border at
                // once.
                if (perkTweener != null)
                {
                    perkTweener.Kill();
                }
                perkBorder.color = new Color(1, 1, 1, 0);
                // Border starts transparent and fades to opaque in 0.35 s, bouncing back and forth
                // forever until killed.
                perkTweener = perkBorder.DOFade(1, 0.35f).SetLoops(-1, LoopType.Yoyo).OnKill(()=>{ perkTweener = null; });
            }
            else
            {
                if (perkTweener != null)
                {
                    perkTweener.Kill();
                }
                // Perk not usable: the border is left fully transparent.
                perkBorder.color = new Color(1, 1, 1, 0);
            }

        }

        private void OnPauseButtonClicked()
        {
            pauseMenu.gameObject.SetActive(true);
        }

        /// <summary>
        /// The panel is added to the list before MovePanel, so GetFinalPos gives it the last,
        /// highest slot.
        /// </summary>
        private void OnMonsterAdded(int id, Monster.MnType monsterType)
        {
            var newPanel = SpawnPanel();
            panels.Add(newPanel);
            newPanel.Init(id);
            newPanel.Init(monsterType);
            newPanel.OnPanelPressed += PanelPressed;
            newPanel.OnCompleteRemoving += PanelCompleteRemoving;

            MovePanel(newPanel);
        }

        private void OnMonsterAttacked(int id)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);
            evaluatedPanel.PressFeedback();
        }
        /// <summary>
        /// The death sound family is read from the panel before RemovePanel detaches it.
        /// </summary>
        private void OnMonsterRemoved(int id)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);
            SoundManager.Instance.MonsterDead(Monster.GetFamily(evaluatedPanel.MonsterType));

            RemovePanel(id);
        }

        private void OnMonsterHealthUpdated(int id, int currentHealth, int maxHealth)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);
            evaluatedPanel.SetHealthBar(currentHealth / (float)maxHealth);
        }

        /// <summary>
        /// The monster's panel stays in place as a corpse until OnCorpseRemoved.
        /// </summary>
        private void OnMonsterTurnedIntoCorpse(int id)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);
            SoundManager.Instance.MonsterDead(Monster.GetFamily(evaluatedPanel.MonsterType));
            evaluatedPanel.InitCorpse();
        }

        private void OnCorpseRemoved(int id)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);

            // The panel and icon local positions are summed to place the blood burst over the
            // icon.
            var absCoordX = evaluatedPanel.transform.localPosition.x + evaluatedPanel.contentIcon.transform.localPosition.x;
            var absCoordY = evaluatedPanel.transform.localPosition.y + evaluatedPanel.contentIcon.transform.localPosition.y;

            bloodParticleSystem.transform.localPosition = new Vector3(absCoordX, absCoordY);
            // Clear before Play restarts the burst even if the previous one is still running.
            bloodParticleSystem.Clear();
            bloodParticleSystem.Play();
            SoundManager.Instance.SearchItem();

            RemovePanel(id);
        }

        private void OnItemAdded(int id, IngameItem.ItType itemType)
        {
            var newPanel = SpawnPanel();
            panels.Add(newPanel);
            newPanel.Init(id);
            newPanel.Init(itemType);
            newPanel.OnPanelPressed += PanelPressed;
            newPanel.OnCompleteRemoving += PanelCompleteRemoving;

            MovePanel(newPanel);
        }

        /// <summary>
        /// The item template is looked up by type in the global Items list; First throws if no
        /// template matches.
        /// </summary>
        private void OnItemGainedAndRemoved(int id, IngameItem.ItType itemType)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);

            var itemTemplate = Singleton<Items>.Instance.GetAll().First((i) => i.Type == itemType);
            var itemKind = IngameItem.GetItemKind(itemType);

            var absCoordX = evaluatedPanel.transform.localPosition.x + evaluatedPanel.contentIcon.transform.localPosition.x;
            var absCoordY = evaluatedPanel.transform.localPosition.y + evaluatedPanel.contentIcon.transform.localPosition.y;
            // Credits fly as three pieces from the icon, and only the first carries the item's
            // money value. Other kinds fly as a single item of that type.
            if (itemKind == IngameItem.ItKind.Credits)
            {
                flyingObjsManager.SpawnCredits(new Vector3(absCoordX, absCoordY, 0), itemTemplate.GetMoneyValue());
                flyingObjsManager.SpawnCredits(new Vector3(absCoordX, absCoordY, 0), 0);
                flyingObjsManager.SpawnCredits(new Vector3(absCoordX, absCoordY, 0), 0);
            }
            else
            {
                flyingObjsManager.SpawnItem(new Vector3(absCoordX, absCoordY, 0), itemType);
            }
            // The weapon panel's ammo readout is refreshed after every pickup.
            weaponPanel.UpdateAmmo();
            SoundManager.Instance.ButtonClick();
            RemovePanel(id);
        }

        private void OnMonsterWhiteBarUpdated(int id, int damage, int maxHealth)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);
            // White bar length is damage as a fraction of max health, for example 10 of 40 gives
            // 0.25.
            evaluatedPanel.SetWhiteBar(damage / (float)maxHealth);
        }

        private void OnPlayerHealthUpdated(int currentHealth, int maxHealth, bool useVisualEffects)
        {
            nymericHeroHealth.text = "" + currentHealth;
            // Bar width is 46 units at full health and scales linearly, so 30 of 60 gives 23.
            heroHealthBar.rectTransform.sizeDelta = new Vector2(46f * currentHealth / (float)maxHealth, heroHealthBar.rectTransform.sizeDelta.y);
            var fadePower = (float)currentHealth / (float)maxHealth;
            // The screen blood overlay stays invisible above 20 % health. At or below it, alpha is
            // 0.8 minus the ratio: 0.2 gives 0.6, 0.1 gives 0.7 and 0 gives 0.8.
            bloodFade.color = new Color(1, 1, 1, fadePower > 0.2f ? 0 : 0.8f - fadePower);
            // Only updates flagged for effects show the heal label at a fixed spot and play the
            // medkit sound.
            if (useVisualEffects)
            {
                FxLabelManager.Instance.ShowHeal(-97f, -56f);
                SoundManager.Instance.UseMedkit();
            }
        }

        private void OnPlayerPoisonLevelChanged(int poisonLevel, int maxHealth)
        {
            // Poison bar uses the same 46-unit scale against max health, so 15 poison with 60 max
            // health is 11.5 units wide.
            heroPoisonBar.rectTransform.sizeDelta = new Vector2(46f * poisonLevel / (float)maxHealth, heroPoisonBar.rectTransform.sizeDelta.y);
        }

        private void OnPlayerWhiteBarUpdated(int damage, int maxHealth)
        {
            heroHealthWhiteBar.SetWidth(46f * damage / (float)maxHealth);
        }

        private void OnPlayerCritAttacked(int id, int damage)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);
            SoundManager.Instance.CritAttack();
            // The crit label is placed at the target panel's height.
            FxLabelManager.Instance.ShowCrit(evaluatedPanel.transform.localPosition.y);
        }
        private void OnPlayerAttacked(Weapon.WpType weaponType)
        {
            SoundManager.Instance.WeaponAttack(weaponType);
        }

        private void OnPlayerMissed(int id)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);
            SoundManager.Instance.MissAttack();
            FxLabelManager.Instance.ShowMiss(evaluatedPanel.transform.localPosition.y);
        }

        private void OnPlayerEmptyAttacked()
        {
            SoundManager.Instance.EmptyAttack();
        }

        private void OnPlayerDied()
        {
            // On death the merc portrait becomes a random corpse sprite and the game over menu
            // opens.
            mercIcon.sprite = corpseSpriteHolder.GetRandomSprite();
            gameOverMenu.gameObject.SetActive(true);
        }

        private void OnMonsterHealed(int id)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);
            // The heal label is shown at the height of the healed monster's panel, as it is for
            // life steal below.
            FxLabelManager.Instance.ShowHeal(evaluatedPanel.transform.localPosition.y, -61f);
        }

        private void OnMonsterStoleLife(int id)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);
            FxLabelManager.Instance.ShowHeal(evaluatedPanel.transform.localPosition.y, -61f);
        }

        private void OnMonsterUsedAbility(int id, Monster.AbilityType ability)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);
            evaluatedPanel.BlickAbility(ability);
        }

        private void OnMonsterRessurected(int id)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);
            // Re-initializing with the panel's own stored monster type redraws it as a living
            // monster again.
            evaluatedPanel.Init(evaluatedPanel.MonsterType);
            evaluatedPanel.LongPressFeedback();
        }

        private void OnMonsterMutatedToDoubleShell(int id, Monster.MnType secondShell)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);
            // The panel now shows the second shell's type.
            evaluatedPanel.Init(secondShell);
            evaluatedPanel.LongPressFeedback();
        }

        private void OnFreezePlayerWeapon()
        {
            weaponPanel.UpdateFreezeState();
        }

        private void OnMonsterAllAbilitiesRemoved(int id)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);
            evaluatedPanel.RemoveAbilities();
            evaluatedPanel.LongPressFeedback();
        }

        private void OnMonsterFreezed(int id, bool isFreezed)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);
            evaluatedPanel.SetFreeze(isFreezed);
            evaluatedPanel.LongPressFeedback();
        }

        /// <summary>
        /// The panel argument is dropped; listeners receive only the id.
        /// </summary>
        private void PanelPressed(int id, BattlePanel panel)
        {
            OnPanelPressed(id);
        }

        /// <summary>
        /// The finished panel was already taken out of the list by RemovePanel, so re-targeting all
        /// remaining panels closes the gap it left.
        /// </summary>
        private void PanelCompleteRemoving(BattlePanel panel)
        {
            panel.OnCompleteRemoving -= PanelCompleteRemoving;
            foreach (var panel2 in panels)
            {
                MovePanel(panel2);
            }

        }

        /// <summary>
        /// Target y is lowerPanelY + 33 * index + 16.5. With lowerPanelY 0, index 2 gives 82.5. A
        /// panel not in the list gets index -1.
        /// </summary>
        private Vector3 GetFinalPos(BattlePanel panel)
        {
            return new Vector3(0, lowerPanelY + PanelHeight * panels.IndexOf(panel) + PanelHeight / 2, 0);
        }

        /// <summary>
        /// Start height is upperPanelY + 33, or one PanelHeight above the last panel's current
        /// height if that is higher, so arrivals queue above panels still moving. For example,
        /// upperPanelY 200 with the last panel at 220 gives 253.
        /// </summary>
        private BattlePanel SpawnPanel()
        {
            var newPanel = Instantiate(battlePanelPrefab);
            float y = upperPanelY + PanelHeight;
            if (panels.Count > 0)
            {
                y = Mathf.Max(y, panels[panels.Count - 1].transform.localPosition.y + PanelHeight);
            }
            // Passing false keeps the instantiated local transform so that the local position set
            // next is relative to panelsParent.
            newPanel.transform.SetParent(panelsParent, false);
            newPanel.transform.localPosition = new Vector3(0, y, 0);
            return newPanel;
        }

        /// <summary>
        /// The panel leaves the list at once, so lookups and layout ignore it while Remove animates
        /// it out. OnCompleteRemoving stays subscribed until PanelCompleteRemoving fires and
        /// triggers the relayout.
        /// </summary>
        private void RemovePanel(int id)
        {
            var evaluatedPanel = panels.First((p) => p.Id == id);
            evaluatedPanel.OnPanelPressed -= PanelPressed;
            panels.Remove(evaluatedPanel);
            evaluatedPanel.Remove();
        }

        /// <summary>
        /// Only the vertical target is passed; the panel's Move decides how it gets there.
        /// </summary>
        private void MovePanel(BattlePanel panel)
        {
            panel.Move(GetFinalPos(panel).y);
        }
    }
}
