/*
 * Animates a twinkling star. It cycles through the star sprite frames at one every 0.05 s. It then
 * hides, jumps to a random spot within the spawn area, and waits 0.5 to 2 s before playing again.
 * The coroutine restarts each time the object is enabled, beginning with a random pause while
 * hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
	public class StarEmitter : MonoBehaviour
	{
		[SerializeField]
		private List<Sprite> stars;

		[SerializeField]
		private Image activeStar;

		[SerializeField]
		private RectTransform spawnStarArea;

		private void OnEnable()
		{
			StartCoroutine(ProcessAnimateStar());
		}

		private IEnumerator ProcessAnimateStar()
		{
			int current = 0;
			ChangeStarPosToRandom();
			activeStar.gameObject.SetActive(false);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2f));
			activeStar.gameObject.SetActive(true);
			while (true)
			{
				activeStar.sprite = stars[current];
				current++;
				// When the index reaches the sprite count, it wraps to 0 and the star hides. The
				// pause is measured in wall-clock time, polled each fixed update.
				if (current == stars.Count)
				{
					ChangeStarPosToRandom();
					current = 0;
					activeStar.gameObject.SetActive(false);
					float waitTime = UnityEngine.Random.Range(0.5f, 2f);
					DateTime startTime = DateTime.Now;
					while ((DateTime.Now - startTime).TotalSeconds <= (double)waitTime)
					{
						yield return new WaitForFixedUpdate();
					}
					activeStar.gameObject.SetActive(true);
					continue;
				}
				yield return new WaitForSeconds(0.05f);
			}
		}

		private void ChangeStarPosToRandom()
		{
			// The new position is a random point within the spawn area's `sizeDelta`, shifted by
			// -5 in x and -11 in y.
			activeStar.transform.localPosition = new Vector3(UnityEngine.Random.Range(0f, spawnStarArea.sizeDelta.x) - 5f, UnityEngine.Random.Range(0f, spawnStarArea.sizeDelta.y) - 11f, 0f);
		}
	}
}
