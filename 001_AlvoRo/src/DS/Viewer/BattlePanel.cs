/*
 * Drives one tappable panel in a battle list, which can show a monster, a corpse or an item. The
 * panel picks its sprites by name from sprite holders and reads its text from the localization
 * manager. A caller first sets the Id with Init(int), then fills the content with one of the other
 * Init overloads. After that, health, freeze, ability-flash and move calls update the panel. Taps
 * raise OnPanelPressed until Remove starts. Remove plays a flash-and-collapse animation, raises
 * OnCompleteRemoving and destroys the object. One tweener field holds the press, long-press and
 * remove animations, so each of these cuts off the one before it.
 */
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using DS.Model;
using DS.UI;
using DS.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DS.Viewer {
    public class BattlePanel : MonoBehaviour, IPointerDownHandler {

        public Image contentIcon;

        [SerializeField] Image background;
        [SerializeField] Image whitefade;
        [SerializeField] Image rightIcon;
        [SerializeField] TextV2 caption;
        [SerializeField] Image bar;
        [SerializeField] Image filledHealthBar;
        [SerializeField] NymericBar nymericBar;
        [SerializeField] WhiteBar whiteBar;
        [SerializeField] GameObject shieldsParent;
        [SerializeField] Image[] shields;
        [SerializeField] Image shieldBlick;
        [SerializeField] Image frozenIcon;

        [SerializeField] SpriteHolder monsterSpHolder;
        [SerializeField] SpriteHolder corpseSpHolder;
        [SerializeField] SpriteHolder itemSpHolder;
        [SerializeField] SpriteHolder iconSpHolder;
        [SerializeField] SpriteHolder abilitySpHolder;
        [SerializeField] SpriteHolder panelsSpHolder;

        /// <summary>
        /// Both events start with an empty delegate, so raising them with no subscribers does not
        /// throw a null reference.
        /// </summary>
        public event Action<int, BattlePanel> OnPanelPressed = delegate {};
        public event Action<BattlePanel> OnCompleteRemoving = delegate {};

        public int Id { get; private set; }
        Tweener blickTweener;
        Tweener shieldBlickTweener;
        Tweener moveTweener;
        /// <summary>
        /// This is set once removal begins and never cleared, because the object is destroyed at
        /// the end of ProcessRemove.
        /// </summary>
        bool isRemoving;

        public Model.Monster.MnType MonsterType { get; private set; }

        public void Init(int id) {
            Id = id;
        }
        public void Init(Model.Monster.MnType monsterType) {
            MonsterType = monsterType;
            // First throws if no registered monster has this type. The lowercased enum name then
            // builds every sprite key and localization key below.
            Model.Monster monster = Model.Monsters.Instance.GetAll().First(m => m.Type == monsterType);
            string monsterName = monster.Type.ToString().ToLower();
            bar.gameObject.SetActive(true);
            contentIcon.sprite = monsterSpHolder.GetSprite("unit_" + monsterName);
            contentIcon.SetNativeSize();
            caption.text = LocalizationManager.Instance.Get("monster." + monsterName);

            // Every shield is hidden first, so only the abilities of this monster stay visible.
            // Abilities fill the shield slots in order from index 0.
            for (int i = 0; i < shields.Length; i++) {
                shields[i].gameObject.SetActive(false);
            }
            int shieldIndex = 0;
            foreach (var ability in monster.Abilities) {
                shields[shieldIndex].gameObject.SetActive(true);
                shields[shieldIndex++].sprite = abilitySpHolder.GetSprite("icon_ability_" + ability.ToString().ToLower());
            }
            rightIcon.sprite = iconSpHolder.GetSprite("icon_attack");
            rightIcon.SetNativeSize();

            // These checks are not exclusive, so the last one that matches wins. For example, a
            // poisonous monster that can also spawn minions gets the minion-spawner background. If
            // no flag is set, the background sprite is left as it was.
            if (monster.HasPoisonousAttacks) background.sprite = panelsSpHolder.GetSprite("battlepanel_poisonmonster");
            if (monster.CanFreezeWeapon) background.sprite = panelsSpHolder.GetSprite("battlepanel_freezemonster");
            if (monster.CanRessurectAllies) background.sprite = panelsSpHolder.GetSprite("battlepanel_ressurectmonster");
            if (monster.IsDoubleShell) background.sprite = panelsSpHolder.GetSprite("battlepanel_doubleshellmonster");
            if (monster.CanSpawnMinions) background.sprite = panelsSpHolder.GetSprite("battlepanel_minionspawnermonster");
        }

        /// <summary>
        /// This calls PressFeedback directly, so turning into a corpse plays the same short squash
        /// as a tap.
        /// </summary>
        public void InitCorpse() {
            PressFeedback();
            bar.gameObject.SetActive(false);
            background.sprite = panelsSpHolder.GetSprite("battlepanel_corpse");
            // The int overload of Random.Range excludes its upper bound, so this picks one of
            // corpse1 through corpse7.
            contentIcon.sprite = corpseSpHolder.GetSprite("corpse" + UnityEngine.Random.Range(1, 8));
            contentIcon.SetNativeSize();
            rightIcon.sprite = iconSpHolder.GetSprite("icon_search");
            rightIcon.SetNativeSize();
            foreach (var shield in shields) {
                shield.gameObject.SetActive(false);
            }
            caption.text = LocalizationManager.Instance.Get("item.corpse");
        }

        public void Init(Model.IngameItem.ItType itemType) {
            // First throws if no registered item has this type. An item whose kind is not Ammo,
            // Medkit or Credits gets only its icon and caption, and the numeric bar and right icon
            // are left untouched.
            Model.IngameItem item = Model.Items.Instance.GetAll().First(i => i.Type == itemType);
            Model.IngameItem.ItKind itemKind = Model.IngameItem.GetItemKind(item.Type);
            string itemName = itemType.ToString().ToLower();
            foreach (var shield in shields) {
                shield.gameObject.SetActive(false);
            }
            contentIcon.sprite = itemSpHolder.GetSprite("item_" + itemName);
            contentIcon.SetNativeSize();

            if (itemKind == Model.IngameItem.ItKind.Ammo) {
                rightIcon.sprite = iconSpHolder.GetSprite("icon_plus_blue");
                rightIcon.SetNativeSize();
                background.sprite = panelsSpHolder.GetSprite("battlepanel_ammo");
                nymericBar.gameObject.SetActive(true);
                nymericBar.Init("empty_bar", "icon_ammo_" + item.GetAmmoType().ToString().ToLower(), item.GetAmmoValue().ToString(), new Color(166f/255f, 166f/255f, 166f/255f, 255f/255f));
            }

            if (itemKind == Model.IngameItem.ItKind.Medkit) {
                rightIcon.sprite = iconSpHolder.GetSprite("icon_plus_green");
                rightIcon.SetNativeSize();
                background.sprite = panelsSpHolder.GetSprite("battlepanel_medkit");
                nymericBar.gameObject.SetActive(true);
                nymericBar.Init("health_bar", "+" + item.GetHealValue(), new Color(0.72f, 0.97f, 0.09f, 1f));
            }

            if (itemKind == Model.IngameItem.ItKind.Credits) {
                rightIcon.sprite = iconSpHolder.GetSprite("icon_plus_orange");
                rightIcon.SetNativeSize();
                background.sprite = panelsSpHolder.GetSprite("battlepanel_credits");
                nymericBar.gameObject.SetActive(true);
                nymericBar.Init("credits_bar", item.GetMoneyValue(), new Color(248f/255f, 184f/255f, 0f/255f, 255f/255f));
            }
            caption.text = LocalizationManager.Instance.Get("item." + itemName);
        }

        /// <summary>
        /// The running move is killed first. Its OnKill clears the field, and the new tween then
        /// starts from wherever the panel currently is. The panel slides to the target local Y over
        /// 0.8 seconds.
        /// </summary>
        public void Move(float y) {
            if (moveTweener != null) moveTweener.Kill();
            moveTweener = transform.DOLocalMoveY(y, 0.8f).OnKill(()=> {
                moveTweener = null;
            });
        }

        /// <summary>
        /// The value is a fraction of a full bar that is 46 units wide, and the height is kept. For
        /// example, 0.5 gives a width of 23 and 0 collapses the bar.
        /// </summary>
        public void SetHealthBar(float value) {
            filledHealthBar.rectTransform.sizeDelta = new Vector2(46f * value, filledHealthBar.rectTransform.sizeDelta.y);
        }

        /// <summary>
        /// This uses the same 46-unit full width as the health bar, so both bars line up for the
        /// same fraction.
        /// </summary>
        public void SetWhiteBar (float value) {
            whiteBar.SetWidth(46f * value);
        }

        public void RemoveAbilities () {
            shieldsParent.gameObject.SetActive(false);
        }

        public void SetFreeze (bool active) {
            frozenIcon.gameObject.SetActive(active);
        }

        /// <summary>
        /// The overlay is moved onto the shield whose sprite name matches the ability key built in
        /// Init. If no shield matches, it stays under its previous parent. It then fades from clear
        /// to opaque and back, 0.2 seconds each way.
        /// </summary>
        public void BlickAbility (Model.Monster.AbilityType ability) {
            if (shieldBlickTweener != null) shieldBlickTweener.Kill();
            foreach (var shield in shields) {
                if (shield.sprite.name == "icon_ability_" + ability.ToString().ToLower()) {
                    shieldBlick.transform.SetParent(shield.transform, false);
                    shieldBlick.transform.localPosition = new Vector3(0f, 0f, 0f);
                    break;
                }
            }
            shieldBlick.color = new Color(1f, 1f, 1f, 0f);
            shieldBlickTweener = shieldBlick.DOColor(new Color(1f, 1f, 1f, 1f), 0.2f).SetLoops(2, LoopType.Yoyo).OnKill(()=> {
                shieldBlickTweener = null;
            });
        }

        /// <summary>
        /// Taps are ignored once removal has begun, so a collapsing panel cannot raise
        /// OnPanelPressed again.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData) {
            if (isRemoving) return;
            PressFeedback();
            OnPanelPressed(Id, this);
        }

        /// <summary>
        /// Scale and fade are reset before the tween starts, so an interrupted press, long-press or
        /// remove animation cannot leave the panel shrunk or whitened. The squash goes to 0.95 and
        /// back over 0.2 seconds in total.
        /// </summary>
        public void PressFeedback () {
            if (blickTweener != null) blickTweener.Kill();
            whitefade.color = new Color(1f, 1f, 1f, 0f);
            transform.localScale = new Vector3(1f, 1f, 1f);
            blickTweener = transform.DOScale(new Vector3(0.95f, 0.95f, 1f), 0.1f).SetLoops(2, LoopType.Yoyo).OnKill(()=> {
                blickTweener = null;
            });
        }

        /// <summary>
        /// This shares blickTweener with PressFeedback, so a long press cancels a running tap
        /// squash and the reverse. The white overlay flashes on and off over 0.16 seconds.
        /// </summary>
        public void LongPressFeedback () {
            if (blickTweener != null) blickTweener.Kill();
            transform.localScale = new Vector3(1f, 1f, 1f);
            whitefade.color = new Color(1f, 1f, 1f, 0f);
            blickTweener = whitefade.DOColor(new Color(1f, 1f, 1f, 1f), 0.08f).SetLoops(2, LoopType.Yoyo).OnKill(()=> {
                blickTweener = null;
            });
        }

        public void Remove () {
            StartCoroutine(ProcessRemove());
        }

        /// <summary>
        /// The steps run in sequence: first a 0.08-second fade to white that is not reversed, then
        /// a 0.13-second vertical collapse. Only then are listeners told and the GameObject
        /// destroyed, so subscribers see the panel just before it goes.
        /// </summary>
        IEnumerator ProcessRemove () {
            isRemoving = true;
            if (blickTweener != null) blickTweener.Kill();
            transform.localScale = new Vector3(1f, 1f, 1f);
            whitefade.color = new Color(1f, 1f, 1f, 0f);
            blickTweener = whitefade.DOColor(new Color(1f, 1f, 1f, 1f), 0.08f);
            yield return blickTweener.WaitForCompletion();
            blickTweener = transform.DOScaleY(0f, 0.13f);
            yield return blickTweener.WaitForCompletion();
            OnCompleteRemoving(this);
            Destroy(gameObject);
        }

    }
}
