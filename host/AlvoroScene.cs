// The host that plays the Unity player's part: the scene builders. There are no scene files; the loader scene holds
// one Loader, and "alvoro" holds the game's managers and one prefab of each menu and screen class, with the few
// inspector values and list sizes that the code needs (Values below; every other field is filled by Inspector).
using System;
using System.Collections.Generic;
using System.Linq;
using AlvoRo.BusinessLogic;
using AlvoRo.Client;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Both builders overwrite Inspector.Values and clear Inspector.Shared before creating
	/// anything, so nothing set up for one scene carries into the other.
	/// </summary>
	public static class AlvoroScene
	{
		/// <summary>
		/// The canvas children that ScreenManager and MenuManager receive as their roots; only
		/// BuildAlvoro assigns them, and BuildLoader leaves them as they were.
		/// </summary>
		public static Transform ScreenRoot;
		public static Transform MenuRoot;

		/// <summary>
		/// Each type gets its own GameObject named after it and is registered in Inspector.Shared
		/// under that type, where BuildAlvoro later looks up ScreenManager, MenuManager, Blackboard
		/// and AdsManager.
		/// </summary>
		private static readonly Type[] Managers =
		{
			typeof(GameManager), typeof(MenuManager), typeof(ScreenManager), typeof(Blackboard), typeof(AdsManager),
			typeof(SoundManager), typeof(QuestCompleteNotification), typeof(FxLabelManager),
		};

		/// <summary>
		/// Turned into prefabs in this order, which is also the order of MenuManager's menuPrefabs;
		/// every entry must derive from CommonMenu or the cast in BuildAlvoro throws.
		/// </summary>
		private static readonly Type[] Menus =
		{
			typeof(MainMenu), typeof(DailyRewardMenu), typeof(RaidMenu), typeof(NoEnergyMenu), typeof(MonsterInfoMenu),
			typeof(LoadingMapMenu), typeof(MapEventMenu), typeof(LoadingBattleMenu), typeof(TerminalMenu), typeof(SecondLifeMenu),
			typeof(LevelCompleteMenu), typeof(GameOverMenu), typeof(OpenGoldboxMenu), typeof(ShopMenu), typeof(QuestMenu),
			typeof(SettingsMenu), typeof(CreditsMenu), typeof(TotalProgressMenu), typeof(MercenarieMenu), typeof(ArsenalMenu),
			typeof(SpaceshipMenu), typeof(RateGameMenu), typeof(ExitMenu), typeof(DebugMenu),
		};

		/// <summary>
		/// Same as Menus, for ScreenManager's screenPrefabs; each type must derive from
		/// CommonScreen.
		/// </summary>
		private static readonly Type[] Screens = { typeof(IntroScreen), typeof(WorldMapScreen), typeof(MapViewer), typeof(BattleViewer) };

		// Components that no field refers to, placed in the prefabs that show them.
		private static readonly Dictionary<Type, Type[]> Extras = new Dictionary<Type, Type[]>
		{
			{ typeof(MainMenu), new[] { typeof(CreditsBar), typeof(EnergyStateUpdater) } },
			{ typeof(RaidMenu), new[] { typeof(CreditsBar), typeof(EnergyStateUpdater) } },
			{ typeof(MercenarieMenu), new[] { typeof(CreditsBar) } },
		};

		// Objects that sit inside another object of the same prefab or scene object: "Type.path" -> path of the new parent.
		private static readonly Dictionary<string, string> Moves = new Dictionary<string, string>
		{
			{ "MainMenu.mercenariesList.raidButton", "mercenariesList.mercActionsPanel" },
			{ "MainMenu.mercenariesList.upgradeButton", "mercenariesList.mercActionsPanel" },
			{ "MainMenu.mercenariesList.arsenalButton", "mercenariesList.mercActionsPanel" },
			{ "MainMenu.mercenariesList.fadeButton", "mercenariesList.fade" },
			{ "RaidMenu.spinButton", "spin" },
			{ "RaidMenu.spinCost", "spin" },
			{ "RaidMenu.startRaidButton", "start" },
			{ "QuestCompleteNotification.questDesc", "shadow" },
			{ "BattleViewer.weaponPanel.reloadButton", "weaponPanel.reloadGO" },
			{ "MapViewer.arsenalButton", "arsenalButtonGO" },
			{ "LevelCompleteMenu.rewardSlots[0]", "rewardSlotsGroup" },
			{ "LevelCompleteMenu.rewardSlots[1]", "rewardSlotsGroup" },
			{ "LevelCompleteMenu.rewardSlots[2]", "rewardSlotsGroup" },
			{ "LevelCompleteMenu.continueButton", "continueButtonGroup" },
			{ "GameOverMenu.continueButton", "continueButtonGroup" },
			{ "QuestMenu.questPanels[0].progressText", "questPanels[0].progress" },
			{ "QuestMenu.questPanels[1].progressText", "questPanels[1].progress" },
			{ "QuestMenu.questPanels[2].progressText", "questPanels[2].progress" },
			{ "MainMenu.spaceshipIcon.timer", "spaceshipIcon.bar" },
			{ "SpaceshipMenu.upgradeButton", "upgrade" },
			{ "SpaceshipMenu.exploreButton", "explore" },
			{ "SpaceshipMenu.upgrade", "normalState" },
			{ "SpaceshipMenu.explore", "normalState" },
			{ "SpaceshipMenu.takeRewardButton", "takeRewardState" },
			{ "MercenarieMenu.healthPerk.labelText", "healthPerk.label" },
			{ "MercenarieMenu.armorPerk.labelText", "armorPerk.label" },
			{ "MercenarieMenu.critPerk.labelText", "critPerk.label" },
			{ "ArsenalMenu.showSellButton", "showSellContent" },
			{ "ArsenalMenu.sellButton", "sellContent" },
			{ "NoEnergyMenu.freeEnergyButton", "freeEnergyGroup" },
		};

		/// <summary>
		/// Builds a new dictionary on each call, keyed by type name and field path, where an
		/// indexed path such as statPanels[0].statType addresses a single element.
		/// </summary>
		private static Dictionary<string, object> Values()
		{
			// The same three colours are given to MapViewer.roomColors, MapViewer.lightColors and
			// RaidMenu.roomColors.
			Color[] locationColors = { new Color(0.5f, 0.6f, 0.7f), new Color(0.7f, 0.5f, 0.4f), new Color(0.4f, 0.7f, 0.5f) };
			// The mercIcons size is read from Mercenaries.Instance.GetAllCount() when this runs,
			// so it reflects the mercenaries known at the moment BuildAlvoro is called.
			return new Dictionary<string, object>
			{
				// Art and pools start empty; prefabs that the code instantiates.
				{ "SpriteHolder.sprites", 0 },
				{ "ObjectPool.objects", 0 },
				{ "OpenGoldboxMenu.cardObjectPool.extendPref", typeof(Card) },
				{ "BattleViewer.battlePanelObjectPool.extendPref", typeof(BattlePanel) },
				{ "DailyRewardMenu.dailyRewardPrefab", Inspector.Prefab },
				{ "MapViewer.roomPrefab", Inspector.Prefab },
				{ "Room.labelPref", Inspector.Prefab },
				{ "Room.fxAnimatedItem", Inspector.Prefab },
				{ "Room.fxStartRoomArrow", Inspector.Prefab },
				{ "Room.fxRoomLight", Inspector.Prefab },
				{ "QuestPanel.fxAnimatedItem", Inspector.Prefab },
				{ "Room.icon", new Inspector.Name("mapRoomIcon") },
				// Scene objects.
				{ "SoundManager.soundSources", 4 },
				{ "SoundManager.battleOstClips[]", 120f },
				{ "FxLabelManager.labels", 4 },
				{ "FxLabelManager.fxHealIcons", 2 },
				{ "FlyingObjsManager.flyingCredits", 8 },
				{ "FlyingObjsManager.flyingItems", 4 },
				{ "FlyingObjsManager.flyingText", 4 },
				{ "QuestCompleteNotification.shadow", false },
				{ "QuestCompleteNotification.shadowAppearTimeInSeconds", 0.3f },
				{ "QuestCompleteNotification.showTimeInSeconds", 0.4f },
				{ "QuestCompleteNotification.panelLifeTimeInSeconds", 2f },
				{ "QuestCompleteNotification.hideTimeInSeconds", 0.4f },
				{ "QuestCompleteNotification.panelDefaultY", 300f },
				{ "QuestCompleteNotification.panelFinalY", 200f },
				// Screens.
				{ "IntroScreen.duration", 3f },
				{ "IntroScreen.skipButton", "@ui.intro.skip" },
				{ "WorldMapScreen.buttons", 12 },
				{ "WorldMapScreen.backgrounds", 6 },
				{ "WorldMapScreen.points", 4 },
				{ "MapViewer.roomColors", locationColors },
				{ "MapViewer.lightColors", locationColors },
				{ "BattlePanel.shields", 3 },
				// Menus.
				{ "MainMenu.startFade", false },
				{ "MainMenu.shopButton", "@ui.main.shop" },
				{ "MainMenu.questsButton", "@ui.main.quests" },
				{ "MainMenu.settingsButton", "@ui.main.settings" },
				{ "MainMenu.achievsButton", "@ui.main.achievements" },
				{ "MainMenu.basketButton", "@ui.main.moregames" },
				{ "SpaceshipIcon.bar", false },
				{ "SpaceshipIcon.spaceshipTakeRewardButton", false },
				{ "MercenariesListViewer.mercIcons", Mercenaries.Instance.GetAllCount() },
				{ "MercenariesListViewer.fade", false },
				{ "MercenariesListViewer.mercActionsPanel", false },
				{ "MercenariesListViewer.raidButton", "@ui.merc.raid" },
				{ "MercenariesListViewer.upgradeButton", "@ui.merc.upgrade" },
				{ "MercIcon.shine", false },
				{ "MercIcon.label", false },
				{ "MercActionsPanel.label", "!" },
				{ "DailyRewardPanel.okay", "taken" },
				{ "DailyRewardPanel.border", "today" },
				{ "DailyRewardMenu.window", "@ui.dailyreward.title" },
				{ "DailyRewardMenu.takeRewardButton", "@ui.dailyreward.take" },
				{ "RaidMenu.slots", 3 },
				{ "RaidMenu.repeatSpinCost", new[] { 10, 20, 40 } },
				{ "RaidMenu.roomColors", locationColors },
				{ "MonsterInfoMenu.abilityDescs", 3 },
				{ "MonsterInfoMenu.abilityIcons", 3 },
				{ "MonsterInfoMenu.monsterNoAbilities", "@ui.monsterinfo.noabilities" },
				{ "SecondLifeMenu.sortedDigitSprites", 9 },
				{ "LevelCompleteMenu.rewardSlots", 3 },
				{ "RaidStatsGroup.panels", 3 },
				{ "OpenGoldboxMenu.openGoldboxTip", "ui.goldbox.tip" },
				{ "OpenGoldboxMenu.getGoldboxCaption", "ui.goldbox.get" },
				{ "OpenGoldboxMenu.reversedCards", 3 },
				{ "OpenGoldboxMenu.reversedCards[]", false },
				{ "OpenGoldboxMenu.arrows", 3 },
				{ "OpenGoldboxMenu.whitefade", false },
				{ "Card.bars", 2 },
				{ "Card.shields", 3 },
				{ "QuestMenu.questPanels", 3 },
				{ "SpaceshipMenu.rewardIcons", 6 },
				{ "SpaceshipMenu.rewardBgs", 6 },
				{ "TotalProgressMenu.statPanels", 4 },
				{ "TotalProgressMenu.statPanels[0].statType", "monsters" },
				{ "TotalProgressMenu.statPanels[1].statType", "quests" },
				{ "TotalProgressMenu.statPanels[2].statType", "rooms" },
				{ "TotalProgressMenu.statPanels[3].statType", "cases" },
				{ "EnergyStateUpdater.dolls", 6 },
			};
		}

		public static void BuildLoader()
		{
			// An empty table rather than Values(), because the loader needs none of the game's
			// values, and replacing the table drops any left by an earlier BuildAlvoro.
			Inspector.Values = new Dictionary<string, object>();
			Inspector.Shared.Clear();
			Inspector.Fill(new GameObject("Loader").AddComponent<Loader>());
		}

		/// <summary>
		/// The room and battle-panel passes at the end search PrefabRoot, so they must run after
		/// the prefabs are built by the screenPrefabs and menuPrefabs assignments.
		/// </summary>
		public static void BuildAlvoro()
		{
			Inspector.Values = Values();
			Inspector.Shared.Clear();
			foreach (Type type in Managers)
			{
				Inspector.Shared[type] = new GameObject(type.Name).AddComponent(type);
			}
			// The scene's camera, which Camera.main finds (DragGoldbox).
			new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
			// The canvas gets two children, screens first and menus second, which become
			// ScreenRoot and MenuRoot.
			GameObject canvas = new GameObject("Canvas");
			ScreenRoot = Child(canvas.transform, "screens");
			MenuRoot = Child(canvas.transform, "menus");
			Inspector.PrefabRoot = new GameObject("Prefabs").transform;
			// Deactivated before any prefab is added, so every prefab placed under it is inactive
			// in the hierarchy from the start.
			Inspector.PrefabRoot.gameObject.SetActive(false);

			Component screens = Inspector.Shared[typeof(ScreenManager)];
			Component menus = Inspector.Shared[typeof(MenuManager)];
			Inspector.Set(screens, "screenRoot", ScreenRoot);
			// Select is lazy and ToArray forces it, so the screen prefabs are created and filled
			// at this line, in the order of Screens.
			Inspector.Set(screens, "screenPrefabs", Screens.Select(t => (CommonScreen)Prefab(t)).ToArray());
			Inspector.Set(menus, "menuRoot", MenuRoot);
			Inspector.Set(menus, "menuPrefabs", Menus.Select(t => (CommonMenu)Prefab(t)).ToArray());
			// Blackboard gets the AdsManager and ScreenManager GameObjects, in that order.
			Inspector.Set(Inspector.Shared[typeof(Blackboard)], "objects", new[] { Inspector.Shared[typeof(AdsManager)].gameObject, screens.gameObject });
			// Iterates over a copy of the values, so the loop stays valid even if filling a
			// manager adds entries to Inspector.Shared.
			foreach (Component manager in Inspector.Shared.Values.ToArray())
			{
				// Fill also applies the Moves entries for the manager's type, such as placing
				// QuestCompleteNotification's questDesc under its shadow.
				Fill(manager);
			}
			// A map room's icon is one map cell (16 units) in size (the blank art has no native size), so that the
			// raycast of a tap at a room's centre finds that room's icon and not a neighbour's.
			foreach (Room room in Inspector.PrefabRoot.GetComponentsInChildren<Room>(true))
			{
				((RectTransform)room.icon.transform).sizeDelta = new Vector2(16f, 16f);
			}
			// The battle panel's ability icons, one for each ability (BattlePanel.BlickAbility finds a shield by its
			// sprite's name).
			foreach (BattlePanel panel in Inspector.PrefabRoot.GetComponentsInChildren<BattlePanel>(true))
			{
				// Rebuilt for each panel, with one sprite per AbilityType name, lowercased: a
				// member named Poison would give icon_ability_poison.
				List<Sprite> icons = Enum.GetNames(typeof(Monster.AbilityType)).Select(a => new Sprite { name = "icon_ability_" + a.ToLower() }).ToList();
				// The sprites list is set on whatever abilitySpHolder resolves to within the
				// panel, not on the panel itself.
				Inspector.Set(Commands.Resolve(panel, "abilitySpHolder"), "sprites", icons);
			}
		}

		/// <summary>
		/// Each prefab is a child of PrefabRoot named after the type. Each extra component gets a
		/// child of its own, and the prefab's own component is filled last.
		/// </summary>
		private static Component Prefab(Type type)
		{
			Transform root = Child(Inspector.PrefabRoot, type.Name);
			Component prefab = root.gameObject.AddComponent(type);
			Type[] extras;
			if (Extras.TryGetValue(type, out extras))
			{
				foreach (Type extra in extras)
				{
					// The child's name lowers the first letter, so CreditsBar goes on a child
					// called creditsBar; extras go through Inspector.Fill directly, so no Moves
					// entries apply to them.
					Inspector.Fill(Child(root, char.ToLowerInvariant(extra.Name[0]) + extra.Name.Substring(1)).gameObject.AddComponent(extra));
				}
			}
			Fill(prefab);
			return prefab;
		}

		/// <summary>
		/// Fills the component through Inspector, then reparents the objects that Moves lists for
		/// the component's type name.
		/// </summary>
		private static void Fill(Component c)
		{
			string type = c.GetType().Name;
			Inspector.Fill(c);
			// The trailing dot makes the match exact on the whole type name: a type named Main
			// would not pick up MainMenu's entries.
			foreach (KeyValuePair<string, string> move in Moves.Where(m => m.Key.StartsWith(type + ".", StringComparison.Ordinal)))
			{
				// The key minus the type and its dot is a path from this component: for MainMenu
				// the first 9 characters go, leaving mercenariesList.raidButton. Passing false
				// keeps the moved object's local placement.
				Transform moved = Commands.Owner(Commands.Resolve(c, move.Key.Substring(type.Length + 1))).transform;
				// Moves can chain: SpaceshipMenu puts upgradeButton under upgrade and upgrade
				// under normalState, so the button ends two levels below normalState whichever
				// move runs first.
				moved.SetParent(Commands.Owner(Commands.Resolve(c, move.Value)).transform, false);
			}
		}

		/// <summary>
		/// Creates an empty named GameObject under parent, keeps its local placement, and returns
		/// its transform; it serves the canvas roots, every prefab root and each extra's child.
		/// </summary>
		private static Transform Child(Transform parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent, false);
			return go.transform;
		}
	}
}
