/*
 * Drives a test screen: one dropdown picks a provider or All, another picks an ad type, and a
 * label shows whether AdsController has that type ready. Check runs on start, every frame and on
 * each selection. It enables all providers for All, or only the chosen one, then updates the
 * label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ControlScript : MonoBehaviour
{
	public Dropdown adsProvider;

	public Dropdown adType;

	private List<AdsProvider> providers;

	private AdsController adsController;

	public Text lblReady;

	private void Start()
	{
		adsController = AdsController.Instance();
		Debug.Log("Time scale " + Time.timeScale);
		Time.timeScale = 1f;
		// Type options follow the enum's declaration order, so a dropdown index casts straight
		// back to AdType in Check and ShowAd.
		List<string> adTypes = new List<string>(Enum.GetNames(typeof(AdsProvider.AdType)));
		adType.AddOptions(adTypes);
		providers = adsController.providers;
		List<string> providerNames = new List<string>();
		for (int i = 0; i < providers.Count; i++)
		{
			providerNames.Add(providers[i].name);
		}
		providerNames.Add("All");
		adsProvider.AddOptions(providerNames);
		// All is appended last, so in Check any index at or past the provider count means All.
		adsProvider.value = providerNames.Count - 1;
		Check();
	}

	private void Update()
	{
		Check();
	}

	public void AdsProviderSelected()
	{
		Debug.Log("AdsProvider selected " + adsProvider.itemText + " " + adsProvider.value);
		Check();
	}

	public void AdTypeSelected()
	{
		Debug.Log("AdType selected " + adType.itemText + " " + adType.value);
		Check();
	}

	private void Check()
	{
		if (adsProvider.value >= adsController.providers.Count)
		{
			for (int i = 0; i < adsController.providers.Count; i++)
			{
				adsController.providers[i].enabled = true;
			}
		}
		else
		{
			for (int j = 0; j < adsController.providers.Count; j++)
			{
				adsController.providers[j].enabled = false;
			}
			adsController.providers[adsProvider.value].enabled = true;
		}
		if (adsController.IsAdReady((AdsProvider.AdType)adType.value))
		{
			lblReady.text = "Ready";
		}
		else
		{
			lblReady.text = "Not ready";
		}
	}

	public void ShowAd()
	{
		Check();
		adsController.ShowAd((AdsProvider.AdType)adType.value);
	}

	public void LoadScene(int s)
	{
		SceneManager.LoadScene(s);
	}
}
