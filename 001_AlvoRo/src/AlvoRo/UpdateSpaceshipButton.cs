/*
 * A button without colour transitions that raises OnPressed on pointer down and OnReleased on
 * pointer up. On release it replays a short squash-and-bounce scale sequence, built once in Awake.
 */
using System;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace AlvoRo
{
    public class UpdateSpaceshipButton : Button
    {
        private Sequence feedbackSeq;

        protected override void Awake()
        {
            base.Awake();
            transition = Transition.None;

            // Paused and not auto-killed, so Restart can replay the same 0.9 to 1.05 to 1 bounce,
            // 0.265 s in total, on every release.
            feedbackSeq = DOTween.Sequence().SetAutoKill(false).Pause();
            feedbackSeq.Append(transform.DOScale(0.9f, 0.125f));
            feedbackSeq.Append(transform.DOScale(1.05f, 0.09f));
            feedbackSeq.Append(transform.DOScale(1f, 0.05f));
        }

        /// <summary>
        /// Starts with empty handlers, so Invoke works with no subscribers.
        /// </summary>
        public event Action OnPressed = () => { };
        public event Action OnReleased = () => { };

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            OnPressed.Invoke();
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            feedbackSeq.Restart();
            OnReleased.Invoke();
        }
    }
}
