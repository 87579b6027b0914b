/*
 * Offered when the player is out of energy, with a choice to watch a rewarded video for energy or
 * to buy an energy product. Both paths finish asynchronously. The menu therefore subscribes in
 * Start to the ads manager's video-shown event and the shop's purchase event, unsubscribes in
 * OnDestroy, and closes itself from those callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using AlvoRo.BusinessLogic;
using Calculator;

namespace AlvoRo.Client{
	public class NoEnergyMenu : CommonMenu {

		[SerializeField]
		private Button backButton;
		[SerializeField]
		private Button freeEnergyButton;
		[SerializeField]
		private Button buyEnergyButton;
		[SerializeField]
		private GameObject freeEnergyGroup;

		private AdsManager adsManager;

		private void Start(){
			adsManager = blackboard.GetObject<AdsManager>();

			backButton.onClick.AddListener(OnBackButtonClicked);

			freeEnergyButton.onClick.AddListener(OnFreeEnergyButtonClicked);
			buyEnergyButton.onClick.AddListener(OnBuyEnergyButtonClicked);

			adsManager.OnRewardedVideoShowed += OnRewardedVideoShowed;
			ShopHandler.Instance.OnProductPurchased += OnProductPurchased;

			InitFreeEnergyGroup ();
		}

		private void OnDestroy(){
			adsManager.OnRewardedVideoShowed -= OnRewardedVideoShowed;
			ShopHandler.Instance.OnProductPurchased -= OnProductPurchased;
		}

		private void Update(){
			if (Input.GetKeyDown (KeyCode.Escape)) {
				OnBackButtonClicked ();
			}
		}

		/// <summary>
		/// The free-video group shows only when an energy video is available; when it is hidden,
		/// the buy button moves to the local origin.
		/// </summary>
		private void InitFreeEnergyGroup(){
			if (adsManager != null) {
				freeEnergyGroup.SetActive(adsManager.FreeVideoAvailable(VideoAdType.EnergyVideo));
				if (!freeEnergyGroup.activeSelf) {
					buyEnergyButton.transform.localPosition = new Vector3 (0, 0, 0);
				}
			}
		}

		private void OnBackButtonClicked(){
			menuManager.CloseMenu<NoEnergyMenu>();
		}

		private void OnFreeEnergyButtonClicked(){
			adsManager.ShowVideoAds ();
		}

		private void OnBuyEnergyButtonClicked(){
			ShopHandler.Instance.PurchaseProduct ("com.talrinix.alvoro.energy");
		}

		private void OnProductPurchased(string productID, bool hasErrors) {

			if (hasErrors) {
				return;
			}

			// Any error-free purchase sets AdsLocked to 1 before the product is checked; only the
			// energy product disables the energy manager and closes the menu.
			PlayerPrefs.SetInt ("AdsLocked", 1);
			if(productID == "com.talrinix.alvoro.energy"){
				EnergyManager.Instance.Disable ();
				menuManager.CloseMenu<NoEnergyMenu>();
			}

		}

		/// <summary>
		/// Marks the free energy video as used, then adds energy and closes the menu.
		/// </summary>
		private void OnRewardedVideoShowed(){
			adsManager.PurchaseFreeVideo (VideoAdType.EnergyVideo);
			EnergyManager.Instance.IncreaseEnergy ();
			menuManager.CloseMenu<NoEnergyMenu>();
		}
	}
}
