/*
 * A pooled Crit or Miss banner. `ShowLabel` picks the sprite and flashes a white overlay; when the
 * fade-in completes, it reveals the banner and fades the overlay out. At the same time the object
 * moves up 14 units, then down 7. Separately, `OnEnable` starts a timer that hides the banner and
 * deactivates the object, clearing `IsRunning`. The object must therefore be activated just before
 * `ShowLabel`, as `FxLabelManager` does.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

namespace AlvoRo.Client
{
	public class FxLabel : MonoBehaviour
	{
		public enum LabelType
		{
			Miss,
			Crit
		}

		private const float fadeShowTime = 0.1f;

		private const float moveUpTime = 0.15f;

		[SerializeField]
		private Image labelBg;
		[SerializeField]
		private Image whiteFade;
		[SerializeField]
		private Sprite labelCritSprite;
		[SerializeField]
		private Sprite labelMissSprite;
		[HideInInspector]
		public bool IsRunning;

		public void ShowLabel(LabelType type, Vector3 startPosition)
		{
			IsRunning = true;
			if (type == LabelType.Crit)
			{
				labelBg.sprite = labelCritSprite;
			}
			if (type == LabelType.Miss)
			{
				labelBg.sprite = labelMissSprite;
			}
			base.transform.localPosition = startPosition;
			labelBg.color = new Color(1f, 1f, 1f, 0f);
			whiteFade.color = new Color(1f, 1f, 1f, 0f);
			// The overlay fades in over 0.1 s, then `ShowFadeCompleted` swaps to the visible
			// banner.
			whiteFade.DOColor(new Color(1f, 1f, 1f, 1f), fadeShowTime).OnComplete(ShowFadeCompleted);
			// The banner rises 14 units in 0.15 s, then `MoveUpCompleted` lowers it 7, so it
			// settles 7 units above its start.
			base.transform.DOLocalMoveY(base.transform.localPosition.y + 14f, moveUpTime).OnComplete(MoveUpCompleted);
		}

		private void OnEnable()
		{
			// The lifetime is counted from activation, not from `ShowLabel`: a 0.5 s wait, a 0.1 s
			// flash in and a 0.1 s flash out, about 0.7 s in total.
			StartCoroutine(ProcessLabel());
		}

		private IEnumerator ProcessLabel()
		{
			yield return new WaitForSeconds(0.5f);
			ShortcutExtensions46.DOColor(whiteFade, new Color(1f, 1f, 1f, 1f), fadeShowTime);
			yield return new WaitForSeconds(fadeShowTime);
			// The banner is hidden while the overlay is opaque, so the flash covers the switch.
			labelBg.color = new Color(1f, 1f, 1f, 0f);
			ShortcutExtensions46.DOColor(whiteFade, new Color(1f, 1f, 1f, 0f), fadeShowTime);
			yield return new WaitForSeconds(fadeShowTime);
			gameObject.SetActive(false);
			IsRunning = false;
		}

		private void ShowFadeCompleted()
		{
			whiteFade.DOColor(new Color(1f, 1f, 1f, 0f), fadeShowTime);
			labelBg.color = new Color(1f, 1f, 1f, 1f);
		}

		private void MoveUpCompleted()
		{
			base.transform.DOLocalMoveY(base.transform.localPosition.y - 7f, moveUpTime);
		}
	}
}
