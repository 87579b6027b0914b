/*
 * Flips a face-down card when tapped. The tap plays a rarity-specific sound and squashes the card
 * to zero width. It then widens the linked object and hides the card.
 */
using DG.Tweening;
using DS.Model;
using DS.UI;
using UnityEngine;
using UnityEngine.UI;

namespace DS.Viewer {
  public class ReversedCard : MonoBehaviour {
    [SerializeField]
    private GameObject scalablePart;

    [SerializeField]
    private Button button;

    public GameObject goToUnscale;
    public Droppable.Rarity cardRarity;

    private void OnEnable () {
      // Restores the width that the flip collapsed, so a re-enabled card can flip again.
      scalablePart.transform.localScale = new Vector3 (1, 1, 1);
      button.onClick.AddListener (OnButtonClicked);
    }

    private void OnButtonClicked () {
      // Removing the listener first makes the flip run once per enable, and OnEnable adds it back.
      button.onClick.RemoveListener (OnButtonClicked);
      if (cardRarity == Droppable.Rarity.Rare) {
        SoundManager.Instance.GoldcardTouched ();
      } else {
        SoundManager.Instance.CardTouched ();
      }
      scalablePart.transform.DOScaleX (0, 0.15f).OnComplete (() => {
        goToUnscale.transform.DOScaleX (1, 0.2f);
        gameObject.SetActive (false);
      });
    }
  }
}
