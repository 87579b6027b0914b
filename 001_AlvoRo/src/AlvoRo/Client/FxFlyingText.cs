/*
 * A pooled floating damage number. `Init` sets its colour, text and curve points, then calls the
 * base `Init`, which resets the transform. `ProcessFlying` starts the scale and fade tweens and
 * then runs the flight, so the two overlap. The number pops up in size, then shrinks and fades
 * while arcing up and to the right before dropping below its start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace AlvoRo.Client
{
	public class FxFlyingText : CommonFxFlying
	{
		private bool isCritValue;
		private int textValue;
		private Vector3 middle;
		[SerializeField]
		private Text fxText;

		[SerializeField]
		private CanvasGroup canvasGroup;

		public void Init(Vector3 startPosition, int val, bool isCrit, bool isMiss)
		{
			textValue = val;
			isCritValue = isCrit;
			canvasGroup.alpha = 1f;
			// Crit numbers use a reddish colour and normal hits a yellowish one; a miss overrides
			// both with white.
			fxText.color = (isCrit ? new Color(0.8f, 72f / 255f, 58f / 255f) : new Color(0.8627451f, 0.8235294f, 0.33333334f));
			if (isMiss)
			{
				fxText.color = new Color(1f, 1f, 1f, 1f);
			}
			fxText.text = textValue.ToString();
			// The end point is 38 to 48 units right of the start and 12 to 18 units below it.
			destination = new Vector2(Random.Range(startPosition.x + 38f, startPosition.x + 48f), Random.Range(startPosition.y - 12f, startPosition.y - 18f));
			// The control point is 19 to 25 units right and 30 to 38 units up, so the number rises
			// before it falls.
			middle = new Vector3(Random.Range(startPosition.x + 19f, startPosition.x + 25f), Random.Range(startPosition.y + 30f, startPosition.y + 38f), 0f);
			Init(startPosition);
			StartCoroutine(ProcessFlying());
		}

		private IEnumerator ProcessFlying()
		{
			// These tweens run on fixed update. Crits pop to 2.5x and other hits to 1.5x in 0.25
			// s, then shrink to zero and fade out over 0.7 s or 0.5 s respectively.
			base.transform.DOScale(new Vector3(isCritValue ? 2.5f : 1.5f, isCritValue ? 2.5f : 1.5f, 1f), 0.25f).SetUpdate(UpdateType.Fixed).OnComplete(delegate
			{
				base.transform.DOScale(new Vector3(0f, 0f, 1f), isCritValue ? 0.7f : 0.5f).SetUpdate(UpdateType.Fixed).OnComplete(delegate
				{
					// Release back to the pool is tied to the end of the shrink tween, not to the
					// end of the flight.
					IsUsing = false;
					gameObject.SetActive(false);
				});
				canvasGroup.DOFade(0f, isCritValue ? 0.7f : 0.5f).SetUpdate(UpdateType.Fixed);
			});
			yield return StartCoroutine(ProcessFlying(0.05f, middle, 0.03f));
		}
	}
}
