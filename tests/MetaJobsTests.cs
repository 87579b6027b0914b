// The main-menu jobs beside the mercenaries: opening goldboxes, the shop, the spaceship upgrade and expedition, quests,
// local notifications, ads pacing, the exit menu, the hidden debug menu and achievements. Each test plays a player who
// has passed the tutorial raid, through the host.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using AlvoRo;
using AlvoRo.BusinessLogic;
using Xunit;
using static Tests.HostRun;

namespace Tests
{
	public class MetaJobsTests
	{
		// A player on the main menu; unless dailyReward, the day's reward was already taken.
		private static HostRun Player(bool dailyReward = false)
		{
			HostRun p = new HostRun();
			p.SetPref("Tutorial1.passed", 1);
			if (!dailyReward)
			{
				p.SetPref("DailyRewards.data1", DateTime.Now.ToBinary().ToString());
			}
			return p;
		}

		private static void SetEncrypted<T>(HostRun p, string key, string value)
		{
			p.SetPref(key, Enc<T>(value));
		}

		private static string GetEncrypted<T>(HostRun p, string key)
		{
			string value = p.GetPref(key);
			return value == null ? null : Dec<T>(value);
		}

		[Fact]
		public void GoldboxOpensWhenDraggedUpAndDealsThreeGrantedCards()
		{
			using (HostRun p = Player())
			{
				SetEncrypted<GlobalInventory>(p, "GlobalInventory.data1", "1");
				string[] o = p.Run("click IntroScreen.skipButton", "click MainMenu.shopButton",
					"drag OpenGoldboxMenu.dragGoldbox 0 -50", "show", "drag OpenGoldboxMenu.dragGoldbox 0 50", "click OpenGoldboxMenu.backButton", "wait 1", "show").Split("menu MainMenu");

				// A short drag (released below y -10) snaps the box back unopened; back is ignored while a box opens.
				Assert.Contains("goldboxesCount: 1", o[1]);
				Assert.Equal(3, Regex.Matches(o[2], @"^extendPref\(Clone\)\.caption: ", RegexOptions.Multiline).Count);
				Assert.Equal("0", GetEncrypted<GlobalInventory>(p, "GlobalInventory.data1"));
				Assert.Equal("1", p.GetPref("StatManager.TotalCasesOpened"));
				// Seed 1 deals a location, a monster and 500 credits, each granted at once.
				Assert.Contains("extendPref(Clone).caption: Credits", o[2]);
				Assert.Equal("500", GetEncrypted<Credits>(p, "Credits.data"));
				Assert.DoesNotContain("exception:", o[2]);
			}
		}

		[Fact]
		public void ShopPurchaseAnsweredUnpaidGrantsNothing()
		{
			using (HostRun p = Player())
			{
				string o = p.Run("click IntroScreen.skipButton", "click MainMenu.shopButton", "click ShopMenu.cases1Button", "click ShopMenu.cases10Button", "show");

				Assert.Contains("menu ShopMenu", o);
				Assert.Contains("cases10Cost: 0.99 USD", o);
				Assert.DoesNotContain("shopButtonNotifLabel", o);
				Assert.Null(p.GetPref("AdsLocked"));
				Assert.Null(GetEncrypted<GlobalInventory>(p, "GlobalInventory.data1"));
				Assert.DoesNotContain("exception:", o);
			}
		}

		[Fact]
		public void HoldingUpgradePaysCreditsIntoTheShipAndStopsAtTheNextLevel()
		{
			using (HostRun p = Player())
			{
				SetEncrypted<Credits>(p, "Credits.data", "130");
				string[] o = p.Run("click IntroScreen.skipButton", "click MainMenu.spaceshipIcon.spaceshipNormalButton",
					"press SpaceshipMenu.upgradeButton", "wait 0.5", "show", "release SpaceshipMenu.upgradeButton",
					"press SpaceshipMenu.upgradeButton", "release SpaceshipMenu.upgradeButton",
					"press SpaceshipMenu.upgradeButton", "release SpaceshipMenu.upgradeButton", "show").Split("menu SpaceshipMenu");

				// 100 credits reach level 1 and the hold stops there, with 30 still on the account.
				Assert.Contains("level: Level 1", o[1]);
				Assert.Contains("upgradeProgress: 100/200", o[1]);
				// The next hold pays the last 30; with no credits left the third pays nothing.
				Assert.Contains("upgradeProgress: 130/200", o[2]);
				Assert.Equal("0", GetEncrypted<Credits>(p, "Credits.data"));
				Assert.Equal("1", GetEncrypted<Spaceship>(p, "Spaceship.data1"));
				Assert.Equal("130", GetEncrypted<Spaceship>(p, "Spaceship.data2"));
			}
		}

