/*
 * Settings screen that copies the music, sound and notification switches into the SoundManager and
 * NotificationManager singletons. It also cycles the game language and shows the matching icon,
 * and opens the credits and stats menus. Back or Escape closes it, and in premium builds the
 * notifications group is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class SettingsMenu : CommonMenu
    {
        [SerializeField]
        private GameObject      notifications;

        [SerializeField]
        private Button          buttonBack;

        [SerializeField]
        private Button          buttonLang;

        [SerializeField]
        private Button          buttonCredits;

        [SerializeField]
        private Button          buttonStats;

        [SerializeField]
        private Image           langIcon;

        [SerializeField]
        private SpriteHolder    langIconSpHolder;

        [SerializeField]
        private ToggleButton    musicToggle;

        [SerializeField]
        private ToggleButton    soundsToggle;

        [SerializeField]
        private ToggleButton    notificationsToggle;

        private void Start()
        {
            // The toggles are set from the current settings before their handlers are attached
            // below, so any toggle event raised by these assignments reaches no handler of this
            // menu.
            musicToggle.IsToggled           = SoundManager.Instance.IsMusicOn;
            soundsToggle.IsToggled          = SoundManager.Instance.IsSoundOn;
            notificationsToggle.IsToggled   = NotificationManager.Instance.IsEnabled;

            buttonBack.onClick      .AddListener(OnBackButtonClicked);
            buttonLang.onClick      .AddListener(OnLangButtonClicked);
            buttonCredits.onClick   .AddListener(OnCreditsButtonClicked);
            buttonStats.onClick     .AddListener(OnStatsButtonClicked);

            musicToggle.OnToggled          += OnMusicToggled;
            soundsToggle.OnToggled         += OnSoundsToggled;
            notificationsToggle.OnToggled  += OnNotificationsToggled;

            // Builds the sprite key from the lowercased language name, e.g. English gives
            // "lang_english_icon"; the same lookup runs again after each language change.
            langIcon.sprite = langIconSpHolder.GetSprite("lang_" +
                LocalizationManager.Instance.CurrentLang.ToString().ToLower() + "_icon");

            if(BuildConfiguration.Premium)
            {
                notifications.SetActive(false);
            }
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                OnBackButtonClicked();
        }

        private void OnBackButtonClicked()
        {
            menuManager.CloseMenu<SettingsMenu>();
        }

        private void OnLangButtonClicked()
        {
            // Steps to the next value in the enum's order and wraps from Portuguese back to
            // English; e.g. a language with underlying value 1 becomes 2.
            var lang = LocalizationManager.Instance.CurrentLang;

            if(lang == LocalizationManager.Lang.Portuguese)
                lang = LocalizationManager.Lang.English;
            else
                lang = (LocalizationManager.Lang)((byte)lang + 1);

            LocalizationManager.Instance.ChangeLang(lang);

            // Reads CurrentLang back after ChangeLang, so the icon follows whatever language the
            // manager actually holds.
            langIcon.sprite = langIconSpHolder.GetSprite("lang_" +
                LocalizationManager.Instance.CurrentLang.ToString().ToLower() + "_icon");
        }

        private void OnMusicToggled()
        {
            // Each toggle handler reads the toggle's new state and writes it straight into the
            // matching manager setting.
            SoundManager.Instance.IsMusicOn  = musicToggle.IsToggled;
        }

        private void OnSoundsToggled()
        {
            SoundManager.Instance.IsSoundOn  = soundsToggle.IsToggled;
        }

        private void OnNotificationsToggled()
        {
            NotificationManager.Instance.IsEnabled = notificationsToggle.IsToggled;
        }

        private void OnCreditsButtonClicked()
        {
            // Credits and stats are opened through the same menu manager; this menu is not closed
            // here.
            menuManager.OpenMenu<CreditsMenu>();
        }

        private void OnStatsButtonClicked()
        {
            menuManager.OpenMenu<TotalProgressMenu>();
        }
    }
}
