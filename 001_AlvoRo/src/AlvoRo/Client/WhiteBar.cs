/*
 * A bar of adjustable width whose middle and two border images switch between two sprite sets
 * every 0.1 s while enabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
	public class WhiteBar : MonoBehaviour 
	{
		[SerializeField]
		private Image middle;

		[SerializeField]
		private Image leftBorder;

		[SerializeField]
		private Image rightBorder;

		[SerializeField]
		private Sprite middleSprite1;

		[SerializeField]
		private Sprite middleSprite2;

		[SerializeField]
		private Sprite borderSprite1;

		[SerializeField]
		private Sprite borderSprite2;

		public void SetWidth(float width)
		{
			middle.rectTransform.sizeDelta = new Vector2(width, middle.rectTransform.sizeDelta.y);
			// Widths of zero or less hide both borders.
			leftBorder.gameObject.SetActive(width > 0f);
			rightBorder.gameObject.SetActive(width > 0f);
		}

		private void OnEnable()
		{
			// Unity stops coroutines when the object is disabled, so each enable starts the loop
			// again.
			StartCoroutine(ProcessBlick());
		}

		private IEnumerator ProcessBlick()
		{
			// Endless loop that ends only when the coroutine is stopped or the object is disabled.
			while (true)
            {
				middle.sprite = middleSprite1;
				leftBorder.sprite = borderSprite1;
				rightBorder.sprite = borderSprite1;

				yield return new WaitForSeconds(0.1f);

				middle.sprite = middleSprite2;
				leftBorder.sprite = borderSprite2;
				rightBorder.sprite = borderSprite2;

				yield return new WaitForSeconds(0.1f);
            }
		}
	}
}
