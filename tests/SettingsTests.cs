/*
 * Loads AdsSettings from the test server or its cached file and checks the parsed show rules, the
 * typed lookups, the UPDATEIMAGE flag and the rules kept from an earlier run.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
	/// <summary>
	/// The object starts inactive so the URL and an optional showAds list are set before SetActive
	/// wakes the component; null keeps the component's own list.
	/// </summary>
	private AdsSettings Load(List<bool> showAds = null)
	{
		GameObject host = new GameObject("AdsSettings");
		host.SetActive(false);
		AdsSettings settings = host.AddComponent<AdsSettings>();
		settings.adsSettingsURL = url + "settings.xml?app=";
		settings.showAds = showAds ?? settings.showAds;
		host.SetActive(true);
		return settings;
	}

	[Fact]
	public void ServedSettingsSetTheRulesKeysAndCache()
	{
		served = Settings.Replace("<IMAGEVER>", "<ONE>1</ONE><WORD>true</WORD><NUMBER>7</NUMBER><RATE>0.5</RATE><IMAGEVER>");
		AdsSettings settings = Load();
		Assert.True(RunUntil(() => settings.ready));
		Assert.Equal(new[] { true, false }, settings.showAds);
		Assert.Equal(new[] { true, false, true }, settings.showTopBanner);
		// SHOWADS1 is expected to give the second entry of 1,0, here "0".
		Assert.Equal("0", settings.GetValue("SHOWADS1", string.Empty));
		Assert.Equal("ca-app-pub-1/2", settings.GetValue("ADMOBINTERSTITIALID", string.Empty));
		Assert.True(File.Exists(Application.persistentDataPath + "/Files/AdsSettings.xml"));
		Assert.Equal(1, settings.GetValue("UPDATEIMAGE", -1));
		// A "1" reads as true but "true" reads as false, "true" asked for as an int gives the
		// default 3, and a missing key gives its default.
		Assert.True(settings.GetValue("ONE", false));
		Assert.False(settings.GetValue("WORD", false));
		Assert.Equal(7, settings.GetValue("NUMBER", 0));
		Assert.Equal(0.5f, settings.GetValue("RATE", 0f));
		Assert.Equal(3, settings.GetValue("WORD", 3));
		Assert.True(settings.GetValue("MISSING", true));

		settings = Load();
		Assert.True(RunUntil(() => settings.ready));
		// UPDATEIMAGE is 1 on the first load, 0 when IMAGEVER is still 4, and 1 again once it
		// changes to 5.
		Assert.Equal(0, settings.GetValue("UPDATEIMAGE", -1));
		served = served.Replace("<IMAGEVER>4", "<IMAGEVER>5");
		settings = Load();
		Assert.True(RunUntil(() => settings.ready));
		Assert.Equal(1, settings.GetValue("UPDATEIMAGE", -1));
	}

	[Fact]
	public void FailedDownloadAppliesTheCachedFile()
	{
		// With nothing served the download gets a 404, so the settings come from the cached file
		// written here.
		Directory.CreateDirectory(Application.persistentDataPath + "/Files");
		File.WriteAllText(Application.persistentDataPath + "/Files/AdsSettings.xml", Settings);
		AdsSettings settings = Load();
		Assert.True(RunUntil(() => settings.ready));
		Assert.Equal(new[] { true, false }, settings.showAds);
		Assert.Equal("ca-app-pub-1/2", settings.GetValue("ADMOBINTERSTITIALID", string.Empty));
	}

	[Fact]
	public void StoredRulesAreRestoredBeforeTheDownloadEnds()
	{
		served = Settings;
		AdsSettings first = Load();
		Assert.True(RunUntil(() => first.ready));
		// Before its download is done, the passed list {false, true, false} is expected to read
		// {true, false, true}.
		AdsSettings next = Load(new List<bool> { false, true, false });
		Assert.False(next.ready);
		Assert.Equal(new[] { true, false, true }, next.showAds);
	}
}
