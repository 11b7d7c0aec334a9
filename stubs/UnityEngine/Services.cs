// Stand-in for the Unity engine's services (assembly UnityEngine), not the engine: console log,
// time, random numbers, screen, application paths, PlayerPrefs in a file and WWW over HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);

		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	public static class Time
	{
		public static float timeScale = 1f;

		public static float deltaTime { get; internal set; }

		public static float unscaledDeltaTime { get; internal set; }
	}

	public static class Random
	{
		public static float Range(float min, float max) => min + (float)System.Random.Shared.NextDouble() * (max - min);
	}

	public static class Screen
	{
		public static int sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Resources
	{
		// There are no assets to free.
		public static void UnloadUnusedAssets()
		{
		}
	}

	/// <summary>
	/// Set by the host, as the engine sets them on a device.
	/// </summary>
	public static class Application
	{
		public static string persistentDataPath { get; set; } = ".";

		public static string identifier { get; set; } = string.Empty;
	}

	/// <summary>
	/// Integer preferences kept in persistentDataPath/PlayerPrefs.txt, one key=value a line.
	/// </summary>
	public static class PlayerPrefs
	{
		private static string Path => Application.persistentDataPath + "/PlayerPrefs.txt";

		public static int GetInt(string key, int defaultValue) => Read().TryGetValue(key, out int value) ? value : defaultValue;

		public static void SetInt(string key, int value)
		{
			Dictionary<string, int> prefs = Read();
			prefs[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(Path, prefs.Select(pref => pref.Key + "=" + pref.Value));
		}

		private static Dictionary<string, int> Read()
		{
			if (!File.Exists(Path))
			{
				return new Dictionary<string, int>();
			}
			return File.ReadAllLines(Path).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]));
		}
	}

	/// <summary>
	/// An HTTP GET started when constructed. error is null on success.
	/// </summary>
	public class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient();

		private readonly Task request;

		public WWW(string url)
		{
			request = Get(url);
		}

		public bool isDone => request.IsCompleted;

		public float progress => isDone ? 1f : 0f;

		public string error { get; private set; }

		public byte[] bytes { get; private set; } = new byte[0];

		public string text => Encoding.UTF8.GetString(bytes);

		private async Task Get(string url)
		{
			try
			{
				using HttpResponseMessage response = await client.GetAsync(url);
				bytes = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode)
				{
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public void Dispose()
		{
		}
	}
}
