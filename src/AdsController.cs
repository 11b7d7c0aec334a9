/*
 * Routes ad requests from game code and scene loads to a list of AdsProvider components, and keeps
 * one controller alive across scenes. Start runs a coroutine that waits for AdsSettings to become
 * ready, hands the settings to every provider and then initialises them. Until that ends,
 * IsAdReady is false and Update does nothing. Each frame, Update shows a pending top banner once
 * one is ready and runs each enabled provider's update delegate. Full-screen requests are spread
 * over providers by a request counter, per-provider odd and even flags and a random chance.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdsController : MonoBehaviour
{
	public List<AdsProvider> providers;

	private static AdsController instance;

	public AdsSettings adsSettings;

	private bool ready;

	public Action onVideoFinished;

    public static bool noads;
    /// <summary>
    /// Counts full-screen requests only; its parity chooses between each provider's onOdd and
    /// onEven.
    /// </summary>
    private int count = 0;

    public static bool debugLogs = false;

    private delegate void OnUpdate();

    private bool shouldShowBanner = false;

    public static AdsController Instance()
    {
        if (instance == null)
        {
            GameObject ac = new GameObject("AdsController");
            instance = ac.AddComponent<AdsController>();
        }
        return instance;
    }

    private void Awake()
    {
        // A second controller destroys its whole GameObject, so only the first stays.
        if (instance != null && instance != this)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(instance.gameObject);
        // Applies the per-scene banner and interstitial rules, using the loaded scene's build
        // index as the level.
        SceneManager.sceneLoaded += (scene, mode) => OnLevelWasLoaded2(scene.buildIndex);
    }

    private void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (!ready)
        {
            StartCoroutine(InitializeCoroutine());
        }
    }

    public void NoAds()
    {
        noads = true;
        HideBanner();
    }

    private IEnumerator InitializeCoroutine()
	{
		// Waits at most 30 seconds of unscaled time, so a paused game still times out; with no
		// adsSettings the wait is skipped. Providers then start with whatever settings have
		// arrived.
		float timer = 30f;
		while (adsSettings != null && !adsSettings.ready && timer > 0f)
		{
			timer -= Time.unscaledDeltaTime;
			yield return null;
		}
		// Settings go to every provider before any Init runs, since Init reads them, for example
		// AdmobAdsProvider's ad unit ids.
		for (int i = 0; i < providers.Count; i++)
		{
			providers[i].SetSettings(adsSettings);
		}
		for (int j = 0; j < providers.Count; j++)
		{
			providers[j].Init();
		}
		ready = true;
    }

    private void Update()
	{
		if (!ready)
		{
			return;
		}
		// ShowTopBanner only sets the flag. The banner is shown here on the first frame a provider
		// reports it ready, and the flag is then dropped.
		if (shouldShowBanner && IsAdReady(AdsProvider.AdType.banner))
		{
			shouldShowBanner = false;
			ShowAd(AdsProvider.AdType.banner);
		}
		for (int i = 0; i < providers.Count; i++)
		{
			if (!providers[i].enabled)
			{
				continue;
			}
			if (providers[i].update != null)
			{
				providers[i].update();
			}
		}
	}

	public void ShowAd(AdsProvider.AdType type,
	Action<bool> onFinish = null)
	{
		// With no-ads bought, only the rewarded video that the player asks for goes on.
		if (noads && type != AdsProvider.AdType.unskipablevideo)
		{
			return;
		}
		// Full-screen requests are counted; each provider's onOdd, onEven and chance pick which it
		// serves. A banner goes to the first provider whose banner is ready.
		if (type != AdsProvider.AdType.banner)
		{
			count++;
		}
		for (int i = 0; i < providers.Count; i++)
		{
			AdsProvider provider = providers[i];
			// Example: the first full-screen request makes count 1, so only providers with onOdd
			// set can take it, and the second needs onEven. A provider with chance 0 never passes,
			// since Random.Range returns at least 0. If no provider qualifies, nothing shows and
			// onFinish is never called.
			if (provider.enabled && provider.IsAdReady(type) && (type == AdsProvider.AdType.banner
				|| ((count % 2 == 1 ? provider.onOdd : provider.onEven) && UnityEngine.Random.Range(0f, 1f) < provider.chance)))
			{
				provider.ShowAd(type, onFinish);
				return;
			}
		}
	}

	public bool IsAdReady(AdsProvider.AdType type)
	{
		if (!ready)
		{
			return false;
		}
		for (int i = 0; i < providers.Count; i++)
		{
			if (providers[i].enabled && providers[i].IsAdReady(type))
			{
				return true;
			}
		}
		return false;
	}

	public bool IsBannerShowing()
	{
		for (int i = 0; i < providers.Count; i++)
		{
			if (providers[i].IsBannerShowing())
			{
				return true;
			}
		}
		return false;
	}

	public void HideBanner()
	{
		shouldShowBanner = false;
		for (int i = 0; i < providers.Count; i++)
		{
			providers[i].HideBanner();
		}
	}

	private void OnLevelWasLoaded2(int level)
	{
		GMALogger.Log("Level was loaded " + adsSettings.ShouldShowTopBanner(level) + " " + adsSettings.ShouldShowInterstitial(level));
		if (adsSettings.ShouldShowTopBanner(level))
		{
			ShowTopBanner();
		}
		else
		{
			HideBanner();
		}
		if (adsSettings.ShouldShowInterstitial(level))
		{
			TryToShowLargeBanner();
		}
	}

	public void TryToShowLargeBanner(bool useOwnAds = true)
	{
        float rnd = UnityEngine.Random.Range(0f, 1f);
        if (debugLogs)
        {
            Debug.Log("Rnd " + rnd);
        }
        // When an interstitial is ready, it is picked first in about 30% of calls. Otherwise a
        // ready skippable video wins, and the interstitial is the last fallback. AdmobAdsProvider
        // never reports skippable video ready, so with it alone the fallback is used.
        if (rnd < 0.3f && IsAdReady(AdsProvider.AdType.interstitial))
        {
            ShowAd(AdsProvider.AdType.interstitial);
        }
        else if (IsAdReady(AdsProvider.AdType.skipablevideo))
        {
            ShowAd(AdsProvider.AdType.skipablevideo);
        }
        else
        {
            if (IsAdReady(AdsProvider.AdType.interstitial))
            {
                ShowAd(AdsProvider.AdType.interstitial);
            }
        }
    }

    public void TryToShowVideoBanner()
	{
        if (IsAdReady(AdsProvider.AdType.unskipablevideo))
		{
			ShowAd(AdsProvider.AdType.unskipablevideo, delegate(bool b)
			{
				// onVideoFinished runs only when the provider reports true, which for
				// AdmobAdsProvider means the reward event came before the close.
				if (b && onVideoFinished != null)
				{
					onVideoFinished();
				}
			});
		}
    }

    public void TryToShowVideoBannerSkippable(bool useOwnAds = true)
    {
        if (IsAdReady(AdsProvider.AdType.skipablevideo))
        {
            ShowAd(AdsProvider.AdType.skipablevideo);
        }
    }

	public void ShowTopBanner()
	{
       shouldShowBanner = true;
	}
}
