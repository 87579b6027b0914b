/*
 * Top-level scene controller. Awake publishes the instance, counts the launch, initializes the SDK
 * Core with a callback and chooses between a scripted first raid and a normal start from the
 * tutorial flag. Start shows the intro screen. When that screen deactivates, music starts and the
 * chosen start path runs. The current RaidSession exists only after InitSession; GetRaidData,
 * StartSession and EndSession dereference it.
 */
using System.Collections.Generic;
using System.Linq;
using AlvoRo.BusinessLogic;
using TalriNixSDK.API;
using UnityEngine;

namespace AlvoRo.Client
{
public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Raised every frame from Update; the empty default delegate means raising it needs no null
	/// check.
	/// </summary>
	public static event System.Action Updated = delegate { };

	private static GameManager instance;

	[SerializeField]
	private MenuManager menuManager = null;

	[SerializeField]
	private AdsManager adsManager = null;

	[SerializeField]
	private ScreenManager screenManager = null;

    [SerializeField]
    private GameObject fpsDebugLabel;

    private RaidSession raidSession;
    private GameStartType startType;

    /// <summary>
    /// Assigned in Awake, so it is null for code that reads it earlier.
    /// </summary>
    public static GameManager Instance { get { return instance; } }

    public RaidData GetRaidData()
    {
        return raidSession.Data;
    }

    public void InitSession(RaidData data)
    {
        raidSession = new RaidSession(data, screenManager, menuManager);
    }

    public void StartSession()
    {
        raidSession.Start();
    }

    public void EndSession()
    {
        raidSession.End();
    }

	private void Awake()
	{
		screenManager.OnScreenDeactivated += OnScreenDeactivated;

        PlayerPrefs.SetString("Game.version", BuildConfiguration.CurrentVersion);

		instance = this;

        // Counted on every launch; AdsManager.NeedShowAds compares this against its ads threshold.
        PlayerProfile.LaunchCount++;
        Core.RegisterInitCallback(InitializeCallBack);

        Core.Initialize("", false, 24, 10, 59, true, false);

        // Endless energy also turns ads off permanently by setting AdsLocked.
        if (PlayerProfile.EndlessEnergy)
        {
            PlayerProfile.AdsLocked = true;
        }

        // StartFirstRaid writes this flag as 1, so the first-raid path runs only until that write
        // happens.
        if (PlayerPrefs.GetInt("Tutorial1.passed", 0) == 1)
            startType = GameStartType.NormalStart;
        else
            startType = GameStartType.FirstRaid;

		if (BuildConfiguration.Release)
		{
            fpsDebugLabel.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		screenManager.OnScreenDeactivated -= OnScreenDeactivated;
	}

    public void InitializeCallBack(bool initResult)
    {
        // If SDK initialization fails, the shop, social and notification managers are never
        // initialized here.
        if (!initResult)
        {
            Debug.LogError("GameManager error: Cannot iniitialize HCSDK.");
            return;
        }

        ShopHandler.Instance.Init();
        SocialManager.Instance.Init();
        NotificationManager.Instance.Init();
    }

	public void NormalStart()
	{
        menuManager.OpenMenu<MainMenu>();
        if (DailyRewards.Instance.CanTakeReward())
        {
            menuManager.OpenMenu<DailyRewardMenu>();
        }
    }

    public void StartFirstRaid()
    {
        //setup and save level data
        Location location = Locations.Instance.GetAll().First(l => l.Id == 1);
        // Each First call throws if the table lacks the item: location id 1, a Trooper, and a
        // Ghoul paired with 100f.
        Mercenarie mercenarie = Mercenaries.Instance.GetAll().First(m => m.Type == Mercenarie.MercType.Trooper);

        List<Pair<float, Monster>> monsters = new List<Pair<float, Monster>>();
        monsters.Add(new Pair<float, Monster>(100f, Monsters.Instance.GetAll().First(m => m.Type == Monster.MnType.Ghoul)));

       InitSession(new RaidData(location, mercenarie, monsters));

        raidSession.Data.UseVideoAdsSecondChance();
        raidSession.Data.UseVideoAdsForReload();
		//remember
		PlayerPrefs.SetInt("Tutorial1.passed", 1);

		//first raid
		menuManager.OpenMenu<LoadingMapMenu>();
    }

	private void Start()
	{
		screenManager.ActivateScreen<IntroScreen>();
	}

	private void Update()
	{
		Updated();
	}

    private void OnScreenDeactivated(CommonScreen screen)
	{
		// Only the intro screen's deactivation starts the game; other screens are ignored.
		if (screen is IntroScreen)
		{
			SoundManager.Instance.PlayMusic();
            if (startType == GameStartType.NormalStart)
                NormalStart();
            else StartFirstRaid();
        }
	}
}
}
