/*
 * Fetches URLs with WWW, one coroutine per request. Download queues a request and returns a
 * delegate giving its progress from 0 to 1, and Update starts at most one queued request per
 * frame. Each request retries after errors, then calls the finished or error callback with the WWW
 * object. That object is disposed right after the callback returns, so callbacks must read its
 * data before returning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GMADownloader : MonoBehaviour
{
	public delegate float ProgressProvider();

	private class DownloadParams
	{
		public string url;

		public Action<object> onDownloadFinished;

		public Action<object> onDownloadError;

		private float currentProgress;

		private float progress = -0.1f;

		public DownloadParams(string url,
		Action<object> onDownloadFinished,
		Action<object> onDownloadError = null)
		{
			this.url = url;
			this.onDownloadFinished = onDownloadFinished;
			this.onDownloadError = onDownloadError;
		}

		/// <summary>
		/// Logs only in steps of about 10%. Starting from -0.1, p = 0.02 logs and stores 0.0, p =
		/// 0.07 does not log, and p = 0.35 logs and stores 0.3. A drop below the stored value, as
		/// on a retry, logs too.
		/// </summary>
		public void SetProgress(float p)
		{
			currentProgress = p;
			if (p >= progress + 0.1f || p < progress)
			{
				GMALogger.Log("[Downloader " + GetHashCode() + "] download progress " + 100f * p + "%");
				progress = (int)(10f * p) / 10f;
			}
		}

		public float GetProgress()
		{
			return currentProgress;
		}
	}

	private static Queue queue = new Queue();

	private static GMADownloader instance;

	/// <summary>
	/// A synchronized wrapper over the static queue shared by all instances.
	/// </summary>
	private Queue downloadingQueue = Queue.Synchronized(queue);

	private List<string> downloadingFiles = new List<string>();

	public static GMADownloader Instance()
	{
		if (instance == null)
		{
			instance = UnityEngine.Object.FindObjectOfType<GMADownloader>();
		}
		if (instance == null)
		{
			GameObject gameObject = new GameObject("Downloader");
			instance = gameObject.AddComponent<GMADownloader>();
		}
		return instance;
	}

	private void Awake()
	{
		if (instance != null && instance != this)
		{
			// Only the duplicate component is removed, not its GameObject.
			UnityEngine.Object.Destroy(this);
		}
		else
		{
			instance = this;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (downloadingQueue.Count > 0)
		{
			DownloadParams downloadParams = (DownloadParams)downloadingQueue.Dequeue();
			downloadingFiles.Add(downloadParams.url);
			StartCoroutine(DownloadCoroutine(downloadParams));
		}
	}

	public ProgressProvider Download(string url,
	Action<object> onDownloadFinished,
	Action<object> onDownloadError = null)
	{
		// Only requests already started are listed here, so a repeat call for a URL in progress
		// gets null and no callbacks.
		if (downloadingFiles.Contains(url))
		{
			return null;
		}
		DownloadParams downloadParams = new DownloadParams(url,
		onDownloadFinished,
		onDownloadError);
		downloadingQueue.Enqueue(downloadParams);
		return downloadParams.GetProgress;
	}

	private IEnumerator DownloadCoroutine(DownloadParams prms)
	{
		    if (prms == null)
        {
            yield break;
        }

		string url = prms.url;
		Action<object> onDownloadFinished = prms.onDownloadFinished;
		Action<object> onDownloadError = prms.onDownloadError;
        url = url.Trim();
        GMALogger.Log("[Downloader.DownloadCoroutine] Download file : " + url);
        WWW www = new WWW(url);
        float progress = 0f;
        while (!www.isDone)
        {
            yield return null;

			if (www.progress > progress + 0.01f || www.progress < progress)
			{
				progress = www.progress;
				prms.SetProgress(progress);
			}
        }
		int trynum = 0;
		// Up to three retries one second apart, so at most four attempts; each retry reports
		// progress from 0 again.
		while (trynum < 3 && !string.IsNullOrEmpty(www.error))
		{
			trynum++;
			GMALogger.Log("[Downloader.DownloadCoroutine] " + trynum + " error: " + www.error);
			www.Dispose();
			www = null;
			yield return new WaitForSeconds(1f);
			www = new WWW(url);
			progress = 0f;
			while (!www.isDone)
			{
				yield return null;
				if (www.progress > progress + 0.01f || www.progress < progress)
				{
					progress = www.progress;
					prms.SetProgress(progress);
				}
			}
		}
		if (string.IsNullOrEmpty(www.error))
		{
			GMALogger.Log("[Downloader.DownloadCoroutine] Download finished " + url);
			if (onDownloadFinished != null)
			{
				onDownloadFinished(www);
			}
		}
		else
		{
			GMALogger.Log("[Downloader.DownloadCoroutine] Last error: " + www.error);
			if (onDownloadError != null)
			{
				onDownloadError(www);
			}
		}
		// Removing the URL lets the same URL be downloaded again.
		if (downloadingFiles.Contains(prms.url))
		{
			downloadingFiles.Remove(prms.url);
		}
		try
		{
			www.Dispose();
		}
		catch
		{
		}
		www = null;
		Resources.UnloadUnusedAssets();
    }

	public bool FileIsDownloading(string name)
	{
		return downloadingFiles.Contains(name);
	}
}
