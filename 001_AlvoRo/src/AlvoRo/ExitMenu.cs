/*
 * Exit confirmation dialog: cancel, the alternate back button and the Android back key close it,
 * while Exit shuts the application down.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo {
	public class ExitMenu : CommonMenu {
		[SerializeField]
		private Button exitButton;
		[SerializeField]
		private Button cancelButton;
		[SerializeField]
		private Button altBackButton;

		private void Start() {
			cancelButton.onClick.AddListener(OnCancelButtonClicked);
			altBackButton.onClick.AddListener(OnCancelButtonClicked);
		}

		protected override void OnEnable() {
			base.OnEnable();
			AndroidInputManager.addEvent(OnCancelButtonClicked);
		}

		protected override void OnDisable() {
			base.OnDisable();
			AndroidInputManager.removeEvent(OnCancelButtonClicked);
		}

		public void Exit() {
			// Back-key handlers are cleared and the game is told it is pausing before the borders
			// animate closed. Quit waits 0.5 s so the animation can play.
			AndroidInputManager.Clear();
			GameManager.Instance.OnApplicationPause(true);
			StartupBorders.Instance.animateHeightTo(0, false);
			DOVirtual.DelayedCall(0.5f, delegate {
				Application.Quit();
			});
		}

		private void OnCancelButtonClicked() {
			menuManager.CloseMenu <ExitMenu>();
		}
	}
}
