/*
 * Shows a mercenary portrait button that can carry a "new" or "level up" badge with a spinning
 * shine. Init picks a level-specific or locked sprite and resets the state to Normal; InitUnlocked
 * and InitLevelUp call it, then switch the state and start the badge. In either badge state the
 * first click plays the badge-away animation and returns to Normal without raising OnPressed. Only
 * clicks in the Normal state raise OnPressed, and isAnimated ignores clicks while the animation
 * runs.
 */
using System;
using System.Collections;
using DG.Tweening;
using AlvoRo.BusinessLogic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class MercIcon : MonoBehaviour
    {
        public event Action<Mercenarie.MercType> OnPressed = delegate { };

        [SerializeField]
        SpriteHolder unitSpriteHolder;

        [SerializeField]
        Button button;

        [SerializeField]
        Image icon;

        [SerializeField]
        Image shine;

        [SerializeField]
        Image label;

        [SerializeField]
        Sprite labelNewSprite;

        [SerializeField]
        Sprite labelLevelUpSprite;

        /// <summary>
        /// Unlocked and New are handled alike on click; they differ only in which label sprite was
        /// set.
        /// </summary>
        State state;

        public Mercenarie.MercType MercenarieType { get; private set; }

        Tweener shineTweener = null;
        /// <summary>
        /// Built once in Start, kept alive and paused, so ProcessAnimate can replay it with
        /// Restart.
        /// </summary>
        Sequence labelSeq;

        bool isAnimated = false;

        enum State : byte
        {
            Normal,
            Unlocked,
            New
        }

        public void Init(Mercenarie merc, bool isUnlocked)
        {
            state = State.Normal;
            MercenarieType = merc.Type;

            // For a type named X at level 2 the key becomes "unit_x2"; a locked one uses
            // "unit_x_locked".
            string sprite = "unit_" + MercenarieType.ToString().ToLower() + merc.Level;
            icon.sprite = unitSpriteHolder.GetSprite(isUnlocked ? sprite : "unit_" + MercenarieType.ToString().ToLower() + "_locked");

            icon.SetNativeSize();
        }

        public void InitUnlocked(Mercenarie merc)
        {
            Init(merc, true);

            state = State.Unlocked;

            label.gameObject.SetActive(true);
            // Alpha and position are restored because a previous labelSeq run leaves the label
            // faded out and raised to y 25.
            label.color = new Color(1f, 1f, 1f, 1f);
            label.transform.localPosition = new Vector3(0f, 15.5f, 0f);

            label.sprite = labelNewSprite;
            label.SetNativeSize();

            shine.gameObject.SetActive(true);
            // The rotation loops forever at constant speed; OnKill clears the field so the later
            // null check sees that the tween is gone.
            shineTweener = shine.transform.DOLocalRotate(new Vector3(0, 0, 180), 3.8f, RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1).OnKill(() => {
                shineTweener = null; });
        }

        public void InitLevelUp(Mercenarie merc)
        {
            Init(merc, true);

            state = State.New;

            label.gameObject.SetActive(true);
            label.color = new Color(1f, 1f, 1f, 1f);
            label.transform.localPosition = new Vector3(0f, 15.5f, 0f);

            label.sprite = labelLevelUpSprite;
            label.SetNativeSize();

            shine.gameObject.SetActive(true);
            shineTweener = shine.transform.DOLocalRotate(new Vector3(0, 0, 180), 3.8f, RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1);
        }

        void Start()
        {
            button.onClick.AddListener(OnButtonClicked);

            // The label rises to y 25 over 0.8s while the fade starts at 0.4s and reaches zero at
            // 0.8s, so it vanishes as it stops.
            labelSeq = DOTween.Sequence().SetAutoKill(false).Pause();
            labelSeq.Insert(0.0f, label.transform.DOLocalMoveY(25f, 0.8f));
            labelSeq.Insert(0.4f, label.DOFade(0f, 0.4f));
        }

        void OnButtonClicked()
        {
            if (isAnimated)
                return;

            if (state == State.Normal)
            {
                SoundManager.Instance.ButtonClick();
                OnPressed(MercenarieType);
            }
            else
            {
                // Any non-Normal state plays the badge animation instead of forwarding the press.
                StartCoroutine(ProcessAnimate());
            }
        }

        IEnumerator ProcessAnimate()
        {
            isAnimated = true;

            SoundManager.Instance.ButtonClick();
            SoundManager.Instance.Upgrade();
            Tweener fadeTweener = shine.DOFade(0, 1f);

            labelSeq.Restart();

            yield return labelSeq.WaitForCompletion();
            // The 0.8s sequence ends first, then this waits out the rest of the 1s shine fade.
            yield return fadeTweener.WaitForCompletion();

            // Full alpha is restored before hiding so that the next badge shine starts visible.
            shine.color = new Color(1f, 1f, 1f, 1f);
            shine.gameObject.SetActive(false);
            label.gameObject.SetActive(false);
            // Kill(false) stops the endless rotation without jumping it to its end.
            if (shineTweener != null)
                shineTweener.Kill(false);

            state = State.Normal;
            isAnimated = false;
        }
    }
}
