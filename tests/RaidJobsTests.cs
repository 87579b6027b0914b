// The raid jobs, each reached from the program's start as a player would: the tutorial raid, choosing a raid, the world
// map, loading and the map event, exploring rooms, the terminals, battle, reload and second life by video, level
// complete and game over. Seeds fix the maps and rolls: the expected rooms, shots and rewards below are the ones that
// the seed makes.
using System;
using System.Collections.Generic;
using System.Linq;
using AlvoRo;
using AlvoRo.BusinessLogic;
using Xunit;
using static Tests.HostRun;

namespace Tests
{
	public class RaidJobsTests
	{
		// The first run goes from the intro to the tutorial raid's map (intro 3 s, loading 2 s).
		private const string Loaded = "wait 6";
		private const string Shoot = "press BattleViewer.panels[0]";

		// A first run (the tutorial raid) with this seed.
		private static HostRun Tutorial(int seed)
		{
			return new HostRun { Seed = seed };
		}

		// A player past the tutorial raid, with today's reward taken, whose saved raid slots are this location (1 unless
		// said) with these monsters, and whose Trooper carries these weapons and ammo (GlobalInventory's formats).
		private static HostRun Raider(int seed, string monsters, string weapons, string ammo, int location = 1)
		{
			HostRun player = new HostRun { Seed = seed };
			player.SetPref("Tutorial1.passed", 1);
			player.SetPref("DailyRewards.data1", DateTime.Now.ToBinary().ToString());
			player.SetPref("RaidMenu.data1", location);
			player.SetPref("RaidMenu.data2", monsters);
			player.SetPref("Mercenaries.data", Enc<Mercenaries>("1&1&0&0&0&0&1"));
			player.SetPref("GlobalInventory.data4", Enc<GlobalInventory>("Trooper"));
			player.SetPref("GlobalInventory.trooper", Enc<GlobalInventory>(weapons));
			player.SetPref("GlobalInventory.data2", Enc<GlobalInventory>(ammo));
			return player;
		}

		// From the start to the saved raid's map: the main menu, the Trooper, the raid menu, its start button, the world
		// map and the loading.
		private static readonly string[] ToMap =
		{
			"click IntroScreen.skipButton", "click MercenariesListViewer.mercIcons[0].button", "click MercenariesListViewer.raidButton",
			"click RaidMenu.startRaidButton", "wait 4",
		};

		// On to the first ambush of the saved raid (seeds 2 and 20: next to the start room).
		private static string[] ToBattle(params string[] then)
		{
			return ToMap.Concat(new[] { "tap Start", "tap Ambush", "wait 1.5" }).Concat(then).ToArray();
		}

		private static string[] Repeat(string command, int times)
		{
			return Enumerable.Repeat(command, times).ToArray();
		}

		// The output of each `show` whose first open screen is this one: [1] is the first.
		private static string[] Shows(string output, string screen)
		{
			return output.Split("screen " + screen);
		}

		private static int Count(string text, string part)
		{
			return text.Split(part).Length - 1;
		}

		[Fact]
		public void TheFirstRunIsTheTutorialRaidOfGhoulsWithoutEnergyOrWorldMap()
		{
			using (HostRun player = Tutorial(2))
			{
				string output = player.Run(Loaded, "show", "click MapEventMenu.buttonOk", "tap Start", "tap Ambush", "wait 1.5", "show");
				string[] shows = Shows(output, "MapViewer");
				Assert.Contains("nymericHeroHealth: 100", shows[1]);
				Assert.Contains(": Start", shows[1]);
				Assert.Contains("eventDesc: Carnage: the sector is full of monsters", shows[1]);
				Assert.DoesNotContain("WorldMapScreen", output);
				Assert.Equal("1", player.GetPref("Tutorial1.passed"));
				Assert.Null(player.GetPref("EnergyManager.data1"));
				// The ambush holds Ghouls only.
				string battle = Shows(output, "BattleViewer")[1];
				Assert.True(Count(battle, "caption: Ghoul") > 0);
				Assert.Equal(Count(battle, "caption: "), Count(battle, "caption: Ghoul"));
				Assert.DoesNotContain("exception:", output);
			}
		}

