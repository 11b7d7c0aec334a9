using Xunit;

public class ControllerTests : GameTest
{
	[Fact]
	public void StartLoadsTheSettingsAndInitsTheProviders()
	{
		served = Settings;
		AdsController controller = Ready(StartController("Admob"));
		Assert.Equal("ca-app-pub-1/2", Admob(controller).interstitialId);
	}
}
