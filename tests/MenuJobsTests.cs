// The jobs of the main menu, each reached from the program's start as a player would: the daily reward, the hub's
// buttons, choosing a mercenary, perk upgrades, the arsenal, monster info, energy, settings, the chosen language and
// the credits counter; then the rules they rest on (refusals, limits, branches).
using System;
using AlvoRo;
using AlvoRo.BusinessLogic;
using Xunit;
using static Tests.HostRun;

namespace Tests
{
	/// <summary>
	/// Each test seeds a fresh prefs file through HostRun, runs the host and checks both the
	/// printed screens and the saved prefs. Every Run call is a separate process, so the prefs file
	/// is the only state that passes from one Run to the next within a test.
	/// </summary>
	public class MenuJobsTests
	{
		/// <summary>
		/// Every start opens on the intro screen, so each command list begins by closing it to
		/// reach the main menu.
		/// </summary>
		private const string Skip = "click IntroScreen.skipButton";
		/// <summary>
		/// The first icon of the mercenary list; the tests treat it as the Trooper that a new
		/// player already owns, while mercIcons[1] is a locked one.
		/// </summary>
		private const string Trooper = "click MercenariesListViewer.mercIcons[0].button";
		/// <summary>
		/// Saved as RaidMenu.data2: three monster slots with the middle one empty, so slot 1 opens
		/// no info while slots 0 and 2 show the Zombie and the Ghoul.
		/// </summary>
		private const string RaidSlots = "Zombie None Ghoul";

		// A player past the tutorial raid, with today's daily reward taken unless the test says otherwise.
		private static HostRun Player()
		{
			// The new HostRun gets its own temporary prefs file; the two SetPref calls below are
			// written to it before the host starts.
			HostRun player = new HostRun();
			player.SetPref("Tutorial1.passed", 1);
			// The time of the last daily reward, as DateTime.ToBinary text; "now" means today's
			// reward counts as taken, so the daily reward menu stays shut. A test that sets this
			// key again overwrites it.
			player.SetPref("DailyRewards.data1", DateTime.Now.ToBinary().ToString());
			return player;
		}

		// The output of each `show` (the main menu is open in all of them): [1] is the first.
		private static string[] Shows(string output)
		{
			// A show's lines before its "menu MainMenu" marker fall into the previous segment, and
			// lines printed by later commands fall into the current one until the next show. So
			// shows[i] holds the i-th show from the marker on, plus the output up to the next
			// show.
			return output.Split("menu MainMenu");
		}

		[Fact]
		public void DailyRewardIsGrantedOnceADayAndMovesToTheNext()
		{
			// Player() is not used here, so no reward time is saved and the daily reward is due at
			// the first start.
			using (HostRun player = new HostRun())
			{
				player.SetPref("Tutorial1.passed", 1);
				string[] shows = Shows(player.Run(Skip, "show", "click DailyRewardMenu.takeRewardButton", "show"));
				Assert.Contains("menu DailyRewardMenu", shows[1]);
				Assert.Contains("rewardsParent.dailyRewardPrefab(Clone).border.caption: today", shows[1]);
				Assert.DoesNotContain("taken", shows[1]);
				Assert.DoesNotContain("menu DailyRewardMenu", shows[2]);
				// The first reward is a bullet cage: 16 pistol rounds beside the start ammo.
				Assert.Equal("ChaingunAmmo*24 PistolAmmo*16", Dec<GlobalInventory>(player.GetPref("GlobalInventory.data2")));
				// DailyRewards.data2 is the index of the next reward: unset before, 1 after the
				// first reward is taken.
				Assert.Equal("1", player.GetPref("DailyRewards.data2"));

				// A second process on the same prefs: the reward saved as taken today keeps the
				// menu shut, and the index stays at 1.
				string again = player.Run(Skip, "show");
				Assert.DoesNotContain("menu DailyRewardMenu", again);
				Assert.Equal("1", player.GetPref("DailyRewards.data2"));
				Assert.DoesNotContain("exception:", again);
			}
		}

