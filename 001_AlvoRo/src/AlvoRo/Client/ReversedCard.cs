/*
 * A face-down card that flips when clicked. It squashes its own scalable part to zero width, then
 * grows goToUnscale back to full width and hides itself.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace AlvoRo.Client
{
	public class ReversedCard : MonoBehaviour {

        [SerializeField]
		private GameObject scalablePart;
		[SerializeField]
		private Button button;

		public GameObject goToUnscale;
		public Card.Rarity cardRarity;

		private void OnEnable()
		{
			scalablePart.transform.localScale = new Vector3(1, 1, 1);
			// The listener is removed on the first click, so each enable allows one flip.
			button.onClick.AddListener(OnButtonClicked);
		}

		private void OnButtonClicked()
		{
			button.onClick.RemoveListener(OnButtonClicked);

			// Rare cards play the gold-card sound.
			if(cardRarity == Card.Rarity.Rare)
			{
				SoundManager.Instance.GoldcardTouched();
			}
			else
			{
				SoundManager.Instance.CardTouched();
			}

			scalablePart.transform.DOScaleX(0, 0.15f).OnComplete(() => { 
				goToUnscale.transform.DOScaleX(1, 0.2f);
                gameObject.SetActive(false); 
            });
		}
	}
}