		[Fact]
		public void RaidLoadingShowsTheMapEventWhoseBoxesFillTheRooms()
		{
			using (HostRun player = Tutorial(12))
			{
				string output = player.Run("wait 4", "show", "wait 2", "show", "tap Start", "click MapEventMenu.buttonOk", "tap Start", "show");
				string[] shows = Shows(output, "MapViewer");
				Assert.Contains("menu LoadingMapMenu", shows[1]);
				Assert.DoesNotContain("menu LoadingMapMenu", shows[2]);
				Assert.Contains("eventDesc: Supplies: many boxes in this sector", shows[2]);
				// The event menu covers the map until it is closed.
				Assert.Contains("error: the map is covered by MapEventMenu", shows[2]);
				string[] rooms = shows[3].Split('\n').Where(l => l.StartsWith("  room ")).ToArray();
				Assert.True(rooms.Count(r => r.EndsWith(": Box")) > 0);
				Assert.All(rooms, r => Assert.Matches(": (Empty|Box|Finish|AmmoTerminal|HealTerminal)$", r));
				Assert.DoesNotContain("exception:", output);
			}
		}

		[Fact]
		public void SuperArmorGivesTheTrooperTheCyborgsHealthAndGunAndHidesTheArsenal()
		{
			using (HostRun player = Raider(2, "Zombie Zombie Zombie", "Rifle1 TrooperAxe", "ChaingunAmmo*24", 2))
			{
				string output = player.Run(ToMap.Concat(new[] { "show", "click MapEventMenu.buttonOk", "tap Start", "tap Ambush", "wait 1.5", "show" }).ToArray());
				string map = Shows(output, "MapViewer")[1];
				Assert.Contains("eventDesc: Super armor: a cyborg guards the sector", map);
				Assert.Contains("nymericHeroHealth: 200", map);
				Assert.DoesNotContain("arsenalButton", map);
				// The cyborg's chaingun is the only weapon, with endless rounds.
				string battle = Shows(output, "BattleViewer")[1];
				Assert.Contains("weaponPanel.ammoCount: 999", battle);
				Assert.Contains("nymericHeroHealth: 200", battle);
				Assert.DoesNotContain("exception:", output);
			}
		}

		[Fact]
		public void ExploringOpensTheRoomsNextToExploredOnesAndTurnsBoxesAndCorpsesIntoItems()
		{
			using (HostRun player = Tutorial(1))
			{
				string output = player.Run(Loaded, "show", "tap Start", "show", "tap Box", "tap Box", "show", "tap Box", "show",
					"tap Item", "tap Corpse", "show", "tap Item", "show");
				string[] shows = Shows(output, "MapViewer");
				Assert.Equal(1, Count(shows[1], "  room "));
				Assert.Contains("room 106: Start", shows[1]);
				// The start's neighbours open; the rest of the map stays hidden.
				Assert.Equal(3, Count(shows[2], "  room "));
				Assert.Contains("room 102: Corpse", shows[2]);
				Assert.Contains("room 106: Empty", shows[2]);
				Assert.Contains("room 108: Box", shows[2]);
				// A box breaks on the third hit and leaves an item; taking it empties the room.
				Assert.Contains("room 108: Box", shows[3]);
				Assert.Contains("room 108: Item", shows[4]);
				Assert.Contains("room 108: Empty", shows[5]);
				Assert.Contains("room 102: Item", shows[5]);
				// Taking the corpse's item opens its neighbours: the finish among them.
				Assert.Contains("room 102: Empty", shows[6]);
				Assert.Contains("room 100: Finish", shows[6]);
				Assert.Equal(5, Count(shows[6], "  room "));
				Assert.DoesNotContain("exception:", output);
			}
		}

