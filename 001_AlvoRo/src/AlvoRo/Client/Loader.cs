/*
 * Bootstraps the game data before the main scene. Start initializes singletons, registers config
 * parsers with ConfigLoader and runs one Load. It then loads mercenaries and quests and begins
 * loading the "alvoro" scene asynchronously. Update fills the loading bar with the scene progress
 * plus a bonus that grows over time.
 */
using AlvoRo.BusinessLogic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace AlvoRo.Client
{
public class Loader : MonoBehaviour
{
	[SerializeField]
	private Image loadingBar = null;

	private AsyncOperation sceneLoading;
	private DateTime startLoadingTime;
	private float additLoadingBonus;

	private void Start()
	{
		Application.targetFrameRate = 60;
		Time.timeScale = 1f;

		Singleton<ShellFormer>.Instance.Init();
		Singleton<Credits>.Instance.Init();
		Singleton<Locations>.Instance.Init();
		Singleton<Monsters>.Instance.Init();
		Singleton<GlobalInventory>.Instance.Init();
		Singleton<DifficultyManager>.Instance.Init();

		// Each parser is added in this order, and a single Load call below reads them all.
		Singleton<ConfigLoader>.Instance.AddParser(Singleton<Locations>.Instance);
		Singleton<ConfigLoader>.Instance.AddParser(Singleton<Perks>.Instance);
		Singleton<ConfigLoader>.Instance.AddParser(Singleton<Spaceship>.Instance);
		Singleton<ConfigLoader>.Instance.AddParser(Singleton<Weapons>.Instance);
        Singleton<ConfigLoader>.Instance.AddParser(Singleton<Mercenaries>.Instance);
        Singleton<ConfigLoader>.Instance.AddParser(Singleton<Monsters>.Instance);
		Singleton<ConfigLoader>.Instance.AddParser(Singleton<Quests>.Instance);
		Singleton<ConfigLoader>.Instance.AddParser(Singleton<Cards>.Instance);
		Singleton<ConfigLoader>.Instance.AddParser(Singleton<Items>.Instance);
		Singleton<ConfigLoader>.Instance.AddParser(Singleton<AmmoTerminalData>.Instance);
		Singleton<ConfigLoader>.Instance.AddParser(Singleton<GlobalParamsManager>.Instance);
		Singleton<ConfigLoader>.Instance.AddParser(Singleton<DifficultyManager>.Instance);
		Singleton<ConfigLoader>.Instance.Load();

        // These Load calls run only after ConfigLoader.Load has returned.
        Singleton<Mercenaries>.Instance.Load();
		Singleton<Quests>.Instance.Load();

		Singleton<EnergyManager>.Instance.Init();
		Singleton<NotificationManager>.Instance.Init();

		sceneLoading = SceneManager.LoadSceneAsync("alvoro");
		startLoadingTime = DateTime.Now;
	}

	private void Update()
	{
		//add loading time while first scene loading
		if ((DateTime.Now - startLoadingTime).TotalSeconds >= 1)
		{
			startLoadingTime = DateTime.Now;
			additLoadingBonus += 0.05f;
		}

		if (sceneLoading != null)
		{
			// Progress plus bonus can exceed 1, so Min caps the fill at 1.
			loadingBar.fillAmount = Mathf.Min(1f, sceneLoading.progress + additLoadingBonus);
		}
	}
}
}
