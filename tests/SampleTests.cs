// The SDK sample's jobs from its start (the host with --sample): the init form starts the SDK and creates a profile,
// the menu opens each form, and each form's buttons call the SDK and show its answer in a pop-up.
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each test starts the host in sample mode, feeds it a list of commands and asserts on the
	/// single text output, where forms are listed as "form &lt;name&gt;" followed by their buttons
	/// and SDK answers appear as pop-up lines.
	/// </summary>
	public class SampleTests
	{
		// Starts the sample, initialises the SDK, opens the form from the menu and clicks its buttons ("Form.Handler").
		private static string Run(HostRun sample, string form, params string[] clicks)
		{
			// Forced here so that callers which pass in their own HostRun, as the profile and
			// properties tests do, need not set sample mode themselves.
			sample.Sample = true;
			// The two extra slots hold the init click and the menu click that always come first;
			// three clicks give five commands.
			string[] commands = new string[clicks.Length + 2];
			commands[0] = "click Core.initButton";
			commands[1] = "click HCSDKGUI.menu." + form;
			for (int i = 0; i < clicks.Length; i++)
			{
				// A bare "show" stays a command that lists the open form, while every other entry
				// becomes a click, so "Articles.Init" turns into "click Articles.Init".
				commands[i + 2] = clicks[i] == "show" ? "show" : "click " + clicks[i];
			}
			string output = sample.Run(commands);
			// Any test that goes through this helper fails on an error or exception line even when
			// its own asserts would pass.
			Assert.DoesNotContain("error:", output);
			Assert.DoesNotContain("exception:", output);
			return output;
		}

		/// <summary>
		/// Makes and disposes its own host, for tests that need no second start on the same host.
		/// </summary>
		private static string Run(string form, params string[] clicks)
		{
			using (HostRun sample = new HostRun())
			{
				return Run(sample, form, clicks);
			}
		}

		[Fact]
		public void InitialisingTheSdkCreatesAProfileAndOpensTheMenuAndAStoppedSdkCreatesNone()
		{
			using (HostRun sample = new HostRun { Sample = true })
			{
				// Built by hand rather than through the helper because it needs a "show" before
				// init and a stop of the SDK partway through.
				string[] o = sample.Run("show", "click Core.initButton", "show", "click HCSDKGUI.menu.profile", "click Profile.GetProfileQty",
					"click Profile.back", "click HCSDKGUI.menu.StopHCSDK", "click HCSDKGUI.menu.profile", "click Profile.NewProfile").Split("form menu");
				// Two pieces means "form menu" appears exactly once, from the "show" after init,
				// so o[0] is everything before the menu and o[1] everything after it.
				Assert.Equal(2, o.Length);
				Assert.Contains("form init\n  Initialize [button]", o[0]);
				Assert.DoesNotContain("form init", o[1]);
				// The single profile counted here is the default one that init creates.
				Assert.Contains("profileGetProfileQty() return 1", o[1]);
				// The same button that returns 1 while the SDK runs (see the next test) returns -3
				// once StopHCSDK has been clicked.
				Assert.Contains("createProfile() return -3", o[1]);
			}
		}

		[Fact]
		public void ProfileButtonsCreateActivateRenameAndDeleteAndTheProfilesLastToTheNextStart()
		{
			using (HostRun sample = new HostRun())
			{
				// Uses the shared host so that the second start below sees the profiles saved by
				// this run.
				string o = Run(sample, "profile", "Profile.NewProfile", "Profile.GetProfileQty", "Profile.ActivateNextProfile", "Profile.ActivatePrevProfile",
				"Profile.ActivateProfile", "Profile.GetIndexByProfileName", "Profile.RenameActiveProfile", "Profile.GetProfileNameByIndex",
				"Profile.DeleteProfile", "Profile.GetProfileQty", "Profile.ProfileNameExists");
				Assert.Contains("createProfile() return 1\n", o);
				Assert.Contains("profileGetProfileQty() return 2\n", o);
				Assert.Contains("ActivateNextProfile() return 0\n", o);
				Assert.Contains("ActivatePrevProfile() return 1\n", o);
				Assert.Contains("ActivateProfile() return True\n", o);
				Assert.Contains("getProfileIndexByName() return 0\n", o);
				Assert.Contains("RenameActiveProfile() return True\n", o);
				// This line prints the name RenameName rather than an index, which shows that the
				// rename took effect.
				Assert.Contains("getProfileIndexByName() return RenameName\n", o);
				Assert.Contains("DeleteProfile() return 0\n", o);
				// Two profiles before the delete leave one after it.
				Assert.Contains("profileGetProfileQty() return 1\n", o);
				Assert.Contains("profileNameExists() return False\n", o);

				// The profile left (TestProfile0) is still there at the next start, beside the default one that init creates.
				Assert.Contains("profileGetProfileQty() return 2\n", Run(sample, "profile", "Profile.GetProfileQty"));
			}
		}

		[Fact]
		public void PropertiesAreReadBackAndPermanentOnesAreKept()
		{
			using (HostRun sample = new HostRun())
			{
				string o = Run(sample, "properties", "Properties.SetAndGet", "Properties.Permanent");
				Assert.Contains("Properties.Get TEST contains TEST_VALUE\n", o);
				Assert.Contains("Properties.Get Permanent PPARAM contains PVALUE\n", o);
				// Read straight from the host's preferences after the run, so the permanent
				// property is checked as stored and not only as echoed in a pop-up.
				Assert.Equal("PVALUE", sample.GetPref("TalriNixSDK.Properties.PPARAM"));
			}
		}

		[Fact]
		public void PurchaseAndRestoreAreAnsweredUnpaidAndProductInfoListsTheStore()
		{
			string o = Run("purchases", "Purchases.PurchaseProduct", "Purchases.RestoreTransactions", "Purchases.GetCountOfProduct",
				"Purchases.IsProductSupported", "Purchases.RequestProductsInfo", "Purchases.GetProductById");
			// Neither purchase nor restore may print a callback line.
			Assert.DoesNotContain("PurchaseCallback", o);
			Assert.Contains("Number is 0\n", o);
			Assert.Contains("IsProductSupported return True\n", o);
			Assert.Contains("Product names: id = 0 price = com.talrinix.alvoro.1cases. id = 1 price = com.talrinix.alvoro.3cases.", o);
			Assert.Contains("Name of product is com.talrinix.alvoro.1cases\n", o);
		}

		[Fact]
		public void ArticlesInitShowsTheirButtonsAndFindsNoArticles()
		{
			// Three "show" commands give four pieces: o[1] runs from the first listing up to the
			// second, o[2] follows Init, and o[3] follows ShowButton.
			string[] o = Run("articles", "show", "Articles.Init", "show", "Articles.ShowButton", "show", "Articles.IsShown", "Articles.GetArticlesQuantity")
				.Split("form articles");
			Assert.Equal(4, o.Length);
			// Before Init the form has no ShowButton; Init's callback with Qty = 0 falls into this
			// same piece.
			Assert.DoesNotContain("ShowButton [button]", o[1]);
			Assert.Contains("ServerArticlesInitCallBack. channel = 0 , Qty = 0", o[1]);
			Assert.DoesNotContain("Init [button]", o[2]);
			Assert.Contains("ShowButton [button]", o[2]);
			Assert.DoesNotContain("ShowButton [button]", o[3]);
			// After ShowButton is pressed its button is replaced by HideButton.
			Assert.Contains("HideButton [button]", o[3]);
			Assert.Contains("ServerArticles IsShown() return False\n", o[3]);
			Assert.Contains("ServerArticles.isSupported() return 0\n", o[3]);
		}

		[Fact]
		public void BannersPrintWhenShownAndWhenOneThatPlaysIsStopped()
		{
			string o = Run("banners", "Baners.HCSmall", "Baners.HCSmall", "Baners.HCSmall", "Baners.HCFull", "Baners.HCFull", "show");
			Assert.Contains("form banners\n  HCSmall [button]\n  HCFull [button]", o);
			// The first press stops a banner that does not play: nothing is printed for it.
			Assert.Contains("TalriNixSDK small banner shown\nTalriNixSDK small banner stopped\nTalriNixSDK full-screen banner shown\n", o);
			// Splitting and subtracting one counts the occurrences, so exactly one stop is printed
			// across all five presses.
			Assert.Equal(1, o.Split("banner stopped").Length - 1);
		}

		[Fact]
		public void SocialNetworkLoginShowsItsButtonsUntilLogout()
		{
			string[] o = Run("socialNetworks", "SocialNetworks.Login", "show", "SocialNetworks.IsLogined", "SocialNetworks.Publish",
				"SocialNetworks.ShowAchievements", "SocialNetworks.Logout", "show", "SocialNetworks.NextNetwork").Split("form socialNetworks");
			// The two "show" commands give three pieces: o[0] ends with the login, o[1] covers the
			// logged-in form up to logout, and o[2] the form after logout.
			Assert.Equal(3, o.Length);
			Assert.Contains("LoginCB result = 0 network = 0", o[0]);
			Assert.Contains("Logout [button]", o[1]);
			Assert.DoesNotContain("Login [button]", o[1]);
			Assert.Contains("nativeIsLogined return True", o[1]);
			Assert.Contains("NetworkCB result = 1 network = 0", o[1]);
			Assert.Contains("ShowAchievementsCB result = 0", o[1]);
			Assert.Contains("LogoutCB result = 0 network = 0", o[1]);
			Assert.Contains("Login [button]", o[2]);
			Assert.DoesNotContain("Logout [button]", o[2]);
			Assert.Contains("Current network is GooglePlay", o[2]);
		}

		[Fact]
		public void LocalizationNextAndPrevWrapAround()
		{
			string o = Run("localization", "Localization.GetIndexOfNextLocalization", "Localization.GetIndexOfPrevLocalization",
				"Localization.GetIndexOfPrevLocalization", "Localization.GetShortNameOfActiveLocalization");
			// Next gives 1, Prev gives 0, and a second Prev from 0 wraps back to 1; the double
			// space is part of the printed message.
			Assert.Contains("Current index of localization is  1\nTalriNixSDK pop-up: Current index of localization is  0\n"
				+ "TalriNixSDK pop-up: Current index of localization is  1\n", o);
			Assert.Contains("Short name of localization is  ru\n", o);
		}

		[Fact]
		public void PromoFindsNoBonusesAndThePromoFormRateMeAndPopUpPrint()
		{
			string promo = Run("promo", "Promo.IsBonusesSupported", "Promo.CheckBonuses", "Promo.ShowPromoForm");
			// CheckBonuses finds nothing, so its pop-up text is empty.
			Assert.Contains("IsBonusesSupported return True\nTalriNixSDK pop-up: \n", promo);
			Assert.Contains("TalriNixSDK promo-code form\n", promo);
			string gui = Run("gui", "GUI.ShowRateMe", "GUI.ShowPopUp");
			// The rate-me window is printed first, then a pop-up reports that it is shown.
			Assert.Contains("TalriNixSDK rate-me window\nTalriNixSDK pop-up: window is shown:  True\n", gui);
			Assert.Contains("TalriNixSDK pop-up: Example PopUp\n", gui);
		}

		[Fact]
		public void ManifestHasNoMetadataAndTheDeviceNoConnection()
		{
			string o = Run("tools", "Tools.GetManifestMetadata", "Tools.ConnectionInfo");
			Assert.Contains("GetManifestMetadata return \n", o);
			// The sample reports no connection, with type and subtype both 0.
			Assert.Contains("ConnectionInfo: connected - False type - 0 subtype - 0\n", o);
		}
	}
}