		[Fact]
		public void LevelCompleteShowsTheStatsGrantsOneRewardAndTheWorldMapMovesToTheNextRaid()
		{
			using (HostRun player = Tutorial(4))
			{
				string output = player.Run(Loaded, "tap Start", "tap Item", "tap Box", "tap Box", "tap Box", "tap Item", "tap Finish", "wait 3", "show",
					"click LevelCompleteMenu.rewardSlots[1]", "click LevelCompleteMenu.continueButton", "wait 5", "show",
					"click LevelCompleteMenu.rewardSlots[1]", "wait 3", "click LevelCompleteMenu.continueButton", "wait 1", "show", "wait 3", "show");
				string[] shows = output.Split("menu LevelCompleteMenu");
				// Kills of the map's monsters, credits gathered (a 50 pack), rooms explored of the rooms with content.
				Assert.Contains("raidStatsGroup.panels[0].barValue: 0/1", shows[1]);
				Assert.Contains("raidStatsGroup.panels[1].barValue: 50", shows[1]);
				Assert.Contains("raidStatsGroup.panels[2].barValue: 4/5", shows[1]);
				// The reward slots open only after the stats.
				Assert.Contains("error: LevelCompleteMenu.rewardSlots[1] is not a visible button", shows[1]);
				Assert.Contains("rewardSlots[1].button [button]", shows[2]);
				// The first victory's slots are all goldboxes: one is granted.
				Assert.Equal("1", Dec<GlobalInventory>(player.GetPref("GlobalInventory.data1")));
				Assert.Equal("0", player.GetPref("Tutorial.data1"));
				Assert.Equal("50", Dec<Credits>(player.GetPref("Credits.data")));
				Assert.Equal("ChaingunAmmo*48", Dec<GlobalInventory>(player.GetPref("GlobalInventory.data2")));
				Assert.Equal("4", player.GetPref("StatManager.TotalRoomsExplored"));
				// The world map marks the raid passed and moves on, then the main menu opens.
				string[] ends = output.Split("screen WorldMapScreen");
				Assert.Contains("buttons[11].text: 12", ends[1]);
				Assert.Contains("menu MainMenu", ends[1]);
				Assert.EndsWith("shopButtonNotifLabel.notificationValue: 1", ends[1].TrimEnd());
				Assert.Equal("2", player.GetPref("PlayerProgressManager.CurrentRaidId"));
				Assert.Equal("1", player.GetPref("WorldMapMenu.data"));
				Assert.NotNull(player.GetPref("WorldMapController.data2"));
				Assert.DoesNotContain("exception:", output);
			}
		}

