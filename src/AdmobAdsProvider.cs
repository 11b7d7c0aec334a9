/*
 * Puts Google Mobile Ads banners, interstitials and rewarded videos behind the AdsProvider
 * interface that AdsController calls. Init takes ad unit ids and banner layout from AdsSettings,
 * starts the first loads and adds Update to the inherited update delegate, which AdsController
 * runs each frame while this provider is enabled. ShowAd stores onFinish and shows a loaded ad.
 * SDK events then clear showing, raise a reload flag that Update acts on, and call onFinish.
 * Banner visibility follows shouldShowBanner, so a banner that finishes loading later is shown or
 * hidden as last asked.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;

public class AdmobAdsProvider : AdsProvider
{
	public string bannerId = "YOUR_ADMOB_BANNER_ID";

	public string interstitialId = "YOUR_ADMOB_INTERSTITIAL_ID";

	public string rewardedVideoId = "YOUR_ADMOB_REWARDED_VIDEO_ID";

	private BannerView bannerView;

	private InterstitialAd interstitial;

	private NativeExpressAdView nativeExpressAdView;

	private RewardBasedVideoAd rewardBasedVideo;

	private Action<bool> onFinish;

	/// <summary>
	/// True from Show until the SDK reports the full-screen ad closed. While it is set, ShowAd
	/// starts no new full-screen ad and IsAdReady answers false for every type.
	/// </summary>
	private bool showing;

	private bool bannerLoaded;

	/// <summary>
	/// Set by the close and failed-load handlers. Update then counts requestInterstitialTimer down
	/// and reloads when it reaches zero; requestRewardedVideo below works the same way.
	/// </summary>
	private bool requestInterstitial;

	private bool requestRewardedVideo;

	private bool shouldShowBanner;

	[SerializeField]
	private bool bannerAtTop;

	[SerializeField]
	private bool smartBanner;

	public bool useBanner;

	private float requestInterstitialTimer;

	private float requestRewardedVideoTimer;

	/// <summary>
	/// Lets a rewarded video report once: ShowAd sets it, and whichever of the reward or close
	/// events comes first clears it and calls onFinish.
	/// </summary>
	private bool waitingForAdEnd;

    public override void Init()
	{
		if (adsSettings != null)
		{
			// Each key overrides the current value only when the settings contain it. For the bool
			// and float keys the text must also parse, or the current value stays.
			bannerId = adsSettings.GetValue("ADMOBBANNERID", bannerId);
			interstitialId = adsSettings.GetValue("ADMOBINTERSTITIALID", interstitialId);
			rewardedVideoId = adsSettings.GetValue("ADMOBREWARDEDVIDEOID", rewardedVideoId);
			bannerAtTop = adsSettings.GetValue("BANNERATTOP", bannerAtTop);
			smartBanner = adsSettings.GetValue("SMARTBANNER", smartBanner);
			// The chance key is built from this GameObject's name, so an object named Admob reads
			// AdmobCHANCE.
			chance = adsSettings.GetValue(name + "CHANCE", chance);
		}
        // With useBanner off, no BannerView exists, so banner requests only set shouldShowBanner
        // and IsAdReady(banner) stays false.
        if (useBanner)
        {
            RequestBanner();
        }
        RequestInterstitial();
		RequestRewardBasedVideo();
		update += Update;
		inited = true;
	}

	public override bool IsBannerShowing()
	{
		// Reports the requested state, not whether the SDK banner has loaded or is on screen.
		return shouldShowBanner;
	}

	public override void HideBanner()
	{
		shouldShowBanner = false;
		if (bannerView != null)
		{
			bannerView.Hide();
		}
	}

	private AdRequest CreateAdRequest()
	{
		return new AdRequest.Builder().Build();
	}

	private void RequestBanner()
	{
		// Built once, from Init; size and edge come from the smartBanner and bannerAtTop values
		// read just before.
		bannerView = new BannerView(bannerId, smartBanner ? AdSize.SmartBanner : AdSize.Banner, bannerAtTop ? AdPosition.Top : AdPosition.Bottom);
		bannerView.OnAdLoaded += HandleAdLoaded;
		bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
		bannerView.OnAdOpening += HandleAdOpened;
		bannerView.OnAdClosed += HandleAdClosed;
		bannerView.OnAdLeavingApplication += HandleAdLeftApplication;
		bannerView.LoadAd(CreateAdRequest());
    }

	private void RequestInterstitial()
	{
		// Clearing the flag first stops Update from calling this again on every frame while the
		// new load runs. Each reload builds a new InterstitialAd and destroys the previous one.
		requestInterstitial = false;
		if (interstitial != null)
		{
			interstitial.Destroy();
		}
		interstitial = new InterstitialAd(interstitialId);
		interstitial.OnAdLoaded += HandleInterstitialLoaded;
		interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		interstitial.OnAdOpening += HandleInterstitialOpened;
		interstitial.OnAdClosed += HandleInterstitialClosed;
		interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;
		interstitial.LoadAd(CreateAdRequest());
	}

	private void RequestNativeExpressAdView()
	{
	}

	private void RequestRewardBasedVideo()
	{
		// Cleared first for the same reason as in RequestInterstitial; LoadAd below runs on every
		// call, retries included.
		requestRewardedVideo = false;
		// The rewarded video object is shared, so its handlers are added once.
		if (rewardBasedVideo == null)
		{
			rewardBasedVideo = RewardBasedVideoAd.Instance;
			rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
			rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
			rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
			rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
			rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
			rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
			rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
		}
		rewardBasedVideo.LoadAd(CreateAdRequest(), rewardedVideoId);
	}

	public override void ShowAd(AdType type,
	Action<bool> onFinish = null)
	{
		if (!inited)
		{
			Init();
			if (!inited)
			{
				return;
			}
		}
		// Skippable video has no path here: the request returns without showing anything or
		// calling onFinish.
		if (type == AdType.skipablevideo)
		{
			return;
		}
		if (type == AdType.banner)
		{
			// The flag stays set, so if the banner hasn't loaded yet, HandleAdLoaded shows it when
			// it arrives.
			shouldShowBanner = true;
			if (bannerView != null)
			{
				bannerView.Show();
			}
		}
		if (showing)
		{
			return;
		}
		// Reached for every type except skippable video, banners included. If the requested ad
		// isn't loaded, nothing is shown and onFinish is not called, yet it is stored and replaces
		// any earlier one.
		waitingForAdEnd = true;
		this.onFinish = onFinish;
		if (type == AdType.interstitial && interstitial.IsLoaded())
		{
			showing = true;
			interstitial.Show();
		}
		if (type == AdType.unskipablevideo && rewardBasedVideo.IsLoaded())
		{
			showing = true;
			rewardBasedVideo.Show();
		}
	}

	public override void HideAd(AdType type)
	{
		// Full-screen ads can't be hidden by the app.
		if (type == AdType.banner)
		{
			HideBanner();
		}
	}

	public override bool IsAdReady(AdType type)
	{
		// While a full-screen ad is up, every type, the banner included, reads as not ready, which
		// keeps AdsController from picking this provider.
		if (showing)
		{
			return false;
		}
		if (type == AdType.banner)
		{
			return bannerLoaded;
		}
		if (type == AdType.interstitial)
		{
			return interstitial != null && interstitial.IsLoaded();
		}
		if (type == AdType.skipablevideo)
		{
			return false;
		}
		if (type == AdType.unskipablevideo)
		{
			return rewardBasedVideo != null && rewardBasedVideo.IsLoaded();
		}
		return false;
	}

	private void Update()
	{
		if (requestInterstitial)
		{
			requestInterstitialTimer -= Time.deltaTime;
			// Example: after a failed load the timer is 2, so the reload comes once the frame
			// times subtracted here add up to 2. After a close, the timer isn't reset and is at or
			// below zero from its last countdown, or 0 if it never ran, so the reload comes on the
			// next call.
			if (requestInterstitialTimer <= 0f)
			{
				RequestInterstitial();
			}
		}
		if (requestRewardedVideo)
		{
			requestRewardedVideoTimer -= Time.deltaTime;
			if (requestRewardedVideoTimer <= 0f)
			{
				RequestRewardBasedVideo();
			}
		}
	}

	private void OnDestroy()
	{
		if (bannerView != null)
		{
			bannerView.Destroy();
		}
		if (interstitial != null)
		{
			interstitial.Destroy();
		}
		// Only the handlers are removed from the shared rewarded video object; unlike the banner
		// and interstitial, it is not destroyed here.
		if (rewardBasedVideo != null)
		{
			rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
			rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
			rewardBasedVideo.OnAdOpening -= HandleRewardBasedVideoOpened;
			rewardBasedVideo.OnAdStarted -= HandleRewardBasedVideoStarted;
			rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
			rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
			rewardBasedVideo.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;
		}
	}

	private void HandleAdLoaded(object sender,
	EventArgs args)
	{
		// bannerLoaded lets IsAdReady(banner) pass, which AdsController.Update waits for before
		// showing a pending top banner. The step below then applies the last requested visibility.
		bannerLoaded = true;
		if (shouldShowBanner)
		{
			if (bannerView != null)
			{
				bannerView.Show();
			}
		}
		else if (bannerView != null)
		{
			bannerView.Hide();
		}
	}

	private void HandleAdFailedToLoad(object sender,
	AdFailedToLoadEventArgs args)
	{
		bannerLoaded = false;
	}

	private void HandleAdOpened(object sender,
	EventArgs args)
	{
	}

	private void HandleAdClosed(object sender,
	EventArgs args)
	{
		// A closed banner counts as not loaded until the next load event.
		bannerLoaded = false;
	}

	private void HandleAdLeftApplication(object sender,
	EventArgs args)
	{
	}

	private void HandleInterstitialLoaded(object sender,
	EventArgs args)
	{
	}

	private void HandleInterstitialFailedToLoad(object sender,
	AdFailedToLoadEventArgs args)
	{
		// Schedules a retry: Update reloads once the countdown from 2 runs out.
		requestInterstitial = true;
		requestInterstitialTimer = 2f;
	}

	private void HandleInterstitialOpened(object sender,
	EventArgs args)
	{
	}

	private void HandleInterstitialClosed(object sender,
	EventArgs args)
	{
		// An interstitial always reports true on close. The reload follows on the next Update
		// call, since the timer is not reset.
		showing = false;
		requestInterstitial = true;
		if (onFinish != null)
		{
			onFinish(true);
		}
	}

	private void HandleInterstitialLeftApplication(object sender,
	EventArgs args)
	{
	}

	private void HandleNativeExpressAdLoaded(object sender,
	EventArgs args)
	{
	}

	private void HandleNativeExpressAdFailedToLoad(object sender,
	AdFailedToLoadEventArgs args)
	{
	}

	private void HandleNativeExpressAdOpened(object sender,
	EventArgs args)
	{
	}

	private void HandleNativeExpressAdClosed(object sender,
	EventArgs args)
	{
	}

	private void HandleNativeExpressAdLeftApplication(object sender,
	EventArgs args)
	{
	}

	private void HandleRewardBasedVideoLoaded(object sender,
	EventArgs args)
	{
	}

	private void HandleRewardBasedVideoFailedToLoad(object sender,
	AdFailedToLoadEventArgs args)
	{
		requestRewardedVideo = true;
		requestRewardedVideoTimer = 2f;
	}

	private void HandleRewardBasedVideoOpened(object sender,
	EventArgs args)
	{
	}

	private void HandleRewardBasedVideoStarted(object sender,
	EventArgs args)
	{
	}

	private void HandleRewardBasedVideoClosed(object sender,
	EventArgs args)
	{
		// A close that comes after the reward finds waitingForAdEnd already cleared and returns,
		// so onFinish gets true once. A close with no reward before it reports false.
		showing = false;
		requestRewardedVideo = true;
		if (!waitingForAdEnd)
		{
			return;
		}
		waitingForAdEnd = false;
		if (onFinish != null)
		{
			onFinish(false);
		}
	}

	private void HandleRewardBasedVideoRewarded(object sender,
	Reward args)
	{
		if (!waitingForAdEnd)
		{
			return;
		}
		waitingForAdEnd = false;
		if (onFinish != null)
		{
			onFinish(true);
		}
	}

	private void HandleRewardBasedVideoLeftApplication(object sender,
	EventArgs args)
	{
	}
}
