/*
 * Pulses an image's alpha toward fully opaque and back, one second each way, forever. It uses a
 * DOTween yoyo fade that is killed when the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace AlvoRo.Client
{
	public class FxRoomLight : MonoBehaviour
	{
		public Image roomLight;
		private Tweener lightTweener;

		private void Start()
		{
			lightTweener = ShortcutExtensions46.DOFade(roomLight, 1f, 1f).SetLoops(-1, LoopType.Yoyo).OnKill(delegate
			{
				lightTweener = null;
			});
		}

		private void OnDestroy()
		{
			if (lightTweener != null)
			{
				lightTweener.Kill();
			}
		}
	}
}
