/*
 * Binds the music and sound sliders to SoundManager volumes, toggles notifications and a full or
 * half resolution mode, cycles the UI language, and opens the credits or stats menus. Volume is
 * stored from 0 to 1, shown on a slider scaled by ten, and labelled as a percentage. Switching
 * resolution hides the money bars and covers the screen with a short fade while
 * Screen.SetResolution runs, and saves the choice to PlayerPrefs.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class SettingsMenu : CommonMenu
    {
        //========================================
        //  Constants
        //========================================
        private const float MaxVolumeSliderValue = 10;
        private const float StepVolumeSliderValue = 10;

        //========================================
        //  Inspector
        //========================================
        [SerializeField]
        private GameObject notifications;

        [SerializeField]
        private Button buttonBack;
        
        [SerializeField]
        private Button altBackButton;
        
        [SerializeField]
        private Button buttonLang;
        
        [SerializeField]
        private Button buttonCredits;
        
        [SerializeField]
        private Button buttonStats;

        [SerializeField]
        private Image langIcon;

        [SerializeField]
        private SpriteHolder langIconSpHolder;
         
        [SerializeField]
        private ToggleButton notificationsToggle;

        [SerializeField]
        private ToggleButton resolutionsToggle;

        [SerializeField]
        private Slider musicVolumeSlider;

        [SerializeField]
        private Text musicVolumePercentText;

        [SerializeField]
        private Slider soundVolumeSlider;

        [SerializeField]
        private Text soundVolumePercentText;

        [SerializeField]
        private Image topFade;


        private Vector2 targetResolution;



        //========================================
        //  UIView
        //========================================
        void Start()
        {
            // The listener is attached before the value is set, so if the assignment changes the
            // slider, the handler fills the percent text and writes the volume back rounded to a
            // tenth.
            musicVolumeSlider.onValueChanged.AddListener(OnMusicVolumeChanged);
            musicVolumeSlider.value = Mathf.RoundToInt(SoundManager.Instance.MusicVolume * MaxVolumeSliderValue);

            soundVolumeSlider.onValueChanged.AddListener(OnSoundVolumeChanged);
            soundVolumeSlider.value = Mathf.RoundToInt(SoundManager.Instance.SoundVolume * MaxVolumeSliderValue);

            buttonBack.onClick.AddListener(OnBackButtonClicked);
            altBackButton.onClick.AddListener(OnBackButtonClicked);
            buttonLang.onClick.AddListener(OnLangButtonClicked);
            buttonCredits.onClick.AddListener(OnCreditsButtonClicked);
            buttonStats.onClick.AddListener(OnStatsButtonClicked);

            notificationsToggle.IsToggled = NotificationManager.IsEnabled;

            Debug.Log("Loader.defaultResolution " + Loader.defaultResolution);
            Debug.Log("Screen.currentResolution " + Screen.currentResolution);

            // Counts as full resolution when the default width fits within the current screen
            // width.
            resolutionsToggle.IsToggled = Loader.defaultResolution.x <= Screen.currentResolution.width;
            
            // Handlers are attached after both initial states are set, so any events from those
            // assignments reach no handler.
            notificationsToggle.OnToggled += OnNotificationsToggled;
            resolutionsToggle.OnToggled += OnResolutionsToggled;

            langIcon.sprite = langIconSpHolder.GetSprite("lang_" + LocalizationManager.Instance.CurrentLang.ToString().ToLower() + "_icon");
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            AndroidInputManager.addEvent(OnBackButtonClicked);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            AndroidInputManager.removeEvent(OnBackButtonClicked);
        }

        private void OnBackButtonClicked()
        {
            menuManager.CloseMenu<SettingsMenu>();
        }

        private void OnLangButtonClicked()
        {
            var curLang = LocalizationManager.Instance.CurrentLang;

            // Portuguese is treated as the last language and wraps to English; every other
            // language steps to the next enum member.
            if (curLang == LocalizationManager.Lang.Portuguese)
                curLang = LocalizationManager.Lang.English;
            else
                ++curLang;

            LocalizationManager.Instance.ChangeLang(curLang);
            // The icon is rebuilt from CurrentLang after the change.
            langIcon.sprite = langIconSpHolder.GetSprite("lang_" + LocalizationManager.Instance.CurrentLang.ToString().ToLower() + "_icon");
        }

        private void OnNotificationsToggled()
        {
            NotificationManager.IsEnabled = notificationsToggle.IsToggled;
        }

        private void OnResolutionsToggled()
        {
            var isFullResolution = resolutionsToggle.IsToggled;
            
            // Half mode halves both axes: a default of 1920x1080 gives 960x540.
            targetResolution = isFullResolution ? Loader.defaultResolution : Loader.defaultResolution / 2f;
            // Saved as 1 or 0 under "Settings.FullResolution".
            PlayerPrefs.SetInt("Settings.FullResolution", isFullResolution ? 1 : 0);

            StartCoroutine(changeResolutionRoutine());
        }

        private IEnumerator changeResolutionRoutine()
        {
            SharedPanel.Instance.setVisibleForMoneyBars(
                            hide: false,
                            syncHide: true);

            topFade.gameObject.SetActive(true);
            float time = 0.1f;

            // Waits one frame after turning on topFade before fading it in.
            yield return new WaitForEndOfFrame();

            topFade.DOFade(1.0f, time);

            yield return new WaitForSeconds(time);

            // Applied only after the 0.1 s fade to full opacity, so the switch happens under the
            // cover; fullscreen at 60 Hz.
            Screen.SetResolution((int)targetResolution.x, (int)targetResolution.y, true, 60);

            Debug.Log("<color=white>Set new resolution </color>" + (targetResolution));

            // Holds the cover for 0.2 s and then fades it out over 0.1 s, about 0.4 s in all plus
            // a frame.
            yield return new WaitForSeconds(time * 2);

            topFade.DOFade(0, time);

            yield return new WaitForSeconds(time);

            topFade.gameObject.SetActive(false);

            SharedPanel.Instance.setVisibleForMoneyBars(
                            hide: true,
                            syncHide: true);
        }

        private void OnCreditsButtonClicked()
        {
            menuManager.OpenMenu<CreditsMenu>();
        }

        private void OnStatsButtonClicked()
        {
            menuManager.OpenMenu<TotalProgressMenu>();

        }

        private void OnMusicVolumeChanged(float volume)
        {
            // The label is the slider value times ten: slider 7 shows "70%" and sets the volume to
            // 0.7.
            musicVolumePercentText.text = Mathf.RoundToInt(volume * MaxVolumeSliderValue) + "%";
            SoundManager.Instance.MusicVolume = volume / MaxVolumeSliderValue;
        }

        private void OnSoundVolumeChanged(float volume)
        {
            soundVolumePercentText.text = Mathf.RoundToInt(volume * MaxVolumeSliderValue) + "%";
            SoundManager.Instance.SoundVolume = volume / MaxVolumeSliderValue;
        }


    }
}
