/*
 * Checks the controller's ShowAd, banner and NoAds rules over Admob providers once the served
 * settings are in; a shown interstitial is seen as that provider's interstitial no longer being
 * ready.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static AdsProvider.AdType;

public class ControllerTests : GameTest
{
	[Fact]
	public void StartLoadsTheSettingsAndInitsTheProviders()
	{
		served = Settings;
		AdsController controller = StartController("Admob");
		Assert.False(controller.IsAdReady(interstitial));
		controller.ShowAd(interstitial);
		Ready(controller);
		Assert.True(controller.IsAdReady(interstitial));
		Assert.Equal("ca-app-pub-1/2", Admob(controller).interstitialId);
	}

	[Fact]
	public void ShowAdFollowsOddEvenAndChance()
	{
		served = Settings;
		AdsController controller = Ready(StartController("Odd", "Even"));
		AdmobAdsProvider odd = Admob(controller, 0), even = Admob(controller, 1);
		odd.onEven = false;
		even.onOdd = false;
		// The first call counts as odd: only odd, whose onEven is off, shows, so its interstitial
		// is used and even's stays ready; after a frame to reload, the second call is even and the
		// roles swap.
		controller.ShowAd(interstitial);
		Assert.False(odd.IsAdReady(interstitial));
		Assert.True(even.IsAdReady(interstitial));
		Engine.RunFrame(0.02f);
		controller.ShowAd(interstitial);
		Assert.True(odd.IsAdReady(interstitial));
		Assert.False(even.IsAdReady(interstitial));
		Engine.RunFrame(0.02f);
		// With chance 0 neither provider shows on either call, so both stay ready.
		odd.chance = 0f;
		even.chance = 0f;
		controller.ShowAd(interstitial);
		controller.ShowAd(interstitial);
		Assert.True(odd.IsAdReady(interstitial) && even.IsAdReady(interstitial));
	}

	[Fact]
	public void QueuedBannerShowsWhenReadyAndNoAdsLeavesOnlyTheRewardedVideo()
	{
		served = Settings;
		AdsController controller = StartController("Admob");
		controller.ShowTopBanner();
		Assert.False(controller.IsBannerShowing());
		Ready(controller);
		Assert.True(controller.IsBannerShowing());
		// NoAds is expected to hide the banner and stop the interstitial, while
		// TryToShowVideoBanner still plays the rewarded video to its finish.
		controller.NoAds();
		Assert.False(controller.IsBannerShowing());
		controller.ShowAd(interstitial);
		Assert.True(Admob(controller).IsAdReady(interstitial));
		bool finished = false;
		controller.onVideoFinished = () => finished = true;
		controller.TryToShowVideoBanner();
		Assert.True(finished);
	}

	[Fact]
	public void SceneLoadAppliesTheLevelRules()
	{
		served = Settings;
		AdsController controller = Ready(StartController("Admob"));
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		// Scene 0 takes index 0 of SHOWADS 1,0 and SHOWTOPBANNER 1,0,1, so banner and interstitial
		// are on; scene 1 takes index 1, both 0, so neither shows. The stub's console lines are
		// captured to see the interstitial.
		SceneManager.LoadScene(0);
		Engine.RunFrame(0.02f);
		Assert.True(controller.IsBannerShowing());
		Assert.Contains("InterstitialAd ca-app-pub-1/2 shown", output.ToString());
		output.GetStringBuilder().Clear();
		SceneManager.LoadScene(1);
		Engine.RunFrame(0.02f);
		Console.SetOut(console);
		Assert.False(controller.IsBannerShowing());
		Assert.DoesNotContain("InterstitialAd", output.ToString());
	}
}
