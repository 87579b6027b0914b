/*
 * Replaces Button's own transition with a squash-and-bounce scale animation and a click sound on
 * pointer down. It fires the stored click event either on pointer click or 0.2 seconds after
 * pointer down, whichever comes first. OnPointerDown starts both the scale sequence and the
 * delayed call with this component as the tween target, so DOTween.Kill(this) in OnPointerClick,
 * OnDisable and OnDestroy cancels them together. waitingPointerUp marks that a press is still owed
 * its click, so a single press invokes the event once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace AlvoRo
{
    public class ButtonFeedback : Button, IPointerClickHandler, IPointerDownHandler
    {
        private Sequence feedbackSeq;
        public Action pointerDownAction;

        public bool useSoundFeedback = true;

        private ButtonClickedEvent backupClickEvent;

        private Vector3 defaultScaling;
        private EventTrigger trigger;

        private bool waitingPointerUp;

        protected override void Awake()
        {
            base.Awake();
            // Turns off Unity's colour or sprite transition so only the scale animation shows.
            transition = Transition.None;

            trigger = GetComponent<EventTrigger>();
            if(trigger == null)
            {
                trigger = gameObject.AddComponent<EventTrigger>();
            }

            // The scale at wake-up is the rest size that each animation step multiplies and that
            // OnPointerClick restores.
            defaultScaling = transform.localScale;
        }

        protected override void Start()
        {
            // backupClickEvent refers to the same ButtonClickedEvent as onClick. The base click
            // handler is never called, so listeners run only through this field.
            backupClickEvent = onClick;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            
            if (useSoundFeedback)
            {
                SoundManager.Instance.ButtonClick();
            }

            // Cancels the previous press's sequence and pending delayed call before starting new
            // ones.
            DOTween.Kill(this);
            feedbackSeq = DOTween.Sequence()
                .SetTarget(this)
                .SetAutoKill()
                .Pause();

            // Scales to 90%, then 105%, then 100% of the rest size, over 0.265 seconds in total.
            feedbackSeq.Append(
                transform.DOScale(0.9f * defaultScaling, 0.125f)
                .SetTarget(this)
            );

            feedbackSeq.Append(
                transform.DOScale(1.05f * defaultScaling, 0.09f)
                .SetTarget(this)
            );

            feedbackSeq.Append(
                transform.DOScale(1f * defaultScaling, 0.05f)
                .SetTarget(this)
            );

            feedbackSeq
                .SetTarget(this)
                .Restart();

            if(pointerDownAction != null)
            {
                pointerDownAction();
            }

            waitingPointerUp = true;
            // If no pointer click arrives within 0.2 seconds, for example while the finger is held
            // down, the click fires anyway. The true argument makes the delay ignore timeScale.
            DOVirtual.DelayedCall(0.2f, () =>
            {
                waitingPointerUp = false;
                if (enabled && interactable)
                {
                    backupClickEvent.Invoke();
                    // After a delayed fire onClick is set back to the stored event, so every
                    // listener stays attached.
                    onClick = backupClickEvent;
                }
            }, true)
            .SetTarget(this);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            // Killing the tweens here also cancels the delayed call, so a quick tap fires its
            // click once from this handler instead.
            DOTween.Kill(this);
            transform.localScale = defaultScaling;

            if(!waitingPointerUp)
            {
                return;
            }

            if (!enabled || !interactable)
            {
                return;
            }

            backupClickEvent.Invoke();

            waitingPointerUp = false;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            DOTween.Kill(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (feedbackSeq != null)
                DOTween.Kill(feedbackSeq);

            DOTween.Kill(this);
        }

    }
}
