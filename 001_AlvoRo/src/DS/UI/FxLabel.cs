/*
 * Shows a MISS or CRIT label that flashes through a white fade, jumps up, settles, and then hides
 * itself. ShowLabel sets the sprite, text colour and position, then starts two tweens whose
 * completion callbacks reveal the label and move it back down. Deactivation happens only in the
 * coroutine started by OnEnable, so the object is activated before ShowLabel is called, as the
 * manager does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DS.Utils;
using DG.Tweening;

namespace DS.UI
{
	// лэйблик МИСС или КРИТ
	public class FxLabel : MonoBehaviour 
	{
		public enum LabelType {Miss, Crit};

		private const string labelCritBg = "label_crit";
		private const string labelMissBg = "label_miss";
		private const float fadeShowTime = 0.1f;
		private const float moveUpTime = 0.15f;


		[SerializeField] private Image 		labelBg;
		[SerializeField] private TextV2 		labelText;
		[SerializeField] private Image 		whiteFade;
		[SerializeField] private Sprite 	labelCritSprite;
		[SerializeField] private Sprite 	labelMissSprite;

		[HideInInspector]
		public bool IsRunning;

		// показывает месседж с типом type и текстом text в позиции startPosition
		public void ShowLabel(LabelType type, string text, Vector3 startPosition)
		{
			IsRunning = true;
			if (type == LabelType.Crit)
			{
				labelText.color = new Color(1f, 1f, 1f, 1f);
				labelBg.sprite = labelCritSprite;
			}
			if (type == LabelType.Miss)
			{
				labelText.color = new Color(0f, 0f, 0f, 1f);
				labelBg.sprite = labelMissSprite;
			}
			transform.localPosition = startPosition;
			labelText.text = text;
			labelText.gameObject.SetActive(false);
			labelBg.color = new Color(1f, 1f, 1f, 0f);
			whiteFade.color = new Color(1f, 1f, 1f, 0f);
			whiteFade.DOColor(new Color(1f, 1f, 1f, 1f), fadeShowTime).OnComplete(ShowFadeCompleted);
			// Rises 14 units in 0.15 s, then MoveUpCompleted drops it by 7, so it comes to rest 7
			// units above startPosition.
			transform.DOLocalMoveY(transform.localPosition.y + 14, moveUpTime).OnComplete(MoveUpCompleted);
		}

		void OnEnable() 
		{
			StartCoroutine(ProcessLabel());		
		}

		// основная корутина анимации лэйбла
		private IEnumerator ProcessLabel ()
		{
			// Timeline from enable: shown for 0.5 s, white fades in over 0.1 s, the label is
			// hidden, white fades out over 0.1 s, then the object is deactivated, about 0.7 s in
			// all.
			yield return new WaitForSeconds(0.5f);
			whiteFade.DOColor(new Color(1f, 1f, 1f, 1f), fadeShowTime);
			yield return new WaitForSeconds(fadeShowTime);
			labelText.gameObject.SetActive(false);
			labelBg.color = new Color(1f, 1f, 1f, 0f);
			whiteFade.DOColor(new Color(1f, 1f, 1f, 0f), fadeShowTime);
			yield return new WaitForSeconds(fadeShowTime);
			gameObject.SetActive(false);
			IsRunning = false;
		} 

		private void ShowFadeCompleted ()
		{
			whiteFade.DOColor(new Color(1f, 1f, 1f, 0f), fadeShowTime);
			labelText.gameObject.SetActive(true);
			labelBg.color = new Color(1f, 1f, 1f, 1f);
		}

		private void MoveUpCompleted ()
		{
			transform.DOLocalMoveY(transform.localPosition.y - 7, moveUpTime);
		} 
	} 
} 
