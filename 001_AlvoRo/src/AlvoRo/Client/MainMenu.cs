/*
 * Builds the main menu screen. In Start it wires each button either to open another menu through
 * the shared menuManager or to call a social or store service, plays a half-second fade-in from
 * opaque white, and adjusts which buttons appear in release and premium builds. The shop button's
 * notification label follows the gold box count from GlobalInventory. That subscription and the
 * one to article initialization are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlvoRo.BusinessLogic;
using Calculator;

namespace AlvoRo.Client{
	public class MainMenu : CommonMenu {

		public Image questNotificationLabel;

		[SerializeField]
		private Button debugButton;
		[SerializeField]
		private Button shopButton;
		[SerializeField]
		private Button questsButton;
		[SerializeField]
		private Button settingsButton;
		[SerializeField]
		private Button achievsButton;
		[SerializeField]
		private Button rssButton;
		[SerializeField]
		private Button basketButton;
		[SerializeField]
		private Image startFade;
		[SerializeField]
		private SpaceshipIcon spaceshipIcon;
		[SerializeField]
		private MercenariesListViewer mercenariesList;
		[SerializeField]
		private NotificationLabel shopButtonNotifLabel;

		private AdsManager adsManager;

		private void Start(){
			adsManager = blackboard.GetObject<AdsManager>();

			debugButton.onClick.AddListener(OnDebugButtonClicked);

			questsButton.onClick.AddListener (OnQuestButtonClicked);
			shopButton.onClick.AddListener (OnShopButtonClicked);
			settingsButton.onClick.AddListener (OnButtonSettingsClicked);

			achievsButton.onClick.AddListener (OnButtonAchievsClicked);
			rssButton.onClick.AddListener (OnButtonRssClicked);
			basketButton.onClick.AddListener (OnButtonBasketClicked);

			// Pushes the current count once before subscribing, so the label is correct even if
			// the count never changes while the menu is open.
			OnGoldBoxesChanged (GlobalInventory.Instance.GoldBoxes);
			GlobalInventory.Instance.OnGoldBoxesChanged += OnGoldBoxesChanged;

			startFade.gameObject.SetActive(true);
			startFade.color = new Color(1f, 1f, 1f, 1f);
			// The rate prompt check runs only after the fade finishes, so any RateGameMenu opens
			// over a fully visible main menu; the fade image is then deactivated.
			startFade.DOFade(0f, 0.5f).OnComplete(() => {
				if(adsManager.NeedShowRateMenu()){
					menuManager.OpenMenu<RateGameMenu>();
				}
				startFade.gameObject.SetActive(false);
			});

			spaceshipIcon.Init (menuManager);
			mercenariesList.Init (menuManager);

			if (BuildConfiguration.Release) {
				debugButton.gameObject.SetActive (false);
			}

			// Premium builds keep only settings, quests and shop, placed in one row at y -101 with
			// x 40, 0 and -40.
			if (BuildConfiguration.Premium) {
				basketButton.gameObject.SetActive (false);
				rssButton.gameObject.SetActive (false);
				achievsButton.gameObject.SetActive (false);
				settingsButton.transform.localPosition = new Vector3 (40, -101, 0);
				questsButton.transform.localPosition = new Vector3 (0, -101, 0);
				shopButton.transform.localPosition = new Vector3 (-40, -101, 0);
			}

			SocialManager.Instance.OnArticlesInitializated += OnArticlesInit;

			rssButton.gameObject.SetActive (false);
		}

		private void Update(){
			// Escape opens the exit menu only when the manager counts exactly one open menu; with
			// any other count the key press is ignored here.
			if (Input.GetKeyDown (KeyCode.Escape) && menuManager.GetOpenedMenusCount() == 1) {
				menuManager.OpenMenu<ExitMenu> ();
			}
		}

		private void OnDestroy(){
			GlobalInventory.Instance.OnGoldBoxesChanged -= OnGoldBoxesChanged;
			SocialManager.Instance.OnArticlesInitializated -= OnArticlesInit;
		}

		private void OnGoldBoxesChanged(int actualCount){
			shopButtonNotifLabel.SetValue (actualCount);
		}

		private void OnDebugButtonClicked(){
			menuManager.OpenMenu<DebugMenu>();
		}

		private void OnQuestButtonClicked(){
			menuManager.OpenMenu<QuestMenu>();
		}

		private void OnShopButtonClicked(){
			// Premium builds, or a visible notification label, send the player to the gold box
			// opening menu; otherwise the regular shop opens.
			if (BuildConfiguration.Premium || shopButtonNotifLabel.gameObject.activeSelf) {
				menuManager.OpenMenu<OpenGoldboxMenu>();
			} else {
				menuManager.OpenMenu<ShopMenu>();
			}
		}

		private void OnButtonAchievsClicked(){
			TalriNixSDK.API.SocialNetwork.ShowAchievements (SocialManager.Instance.ActualSocialNetwork, false, false);
		}

		private void OnButtonSettingsClicked(){
			menuManager.OpenMenu<SettingsMenu>();

		}

		private void OnButtonRssClicked(){
			SocialManager.Instance.ShowArticles ();
		}

		private void OnButtonBasketClicked(){
			Application.OpenURL ("market://search?q=example%20publisher&hl=en"); 
		}

		private void OnArticlesInit(){
		}
	}
}