		[Fact]
		public void DailyRewardMarksTheTakenOnesAndWrapsAfterTheLast()
		{
			using (HostRun player = new HostRun())
			{
				player.SetPref("Tutorial1.passed", 1);
				// Twenty-five hours after the last reward, the next one is due; index 15 makes it
				// the sixteenth, with the fifteen before it shown as taken.
				player.SetPref("DailyRewards.data1", DateTime.Now.AddHours(-25).ToBinary().ToString());
				player.SetPref("DailyRewards.data2", 15);
				// Escape closes the reward menu without the take button, yet the asserts below
				// show the reward granted all the same.
				string[] shows = Shows(player.Run(Skip, "show", "key escape", "show"));
				// Splitting on the marker gives one more piece than there are matches, hence the
				// minus one: 16 pieces means 15 taken rewards.
				Assert.Equal(15, shows[1].Split("okay.caption: taken").Length - 1);
				Assert.Contains("border.caption: today", shows[1]);
				Assert.DoesNotContain("menu DailyRewardMenu", shows[2]);
				// The last reward, a super bullet pack, adds 24 chaingun rounds; the next is the first again.
				Assert.Equal("ChaingunAmmo*48", Dec<GlobalInventory>(player.GetPref("GlobalInventory.data2")));
				// 24 start rounds plus 24 give the 48 above, and the index wraps from 15 back to
				// 0.
				Assert.Equal("0", player.GetPref("DailyRewards.data2"));
			}
		}

		[Fact]
		public void MainMenuButtonsOpenQuestsShopSettingsAchievementsAndTheStorePage()
		{
			using (HostRun player = Player())
			{
				string o = player.Run(Skip, "click MainMenu.questsButton", "show", "click QuestMenu.buttonOk",
					"click MainMenu.shopButton", "show", "click ShopMenu.backButton",
					"click MainMenu.settingsButton", "show", "click SettingsMenu.buttonBack",
					"click MainMenu.achievsButton", "click MainMenu.basketButton", "show");
				string[] shows = Shows(o);
				Assert.Contains("menu QuestMenu", shows[1]);
				Assert.Contains("menu ShopMenu", shows[2]);
				// With GlobalInventory.data1 unset, the shop button has no badge; in the goldbox
				// test, data1 holds 2 and the badge shows it.
				Assert.DoesNotContain("shopButtonNotifLabel", shows[2]);
				Assert.Contains("menu SettingsMenu", shows[3]);
				// The achievements and basket buttons open no menu. One prints an achievements
				// window line; the other goes through Application.OpenURL, which prints the URL,
				// so shows[4] contains no menu line.
				Assert.Contains("achievements window", o);
				Assert.Contains("OpenURL: market://", o);
				Assert.DoesNotContain("menu ", shows[4]);
				Assert.DoesNotContain("exception:", o);
			}
		}

		[Fact]
		public void GoldboxBadgeShowsTheCountAndLeadsToTheGoldboxes()
		{
			using (HostRun player = Player())
			{
				// The goldbox count, stored encrypted with GlobalInventory's password, as the game
				// saves it.
				player.SetPref("GlobalInventory.data1", Enc<GlobalInventory>("2"));
				string[] shows = Shows(player.Run(Skip, "click MainMenu.shopButton", "show"));
				Assert.Contains("shopButtonNotifLabel.notificationValue: 2", shows[1]);
				Assert.Contains("menu OpenGoldboxMenu", shows[1]);
				// With goldboxes in stock, the shop button opens the goldbox menu instead of the
				// shop.
				Assert.DoesNotContain("menu ShopMenu", shows[1]);
			}
		}

		[Fact]
		public void ALockedMercenaryOnlyShakesTheGoldboxAndAnUnlockedOneOpensItsPanel()
		{
			using (HostRun player = Player())
			{
				// Ten credits match the first perk level's cost of 10, which the upgrade test
				// shows as upgradeCost, so the badge shows "!".
				player.SetPref("Credits.data", Enc<Credits>("10"));
				string[] shows = Shows(player.Run(Skip, "click MercenariesListViewer.mercIcons[1].button", "show", Trooper, "show"));
				Assert.DoesNotContain("mercActionsPanel", shows[1]);
				Assert.Contains("mercActionsPanel.raidButton [button]", shows[2]);
				Assert.Contains("mercActionsPanel.upgradeButton [button]", shows[2]);
				// The start rifle with its 24 rounds, and the badge: 10 credits pay a first perk level.
				Assert.Contains("mercActionsPanel.arsenalButton.ammoCount: 24", shows[2]);
				Assert.Contains("mercActionsPanel.label.caption: !", shows[2]);
			}
		}

