/*
 * Holds remote ad settings as string pairs, plus per-level lists of whether to show an
 * interstitial and a top banner on scene load. Awake restores the lists from PlayerPrefs and
 * starts a download through GMADownloader. On success the reply is cached to a file and applied;
 * on error the cached file is applied instead. ApplySettings parses the META block of the XML,
 * updates the lists, stores them back to PlayerPrefs and sets ready, which AdsController waits on
 * before giving the settings to its providers. Providers then read typed values with GetValue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdsSettings : MonoBehaviour
{
	[HideInInspector]
	public List<string> scenesList;

	[HideInInspector]
	public List<bool> showAds;

	[HideInInspector]
	public List<bool> showTopBanner;

	public GMADownloader.ProgressProvider DownloadProgress;

	[HideInInspector]
	public bool showAdsOnLoad = true;

	public bool ready
	{
		get;
		private set;
	}

	private Dictionary<string,
	string> settings = new Dictionary<string,
	string>();

	public string adsSettingsURL = string.Empty;

	/// <summary>
	/// Version number from the previous cached file, read in DownloadFinished before that file is
	/// replaced; -1 when no cached file was found.
	/// </summary>
	private int imageVer = -1;

	private void Awake()
	{
		ready = false;
		RestorePrefs();
		LoadRemoteSettings();
    }

	private void StorePrefs()
	{
		for (int i = 0; i < showAds.Count; i++)
		{
			StoreBool("Ads.showAds" + i,
			showAds[i]);
		}
		for (int j = 0; j < showTopBanner.Count; j++)
		{
			StoreBool("Ads.showTopBanner" + j,
			showTopBanner[j]);
		}
	}

	private void RestorePrefs()
	{
		if (showAds == null)
		{
			showAds = new List<bool>();
		}
		if (showTopBanner == null)
		{
			showTopBanner = new List<bool>();
		}
		for (int i = 0; i < showAds.Count; i++)
		{
			// Only indices the serialized lists already hold are restored. A missing key reads as
			// true through RestoreBool's default of 1.
			showAds[i] = RestoreBool("Ads.showAds" + i);
		}
		for (int j = 0; j < showTopBanner.Count; j++)
		{
			showTopBanner[j] = RestoreBool("Ads.showTopBanner" + j);
		}
	}

	private void StoreBool(string key,
	bool b)
	{
		if (b)
		{
			PlayerPrefs.SetInt(key,
			1);
		}
		else
		{
			PlayerPrefs.SetInt(key,
			0);
		}
	}

	private bool RestoreBool(string key)
	{
		return PlayerPrefs.GetInt(key,
		1) == 1;
	}

	private void AddSetting(string key,
	string val)
	{
		if (!settings.ContainsKey(key))
		{
			settings.Add(key,
			string.Empty);
		}
		settings[key] = val;
	}

	public T GetValue<T>(string key,
	T defaultVal)
	{
		// Values are stored as text and converted on read. Example for bool: "1" gives true, "0"
		// or "2" gives false, and "yes" fails to parse and gives defaultVal. Any type other than
		// bool, int, float or string gets defaultVal.
		if (!settings.ContainsKey(key))
		{
			return defaultVal;
		}
		string value = settings[key];
		Type type = typeof(T);
		if (type == typeof(bool))
		{
			int result = 1;
			if (int.TryParse(value,
			out result))
			{
				return (T)(object)(result == 1);
			}
			return defaultVal;
		}
		if (type == typeof(int))
		{
			// TryParse writes 0 on failure, so the failure branch returns defaultVal, not result.
			int result = (int)(object)defaultVal;
			if (int.TryParse(value,
			out result))
			{
				return (T)(object)result;
			}
			return defaultVal;
		}
		if (type == typeof(float))
		{
			float result = (float)(object)defaultVal;
			if (float.TryParse(value,
			out result))
			{
				return (T)(object)result;
			}
			return defaultVal;
		}
		if (type == typeof(string))
		{
			return (T)(object)settings[key];
		}
		return defaultVal;
	}

	private void ApplySettings(string settingsStr)
	{
		settings.Clear();
		if (AdsController.debugLogs)
		{
			Debug.Log("Parse meta");
		}
		if (AdsController.debugLogs)
		{
			Debug.Log(settingsStr);
		}
		Dictionary<string,
		string> meta = ParseMeta(settingsStr);
		if (meta.ContainsKey("IMAGEVER"))
		{
			int result = -1;
			int.TryParse(meta["IMAGEVER"],
			out result);
			// UPDATEIMAGE is 1 when the downloaded version is newer than the cached one: cached 3
			// and downloaded 4 give 1, and equal versions give 0. A non-number parses to 0.
			if (imageVer < result)
			{
				AddSetting("UPDATEIMAGE",
				"1");
			}
			else
			{
				AddSetting("UPDATEIMAGE",
				"0");
			}
		}
		if (meta.ContainsKey("SHOWADS"))
		{
			string text = meta["SHOWADS"];
			text = text.Trim();
			text = text.Replace(" ",
			string.Empty);
			// Example: " 1, 0,x " becomes 1,0,x, giving true, false, false, since a failed
			// TryParse leaves 0. Existing list slots are overwritten, extra values are appended,
			// and each value is also kept as SHOWADS0, SHOWADS1 and so on. The raw key is removed
			// so the copy loop below does not add it.
			string[] values = text.Split(new char[] { ',' });
			for (int i = 0; i < showAds.Count && i < values.Length; i++)
			{
				int result = 1;
				int.TryParse(values[i],
				out result);
				showAds[i] = (result == 1);
				AddSetting("SHOWADS" + i,
				values[i]);
			}
			for (int j = showAds.Count; j < values.Length; j++)
			{
				int result = 1;
				int.TryParse(values[j],
				out result);
				showAds.Add(result == 1);
				AddSetting("SHOWADS" + j,
				values[j]);
			}
			meta.Remove("SHOWADS");
		}
		if (meta.ContainsKey("SHOWTOPBANNER"))
		{
			string text = meta["SHOWTOPBANNER"];
			text = text.Trim();
			text = text.Replace(" ",
			string.Empty);
			string[] values = text.Split(new char[] { ',' });
			for (int k = 0; k < showTopBanner.Count && k < values.Length; k++)
			{
				int result = 1;
				int.TryParse(values[k],
				out result);
				showTopBanner[k] = (result == 1);
				AddSetting("SHOWTOPBANNER" + k,
				values[k]);
			}
			for (int l = showTopBanner.Count; l < values.Length; l++)
			{
				int result = 1;
				int.TryParse(values[l],
				out result);
				showTopBanner.Add(result == 1);
				AddSetting("SHOWTOPBANNER" + l,
				values[l]);
			}
			meta.Remove("SHOWTOPBANNER");
		}
		foreach (KeyValuePair<string,
		string> item in meta)
		{
			AddSetting(item.Key,
			item.Value);
		}
		// The lists are written back so the next launch starts from them, and ready is set even
		// when the input held no entries.
		StorePrefs();
		PlayerPrefs.SetInt("AdsControllerFirstLaunch",
		0);
		ready = true;
		if (AdsController.debugLogs)
		{
			Debug.Log("AdsSettings (" + settings.Count + ") :");
			foreach (KeyValuePair<string,
			string> item in settings)
			{
				Debug.Log(item.Key + " " + item.Value);
			}
		}
	}

    private void LoadLocalSettings()
	{
		string path = Application.persistentDataPath + "/Files/AdsSettings.xml";
		string data = string.Empty;
		if (File.Exists(path))
		{
			data = File.ReadAllText(path);
		}
		// Applies the cached file; with none, the empty string gives no entries, the per-level lists
		// keep their current values and ready still becomes true.
		ApplySettings(data);
	}

    private void LoadRemoteSettings()
	{
        string url = adsSettingsURL + Application.identifier;
		url += "&market=android";
		if (AdsController.debugLogs)
		{
			Debug.Log("Load remote " + url);
		}
		DownloadProgress = GMADownloader.Instance().Download(url,
		DownloadFinished,
		DownloadError);
    }

	private void DownloadFinished(object result)
	{
		DownloadProgress = null;
		if (!(result is WWW))
		{
			return;
		}
		WWW www = (WWW)result;
		string path = Application.persistentDataPath + "/Files/AdsSettings.xml";
		// The old file's IMAGEVER must be read before the file is deleted and overwritten, so that
		// ApplySettings can compare it with the new one.
		if (File.Exists(path))
		{
			string data = File.ReadAllText(path);
			Dictionary<string,
			string> meta = ParseMeta(data);
			if (meta.ContainsKey("IMAGEVER"))
			{
				int.TryParse(meta["IMAGEVER"],
				out imageVer);
			}
			else
			{
				Debug.LogError("Not contains");
			}
			File.Delete(path);
		}
		if (!Directory.Exists(Application.persistentDataPath + "/Files"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/Files");
		}
		// The raw bytes are cached for LoadLocalSettings, which DownloadError uses when a later
		// download fails.
		File.WriteAllBytes(path,
		www.bytes);
		ApplySettings(www.text);
	}

	private void DownloadError(object result)
	{
		DownloadProgress = null;
		if (!(result is WWW))
		{
			return;
		}
		LoadLocalSettings();
	}

	private Dictionary<string,
	string> ParseMeta(string data)
	{
		Dictionary<string,
		string> meta = new Dictionary<string,
		string>();
		XmlDocument xmlDocument = new XmlDocument();
		// With no resolver, external entities and DTDs in the reply are not fetched.
		xmlDocument.XmlResolver = null;
		try
		{
			// Empty or malformed text throws here and yields an empty map.
			xmlDocument.LoadXml(data);
		}
		catch
		{
			Debug.Log("[ParseMeta] XML empty");
			return meta;
		}
		// Each child element of every META element that has non-empty text becomes one entry,
		// keyed by tag name; for example, <META><SHOWADS>1,0</SHOWADS></META> gives SHOWADS = 1,0.
		// A tag name seen twice makes Add throw.
		foreach (XmlNode metaElement in xmlDocument.GetElementsByTagName("META"))
		{
			foreach (XmlNode child in metaElement.ChildNodes)
			{
				if (child.InnerText != string.Empty)
				{
					meta.Add(child.LocalName,
					child.InnerText);
				}
			}
		}
		return meta;
	}

	public bool ShouldShowTopBanner(int level)
	{
		if (level < showTopBanner.Count)
		{
			return showTopBanner[level];
		}
		return true;
	}

	public bool ShouldShowInterstitial(int level)
	{
		// showAdsOnLoad switches every per-level interstitial off at once.
		if (!showAdsOnLoad)
		{
			return false;
		}
		if (level < showAds.Count)
		{
			return showAds[level];
		}
		return true;
	}
}
