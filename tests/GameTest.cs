using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The scripts keep static singletons, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is one run of the game with its own data folder, and a settings server on 127.0.0.1
/// that serves `served` at any path (404 while it is null) and counts the requests.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected const string Settings = "<SETTINGS><META><SHOWADS>1,0</SHOWADS><SHOWTOPBANNER>1,0,1</SHOWTOPBANNER><IMAGEVER>4</IMAGEVER>"
		+ "<ADMOBBANNERID>ca-app-pub-1/1</ADMOBBANNERID><ADMOBINTERSTITIALID>ca-app-pub-1/2</ADMOBINTERSTITIALID>"
		+ "<ADMOBREWARDEDVIDEOID>ca-app-pub-1/3</ADMOBREWARDEDVIDEOID></META></SETTINGS>";

	private readonly HttpListener listener = new HttpListener();

	protected readonly string url;

	protected string served;

	protected int requests;

	protected GameTest()
	{
		Application.identifier = "com.example.ads";
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		listener.Prefixes.Add(url);
		listener.Start();
		Task.Run(Serve);
	}

	private async Task Serve()
	{
		while (true)
		{
			HttpListenerContext context = await listener.GetContextAsync();
			Interlocked.Increment(ref requests);
			string body = served;
			context.Response.StatusCode = body == null ? 404 : 200;
			context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body ?? string.Empty));
			context.Response.Close();
		}
	}

	/// <summary>
	/// Runs frames of 20 ms until the condition holds, for 20 seconds of real time at most.
	/// </summary>
	protected static bool RunUntil(Func<bool> condition)
	{
		for (DateTime end = DateTime.Now.AddSeconds(20); !condition() && DateTime.Now < end; Thread.Sleep(5))
		{
			Engine.RunFrame(0.02f);
		}
		return condition();
	}

	/// <summary>
	/// The scene's controller object (AdsSettings and AdsController) and one Admob object per name.
	/// </summary>
	protected AdsController StartController(params string[] providerNames)
	{
		GameObject host = new GameObject("AdsController");
		host.SetActive(false);
		AdsSettings settings = host.AddComponent<AdsSettings>();
		settings.adsSettingsURL = url + "settings.xml?app=";
		AdsController controller = host.AddComponent<AdsController>();
		controller.adsSettings = settings;
		foreach (string name in providerNames)
		{
			AdmobAdsProvider provider = new GameObject(name).AddComponent<AdmobAdsProvider>();
			provider.useBanner = true;
			provider.chance = 1f;
			provider.onOdd = true;
			provider.onEven = true;
			controller.providers.Add(provider);
		}
		host.SetActive(true);
		return controller;
	}

	/// <summary>
	/// Runs until the settings are in and the providers are inited.
	/// </summary>
	protected static AdsController Ready(AdsController controller)
	{
		Assert.True(RunUntil(() => controller.adsSettings.ready));
		Engine.RunFrame(0.02f);
		Engine.RunFrame(0.02f);
		return controller;
	}

	protected static AdmobAdsProvider Admob(AdsController controller, int index = 0) => (AdmobAdsProvider)controller.providers[index];

	public void Dispose()
	{
		Engine.Reset();
		AdsController.noads = false;
		listener.Close();
		Directory.Delete(Application.persistentDataPath, true);
	}
}
