/*
 * Credits popup: the back button or Escape closes it, the music button opens an external page, and
 * the version label is filled each time it is shown.
 */
using Inputs = UnityEngine.Input;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class CreditsMenu : CommonMenu
    {
        [SerializeField]
        private Button buttonBack;

        [SerializeField]
        private Button buttonMusic;

        [SerializeField]
        private Text version;

        private void Start()
        {
            buttonBack.onClick.AddListener(OnBackButtonClicked);
            buttonMusic.onClick.AddListener(OnMusicButtonClicked);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The localized string is used as a format pattern, so its {0} placeholder receives
            // the full build version; doing this in OnEnable refreshes it on every reopen.
            version.text = string.Format(Singleton<LocalizationManager>.Instance.Get("ui.credits.version"), BuildConfiguration.CurrentVersionFull);
        }

        private void Update()
        {
            if (Inputs.GetKeyDown(KeyCode.Escape))
            {
                OnBackButtonClicked();
            }
        }

        private void OnBackButtonClicked()
        {
            menuManager.CloseMenu<CreditsMenu>();
        }

        private void OnMusicButtonClicked()
        {
            Application.OpenURL("https://composer.example/album/alvoro-soundtrack");
        }
    }
}
