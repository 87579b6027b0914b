/*
 * Shows the localized string for a key in a UI Text and refreshes it whenever LocalizationManager
 * raises OnLangChanged. Start picks the key, applies it once, then subscribes, and OnDestroy
 * unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class AutoTranslate : MonoBehaviour
    {
        [SerializeField] private Text cashedText;
        [SerializeField] private string textKey;
        public bool checkLineBreaks;

        public AutoTranslate()
        {
        }

        private void Start()
        {
            var text = cashedText != null ? cashedText : GetComponent<Text>();
            // With no key set, the Text's own starting content is used as the key.
            if (textKey.Equals(string.Empty))
            {
                textKey = text.text;
            }

            OnLangChanged();
            Singleton<LocalizationManager>.Instance.OnLangChanged += OnLangChanged;
        }

        private void OnDestroy()
        {
            // Removes the handler so the manager stops calling into this destroyed component.
            Singleton<LocalizationManager>.Instance.OnLangChanged -= OnLangChanged;
        }

        private void OnLangChanged()
        {
            var text = cashedText != null ? cashedText : GetComponent<Text>();
            var str = Singleton<LocalizationManager>.Instance.Get(textKey);
            // Turns '#' into line breaks, so "A#B" shows on two lines.
            if (checkLineBreaks) str = str.Replace("#", "\n");
            text.text = str;
        }
    }
}
