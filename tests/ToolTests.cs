/*
 * Checks the downloader's retries, the logger's console text, and the test screen's provider
 * choice and ready label.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToolTests : GameTest
{
	[Fact]
	public void FailingDownloadIsTriedFourTimesThenReportsTheError()
	{
		object failed = null, finished = null;
		string missing = url + "missing.xml\n";
		// Every request gets a 404 while served is null, so the download is expected to give up
		// after four requests and pass its WWW to the failure callback.
		GMADownloader.Instance().Download(missing, result => Assert.Fail("finished"), result => failed = result);
		Assert.True(RunUntil(() => failed != null));
		Assert.Equal(4, requests);
		Assert.StartsWith("404", ((WWW)failed).error);
		served = Settings;
		// With settings now served, the same URL succeeds; this call passes no failure callback.
		GMADownloader.Instance().Download(missing, result => finished = result);
		Assert.True(RunUntil(() => finished != null));
	}

	[Fact]
	public void LoggerWritesToItsConsoleAndClears()
	{
		GameObject host = new GameObject("Logger");
		GMALogger logger = host.AddComponent<GMALogger>();
		logger.console = host.AddComponent<Text>();
		GMALogger.Log("info");
		GMALogger.LogWarning("warn");
		GMALogger.LogError("fail");
		// Each message ends with a newline; warnings get five ! in front and errors five ?.
		Assert.Equal("info\n!!!!!warn\n?????fail\n", logger.console.text);
		GMALogger.Clear();
		Assert.Equal(string.Empty, logger.console.text);
	}

	[Fact]
	public void TestScreenEnablesTheChosenProviderAndShowsReadiness()
	{
		served = Settings;
		AdsController controller = StartController("Admob", "Other");
		GameObject screen = new GameObject("Screen");
		screen.SetActive(false);
		ControlScript control = screen.AddComponent<ControlScript>();
		control.adsProvider = screen.AddComponent<Dropdown>();
		control.adType = screen.AddComponent<Dropdown>();
		control.lblReady = screen.AddComponent<Text>();
		screen.SetActive(true);
		Ready(controller);
		Assert.True(controller.providers[0].enabled && controller.providers[1].enabled);
		Assert.Equal("Ready", control.lblReady.text);
		// Choosing index 1 leaves only the second provider enabled, and skipablevideo, for which
		// the settings give no id, shows Not ready.
		control.adsProvider.value = 1;
		control.AdsProviderSelected();
		Assert.False(controller.providers[0].enabled);
		Assert.True(controller.providers[1].enabled);
		control.adType.value = (int)AdsProvider.AdType.skipablevideo;
		control.AdTypeSelected();
		Assert.Equal("Not ready", control.lblReady.text);
	}
}
