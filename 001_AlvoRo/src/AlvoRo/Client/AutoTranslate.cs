/*
 * Swaps a Text component's authored text for its localized string on Start, using the authored
 * text as the lookup key, and re-translates it on each language change the localization manager
 * raises.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
public class AutoTranslate : MonoBehaviour
{
	[SerializeField]
	private Text cashedText;
	
	private string textKey;

	private void Start ()
	{
		Text txt = cashedText != null ? cashedText : GetComponent<Text>();
		// The key is captured once, so later writes of translated text never change it.
		textKey = txt.text;
		txt.text = Singleton<LocalizationManager>.Instance.Get(textKey);
		var instance = Singleton<LocalizationManager>.Instance;
		instance.OnLangChanged += OnLangChanged;
	}

		private void OnDestroy ()
		{
			var instance = Singleton<LocalizationManager>.Instance;
			instance.OnLangChanged -= OnLangChanged;
		}

	void OnLangChanged()
	{
			Text txt = cashedText != null ? cashedText : GetComponent<Text>();
			txt.text = Singleton<LocalizationManager>.Instance.Get(textKey);
	}
}
}
