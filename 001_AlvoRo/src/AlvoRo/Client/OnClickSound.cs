/*
 * Plays the button click sound each time the assigned button is clicked, for as long as the
 * component exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
	public class OnClickSound : MonoBehaviour 
	{
		[SerializeField]
		private Button cashedButton;
		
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
