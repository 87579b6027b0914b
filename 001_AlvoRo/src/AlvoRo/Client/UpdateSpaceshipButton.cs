/*
 * A Button that raises OnPressed on pointer down and OnReleased on pointer up, and plays a
 * squash-and-bounce scale on release.
 */
using System;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace AlvoRo.Client
{
	public class UpdateSpaceshipButton : Button
	{
		private Sequence feedbackSeq;

		public event Action OnPressed = delegate { };

		public event Action OnReleased = delegate { };
		
		protected override void Awake()
		{
			base.Awake();

			// With no built-in transition, the scale sequence is the only visual response. No
			// click sound is played here.
			transition = Transition.None;

			feedbackSeq = DOTween.Sequence().SetAutoKill(false).Pause();
			feedbackSeq.Append(transform.DOScale(0.9f, 0.125f));
			feedbackSeq.Append(transform.DOScale(1.05f, 0.09f));
			feedbackSeq.Append(transform.DOScale(1.0f, 0.05f));
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);
			OnPressed.Invoke();
		}

		public override void OnPointerUp(PointerEventData eventData)
		{
			base.OnPointerUp(eventData);
			// Replays the reusable sequence from the start.
			feedbackSeq.Restart(true);
			OnReleased.Invoke();
		}
	}
}
