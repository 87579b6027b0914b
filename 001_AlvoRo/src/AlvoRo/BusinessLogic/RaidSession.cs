/*
 * Runs one raid by reacting to map controller events. A battle start creates a BattleController
 * and opens the loading menu, and at the menu's midpoint the battle screen replaces the map. A
 * battle end goes back through the loading menu, restores the map and tells the map controller
 * that the ambush room is complete. Map completion or player death adds the raid's kills and
 * explored rooms to global stats and opens a result menu. Start must follow construction, and End
 * detaches the map handlers and closes both screens.
 */
using AlvoRo.Client;
using System.Collections.Generic;

namespace AlvoRo.BusinessLogic
{
    public class RaidSession
    {
        public RaidData Data { get { return raidData; } }

        private RaidData raidData;
        private ScreenManager screenManager;
        private MenuManager menuManager;

        private MapController mapController;
        private BattleController battleController;

        private MapViewer mapScreen;
        private BattleViewer battleScreen;

        public RaidSession(RaidData data, ScreenManager scrManager, MenuManager mnManager)
        {
            raidData = data;
            screenManager = scrManager;
            menuManager = mnManager;

            mapController = new MapController(data);
            mapController.OnBattleStarted += OnBattleStarted;
            mapController.OnMapFinished += OnMapFinished;
        }

        public void Start()
        {
            mapScreen = screenManager.ActivateScreen<MapViewer>() as MapViewer;
            mapController.Init(mapScreen);
            mapController.ShowMap();
        }

        public void End()
        {
            mapController.OnBattleStarted -= OnBattleStarted;
            mapController.OnMapFinished -= OnMapFinished;
            screenManager.DeactivateScreen<BattleViewer>();
            screenManager.DeactivateScreen<MapViewer>();
        }

        /// <summary>
        /// Each battle gets a new controller. Its two handlers are removed in OnMiddleMapLoaded, so
        /// the finished controller no longer calls back into this session.
        /// </summary>
        private void OnBattleStarted (int roomId, List<Monster.MnType> panels)
        {
            battleController = new BattleController(raidData, panels);
            battleController.OnBattleEnded += OnBattleEnded;
            battleController.PlayerDied += OnPlayerDied;

            LoadingBattleMenu loadingMenu = menuManager.OpenMenu<LoadingBattleMenu>() as LoadingBattleMenu;
            loadingMenu.Init(false);

            // The handler removes itself once it runs. If the same menu object is later opened for
            // the return trip, the battle setup does not fire a second time.
            loadingMenu.OnMiddleLoading += OnMiddleBattleLoaded;
        }

        private void OnBattleEnded()
        {
            LoadingBattleMenu loadingMenu = menuManager.OpenMenu<LoadingBattleMenu>() as LoadingBattleMenu;
            loadingMenu.Init(true);

            loadingMenu.OnMiddleLoading += OnMiddleMapLoaded;
        }

        private void OnMapFinished ()
        {
            // Both map completion and player death add the raid totals. Each ending path must do
            // this itself, or the raid's counts are lost from the global stats.
            Singleton<StatManager>.Instance.TotalKills += raidData.MonstersKilled;
            Singleton<StatManager>.Instance.TotalRoomsExplored += raidData.RoomsExplored;

            LevelCompleteMenu levelCompleteMenu = menuManager.OpenMenu<LevelCompleteMenu>() as LevelCompleteMenu;
            levelCompleteMenu.SetGoldboxChance(raidData.CurrentLocation.GoldboxChance);
        }

        private void OnPlayerDied()
        {
            Singleton<StatManager>.Instance.TotalKills += raidData.MonstersKilled;
            Singleton<StatManager>.Instance.TotalRoomsExplored += raidData.RoomsExplored;

            menuManager.OpenMenu<GameOverMenu>();
        }

        private void OnMiddleBattleLoaded ()
        {
            LoadingBattleMenu menu = menuManager.GetOpenedMenu<LoadingBattleMenu>() as LoadingBattleMenu;
            menu.OnMiddleLoading -= OnMiddleBattleLoaded;

            // Weapons are unfrozen and refreshed before the battle screen is activated and handed
            // to the controller.
            raidData.UnfreezeAllWeapons();
            raidData.UpdateWeapons();

            // The map screen is only hidden, not deactivated, so the same MapViewer instance held
            // by mapController can be shown again in OnMiddleMapLoaded.
            mapScreen.gameObject.SetActive(false);
            battleController.Init(screenManager.ActivateScreen<BattleViewer>() as BattleViewer);
        }

        private void OnMiddleMapLoaded ()
        {
            LoadingBattleMenu menu = menuManager.GetOpenedMenu<LoadingBattleMenu>() as LoadingBattleMenu;
            menu.OnMiddleLoading -= OnMiddleMapLoaded;

            screenManager.DeactivateScreen<BattleViewer>();
            mapScreen.gameObject.SetActive(true);

            // The battle controller's handlers are detached before the map controller marks the
            // room complete. The next battle subscribes its own new controller.
            battleController.OnBattleEnded -= OnBattleEnded;
            battleController.PlayerDied -= OnPlayerDied;
            mapController.CompleteLastAmbushRoom();
        }
    }
}
