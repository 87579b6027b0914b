/*
 * Loops two DOTween animations on an item display: a shine image rotating continuously, and the
 * icon bobbing up and down.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace AlvoRo.Client
{
	public class FxAnimatedItem : MonoBehaviour
	{
		public Image parentEmptyImage;

		public Image itemIcon;

		public Image shine;

		private Tweener shineTweener;

		private Tweener itemTweener;

		public void Animate()
		{
			// The shine rotates to 180 degrees over 3.8 s and restarts each loop. `OnKill` nulls
			// the field so that `OnDestroy` does not kill a dead tween.
			shineTweener = shine.transform.DOLocalRotate(new Vector3(0f, 0f, 180f), 3.8f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart)
				.OnKill(delegate
				{
					shineTweener = null;
				});
			// The icon is raised 3 units and then yoyos to 6 below that, so it bobs 3 units either
			// side of where it started.
			itemIcon.transform.localPosition = new Vector3(itemIcon.transform.localPosition.x, itemIcon.transform.localPosition.y + 3f, itemIcon.transform.localPosition.z);
			Vector3 endValue = new Vector3(itemIcon.transform.localPosition.x, itemIcon.transform.localPosition.y - 6f, itemIcon.transform.localPosition.z);
			itemTweener = itemIcon.transform.DOLocalMove(endValue, 0.7f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo)
				.OnKill(delegate
				{
					itemTweener = null;
				});
		}

		/// <summary>
		/// The loops are infinite, so they must be killed here or they keep running after the
		/// object is destroyed.
		/// </summary>
		private void OnDestroy()
		{
			if (shineTweener != null)
			{
				shineTweener.Kill();
			}
			if (itemTweener != null)
			{
				itemTweener.Kill();
			}
		}
	}
}
