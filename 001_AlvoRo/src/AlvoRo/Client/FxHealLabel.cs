/*
 * A pooled heal indicator. It activates at a given position, flashes its main image in and out,
 * and lifts two groups of crosses over 0.35 s. After that wait it moves the crosses back by the
 * same amounts and deactivates. It then clears `IsRunning` so that `FxLabelManager` can reuse it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace AlvoRo.Client
{
	public class FxHealLabel : MonoBehaviour
	{
		[SerializeField]
		private Image main;
		[SerializeField]
		private Image[] bigCrosses;
		[SerializeField]
		private Image[] smallCrosses;
		[HideInInspector]
		public bool IsRunning;

		public void Show(Vector3 startPosition)
		{
			gameObject.SetActive(true);
			IsRunning = true;
			base.transform.localPosition = startPosition;
			StartCoroutine(ProcessLabel());
		}

		private IEnumerator ProcessLabel()
		{
			// The main image starts fully transparent. The two-loop yoyo fades it in over 0.15 s
			// and back out over another 0.15 s.
			main.color = new Color(1f, 1f, 1f, 0f);
			main.DOColor(new Color(1f, 1f, 1f, 1f), 0.15f).SetLoops(2, LoopType.Yoyo);
			int i = 0;
			while (i < bigCrosses.Length)
			{
				// Big crosses rise 8 units and small crosses 4 units.
				bigCrosses[i].transform.DOLocalMoveY(bigCrosses[i].transform.localPosition.y + 8f, 0.35f);
				i++;
			}
			int j = 0;
			while (j < smallCrosses.Length)
			{
				smallCrosses[j].transform.DOLocalMoveY(smallCrosses[j].transform.localPosition.y + 4f, 0.35f);
				j++;
			}
			yield return new WaitForSeconds(0.35f);
			int k = 0;
			while (k < bigCrosses.Length)
			{
				// The 8-unit rise is undone by subtraction rather than from a saved position, so
				// the next `Show` starts from the original layout.
				bigCrosses[k].transform.localPosition = new Vector3(bigCrosses[k].transform.localPosition.x, bigCrosses[k].transform.localPosition.y - 8f, bigCrosses[k].transform.localPosition.z);
				k++;
			}
			int l = 0;
			while (l < smallCrosses.Length)
			{
				smallCrosses[l].transform.localPosition = new Vector3(smallCrosses[l].transform.localPosition.x, smallCrosses[l].transform.localPosition.y - 4f, smallCrosses[l].transform.localPosition.z);
				l++;
			}
			gameObject.SetActive(false);
			IsRunning = false;
		}
	}
}
