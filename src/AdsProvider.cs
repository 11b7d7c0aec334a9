/*
 * Base class for ad networks, with do-nothing defaults: nothing is ready, no banner shows, and
 * ShowAd only makes sure Init has run. AdsController reads chance, onOdd and onEven to choose a
 * provider, and calls update each frame while the provider is enabled.
 */
using System;
using UnityEngine;

public class AdsProvider : MonoBehaviour
{
	public enum AdType
	{
		banner,
		interstitial,
		skipablevideo,
		unskipablevideo
	}

	public string provider;

	public Action onBannerLoaded;

	public Action update;

	public float chance;

	public bool onOdd;

	public bool onEven;

	protected bool inited;

	protected AdsSettings adsSettings;

	public void SetSettings(AdsSettings settings)
	{
		adsSettings = settings;
	}

	public virtual void Init()
	{
		inited = true;
	}

	public virtual void ShowAd(AdType type,
	Action<bool> onFinish = null)
	{
		if (!inited)
		{
			Init();
			if (!inited)
			{
				return;
			}
		}
	}

	public virtual void HideAd(AdType type)
	{
	}

	public virtual bool IsAdReady(AdType type)
	{
		return false;
	}

	public virtual bool IsBannerShowing()
	{
		return false;
	}

	public virtual void HideBanner()
	{
	}
}
