using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToolTests : GameTest
{
	[Fact]
	public void FailingDownloadIsTriedFourTimesThenReportsTheError()
	{
		object failed = null;
		GMADownloader.Instance().Download(url + "missing.xml", result => Assert.Fail("finished"), result => failed = result);
		Assert.True(RunUntil(() => failed != null));
		Assert.Equal(4, requests);
		Assert.StartsWith("404", ((WWW)failed).error);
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
		Assert.Equal("info\n!!!!!warn\n?????fail\n", logger.console.text);
		GMALogger.Clear();
		Assert.Equal(string.Empty, logger.console.text);
	}
}
