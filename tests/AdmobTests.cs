/*
 * Checks which ad types the Admob provider reports ready, with the ad stub loading only ids of the
 * form ca-app-pub-digits/digits: after settings with ids, after settings without, and after a
 * show.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static AdsProvider.AdType;

public class AdmobTests : GameTest
{
	[Fact]
	public void SettingsIdsLoadAllThreeAds()
	{
		served = Settings;
		AdmobAdsProvider admob = Admob(Ready(StartController("Admob")));
		Assert.True(admob.IsAdReady(banner));
		Assert.True(admob.IsAdReady(interstitial));
		Assert.True(admob.IsAdReady(unskipablevideo));
		Assert.False(admob.IsAdReady(skipablevideo));
	}

	[Fact]
	public void FailedLoadIsTriedAgainAfterItsDelay()
	{
		served = "<SETTINGS/>";
		AdmobAdsProvider admob = Admob(Ready(StartController("Admob")));
		Assert.False(admob.IsAdReady(banner));
		Assert.False(admob.IsAdReady(interstitial));
		Assert.False(admob.IsAdReady(unskipablevideo));
		admob.interstitialId = "ca-app-pub-1/2";
		// A single 0.1 s frame is expected to be too soon for the retry; RunUntil then keeps
		// running 20 ms frames until the new id loads.
		Engine.RunFrame(0.1f);
		Assert.False(admob.IsAdReady(interstitial));
		Assert.True(RunUntil(() => admob.IsAdReady(interstitial)));
	}

	[Fact]
	public void ShownAdsReportSuccessAndTheInterstitialReloads()
	{
		served = Settings;
		AdmobAdsProvider admob = Admob(Ready(StartController("Admob")));
		List<bool> results = new List<bool>();
		admob.ShowAd(interstitial, results.Add);
		Assert.Equal(new[] { true }, results);
		Assert.False(admob.IsAdReady(interstitial));
		// One 20 ms frame after the show is enough for the used-up interstitial to load again.
		Engine.RunFrame(0.02f);
		Assert.True(admob.IsAdReady(interstitial));
		results.Clear();
		admob.ShowAd(unskipablevideo, results.Add);
		Assert.Equal(new[] { true }, results);
	}
}
