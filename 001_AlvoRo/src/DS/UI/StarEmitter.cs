/*
 * Plays a looping star twinkle while enabled. The star hides at a random spot in the spawn area
 * for 0.5 to 2.5 s, then shows each sprite in the list for 0.05 s and moves to a new spot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DS.UI
{
	// эмиттер звездочек для главного меню
	public class StarEmitter : MonoBehaviour 
	{
		[SerializeField] private List<Sprite> stars;
		[SerializeField] private Image activeStar;
		[SerializeField] private RectTransform spawnStarArea;


		void OnEnable() 
		{
			StartCoroutine(ProcessAnimateStar());
		}

		// корутина анимации звездочки
		private IEnumerator ProcessAnimateStar ()
		{
			var current = 0;
			ChangeStarPosToRandom();
			activeStar.gameObject.SetActive(false);
			yield return new WaitForSeconds(Random.Range(0.5f, 2.5f));
			activeStar.gameObject.SetActive(true);
			while (true)
			{
				activeStar.sprite = stars[current++];
				if (current == stars.Count)
				{
					ChangeStarPosToRandom();
					current = 0;
					activeStar.gameObject.SetActive(false);
					yield return new WaitForSeconds(Random.Range(0.5f, 2.5f));
					activeStar.gameObject.SetActive(true);
				}
				else
				{
					yield return new WaitForSeconds(0.05f);
				}
			}
		} 

		// изменяет положение звездочки рандомом
		private void ChangeStarPosToRandom ()
		{
			// The -5 and -11 offsets shift the random point within the area size; for example, an
			// area of 100x50 gives x in [-5, 95] and y in [-11, 39].
			activeStar.transform.localPosition = new Vector3(Random.Range(0, spawnStarArea.sizeDelta.x) - 5, Random.Range(0, spawnStarArea.sizeDelta.y) - 11, 0);
		}	
	} 
} 
