// Stands in for the Fyber ads plug-in (namespace FyberPlugin) as Client/FyberController.cs and root
// FyberExample.cs call it: an ad is always available. A request raises AdAvailable at once; Ad.Start()
// raises AdStarted and then AdFinished with status OK and "CLOSE_FINISHED", so a video counts as watched
// to the end and an interstitial closes at once. Nothing is downloaded or shown; each ad started is printed to stdout
// as one line.
using System;

namespace FyberPlugin
{
	public enum AdFormat
	{
		INTERSTITIAL,
		REWARDED_VIDEO
	}

	public enum AdStatus
	{
		OK,
		AD_NOT_AVAILABLE
	}

	public class Fyber
	{
		private Fyber()
		{
		}

		public static Fyber With(string appId)
		{
			return new Fyber();
		}

		public Fyber WithSecurityToken(string securityToken)
		{
			return this;
		}

		public Fyber WithManualPrecaching()
		{
			return this;
		}

		public void Start()
		{
		}
	}

	public static class FyberLogger
	{
		public static void EnableLogging(bool enable)
		{
		}
	}

	public static class FyberCallback
	{
		public static event Action<string> NativeError;
		public static event Action<Ad> AdAvailable;
		public static event Action<AdFormat> AdNotAvailable;
		public static event Action<RequestError> RequestFail;
		public static event Action<Ad> AdStarted;
		public static event Action<AdResult> AdFinished;

		internal static void RaiseAdAvailable(Ad ad)
		{
			if (AdAvailable != null) AdAvailable(ad);
		}

		internal static void RaiseAdStarted(Ad ad)
		{
			if (AdStarted != null) AdStarted(ad);
		}

		internal static void RaiseAdFinished(AdResult result)
		{
			if (AdFinished != null) AdFinished(result);
		}
	}

	public abstract class Requester
	{
		private readonly AdFormat format;

		protected Requester(AdFormat format)
		{
			this.format = format;
		}

		public void Request()
		{
			FyberCallback.RaiseAdAvailable(new Ad(format));
		}
	}

	public class InterstitialRequester : Requester
	{
		private InterstitialRequester() : base(AdFormat.INTERSTITIAL)
		{
		}

		public static InterstitialRequester Create()
		{
			return new InterstitialRequester();
		}
	}

	public class RewardedVideoRequester : Requester
	{
		private RewardedVideoRequester() : base(AdFormat.REWARDED_VIDEO)
		{
		}

		public static RewardedVideoRequester Create()
		{
			return new RewardedVideoRequester();
		}
	}

	public class Ad
	{
		internal Ad(AdFormat format)
		{
			AdFormat = format;
		}

		public AdFormat AdFormat { get; private set; }

		public void Start()
		{
			Console.WriteLine("Fyber: " + AdFormat + " shown to the end and closed");
			FyberCallback.RaiseAdStarted(this);
			FyberCallback.RaiseAdFinished(new AdResult(AdFormat, AdStatus.OK, "CLOSE_FINISHED"));
		}
	}

	public class AdResult
	{
		internal AdResult(AdFormat format, AdStatus status, string message)
		{
			AdFormat = format;
			Status = status;
			Message = message;
		}

		public AdFormat AdFormat { get; private set; }
		public AdStatus Status { get; private set; }
		public string Message { get; private set; }
	}

	public class RequestError
	{
		public string Description { get; private set; }
	}
}
