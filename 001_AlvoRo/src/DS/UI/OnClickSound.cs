/*
 * Plays the shared button-click sound whenever the Button on the same GameObject is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DS.UI
{
	// звук клика
	public class OnClickSound : MonoBehaviour 
	{

	    private void Awake()
	    {
	        GetComponent<Button>().onClick.AddListener(OnBtnClicked);
	    }

	    private void OnBtnClicked()
	    {
	        SoundManager.Instance.ButtonClick();
	    }
	}
}
