/*
 * A horizontal bar whose middle width is set directly, with end caps hidden at zero width. While
 * enabled, it alternates between two sprite sets every 0.1 s to make a shimmer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DS.UI
{
	// полоска, увеличивание в ширину
	public class WhiteBar : MonoBehaviour
	{
		[SerializeField] private Image middle;
		[SerializeField] private Image leftBorder;
		[SerializeField] private Image rightBorder;

		[SerializeField] private Sprite middleSprite1;
		[SerializeField] private Sprite middleSprite2;
		[SerializeField] private Sprite borderSprite1;
		[SerializeField] private Sprite borderSprite2;


		// установка ширины
		public void SetWidth (float width) 
		{
			middle.rectTransform.sizeDelta = new Vector2(width, middle.rectTransform.sizeDelta.y);
			// The borders show only for positive widths; a width of 0 or less hides both caps.
			leftBorder.gameObject.SetActive(width > 0);
			rightBorder.gameObject.SetActive(width > 0);	
		} 
			
		// корутина со змейкой
		private void OnEnable()
		{
			StartCoroutine(ProcessBlick());
		}

		// корутина со змейкой
		private IEnumerator ProcessBlick ()
		{
			// Endless loop; it stops when the GameObject is deactivated, and OnEnable starts a
			// fresh one.
			while (true)
			{
				middle.sprite 		= middleSprite1;
				leftBorder.sprite 	= borderSprite1;
				rightBorder.sprite 	= borderSprite1;
				yield return new WaitForSeconds(0.1f);
				middle.sprite		= middleSprite2;
				leftBorder.sprite 	= borderSprite2;
				rightBorder.sprite 	= borderSprite2;
				yield return new WaitForSeconds(0.1f);
			}
		} 
	} 
} 