		[Fact]
		public void ChoosingARaidSpinsFreeThenForCreditsAndTheStartCostsEnergyAndWalksTheWorldMap()
		{
			using (HostRun player = new HostRun())
			{
				player.SetPref("Tutorial1.passed", 1);
				player.SetPref("DailyRewards.data1", DateTime.Now.ToBinary().ToString());
				player.SetPref("Credits.data", Enc<Credits>("15"));
				string[] open = { "click IntroScreen.skipButton", "click MercenariesListViewer.mercIcons[0].button", "click MercenariesListViewer.raidButton" };

				// The free spin draws an unlocked location and three monster slots, saved until the raid starts.
				string first = player.Run(open.Concat(new[] { "wait 3", "show" }).ToArray());
				Assert.Matches("levelCaption: (Docking bay|Reactor)", first);
				Assert.Contains("spin.spinCost: 10", first);
				Assert.Contains(player.GetPref("RaidMenu.data1"), new[] { "1", "2" });
				string[] slots = player.GetPref("RaidMenu.data2").Split(' ');
				Assert.Equal(3, slots.Length);
				Assert.All(slots, s => Assert.Contains(s, new[] { "None", "Ghoul", "Spider", "Zombie", "Ghost", "Maggot" }));

				// A re-spin costs credits; the next one (20) is then out of reach.
				string second = player.Run(open.Concat(new[] { "show", "click RaidMenu.spin.spinButton", "wait 3", "show", "click RaidMenu.start.startRaidButton", "show", "wait 4", "show" }).ToArray());
				string[] shows = second.Split("menu RaidMenu");
				Assert.Contains("spin.spinButton [button]", shows[1]);
				Assert.DoesNotContain("spin.spinButton", shows[2].Split("screen WorldMapScreen")[0]);
				Assert.Equal("5", Dec<Credits>(player.GetPref("Credits.data")));
				// The start costs one energy, walks the world map to the raid and loads its map.
				Assert.Equal("5", player.GetPref("EnergyManager.data1"));
				Assert.Contains("screen WorldMapScreen", second);
				Assert.Matches("screen MapViewer\\n(.*\\n)*  room [0-9]+: Start", second.Split("screen WorldMapScreen").Last());
				Assert.Equal("0", player.GetPref("RaidMenu.data1"));
				Assert.Equal("", player.GetPref("RaidMenu.data2"));
				Assert.DoesNotContain("exception:", first + second);
			}
		}

		[Fact]
		public void TerminalsSellAmmoForCreditsAndRefuseAHealThatCostsMoreThanTheCreditsLeft()
		{
			using (HostRun player = Tutorial(5))
			{
				player.SetPref("Credits.data", Enc<Credits>("60"));
				string output = player.Run(Loaded, "tap Start", "tap AmmoTerminal", "show", "click TerminalMenu.buyButton", "show",
					"tap HealTerminal", "click TerminalMenu.buyButton", "show", "click TerminalMenu.backButton", "show");
				string[] shows = Shows(output, "MapViewer");
				Assert.Contains("desc: Buy ammo", shows[1]);
				Assert.Contains("buyCost: 30", shows[1]);
				Assert.Contains("availableCount: 16", shows[1]);
				Assert.DoesNotContain("menu TerminalMenu", shows[2]);
				Assert.Contains("room 106: Empty", shows[2]);
				// 50 for a full heal with 30 left: refused, the terminal stays open and is kept.
				Assert.Contains("desc: Restore health", shows[3]);
				Assert.Contains("buyCost: 50", shows[3]);
				Assert.Contains("room 102: HealTerminal", shows[4]);
				Assert.DoesNotContain("menu TerminalMenu", shows[4]);
				// Either way the terminal's neighbours open.
				Assert.Contains("room 100: Finish", shows[4]);
				Assert.Equal("30", Dec<Credits>(player.GetPref("Credits.data")));
				Assert.Equal("ChaingunAmmo*24 PistolAmmo*16", Dec<GlobalInventory>(player.GetPref("GlobalInventory.data2")));
				Assert.DoesNotContain("exception:", output);
			}
		}

