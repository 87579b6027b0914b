/*
 * A Button that plays a click sound and a short squash-and-bounce scale animation on press.
 */
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace AlvoRo.Client
{
	public class ButtonFeedback : Button
	{
		private Sequence feedbackSeq;
		
		public bool useSoundFeedback = true;

		protected override void Awake()
		{
			base.Awake();

			// Turns off Unity's built-in transition, so the scale tween is the only visual
			// response to a press.
			transition = Transition.None;

			// Built once with auto-kill off so each press can Restart it. It scales to 0.9, then
			// 1.05, then 1.0 over 0.265 s in total.
			feedbackSeq = DOTween.Sequence().SetAutoKill(false).Pause();
			feedbackSeq.Append(transform.DOScale(0.9f, 0.125f));
			feedbackSeq.Append(transform.DOScale(1.05f, 0.09f));
			feedbackSeq.Append(transform.DOScale(1.0f, 0.05f));
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);
			
			if(useSoundFeedback)
			{
				SoundManager.Instance.ButtonClick();
			}
			
			feedbackSeq.Restart(true);
		}
	}
}