		[Fact]
		public void ExpeditionReturnsAfterItsTripTimeWithItemRewards()
		{
			using (HostRun p = Player())
			{
				SetEncrypted<Spaceship>(p, "Spaceship.data1", "1");
				p.Seed = 2;
				string[] o = p.Run("click IntroScreen.skipButton", "click MainMenu.spaceshipIcon.spaceshipNormalButton",
					"click SpaceshipMenu.exploreButton", "show", "click MainMenu.spaceshipIcon.spaceshipNormalButton",
					"click SpaceshipMenu.exploreButton", "wait 10", "show", "click MainMenu.spaceshipIcon.spaceshipTakeRewardButton",
					"click SpaceshipMenu.takeRewardButton", "show").Split("menu MainMenu");

				// A level 1 trip lasts 10 s (config spaceship table); exploring again while away is ignored.
				Assert.Matches(@"spaceshipIcon\.bar\.timer: 00:(09|10)", o[1]);
				Assert.Single(Regex.Matches(string.Join("", o), "send \\d+ in 00:00:\\d+: AlvoRo \\| The spaceship is back"));
				Assert.Contains("spaceshipIcon.spaceshipTakeRewardButton [button]", o[2]);
				Assert.StartsWith("Normal ", GetEncrypted<Spaceship>(p, "Spaceship.data3"));
				// Seed 2 brings one small credits pack (level 1: one item), paid at once.
				Assert.Equal("50", GetEncrypted<Credits>(p, "Credits.data"));
				Assert.DoesNotContain("spaceshipTakeRewardButton", o[3]);
			}
		}

		[Fact]
		public void CompletedQuestIsClaimedForCreditsOrGoldboxAndReplaced()
		{
			using (HostRun p = Player())
			{
				p.SetPref("Quests.data1", "9 3 3 15 3");
				p.SetPref("Quests.data2", "5 0 1 -1 0");
				p.SetPref("Quests.data3", "10 1 1 -1 0");
				string o = p.Run("click IntroScreen.skipButton", "click MainMenu.questsButton", "show", "click QuestMenu.questPanels[1].button",
					"click QuestMenu.questPanels[0].button", "click QuestMenu.questPanels[2].button", "show");

				Assert.Contains("questPanels[0].questDesc: Gather 3 ammo", o);
				Assert.Contains("questPanels[0].rewardValue: 15", o);
				Assert.Contains("questPanels[1].progress.progressText: 0/1", o);
				// A quest still in progress cannot be claimed.
				Assert.Contains("error: QuestMenu.questPanels[1].button is not interactable", o);
				Assert.Equal("15", GetEncrypted<Credits>(p, "Credits.data"));
				Assert.Equal("1", GetEncrypted<GlobalInventory>(p, "GlobalInventory.data1"));
				Assert.NotEqual("9 3 3 15 3", p.GetPref("Quests.data1"));
				Assert.Equal("5 0 1 -1 0", p.GetPref("Quests.data2"));
				Assert.NotEqual("10 1 1 -1 0", p.GetPref("Quests.data3"));
			}
		}

		[Fact]
		public void RemindersAreScheduledAtLaunchAndCancelledWhenSwitchedOff()
		{
			using (HostRun p = Player())
			{
				string on = p.Run();
				foreach (string days in new[] { "1", "3", "7", "14" })
				{
					Assert.Contains("in " + days + ".00:00:00: AlvoRo | ", on);
				}
				string id = p.GetPref("NotificationManager.LaunchReminder14Day");

				p.SetPref("NotificationManager.isEnabled", 0);
				string off = p.Run();
				Assert.Contains("LocalNotification: cancel " + id, off);
				Assert.DoesNotContain("LocalNotification: send", off);
				Assert.Equal("0", p.GetPref("NotificationManager.LaunchReminder14Day"));
			}
		}

		[Fact]
		public void InterstitialsShowFromTheThirdLaunchAlternatingNetworksUntilAPurchaseLocksThem()
		{
			string[] take = { "click IntroScreen.skipButton", "click DailyRewardMenu.takeRewardButton",
				"click MainMenu.spaceshipIcon.spaceshipTakeRewardButton", "click SpaceshipMenu.takeRewardButton", "show" };
			foreach ((int launches, bool adsLocked) in new[] { (0, false), (2, false), (2, true) })
			{
				using (HostRun p = Player(true))
				{
					p.SetPref("Game.LaunchCount", launches);
					if (adsLocked)
					{
						// As ShopMenu saves a successful purchase.
						p.SetPref("AdsLocked", 1);
					}
					SetEncrypted<Spaceship>(p, "Spaceship.data1", "1");
					SetEncrypted<Spaceship>(p, "Spaceship.data3", "NeedTakeReward 0 0");
					string o = p.Run(take);

					if (launches == 0 || adsLocked)
					{
						Assert.DoesNotContain("Fyber:", o);
						Assert.DoesNotContain("Chartboost:", o);
						// The rate prompt waits for the fourth raid of a session.
						Assert.DoesNotContain("menu RateGameMenu", o);
					}
					else
					{
						int fyber = o.IndexOf("Fyber: INTERSTITIAL shown", StringComparison.Ordinal);
						Assert.InRange(fyber, 0, o.IndexOf("Chartboost: interstitial shown", StringComparison.Ordinal));
					}
				}
			}
		}