		[Fact]
		public void BattleShotsMissCritAndKillWhileMonstersHitBackWithTheirAbilitiesAndThePerkTurnsTheCorpseIntoCredits()
		{
			using (HostRun player = Raider(20, "GhoulArmored GhoulArmored GhoulArmored", "Rifle1 TrooperAxe", "ChaingunAmmo*24"))
			{
				string[] shots = Repeat(Shoot, 8).SelectMany(c => new[] { c, "show" }).ToArray();
				string output = player.Run(ToBattle(shots.Concat(new[] { "click BattleViewer.playerIconButton", "show", Shoot, "wait 1",
					"click BattleViewer.weaponPanel.normalStateButton", "show", Shoot, "show" }).ToArray()));
				string[] shows = Shows(output, "BattleViewer");
				// A rifle shot (8) costs a round; two Armored ghouls hit back for 6 each.
				Assert.Contains("weaponPanel.ammoCount: 23", shows[1]);
				Assert.Contains("fxText: 8", shows[1]);
				Assert.Contains("nymericHeroHealth: 88", shows[1]);
				// A miss does half the damage, a crit double.
				Assert.Contains("fxText: 4", shows[2]);
				Assert.Contains("fxText: 16", shows[7]);
				// Double shell: the killed Armored ghoul gets up as a Ghoul, which then dies as a corpse.
				Assert.Contains("caption: Ghoul", shows[6]);
				Assert.Contains("caption: Corpse", shows[8]);
				// With the cooldown over and a corpse to use, the Trooper's perk is ready (its tutorial is shown once).
				Assert.Equal("1", player.GetPref("TutorialUltra.passed"));
				Assert.Contains("caption: Credits", shows[9]);
				Assert.Contains("nymericBar.value: 100", shows[9]);
				// Taking the credits is a turn (18 -> 12); they land on the balance.
				Assert.Contains("nymericHeroHealth: 12", shows[10]);
				Assert.Equal("100", Dec<Credits>(player.GetPref("Credits.data")));
				// The axe (endless) halves against the Armored ghoul's melee resistance: 5 -> 2.
				Assert.Contains("weaponPanel.ammoCount: 999", shows[10]);
				Assert.Contains("fxText: 2", shows[11]);
				Assert.DoesNotContain("exception:", output);
			}
		}

		// No monster of the shipped config buffs its allies, so this battle rule runs in-process on monsters joined as
		// Battle joins them: a living buffer adds 3 to each ally's hit, a killed one nothing.
		[Fact]
		public void ADamageBufferBuffsItsAlliesOnlyWhileAlive()
		{
			using (HostRun player = new HostRun())
			{
				UnityEngine.PlayerPrefs.FilePath = player.Prefs;
				Singleton<DifficultyManager>.Instance.Init();
				Singleton<DifficultyManager>.Instance.ParseLine(new[] { "9999", "100", "100" }, "#difficultycurve");
				Singleton<Monsters>.Instance.Init();
				Singleton<Monsters>.Instance.ParseLine(new[] { "Ghoul", "20", "4", "0", "30", "none" }, "#monsters");
				Singleton<Monsters>.Instance.ParseLine(new[] { "GhoulDamageBuffer", "20", "4", "0", "30", "AllyDamageBuffer" }, "#monsters");
				List<MonsterAvatar> monsters = new List<MonsterAvatar>
				{
					new MonsterAvatar(1, Monster.MnType.Ghoul, null), new MonsterAvatar(2, Monster.MnType.GhoulDamageBuffer, null),
				};
				monsters.ForEach(m => m.Init(null, monsters));

				Assert.Equal(7, monsters[0].Damage);
				monsters[1].Attacked(20);
				Assert.Equal(4, monsters[0].Damage);
			}
		}

		[Fact]
		public void ReloadByVideoRefillsTheEmptyWeaponOnce()
		{
			using (HostRun player = Raider(20, "Zombie Zombie Zombie", "Rifle1 TrooperAxe", "ChaingunAmmo*2"))
			{
				string output = player.Run(ToBattle("show", Shoot, Shoot, "show", "click BattleViewer.weaponPanel.reloadVideoAdsButton", "show", Shoot, "show"));
				string[] shows = Shows(output, "BattleViewer");
				Assert.DoesNotContain("reloadVideoAdsButton", shows[1]);
				Assert.Contains("weaponPanel.ammoCount: 0", shows[2]);
				Assert.Contains("reloadVideoAdsButton [button]", shows[2]);
				// The watched video fills the magazine and the stock (12 rounds) and takes a turn (85 -> 70).
				Assert.Contains("weaponPanel.ammoCount: 12", shows[3]);
				Assert.Contains("nymericHeroHealth: 70", shows[3]);
				Assert.DoesNotContain("reloadVideoAdsButton", shows[3]);
				Assert.Contains("weaponPanel.ammoCount: 11", shows[4]);
				Assert.Equal("1", player.GetPref("AdsManager.videoFreeAmmoPurchased"));
				Assert.DoesNotContain("exception:", output);
			}
		}

