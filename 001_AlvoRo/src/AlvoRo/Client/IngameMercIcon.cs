/*
 * Sets a merc portrait's sprite from a sprite holder and shows an exoskeleton overlay when the
 * merc is armoured. On death, it swaps to a random corpse sprite and hides the overlay.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
	public class IngameMercIcon : MonoBehaviour
	{
		[SerializeField]
		private Image mercIcon;

		[SerializeField]
		private Image exoskeletonIcon;

		[SerializeField]
		private SpriteHolder mercSpHolder;

		[SerializeField]
		private SpriteHolder corpseSpriteHolder;

		public void Init(string mercIconName, bool useArmor)
		{
			mercIcon.sprite = mercSpHolder.GetSprite(mercIconName);
			mercIcon.SetNativeSize();
			exoskeletonIcon.gameObject.SetActive(useArmor);
			// An armoured icon is raised 4.5 units and an unarmoured one is centred; `MakeCorpse`
			// resets this to centred.
			mercIcon.transform.localPosition = (useArmor ? new Vector3(0f, 4.5f, 0f) : new Vector3(0f, 0f, 0f));
		}

		public void MakeCorpse()
		{
			mercIcon.sprite = corpseSpriteHolder.GetRandomSprite();
			mercIcon.SetNativeSize();
			mercIcon.transform.localPosition = new Vector3(0f, 0f, 0f);
			exoskeletonIcon.gameObject.SetActive(false);
		}
	}
}
