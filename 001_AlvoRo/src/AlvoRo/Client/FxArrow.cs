/*
 * Bobs the object down by `moveDistance` and back up forever with a DOTween yoyo loop, which is
 * killed on destroy.
 */
using UnityEngine;
using DG.Tweening;

namespace AlvoRo.Client
{
	public class FxArrow : MonoBehaviour
	{
		private Tweener arrowTweener;

		public float moveDistance = 8f;

		private void Start()
		{
			// The target is fixed from the starting y. For example, y 100 with distance 8 moves
			// between 100 and 92, taking 0.4 s each way.
			arrowTweener = base.transform.DOLocalMoveY(base.transform.localPosition.y - moveDistance, 0.4f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo)
				.OnKill(delegate
				{
					arrowTweener = null;
				});
		}

		private void OnDestroy()
		{
			if (arrowTweener != null)
			{
				arrowTweener.Kill();
			}
		}
	}
}