		[Fact]
		public void AnEmptyMagazineReloadsFromTheStockAndSecondLifeByVideoRestoresTheDeadPlayer()
		{
			using (HostRun player = Raider(20, "GhoulArmored GhoulArmored GhoulArmored", "Pistol1 TrooperAxe", "PistolAmmo*16"))
			{
				string output = player.Run(ToBattle(Repeat(Shoot, 8).Concat(new[] { "show", Shoot, "show", "click BattleViewer.weaponPanel.reloadButton", "show",
					Shoot, "show", "click SecondLifeMenu.videoAdsButton", "show" }).ToArray()));
				string[] shows = Shows(output, "BattleViewer");
				// The pistol's magazine (8) is empty: a shot does nothing and takes no turn; reload is offered.
				Assert.Contains("weaponPanel.ammoCount: 8", shows[1]);
				Assert.Contains("nymericHeroHealth: 12", shows[1]);
				Assert.Contains("reloadGO.reloadButton [button]", shows[1]);
				Assert.Contains("nymericHeroHealth: 12", shows[2]);
				// Reloading takes a turn (12 -> 2); the next shot spends a reloaded round and the player dies.
				Assert.Contains("nymericHeroHealth: 2", shows[3]);
				Assert.DoesNotContain("reloadButton", shows[3]);
				Assert.Contains("weaponPanel.ammoCount: 7", shows[4]);
				Assert.Contains("menu SecondLifeMenu", shows[4]);
				// The video brings the player back at full health; only the second-life video is spent.
				Assert.Contains("nymericHeroHealth: 100", shows[5]);
				Assert.DoesNotContain("menu SecondLifeMenu", shows[5]);
				Assert.Equal("1", player.GetPref("AdsManager.videoSecondLifePurchased"));
				Assert.Null(player.GetPref("AdsManager.videoFreeAmmoPurchased"));
				Assert.DoesNotContain("exception:", output);
			}
		}

		[Fact]
		public void GameOverShowsTheStatsAndGoesBackToTheMainMenu()
		{
			using (HostRun player = Raider(20, "GhoulArmored GhoulArmored GhoulArmored", "Rifle1 TrooperAxe", "ChaingunAmmo*24"))
			{
				string output = player.Run(ToBattle(Repeat(Shoot, 11).Concat(new[] { "show", "click SecondLifeMenu.noButton", "wait 4", "show",
					"click GameOverMenu.continueButton", "wait 2", "show" }).ToArray()));
				Assert.Contains("menu SecondLifeMenu", Shows(output, "BattleViewer")[1]);
				string[] shows = output.Split("menu GameOverMenu");
				// One kill of the ambush's two monsters, no credits, two rooms of six.
				Assert.Contains("raidStatsGroup.panels[0].barValue: 1/2", shows[1]);
				Assert.Contains("raidStatsGroup.panels[1].barValue: 0", shows[1]);
				Assert.Contains("raidStatsGroup.panels[2].barValue: 2/6", shows[1]);
				Assert.Contains("menu MainMenu", shows[1]);
				Assert.DoesNotContain("screen BattleViewer", shows[1].Split("menu MainMenu")[1]);
				Assert.Equal("1", player.GetPref("StatManager.TotalKills"));
				Assert.Equal("2", player.GetPref("StatManager.TotalRoomsExplored"));
				// The raid is lost: the raid id stays, the energy stays spent.
				Assert.Equal("1", player.GetPref("PlayerProgressManager.CurrentRaidId"));
				Assert.Equal("5", player.GetPref("EnergyManager.data1"));
				Assert.DoesNotContain("exception:", output);
			}
		}
	}
}
