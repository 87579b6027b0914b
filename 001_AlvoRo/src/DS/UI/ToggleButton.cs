/*
 * A two-state button: each click flips IsToggled and raises OnToggled, and every state change
 * redraws the background sprite, the localized on/off caption and the caption colour.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DS.Viewer;

namespace DS.UI
{
    // кнопка с переключателем
    public class ToggleButton : MonoBehaviour 
	{
		[SerializeField] private Image background;
		[SerializeField] private Button button;
		[SerializeField] private TextV2 caption;
		[SerializeField] private Sprite spriteOff;
		[SerializeField] private Sprite spriteOn;

        public event Action OnToggled = () => { };
		private bool isToggled;
        public bool IsToggled
        {
            set
            {
                // Setting the value from code also redraws the button but does not raise
                // OnToggled.
                isToggled = value;
                Refresh();
            }

            get { return isToggled; }
        }

        void Start () 
		{
			button.onClick.AddListener(OnButtonClicked);
            
            // Draws the initial state, since a default false value was never drawn by the setter.
            Refresh();
        }

		// обработка нажатия на кнопку
		private void OnButtonClicked () 
		{
            IsToggled = !IsToggled;
            OnToggled();
        }
        
		// обновление состояния кнопки
		private void Refresh ()
		{
			background.sprite = IsToggled ? spriteOn : spriteOff;
			// The key is ui.settings.on or ui.settings.off.
			caption.text = LocalizationManager.Instance.Get("ui.settings" + (IsToggled ? ".on" : ".off"));
			caption.color = IsToggled ? new Color(0f, 0f, 0f, 1f) : new Color(1f, 1f, 1f, 1f);
		}
	}
}
