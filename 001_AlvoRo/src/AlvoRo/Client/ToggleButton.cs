/*
 * An on/off settings button. Clicking flips IsToggled, which swaps the background sprite and the
 * localized caption, then raises OnToggled. The caption is also re-read when the language changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class ToggleButton : MonoBehaviour
    {
        /// <summary>
        /// Starts with an empty delegate, so OnToggled can be invoked when nothing has subscribed.
        /// </summary>
        public event Action OnToggled = delegate { };

        [SerializeField]
        private Image background;
        [SerializeField]
        private Button button;
        [SerializeField]
        private Text caption;
        [SerializeField]
        private Sprite spriteOff;
        [SerializeField]
        private Sprite spriteOn;

        private bool isToggled;

        public bool IsToggled
        {
            get
            {
                return isToggled;
            }
            // Setting the property from code also redraws the button but does not raise OnToggled;
            // only a click does.
            set
            {
                isToggled = value;

                Refresh();
            }
        }
        
        private void Start()
        {
            button.onClick.AddListener(OnButtonClicked);

            Refresh();

            LocalizationManager.Instance.OnLangChanged += OnLangChanged;
        }

        private void OnDestroy()
        {
            LocalizationManager.Instance.OnLangChanged -= OnLangChanged;
        }

        private void OnButtonClicked()
        {
            IsToggled = !IsToggled;

            OnToggled();
        }

        /// <summary>
        /// Only the caption depends on the language, so the sprite is left unchanged.
        /// </summary>
        private void OnLangChanged()
        {
            caption.text = LocalizationManager.Instance.Get("ui.settings" + (IsToggled ? ".on" : ".off"));
        }

        private void Refresh()
        {
            background.sprite = IsToggled ? spriteOn : spriteOff;
            caption.text = LocalizationManager.Instance.Get("ui.settings" + (IsToggled ? ".on" : ".off"));
        }
    }
}