		[Fact]
		public void UpgradingAPerkPaysCreditsRaisesHealthIsSavedAndAdvancesTheQuest()
		{
			using (HostRun player = Player())
			{
				player.SetPref("Credits.data", Enc<Credits>("25"));
				// A saved upgrade quest; after one upgrade only its second number changes, from 0
				// to 1.
				player.SetPref("Quests.data1", (int)Quest.QtType.UpgradeMercenarie + " 0 1 30 0");
				string[] shows = Shows(player.Run(Skip, Trooper, "click MercenariesListViewer.upgradeButton", "show", "click MercenarieMenu.upgradeButton", "show"));
				Assert.Contains("mercHealth: 100", shows[1]);
				Assert.Contains("upgradeCost: 10", shows[1]);
				Assert.DoesNotContain("healthPerk.label", shows[1]);
				// One level: health goes from 100 + 5 = 105, credits from 25 - 10 = 15, and the
				// next level costs 20.
				Assert.Contains("mercHealth: 105", shows[2]);
				Assert.Contains("healthPerk.label.labelText: 1", shows[2]);
				Assert.Contains("upgradeCost: 20", shows[2]);
				Assert.Contains("creditsBar.counter: 15", shows[2]);
				// The third field of the Trooper's record becomes 1 here; after the refused
				// upgrade below it stays 0.
				Assert.StartsWith((int)Mercenarie.MercType.Trooper + "&1&1&0&0&0&1", Dec<Mercenaries>(player.GetPref("Mercenaries.data")));
				Assert.Equal("15", Dec<Credits>(player.GetPref("Credits.data")));
				Assert.Equal((int)Quest.QtType.UpgradeMercenarie + " 1 1 30 0", player.GetPref("Quests.data1"));
			}
		}

		[Fact]
		public void AnUpgradeWithoutEnoughCreditsIsRefused()
		{
			using (HostRun player = Player())
			{
				// Five credits are below the first level's cost of 10, so health, credits and the
				// saved record stay as they were.
				player.SetPref("Credits.data", Enc<Credits>("5"));
				string[] shows = Shows(player.Run(Skip, Trooper, "click MercenariesListViewer.upgradeButton", "click MercenarieMenu.upgradeButton", "show"));
				Assert.Contains("mercHealth: 100", shows[1]);
				Assert.DoesNotContain("healthPerk.label", shows[1]);
				Assert.Equal("5", Dec<Credits>(player.GetPref("Credits.data")));
				Assert.StartsWith((int)Mercenarie.MercType.Trooper + "&1&0&0&0&0&1", Dec<Mercenaries>(player.GetPref("Mercenaries.data")));
			}
		}

