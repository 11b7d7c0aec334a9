// The host's part, which the engine plays in the game: sets the application's paths, builds the
// test scene in code as its objects would stand in a scene, and runs frames at about 60 a second.
// Each line of standard input is a click on the screen: provider N, type N, show, scene N; quit or
// the end of input stops. The argument is the settings URL, to which the identifier is appended.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main(string[] args)
	{
		Application.identifier = "com.example.ads";
		Application.persistentDataPath = Path.GetFullPath("data");

		GameObject logger = new GameObject("GMALogger");
		logger.SetActive(false);
		logger.AddComponent<GMALogger>().console = logger.AddComponent<Text>();
		GameObject host = new GameObject("AdsController");
		host.SetActive(false);
		AdsSettings settings = host.AddComponent<AdsSettings>();
		settings.adsSettingsURL = args.Length > 0 ? args[0] : string.Empty;
		AdsController controller = host.AddComponent<AdsController>();
		controller.adsSettings = settings;
		GameObject admob = new GameObject("Admob");
		admob.SetActive(false);
		AdmobAdsProvider provider = admob.AddComponent<AdmobAdsProvider>();
		provider.useBanner = true;
		provider.chance = 1f;
		provider.onOdd = true;
		provider.onEven = true;
		controller.providers.Add(provider);
		GameObject screen = new GameObject("ControlScript");
		screen.SetActive(false);
		ControlScript control = screen.AddComponent<ControlScript>();
		control.adsProvider = screen.AddComponent<Dropdown>();
		control.adType = screen.AddComponent<Dropdown>();
		control.lblReady = screen.AddComponent<Text>();
		foreach (GameObject gameObject in new[] { logger, admob, host, screen })
		{
			gameObject.SetActive(true);
		}

		ConcurrentQueue<string> clicks = new ConcurrentQueue<string>();
		new Thread(() =>
		{
			for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
			{
				clicks.Enqueue(line);
			}
			clicks.Enqueue("quit");
		}) { IsBackground = true }.Start();

		string ready = null;
		Stopwatch clock = Stopwatch.StartNew();
		while (true)
		{
			while (clicks.TryDequeue(out string line))
			{
				// As in the engine, an exception from a click's handler is logged and the game goes on.
				try
				{
					if (!Click(control, line))
					{
						return;
					}
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogError(e.Message);
				}
			}
			Engine.RunFrame((float)clock.Elapsed.TotalSeconds);
			clock.Restart();
			if (control.lblReady.text != ready)
			{
				ready = control.lblReady.text;
				Console.WriteLine("Ready label: " + ready);
			}
			Thread.Sleep(16);
		}
	}

	private static bool Click(ControlScript control, string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		int number = words.Length > 1 && int.TryParse(words[1], out int value) ? value : 0;
		switch (words.Length > 0 ? words[0] : string.Empty)
		{
			case "quit":
				return false;
			case "provider":
				control.adsProvider.value = number;
				control.AdsProviderSelected();
				break;
			case "type":
				control.adType.value = number;
				control.AdTypeSelected();
				break;
			case "show":
				control.ShowAd();
				break;
			case "scene":
				control.LoadScene(number);
				break;
			default:
				Console.WriteLine("Lines: provider N, type N, show, scene N, quit");
				break;
		}
		return true;
	}
}
