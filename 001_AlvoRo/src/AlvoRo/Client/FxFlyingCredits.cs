/*
 * A pooled coin that flies to its destination and, on arrival, adds its money to the `Credits`
 * singleton. It then shrinks from 2.5x scale back to 1x before returning to the pool.
 */
using System.Collections;
using AlvoRo.BusinessLogic;
using UnityEngine;
using DG.Tweening;

namespace AlvoRo.Client
{
	public class FxFlyingCredits : CommonFxFlying
	{
		private int moneyCount;
		public void Init(Vector3 startPosition, int money)
		{
			moneyCount = money;
			Init(startPosition);
			StartCoroutine(ProcessFlying());
		}

		private IEnumerator ProcessFlying()
		{
			// Flight time and step are randomized per coin so that coins spawned together do not
			// move in lockstep.
			yield return StartCoroutine(ProcessFlying(Random.Range(0.08f, 0.12f), Random.Range(0.05f, 0.07f)));
			if (moneyCount > 0)
			{
				Singleton<Credits>.Instance.Value += moneyCount;
			}
			base.transform.localScale = new Vector3(2.5f, 2.5f, 1f);
			base.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).OnComplete(delegate
			{
				// The coin returns to the pool only after the scale tween finishes.
				IsUsing = false;
				gameObject.SetActive(false);
			});
		}
	}
}
