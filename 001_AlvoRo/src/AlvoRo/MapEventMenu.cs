/*
 * Shows a one-screen notice for a map event. SetEvent stores which event it is, and Start, run
 * later by Unity, picks the matching localized description and sprite. While the notice is up,
 * Start hides the shared money bars and arsenal button. The OK button, the alternate back button
 * and the Android back input all close the menu and show those shared elements again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
	public class MapEventMenu : CommonMenu
	{
		[SerializeField]
		private Button buttonOk;

		[SerializeField]
		private Button altBackButton;

		[SerializeField]
		private Image eventImg;

		[SerializeField]
		private Text eventDesc;

		[SerializeField]
		private Sprite carnageSprite;

		[SerializeField]
		private Sprite boxesSprite;

		[SerializeField]
		private Sprite gasesSprite;

		[SerializeField]
		private Sprite superArmorSprite;

		/// <summary>
		/// Read only in Start, so SetEvent has to be called before this component's first frame. An
		/// event value with no case in the switch leaves the text and image as they were set in the
		/// scene.
		/// </summary>
		private MapEvent currentEvent;

		public void SetEvent(MapEvent mapEvent)
		{
			currentEvent = mapEvent;
		}

		private void Start()
		{
			buttonOk.onClick.AddListener(OnButtonOkClicked);
			altBackButton.onClick.AddListener(OnButtonOkClicked);
			SharedPanel.Instance.setVisibleForMoneyBars(false);
			SharedPanel.Instance.setVisibleForArsenalButton(false);

			switch(currentEvent)
			{
			case MapEvent.Carnage:
				eventDesc.text = Singleton<LocalizationManager>.Instance.Get("ui.event_carnage");
				eventImg.sprite = carnageSprite;
				break;

			case MapEvent.Boxes:
				eventDesc.text = Singleton<LocalizationManager>.Instance.Get("ui.event_boxes");
				eventImg.sprite = boxesSprite;
				break;

			case MapEvent.ToxicGas:
				eventDesc.text = Singleton<LocalizationManager>.Instance.Get("ui.event_gases");
				eventImg.sprite = gasesSprite;
				break;
			case MapEvent.SuperArmor:
				eventDesc.text = Singleton<LocalizationManager>.Instance.Get("ui.event_superarmor");
				eventImg.sprite = superArmorSprite;
				break;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			AndroidInputManager.addEvent(OnButtonOkClicked);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			AndroidInputManager.removeEvent(OnButtonOkClicked);
		}

		private void OnButtonOkClicked()
		{
			menuManager.CloseMenu<MapEventMenu>();
			SharedPanel.Instance.setVisibleForMoneyBars(true);
			SharedPanel.Instance.setVisibleForArsenalButton(true);
		}
	}
}