		[Fact]
		public void ArsenalEquipsUnequipsSwapsAndSellsWeaponsAndClosesOnTheLastSale()
		{
			using (HostRun player = Player())
			{
				// A spare pistol beside the Trooper's rifle, which gives the arsenal its two
				// pages.
				player.SetPref("GlobalInventory.data3", Enc<GlobalInventory>("Pistol1*1"));
				// A drag by -60 on x pages forward to the pistol, and one by +60 pages back to the
				// rifle before the first sale.
				string o = player.Run(Skip, Trooper, "click MercenariesListViewer.arsenalButton", "show",
					"click ArsenalMenu.equipButton", "show", "click ArsenalMenu.equipButton",
					"drag ArsenalMenu.swipeHandler -60 0", "click ArsenalMenu.equipButton", "show",
					"drag ArsenalMenu.swipeHandler 60 0", "click ArsenalMenu.showSellButton", "click ArsenalMenu.sellButton", "show",
					"click ArsenalMenu.showSellButton", "click ArsenalMenu.sellButton", "key escape", "show");
				string[] shows = Shows(o);
				Assert.Contains("middleCard.caption: Rifle", shows[1]);
				Assert.Contains("buttonTakeCaption: Put away", shows[1]);
				Assert.Contains("currentPage: 1/2", shows[1]);
				Assert.Contains("buttonTakeCaption: Take", shows[2]);
				// Paged to the spare pistol and equipped it in place of the rifle.
				Assert.Contains("middleCard.caption: Pistol", shows[3]);
				Assert.Contains("buttonTakeCaption: Put away", shows[3]);
				// The rifle sold for 15; the pistol left is still the equipped one.
				Assert.Contains("currentPage: 1/1", shows[4]);
				Assert.Contains("middleCard.caption: Pistol", shows[4]);
				Assert.Contains("buttonTakeCaption: Put away", shows[4]);
				// The rifle's sale brings credits from 0 to 15.
				Assert.Contains("creditsBar.counter: 15", shows[4]);
				// Selling the last card closes the menu through the menu manager: the panel shows the axe's ammo and
				// Escape on the main menu opens the exit menu.
				Assert.DoesNotContain("menu ArsenalMenu", shows[5]);
				Assert.Contains("arsenalButton.ammoCount: 999", shows[5]);
				Assert.Contains("menu ExitMenu", shows[5]);
				// Only the axe is left on the Trooper, and the spare list that held the pistol is
				// empty.
				Assert.Equal("TrooperAxe", Dec<GlobalInventory>(player.GetPref("GlobalInventory.trooper")));
				Assert.Equal("", Dec<GlobalInventory>(player.GetPref("GlobalInventory.data3")));
				// 15 for the rifle and 20 for the pistol make 35.
				Assert.Equal("35", Dec<Credits>(player.GetPref("Credits.data")));
				Assert.DoesNotContain("exception:", o);
				Assert.DoesNotContain("error:", o);
			}
		}

		[Fact]
		public void ArsenalStaysShutForAMercenaryWithOnlyHisAxe()
		{
			using (HostRun player = Player())
			{
				player.SetPref("Mercenaries.data", Enc<Mercenaries>((int)Mercenarie.MercType.Trooper + "&1&0&0&0&0&1"));
				player.SetPref("GlobalInventory.data4", Enc<GlobalInventory>("Trooper"));
				// The Trooper carries only TrooperAxe and there is no spare weapon, so the arsenal
				// button opens nothing and the panel shows the axe's 999.
				player.SetPref("GlobalInventory.trooper", Enc<GlobalInventory>("TrooperAxe"));
				string[] shows = Shows(player.Run(Skip, Trooper, "click MercenariesListViewer.arsenalButton", "show"));
				Assert.Contains("arsenalButton.ammoCount: 999", shows[1]);
				Assert.DoesNotContain("menu ArsenalMenu", shows[1]);
			}
		}

		[Fact]
		public void MonsterInfoShowsValuesAndAbilitiesAndMarksTheMonsterViewed()
		{
			using (HostRun player = Player())
			{
				player.SetPref("RaidMenu.data1", 1);
				player.SetPref("RaidMenu.data2", RaidSlots);
				player.SetPref("RaidMenu.data3", 0);
				string[] shows = Shows(player.Run(Skip, Trooper, "click MercenariesListViewer.raidButton",
					"click RaidMenu.slots[1].button", "show", "click RaidMenu.slots[0].button", "show",
					"click MonsterInfoMenu.backButton", "click RaidMenu.slots[2].button", "show"));
				// The unknown monster's slot opens nothing.
				Assert.DoesNotContain("menu MonsterInfoMenu", shows[1]);
				// The config's difficulty curve is 100% at raid 1, so the table values show.
				string zombie = shows[2].Substring(shows[2].IndexOf("menu MonsterInfoMenu"));
				Assert.Contains("monsterName: Zombie", zombie);
				Assert.Contains("monsterHealth: 30", zombie);
				Assert.Contains("monsterDamage: 5", zombie);
				Assert.Contains("abilityDescs[0]: Strong first hit", zombie);
				Assert.Contains("abilityDescs[1]: Heals allies", zombie);
				Assert.DoesNotContain("No abilities", zombie);
				string ghoul = shows[3].Substring(shows[3].IndexOf("menu MonsterInfoMenu"));
				Assert.Contains("monsterName: Ghoul", ghoul);
				Assert.Contains("monsterNoAbilities: No abilities", ghoul);
				// The viewed monsters are saved in the order they were opened, Zombie then Ghoul,
				// separated by a space.
				Assert.Equal((int)Monster.MnType.Zombie + " " + (int)Monster.MnType.Ghoul, Dec<Monsters>(player.GetPref("Monsters.data2")));
			}
		}

