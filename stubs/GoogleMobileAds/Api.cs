// Stand-in for the Google Mobile Ads SDK (assembly GoogleMobileAds), not the ad service: no ad
// network is reached. An ad unit id in AdMob's form (ca-app-pub-<digits>/<digits>) loads and any
// other fails; each ad writes a console line when it is shown, hidden or closed.
using System;
using System.Text.RegularExpressions;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() => new AdRequest();
		}
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize("Banner");

		public static readonly AdSize SmartBanner = new AdSize("SmartBanner");

		private readonly string name;

		private AdSize(string name)
		{
			this.name = name;
		}

		public override string ToString() => name;
	}

	public enum AdPosition
	{
		Top,
		Bottom
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class Reward : EventArgs
	{
	}

	public class NativeExpressAdView
	{
	}

	/// <summary>
	/// One ad unit's load state and events. A full-screen ad is used up when shown.
	/// </summary>
	public abstract class Ad
	{
		protected string adUnitId;

		private bool loaded;

		public event EventHandler<EventArgs> OnAdLoaded;

		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public event EventHandler<EventArgs> OnAdOpening;

		public event EventHandler<EventArgs> OnAdClosed;

		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public bool IsLoaded() => loaded;

		public void Destroy() => loaded = false;

		protected void Load(string id)
		{
			adUnitId = id;
			// Here the load succeeds or fails at once, by the form of the id, and its event is
			// raised before LoadAd returns; the SDK requests an ad over the network and raises the
			// event later.
			loaded = Regex.IsMatch(id ?? string.Empty, @"^ca-app-pub-\d+/\d+$");
			if (loaded)
			{
				OnAdLoaded?.Invoke(this, EventArgs.Empty);
			}
			else
			{
				OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No ad for ad unit id " + id });
			}
		}

		protected bool Open()
		{
			if (!loaded)
			{
				return false;
			}
			loaded = false;
			Console.WriteLine("[Ad] " + GetType().Name + " " + adUnitId + " shown");
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			return true;
		}

		protected void Close()
		{
			Console.WriteLine("[Ad] " + GetType().Name + " " + adUnitId + " closed");
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}

	public class BannerView : Ad
	{
		private readonly string place;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			this.adUnitId = adUnitId;
			place = adSize + " at " + position;
		}

		public void LoadAd(AdRequest request) => Load(adUnitId);

		public void Show() => Console.WriteLine("[Ad] BannerView " + adUnitId + " shown, " + place);

		public void Hide() => Console.WriteLine("[Ad] BannerView " + adUnitId + " hidden");
	}

	public class InterstitialAd : Ad
	{
		public InterstitialAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request) => Load(adUnitId);

		public void Show()
		{
			if (Open())
			{
				// The ad closes as soon as it opens; in the SDK it stays up until the user
				// dismisses it.
				Close();
			}
		}
	}

	public class RewardBasedVideoAd : Ad
	{
		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

		public event EventHandler<EventArgs> OnAdStarted;

		public event EventHandler<Reward> OnAdRewarded;

		private RewardBasedVideoAd()
		{
		}

		public void LoadAd(AdRequest request, string adUnitId) => Load(adUnitId);

		public void Show()
		{
			if (Open())
			{
				OnAdStarted?.Invoke(this, EventArgs.Empty);
				OnAdRewarded?.Invoke(this, new Reward());
				Close();
			}
		}
	}
}
