/*
 * Shows a popup describing one map event. SetEvent stores the event, and Start, which runs later,
 * picks the localized description and matching sprite for it; OK or Escape closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlvoRo.BusinessLogic;
using Calculator;


namespace AlvoRo.Client{
	public class MapEventMenu : CommonMenu {
		[SerializeField]
		private Button buttonOk;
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

		private MapEvent currentEvent;

		/// <summary>
		/// Must be called before Start runs, since Start reads currentEvent only once to fill the
		/// text and image.
		/// </summary>
		public void SetEvent(MapEvent mapEvent){
			currentEvent = mapEvent;
		
		}

		private void Start(){

			buttonOk.onClick.AddListener (OnButtonOkClicked);

			// An event value not listed here leaves the text and sprite as they are in the prefab.
			switch (currentEvent) {
			case MapEvent.Carnage:
				eventDesc.text = LocalizationManager.Instance.Get("ui.event_carnage");
				eventImg.sprite = carnageSprite;
				break;
			case MapEvent.Boxes:
				eventDesc.text = LocalizationManager.Instance.Get("ui.event_boxes");
				eventImg.sprite = boxesSprite;
				break;
			case MapEvent.ToxicGas:
				eventDesc.text = LocalizationManager.Instance.Get("ui.event_gases");
				eventImg.sprite = gasesSprite;
				break;
			case MapEvent.SuperArmor:
				eventDesc.text = LocalizationManager.Instance.Get("ui.event_superarmor");
				eventImg.sprite = superArmorSprite;
				break;
			}
		}

		private void Update(){
			if (Input.GetKeyDown (KeyCode.Escape)) {
				OnButtonOkClicked ();
			}
		}

		private void OnButtonOkClicked(){
			menuManager.CloseMenu<MapEventMenu>();
		}
	}
}
