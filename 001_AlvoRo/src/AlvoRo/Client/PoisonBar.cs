/*
 * Makes a bar blink by fading its alpha between 0 and 1 every 0.3 s while enabled.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
	public class PoisonBar : MonoBehaviour 
	{
		[SerializeField]
		private Image bar;

		private Tweener blickTweener;

		private void OnEnable()
		{
			// Kills any earlier loop first. OnKill clears the field, so the null checks stay
			// accurate.
			if (blickTweener != null)
			{
				blickTweener.Kill(false);
			}

			bar.color = new Color(1,1,1,0);
			blickTweener = bar.DOColor(new Color(1, 1, 1, 1), 0.3f).SetLoops(-1, LoopType.Yoyo).OnKill(() => blickTweener = null);
		}

		private void OnDisable()
		{
			if (blickTweener != null)
			{
				blickTweener.Kill(false);
			}
		}
	}
}
