/*
 * Runs the defeat screen. Start sets a localized title, plays the game-over sound, logs a failed
 * level end and starts the show sequence. The continue button and the Android back key both run
 * the hide sequence, which ends the session, counts the raid for ads and returns to the main menu.
 * IsAnimationActive blocks either input while a fade is running.
 */
using System.Collections;
using AlvoRo.Analytics;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


namespace AlvoRo {
	public class GameOverMenu : CommonEndRaidMenu {
		[SerializeField]
		private Button continueButton;
		[SerializeField]
		private GameObject content;
		[SerializeField]
		private RaidStatsGroup raidStatsGroup;
		[SerializeField]
		private Sprite nextLevelSprite;
		[SerializeField]
		private Sprite startMenuSprite;
		[SerializeField]
		private Image title;
		[SerializeField]
		private SpriteHolder titleSpHolder;

		private AdsManager adsManager;
		private RaidData raidData;

		private void Start() {
			title.sprite = titleSpHolder.GetSprite("gameover_" + LocalizationManager.Instance.CurrentLang.ToString().ToLower());
			raidData = GameManager.Instance.GetRaidData();
			adsManager = blackboard.GetObject<AdsManager>();
			continueButton.onClick.AddListener(OnContinueButtonClicked);
			SoundManager.Instance.GameOver();
			StartCoroutine(ProcessShowMenu());
			AnalyticsManager.Instance.LevelEndEvent(false, raidData);
		}

		private void back() {
			// Ignored while a fade runs, so the hide sequence cannot start twice.
			if (IsAnimationActive)
				return;
			StartCoroutine(ProcessHideMenu());
			// Unhooked right away so further back presses do nothing while the menu hides.
			AndroidInputManager.removeEvent(back);
		}

		protected override void OnEnable() {
			base.OnEnable();
			AndroidInputManager.addEvent(back);
		}

		protected override void OnDisable() {
			base.OnDisable();
			AndroidInputManager.removeEvent(back);
		}

		private void OnContinueButtonClicked() {
			if (!IsAnimationActive)
				StartCoroutine(ProcessHideMenu());
		}

		private IEnumerator ProcessShowMenu() {
			IsAnimationActive = true;
			HideContinueButton();
			title.transform.localScale = new Vector3(0, 0, 1);
			yield return ProcessShowFade(startMenuSprite);
			content.gameObject.SetActive(true);
			raidStatsGroup.Init();
			yield return ProcessHideFade();
			title.transform.localScale = new Vector3(0, 0, 1);

			var titleShow = title.transform.DOScale(new Vector3(1, 1, 1), 0.25f).SetTarget(gameObject);
			yield return titleShow.WaitForCompletion();

			// The continue button appears 1 s after the title has scaled in.
			StartCoroutine(ShowOkButton());
			// Cleared before the stats panels animate, so the player can continue without waiting
			// for them.
			IsAnimationActive = false;
			yield return StartCoroutine(raidStatsGroup.ShowPanels(raidData));
		}

		private IEnumerator ShowOkButton() {
			yield return new WaitForSeconds(1f);
			StartCoroutine(ProcessShowContinueButton());
		}

		/// <summary>
		/// Order matters: the fade covers the screen before the session ends and the menus swap,
		/// and the raid count is raised before the main menu opens.
		/// </summary>
		private IEnumerator ProcessHideMenu() {
			IsAnimationActive = true;
			yield return ProcessShowFade(nextLevelSprite);
			GameManager.Instance.EndSession();
			adsManager.IncreaseRaidCount();
			menuManager.CloseMenu <GameOverMenu>();
			menuManager.OpenMenu <MainMenu>();
			IsAnimationActive = false;
		}
	}
}
