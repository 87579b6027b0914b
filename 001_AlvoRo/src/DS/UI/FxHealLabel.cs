/*
 * Plays a short plus-sign effect. Show activates the object at a local position and runs a
 * coroutine that fades the main image in and back out while the crosses rise. The coroutine then
 * resets the crosses and deactivates the object. IsRunning marks the instance as busy so that a
 * pool can skip it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DS.UI
{
	// фх плюсика
	public class FxHealLabel : MonoBehaviour 
	{
		[SerializeField] private Image 	main;
		[SerializeField] private Image[]bigCrosses;
		[SerializeField] private Image[]smallCrosses;    

		[HideInInspector]
		public bool IsRunning;

		// отображает плюсик в позиции startPosition
		public void Show (Vector3 startPosition)
		{
			gameObject.SetActive(true);
			IsRunning = true;
			transform.localPosition = startPosition;
			StartCoroutine(ProcessLabel());
		}

		// корутина анимации плюсика
		private IEnumerator ProcessLabel ()
		{
			main.color = new Color(1f, 1f, 1f, 0f);
			// Two Yoyo loops of 0.15 s fade in and then out, which ends at 0.3 s, before the 0.35
			// s wait is over.
			main.DOColor(new Color(1f, 1f, 1f, 1f), 0.15f).SetLoops(2, LoopType.Yoyo);
			for (int i = 0; i < bigCrosses.Length; i++)
			{
				bigCrosses[i].transform.DOLocalMoveY(bigCrosses[i].transform.localPosition.y + 8, 0.35f);
			}
			for (int i = 0; i < smallCrosses.Length; i++)
			{
				smallCrosses[i].transform.DOLocalMoveY(smallCrosses[i].transform.localPosition.y + 4, 0.35f);
			}

			yield return new WaitForSeconds(0.35f);

			// Moves the crosses back down by the same 8 and 4 units, so the next Show starts from
			// the original layout.
			for (int i = 0; i < bigCrosses.Length; i++)
			{
				bigCrosses[i].transform.localPosition = new Vector3(bigCrosses[i].transform.localPosition.x, bigCrosses[i].transform.localPosition.y - 8, bigCrosses[i].transform.localPosition.z);
			}
			for (int i = 0; i < smallCrosses.Length; i++)
			{
				smallCrosses[i].transform.localPosition = new Vector3(smallCrosses[i].transform.localPosition.x, smallCrosses[i].transform.localPosition.y - 4, smallCrosses[i].transform.localPosition.z);
			}	
			gameObject.SetActive(false);
			IsRunning = false;
		} 
	} 
} 