		[Fact]
		public void WithoutEnergyTheVideoGivesOneAndThePurchaseIsAnsweredUnpaid()
		{
			using (HostRun player = Player())
			{
				player.SetPref("EnergyManager.data1", 0);
				// At 1500 s per unit, 100 s already passed leaves 1400 s, or 23:20, so only the
				// "23:" prefix is checked.
				player.SetPref("EnergyManager.data2", DateTime.Now.AddSeconds(-100).ToBinary().ToString());
				player.SetPref("RaidMenu.data1", 1);
				player.SetPref("RaidMenu.data2", RaidSlots);
				player.SetPref("RaidMenu.data3", 0);
				string[] shows = Shows(player.Run(Skip, Trooper, "click MercenariesListViewer.raidButton", "click RaidMenu.startRaidButton", "show",
					"click NoEnergyMenu.buyEnergyButton", "show", "click NoEnergyMenu.freeEnergyButton", "show"));
				// The next unit of energy is 1400 s away.
				Assert.Contains("energyStateUpdater.timer: 23:", shows[1]);
				Assert.Contains("menu NoEnergyMenu", shows[1]);
				Assert.Contains("menu NoEnergyMenu", shows[2]);
				// The purchase button leaves the no-energy menu open and writes no AdsLocked key.
				Assert.Null(player.GetPref("AdsLocked"));
				Assert.DoesNotContain("menu NoEnergyMenu", shows[3]);
				Assert.Contains("menu RaidMenu", shows[3]);
				Assert.Equal("1", player.GetPref("EnergyManager.data1"));
				// The free video adds one unit of energy and counts one video for the day.
				Assert.Equal("1", player.GetPref("AdsManager.videoPurchased"));
			}
		}

		[Fact]
		public void EnergyRefillsOneUnitPer1500SecondsWhileTheGameIsOff()
		{
			using (HostRun player = Player())
			{
				player.SetPref("EnergyManager.data1", 0);
				// 3100 s give two whole units of 1500 s and 100 s toward the third, so the timer
				// again shows 1400 s, 23:20.
				player.SetPref("EnergyManager.data2", DateTime.Now.AddSeconds(-3100).ToBinary().ToString());
				string o = player.Run(Skip, "show");
				Assert.Equal("2", player.GetPref("EnergyManager.data1"));
				Assert.Contains("energyStateUpdater.timer: 23:", o);
			}
		}

		[Fact]
		public void TheFreeEnergyVideoIsNotOfferedAfterThreeADay()
		{
			using (HostRun player = Player())
			{
				player.SetPref("EnergyManager.data1", 0);
				player.SetPref("EnergyManager.data2", DateTime.Now.ToBinary().ToString());
				// Three videos counted an hour ago use up the day's limit, so the free button is
				// hidden. The host then reports the click as an error, and the energy stays at 0.
				player.SetPref("AdsManager.lastFreeVideoPurchased", DateTime.Now.AddHours(-1).ToBinary().ToString());
				player.SetPref("AdsManager.videoPurchased", 3);
				player.SetPref("RaidMenu.data1", 1);
				player.SetPref("RaidMenu.data2", RaidSlots);
				player.SetPref("RaidMenu.data3", 0);
				string o = player.Run(Skip, Trooper, "click MercenariesListViewer.raidButton", "click RaidMenu.startRaidButton", "show", "click NoEnergyMenu.freeEnergyButton");
				Assert.Contains("menu NoEnergyMenu", o);
				Assert.Contains("error: NoEnergyMenu.freeEnergyButton is not a visible button", o);
				Assert.Equal("0", player.GetPref("EnergyManager.data1"));
			}
		}

