/*
 * Drives one reusable battle tile that shows a monster, a corpse or an item, gives DOTween press
 * feedback and animates its own removal. Init(int) stores the id and resets the tile through
 * PrepareForNextUse, then one of the content initializers fills in sprites, caption, bars and
 * background. Pointer presses and the content button raise events carrying the id. Remove runs a
 * flash-then-collapse coroutine that raises OnCompleteRemoving at the end, and isRemoving blocks
 * presses until PrepareForNextUse clears it. Start builds two paused sequences that feedback calls
 * replay.
 */
using AlvoRo.BusinessLogic;
using DG.Tweening;
using System.Collections;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class BattlePanel : MonoBehaviour, IPointerDownHandler
    {
        /// <summary>
        /// Each event starts with an empty delegate, so it can be raised without a null check even
        /// when nobody subscribed.
        /// </summary>
        public event Action<int, BattlePanel> OnPanelPressed = delegate { };
        public event Action<int, BattlePanel> OnContentIconPressed = delegate { };
        public event Action<BattlePanel> OnCompleteRemoving = delegate { };

        [SerializeField] private Image background;
        [SerializeField] private Image whitefade;
        [SerializeField] private Text caption;
        [SerializeField] private Image bar;
        [SerializeField] private Image filledHealthBar;
        [SerializeField] private NymericBar nymericBar;
        [SerializeField] private WhiteBar whiteBar;
        [SerializeField] private GameObject shieldsParent;
        [SerializeField] private Image[] shields;
        [SerializeField] private Image shieldBlick;
        [SerializeField] private Image frozenIcon;
        [SerializeField] private SpriteHolder monsterSpHolder;
        [SerializeField] private SpriteHolder corpseSpHolder;
        [SerializeField] private SpriteHolder itemSpHolder;
        [SerializeField] private SpriteHolder abilitySpHolder;
        [SerializeField] private SpriteHolder panelsSpHolder;
        [SerializeField] private Button contentButton;
        public Image contentIcon;

        private int id;
        /// <summary>
        /// Both sequences are built once in Start with auto-kill off, so Restart can replay them
        /// any number of times.
        /// </summary>
        private Sequence whiteBlickSequence;
        private Sequence feedbackSequence;
        /// <summary>
        /// Both removal stages share this tweener; the OnKill callback sets it back to null, so the
        /// null check before Kill tells whether a tween is still alive.
        /// </summary>
        private Tweener blickTweener;
        private Tweener shieldBlickTweener;
        private Tweener moveTweener;
        /// <summary>
        /// Set when removal starts and cleared only by PrepareForNextUse; OnPointerDown ignores
        /// presses while it is true.
        /// </summary>
        private bool isRemoving;

        public int Id
        {
            get { return id; }
        }

        public Monster.MnType MonsterType { get; private set; }

        public void Init(int id)
        {
            this.id = id;
            // Resets state only; a content Init call is expected afterwards to fill the tile.
            PrepareForNextUse();
        }

        void Start()
        {
            contentButton.onClick.AddListener(OnContentButtonClicked);

            // Fades whitefade to opaque white in 0.08s, and the yoyo loop brings it back, giving a
            // 0.16s flash.
            whiteBlickSequence = DOTween.Sequence().Pause().SetAutoKill(false);
            whiteBlickSequence.Append(whitefade.DOColor(new Color(1f, 1f, 1f, 1f), 0.08f).SetLoops(2, LoopType.Yoyo));

            feedbackSequence = DOTween.Sequence().Pause().SetAutoKill(false);
            // Squash to 0.9 over 0.125s, overshoot to 1.05 over 0.09s, then settle at 1.0 over
            // 0.05s, about 0.265s in total.
            feedbackSequence.Append(transform.DOScale(0.9f, 0.125f));
            feedbackSequence.Append(transform.DOScale(1.05f, 0.09f));
            feedbackSequence.Append(transform.DOScale(1.0f, 0.05f));
        }

        void OnDestroy()
        {
            if (whiteBlickSequence != null) whiteBlickSequence.Kill();
        }

        private void OnContentButtonClicked()
        {
            OnContentIconPressed(id, this);
        }

        public void Init(Monster.MnType monsterType)
        {
            MonsterType = monsterType;

            // First throws if no monster has this type. The lowercased type name serves as both a
            // sprite suffix ("unit_" + name) and a localization suffix ("monster." + name).
            Monster monster = Monsters.Instance.GetAll().First(m => m.Type == monsterType);
            string keyAndSpriteName = monster.Type.ToString().ToLower();

            bar.gameObject.SetActive(true);
            contentIcon.sprite = monsterSpHolder.GetSprite("unit_" + keyAndSpriteName);
            // Monster and corpse icons sit at local y = 3, while item icons use y = 0.
            contentIcon.transform.localPosition = new Vector3(contentIcon.transform.localPosition.x, 3f, 0f);
            contentIcon.SetNativeSize();
            caption.text = LocalizationManager.Instance.Get("monster." + keyAndSpriteName);

            // All shields are hidden, then one is shown per ability in order, so a monster with
            // more abilities than shields.Length would index past the array.
            for (int i = 0; i < shields.Length; i++) shields[i].gameObject.SetActive(false);
            shieldsParent.gameObject.SetActive(true);
            int shieldsIndex = 0;
            foreach (Monster.AbilityType ability in monster.Abilities)
            {
                shields[shieldsIndex].gameObject.SetActive(true);
                shields[shieldsIndex++].sprite = abilitySpHolder.GetSprite("icon_ability_" + ability.ToString().ToLower());
            }

            // Starts from the plain monster background, and each later matching flag overwrites
            // it, so the last true flag wins; a poisonous monster that also spawns minions gets
            // the minion-spawner background.
            background.sprite = panelsSpHolder.GetSprite("battlepanel_monster");
            if (monster.HasPoisonousAttacks) background.sprite = panelsSpHolder.GetSprite("battlepanel_poisonmonster");
            if (monster.CanFreezeWeapon) background.sprite = panelsSpHolder.GetSprite("battlepanel_freezemonster");
            if (monster.CanRessurectAllies) background.sprite = panelsSpHolder.GetSprite("battlepanel_ressurectmonster");
            if (monster.IsDoubleShell) background.sprite = panelsSpHolder.GetSprite("battlepanel_doubleshellmonster");
            if (monster.CanSpawnMinions) background.sprite = panelsSpHolder.GetSprite("battlepanel_minionspawnermonster");
        }

        public void InitCorpse()
        {
            bar.gameObject.SetActive(false);

            background.sprite = panelsSpHolder.GetSprite("battlepanel_corpse");

            // The integer overload of Random.Range excludes its maximum, so this picks "corpse1"
            // through "corpse7".
            contentIcon.sprite = corpseSpHolder.GetSprite("corpse" + UnityEngine.Random.Range(1, 8));
            contentIcon.transform.localPosition = new Vector3(contentIcon.transform.localPosition.x, 3f, 0f);
            contentIcon.SetNativeSize();

            // Only the shield images are hidden; shieldsParent and the content button keep
            // whatever state they had.
            foreach (Image shield in shields) shield.gameObject.SetActive(false);
            caption.text = LocalizationManager.Instance.Get("item.corpse");
        }

        public void Init(IngameItem.ItType itemType)
        {
            IngameItem item = Items.Instance.GetAll().First(i => i.Type == itemType);
            IngameItem.ItKind itemKind = IngameItem.GetItemKind(item.Type);
            string keyAndSpriteName = itemType.ToString().ToLower();

            // Item tiles hide the content button, so they raise only OnPanelPressed.
            contentButton.gameObject.SetActive(false);
            foreach (Image shield in shields) shield.gameObject.SetActive(false);

            contentIcon.sprite = itemSpHolder.GetSprite("item_" + keyAndSpriteName);
            contentIcon.transform.localPosition = new Vector3(contentIcon.transform.localPosition.x, 0f, 0f);
            contentIcon.SetNativeSize();

            // Each kind is checked separately; any other kind sets no background and leaves the
            // numeric bar hidden by PrepareForNextUse.
            if (itemKind == IngameItem.ItKind.Ammo)
            {
                background.sprite = panelsSpHolder.GetSprite("battlepanel_ammo");
                nymericBar.gameObject.SetActive(true);
                nymericBar.Init("icon_ammo_" + item.GetAmmoType().ToString().ToLower(),
                Items.Instance.GetAmmoValue(item.Type).ToString(),
                new Color(1f, 1f, 1f));
            }
            if (itemKind == IngameItem.ItKind.Medkit)
            {
                background.sprite = panelsSpHolder.GetSprite("battlepanel_medkit");
                nymericBar.gameObject.SetActive(true);
                // The heal value gets a "+" prefix and a green tint, while ammo and credits show
                // the plain number in white.
                nymericBar.Init("icon_health",
                    "+" + Items.Instance.GetHealValue(item.Type),
                    new Color(0.72f, 0.97f, 0.09f));
            }
            if (itemKind == IngameItem.ItKind.Credits)
            {
                background.sprite = panelsSpHolder.GetSprite("battlepanel_credits");
                nymericBar.gameObject.SetActive(true);
                nymericBar.Init("icon_credits",
                    Items.Instance.GetMoneyValue(item.Type).ToString(),
                    new Color(1f, 1f, 1f));
            }
            caption.text = LocalizationManager.Instance.Get("item." + keyAndSpriteName);
        }

        public void Move(float y)
        {
            // Kills the running move so a new target replaces it instead of two tweens competing
            // over y.
            if (moveTweener != null) moveTweener.Kill();
            moveTweener = transform.DOLocalMoveY(y, 0.8f).OnKill(() => moveTweener = null);
        }

        public void SetHealthBar(float value)
        {
            // value is a fraction of the full 46-unit width and is not clamped; 0.5 gives a width
            // of 23.
            filledHealthBar.rectTransform.sizeDelta = new Vector2(46f * value, filledHealthBar.rectTransform.sizeDelta.y);
        }

        public void SetWhiteBar(float value)
        {
            whiteBar.SetWidth(46f * value);
        }

        public void RemoveAbilities()
        {
            shieldsParent.gameObject.SetActive(false);
        }

        public void SetFreeze(bool active)
        {
            frozenIcon.gameObject.SetActive(active);
        }

        /// <summary>
        /// Moves the blink overlay onto the shield whose sprite name matches the pattern Init used
        /// for this ability; if no shield matches, the overlay stays on its previous parent.
        /// </summary>
        public void BlickAbility(Monster.AbilityType ability)
        {
            if (shieldBlickTweener != null) shieldBlickTweener.Kill();

            foreach (Image shield in shields)
            {
                if (shield.sprite.name == "icon_ability_" + ability.ToString().ToLower())
                {
                    shieldBlick.transform.SetParent(shield.transform, false);
                    shieldBlick.transform.localPosition = new Vector3(0f, 0f, 0f);
                    break;
                }
            }
            // Alpha is reset to 0, then fades in over 0.2s and back out over the yoyo loop, 0.4s
            // in total.
            shieldBlick.color = new Color(1f, 1f, 1f, 0f);
            shieldBlickTweener = shieldBlick.DOColor(new Color(1f, 1f, 1f, 1f), 0.2f).SetLoops(2, LoopType.Yoyo).
                OnKill(() => shieldBlickTweener = null);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (isRemoving) return;
            PressFeedback();
            OnPanelPressed(id, this);
        }

        public void PressFeedback()
        {
            // Restart replays from the start even if the sequence is mid-play.
            feedbackSequence.Restart();
        }

        public void LongPressFeedback()
        {
            whiteBlickSequence.Restart();
        }

        public void Remove()
        {
            // Runs as a coroutine on this component, so the GameObject must be active.
            StartCoroutine(ProcessRemove());
        }

        IEnumerator ProcessRemove()
        {
            isRemoving = true;
            // Stops any earlier removal tween and the long-press blink, then fades whitefade from
            // clear to opaque in 0.08s.
            if (blickTweener != null) blickTweener.Kill();
            whiteBlickSequence.Pause();
            whitefade.color = new Color(1f, 1f, 1f, 0f);
            blickTweener = whitefade.DOColor((new Color(1f, 1f, 1f, 1f)), 0.08f).OnKill(() => blickTweener = null);
            yield return blickTweener.WaitForCompletion();
            // Scale is reset to 1 so the 0.13s vertical collapse starts from full size.
            transform.localScale = new Vector3(1f, 1f, 1f);
            blickTweener = transform.DOScaleY(0f, 0.13f).OnKill(() => blickTweener = null);
            yield return blickTweener.WaitForCompletion();
            // Raised only after both stages finish; the tile stays collapsed and white until
            // PrepareForNextUse resets scale and fade.
            OnCompleteRemoving(this);
        }

        public void PrepareForNextUse()
        {
            // Undoes what removal and the content initializers toggle; background, icon and
            // caption are left for the next Init to overwrite.
            if (blickTweener != null) blickTweener.Kill();
            SetFreeze(false);
            contentButton.gameObject.SetActive(true);
            bar.gameObject.SetActive(false);
            nymericBar.gameObject.SetActive(false);
            transform.localScale = new Vector3(1f, 1f, 1f);
            whitefade.color = new Color(1f, 1f, 1f, 0f);
            for (int i = 0; i < shields.Length; i++) shields[i].gameObject.SetActive(false);
            isRemoving = false;
        }
    }
}
