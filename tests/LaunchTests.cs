// The launch job: the Loader parses the config and loads scene "alvoro", the intro shows and closes, then a first run
// begins the tutorial raid and a later run opens the main menu with the daily reward.
using Xunit;

namespace Tests
{
	public class LaunchTests
	{
		[Fact]
		public void FirstRunBeginsTheTutorialRaidAndTheNextOpensTheMainMenu()
		{
			using (HostRun player = new HostRun())
			{
				string[] first = player.Run("show", "wait 3", "show").Split("screen IntroScreen");
				Assert.Equal(2, first.Length);
				Assert.Contains("menu LoadingMapMenu", first[1]);

				string[] second = player.Run("show", "click IntroScreen.skipButton", "show").Split("screen IntroScreen");
				Assert.Equal(2, second.Length);
				Assert.Contains("menu MainMenu", second[1]);
				Assert.Contains("menu DailyRewardMenu", second[1]);
				Assert.DoesNotContain("exception:", second[0] + second[1]);
			}
		}
	}
}
