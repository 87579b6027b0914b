/*
 * Plays the sound manager's button-click sound whenever the referenced button is clicked, adding
 * the listener on Awake and removing it on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class OnClickSound : MonoBehaviour
    {
        [SerializeField] private Button cashedButton;

        private void Awake()
        {
            cashedButton.onClick.AddListener(OnBtnClicked);
        }

        private void OnDestroy()
        {
            cashedButton.onClick.RemoveListener(OnBtnClicked);
        }

        private void OnBtnClicked()
        {
            SoundManager.Instance.ButtonClick();
        }
    }
}
