// Stands in for the Chartboost ads plug-in (namespace ChartboostSDK) as Client/AdsManager.cs calls it:
// an interstitial is always ready, and a shown interstitial closes at once. Nothing is downloaded or shown; each
// interstitial shown is printed to stdout as one line.
namespace ChartboostSDK
{
	public class CBLocation
	{
		public static CBLocation HomeScreen { get; } = new CBLocation();
	}

	public static class Chartboost
	{
		public static void cacheInterstitial(CBLocation location)
		{
		}

		public static void showInterstitial(CBLocation location)
		{
			System.Console.WriteLine("Chartboost: interstitial shown and closed");
		}
	}
}
