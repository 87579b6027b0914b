/*
 * Settings popup that copies the sound manager's music and sound flags into two toggle buttons and
 * writes each toggle change back. The back button or Escape hides it.
 */
using DS.UI;
using UnityEngine;
using UnityEngine.UI;

namespace DS.Viewer
{
    public class SettingsMenu : CommonMenu
    {
        [SerializeField]
        private Button buttonBack;
        [SerializeField]
        private ToggleButton musicToggle;
        [SerializeField]
        private ToggleButton soundsToggle;
        [SerializeField]
        private ToggleButton notificationsToggle;

        void Start()
        {
            // Toggle states are loaded from the sound manager before the change handlers are
            // attached below.
            musicToggle.IsToggled = SoundManager.Instance.IsMusicOn;
            soundsToggle.IsToggled = SoundManager.Instance.IsSoundOn;
			
            buttonBack.onClick.AddListener(OnBackButtonClicked);
            musicToggle.OnToggled += OnMusicToggled;
            soundsToggle.OnToggled += OnSoundsToggled;
        }

        void Update()
        {
            // Escape, which Unity also reports for the Android back key, closes the menu the same
            // way the back button does.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBackButtonClicked();
            }
        }

        void OnBackButtonClicked()
        {
            gameObject.SetActive(false);
        }

        void OnMusicToggled()
        {
            SoundManager.Instance.IsMusicOn = musicToggle.IsToggled;
        }

        void OnSoundsToggled()
        {
            SoundManager.Instance.IsSoundOn = soundsToggle.IsToggled;
        }
   }
}