		[Fact]
		public void SettingsToggleMusicSoundNotificationsChangeLanguageAndShowCreditsAndProgress()
		{
			using (HostRun player = Player())
			{
				player.SetPref("StatManager.TotalKills", 7);
				// The toggles start On and each click turns one off. The single buttonLang click
				// moves to language 1, whose captions in shows[2] are Russian.
				string o = player.Run(Skip, "click MainMenu.settingsButton", "show",
					"click SettingsMenu.musicToggle", "click SettingsMenu.soundsToggle", "click SettingsMenu.notificationsToggle",
					"click SettingsMenu.buttonLang", "show", "click SettingsMenu.buttonCredits", "show", "click CreditsMenu.buttonBack",
					"click SettingsMenu.buttonStats", "show");
				string[] shows = Shows(o);
				Assert.Contains("musicToggle.caption: On", shows[1]);
				Assert.Contains("notificationsToggle.caption: On", shows[1]);
				Assert.Contains("musicToggle.caption: Выкл", shows[2]);
				Assert.Contains("soundsToggle.caption: Выкл", shows[2]);
				Assert.Contains("notificationsToggle.caption: Выкл", shows[2]);
				Assert.Contains("settingsButton.caption: Настройки", shows[2]);
				Assert.Contains("version: Версия " + BuildConfiguration.CurrentVersionFull, shows[3]);
				Assert.Contains("menu TotalProgressMenu", shows[4]);
				// The first stat panel shows the seeded StatManager.TotalKills of 7.
				Assert.Contains("statPanels[0].barValue: 7", shows[4]);
				// Notifications off cancels the pending reminders.
				Assert.Contains("LocalNotification: cancel 1", o);
				Assert.Equal("0", player.GetPref("SoundManager.isMusic"));
				Assert.Equal("0", player.GetPref("SoundManager.isSound"));
				Assert.Equal("0", player.GetPref("NotificationManager.isEnabled"));
				Assert.Equal("1", player.GetPref("LocalizationManager.currentLang"));
			}
		}

		[Fact]
		public void TextsAreShownInTheSavedLanguage()
		{
			using (HostRun player = new HostRun())
			{
				player.SetPref("Tutorial1.passed", 1);
				// Language 2 shows German texts. The daily reward is not marked taken here, so its
				// window opens with its caption.
				player.SetPref("LocalizationManager.currentLang", 2);
				string o = player.Run(Skip, "show");
				Assert.Contains("window.caption: Tägliche Belohnung", o);
				Assert.Contains("shopButton.caption: Laden", o);
				// The reminder is scheduled one day ahead, printed as a TimeSpan of 1.00:00:00.
				Assert.Contains("LocalNotification: send 1 in 1.00:00:00: AlvoRo | Dein Trupp", o);
			}
		}

		[Fact]
		public void CreditsCounterCountsToTheNewBalanceInGroupsOfThree()
		{
			using (HostRun player = Player())
			{
				// A seven-digit balance shows the grouping as 1 234 467. The reward taken 25 hours
				// ago makes index 2 due, so the third reward comes next.
				player.SetPref("Credits.data", Enc<Credits>("1234467"));
				player.SetPref("DailyRewards.data1", DateTime.Now.AddHours(-25).ToBinary().ToString());
				player.SetPref("DailyRewards.data2", 2);
				string[] shows = Shows(player.Run(Skip, "show", "click DailyRewardMenu.takeRewardButton", "show"));
				Assert.Contains("creditsBar.counter: 1 234 467", shows[1]);
				// The third daily reward is a medium credits pack of 100.
				Assert.Contains("creditsBar.counter: 1 234 567", shows[2]);
				// The saved balance is the plain number, without the group spaces of the counter.
				Assert.Equal("1234567", Dec<Credits>(player.GetPref("Credits.data")));
			}
		}
	}
}
