/*
 * While enabled, pulses the bar image's alpha between 0 and 1 every 0.3 s in an endless Yoyo loop,
 * and kills the tween on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DS.UI
{
	// полоска здоровья со змейкой
	public class PoisonBar : MonoBehaviour 
	{
		[SerializeField] private Image bar;
		private Tweener blickTweener;

        private void OnEnable()
        {
            if (blickTweener != null)
            {
                blickTweener.Kill(false);
            }
            bar.color = new Color(1f, 1f, 1f, 0f);
            // The OnKill handler clears the field, so the null check above sees only a live tween.
            blickTweener = bar.DOColor(new Color(1f, 1f, 1f, 1f), 0.3f).SetLoops(-1, LoopType.Yoyo).OnKill(() => blickTweener = null);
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