		[Fact]
		public void RatePromptOpensOnTheMainMenuAfterTheFourthRaidOfTheSession()
		{
			using (HostRun p = Player())
			{
				// Only location 3 and the Armored ghoul are unlocked and no second-life video is left today. Seeded as it
				// starts (after the slot spin), each raid has three Armored ghouls next to the start, who kill the Trooper
				// in six shots.
				SetEncrypted<Locations>(p, "Locations.data", "3");
				SetEncrypted<Monsters>(p, "Monsters.data", "1");
				p.SetPref("AdsManager.lastSecondLifeVideoPurchased", DateTime.Now.ToBinary().ToString());
				p.SetPref("AdsManager.videoSecondLifePurchased", 3);
				string[] raid = new[] { "click MercenariesListViewer.mercIcons[0].button", "click MercenariesListViewer.raidButton", "wait 1.9",
					"seed 9", "click RaidMenu.startRaidButton", "wait 3.2", "tap Start", "tap Ambush" }.Concat(Enumerable.Repeat("press BattleViewer.panels[0]", 6))
					.Concat(new[] { "wait 1.8", "click GameOverMenu.continueButton", "wait 0.6", "show" }).ToArray();
				string output = p.Run(new[] { "click IntroScreen.skipButton" }.Concat(Enumerable.Repeat(raid, 4).SelectMany(r => r))
					.Concat(new[] { "click RateGameMenu.rateNowButton", "show" }).ToArray());
				string[] o = output.Split("menu MainMenu");

				// A first launch shows no ads: the prompt waits for the fourth lost raid of the session.
				Assert.DoesNotContain("menu RateGameMenu", o[3]);
				Assert.Contains("menu RateGameMenu", o[4]);
				Assert.Contains("OpenURL: market://details?id=YOUR_APP_ID", o[4]);
				Assert.DoesNotContain("menu RateGameMenu", o[5]);
				Assert.Equal("1", p.GetPref("GameWasRated"));
				Assert.DoesNotContain("exception:", output);
			}
		}

		[Fact]
		public void EscapeOnTheMainMenuAloneAsksBeforeQuitting()
		{
			using (HostRun p = Player())
			{
				string[] o = p.Run("click IntroScreen.skipButton", "click MainMenu.questsButton", "key escape", "show", "key escape", "show",
					"key escape", "show", "key escape", "click ExitMenu.exitButton").Split("menu MainMenu");

				// Escape from another menu only closes that menu.
				Assert.DoesNotContain("menu ExitMenu", o[1]);
				Assert.Contains("menu ExitMenu", o[2]);
				Assert.DoesNotContain("menu ExitMenu", o[3]);
				Assert.EndsWith("the game quit (Application.Quit)\n", o[3]);
			}
		}

		[Fact]
		public void DebugButtonIsHiddenInRelease()
		{
			using (HostRun p = Player())
			{
				string o = p.Run("click IntroScreen.skipButton", "show", "click MainMenu.debugButton");

				Assert.Contains("menu MainMenu", o);
				Assert.DoesNotContain("debugButton [button]", o);
				Assert.Contains("error: MainMenu.debugButton is not a visible button", o);
			}
		}

		[Fact]
		public void AchievementsSyncOnlyWhenSignedInAndLastToTheNextLaunch()
		{
			string[] play = { "click IntroScreen.skipButton", "click MainMenu.achievsButton", "click MainMenu.questsButton", "click QuestMenu.questPanels[0].button" };
			foreach (bool signedIn in new[] { true, false })
			{
				using (HostRun p = Player())
				{
					p.SetPref("Quests.data1", "9 3 3 15 3");
					p.SetPref("Quests.data2", "7 0 2 20 0");
					if (!signedIn)
					{
						p.SetPref("SocialManager.loginFailed", 1);
					}
					string o = p.Run(play);

					Assert.Contains("TalriNixSDK achievements window: Amazon", o);
					// The 15 credits claimed complete the credits quest: FirstQuest (2) reaches 100 %.
					Assert.Equal(signedIn, Regex.IsMatch(o, "achievements synced: Amazon .* 2=100 "));
					Assert.Equal(signedIn, o.Contains("achievements synced"));
					if (signedIn)
					{
						// The device keeps what the whole percents leave out: the 15 credits are 0.3 % of ToTheRest (10).
						Assert.Matches("(^| )10_0.3( |$)", p.GetPref("AchievManager.data1"));
						// The service keeps the progress: at the next launch its answer to the first sync restores it.
						p.SetPref("Quests.data1", "9 3 3 15 3");
						p.Run(play);
						Assert.Matches("(^| )2_100( |$)", p.GetPref("AchievManager.data1"));
					}
				}
			}
		}
	}
}
