/*
 * A face-down card whose button click plays a sound chosen by rarity, hides the shared money bars
 * and arsenal button, and squashes its scalable part to zero width before deactivating itself and
 * widening the linked Card.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class ReversedCard : MonoBehaviour
    {
        [SerializeField] private GameObject scalablePart;
        [SerializeField] private Button button;

        public Card goToUnscale;
        public Card.Rarity cardRarity;

        public bool nado;

        private void OnEnable()
        {
            // Restores full width on each enable, because a click leaves the scalable part at zero
            // X scale.
            scalablePart.transform.localScale = new Vector3(1, 1, 1);

            button.onClick.AddListener(this.OnButtonClicked);
            button.interactable = true;
        }

        private void OnButtonClicked()
        {
            // Removing the listener and disabling the button blocks repeat clicks while the flip
            // animation runs.
            button.onClick.RemoveListener(this.OnButtonClicked);
            button.interactable = false;

            if(cardRarity == Card.Rarity.GOLD)
            {
                SoundManager.Instance.GoldcardTouched();
            }
            else
            {
                SoundManager.Instance.CardTouched();
            }
            

            SharedPanel.Instance.setVisibleForMoneyBars(false, false, 0f, false);
            SharedPanel.Instance.setVisibleForArsenalButton(false, false, 0f, 0.05f, true);

            scalablePart.transform.DOScaleX(0, 0.15f).SetTarget(this.gameObject).OnComplete(() =>
            {
                goToUnscale.transform.DOScaleX(1, 0.2f);
                gameObject.SetActive(false);
                goToUnscale.refreshArsenalButton();
            });
        }

        private void OnDisable()
        {
            // Kills the flip tween tagged with this object, so its completion callback does not
            // run after disabling.
            DOTween.Kill(this.gameObject);
            button.onClick.RemoveListener(this.OnButtonClicked);
        }

        private void OnDestroy()
        {
            DOTween.Kill(this.gameObject);
        }
    }
}
