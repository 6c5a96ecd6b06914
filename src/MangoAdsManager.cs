/*
 * Wraps the Tapdaq ad SDK: Start initialises it, OnEnable subscribes to its callbacks, and each ad
 * kind (interstitial, video, rewarded video) uses a fixed placement tag. Load methods start
 * coroutines that poll the SDK once per frame until the ad is ready, then run the caller's
 * callback. Show methods set an open flag and wait for the AdClosed callback to clear it. Rewarded
 * videos also wait for a validated reward, matched by tag against the pending AdsReward list. When
 * areAdsAvailable is false, every method skips the SDK and reports ready or calls back at once.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Tapdaq;

public class MangoAdsManager : Singleton<MangoAdsManager>
{
	/// <summary>
	/// Real seconds that must pass after the last video before CanForceVideo allows another.
	/// </summary>
	public float MIN_TIME_TO_FORCE_VIDEO = 120f;

	/// <summary>
	/// Seconds of real time a caller waits for an ad to load before it goes on without the ad.
	/// </summary>
	public float MAX_TIME_TO_WAIT_FOR_AD = 10f;

	string CROSS_PROMO_TAG = "app-launch";
	string REWARDED_VIDEO_TAG = "rewarded";
	string VIDEO_TAG = "video";

	float lastVideoSeenTime = 0;

	public bool forceVideoEnabled = false;

	public class AdsReward
	{
		public string tag;
		public float rewardAmount;
		public string rewardName;
		/// <summary>
		/// Set by SetValues when validation arrives; ShowRewardVideoCoroutine polls it.
		/// </summary>
		public bool isReady;
		public AdsReward(string _tag)
		{
			tag = _tag;
		}

		public void SetValues(string _rewardName, float _rewardAmount)
		{
			rewardAmount = _rewardAmount;
			rewardName = _rewardName;

			isReady = true;
		}
	}

	List<AdsReward> pendingRewards;

	bool areAdsAvailable;

	bool isConfigurationReady;

	[System.NonSerialized]
	public bool isIntersitialOpen;
	bool isVideoOpen;
	bool isRewardedVideoOpen;

	[System.NonSerialized]
	public bool didInterstitialFail;

	void Start()
	{
		pendingRewards = new List<AdsReward>();

		areAdsAvailable = true;
		if (areAdsAvailable)
		{
			Tapdaq.AdManager.Init();
		}
	}

	public bool IsConfigurationReady()
	{
		if (!areAdsAvailable)
			return true;

		return isConfigurationReady;
	}

	void OnAdClosed(TDAdEvent e)
	{
		if (e.IsInterstitialEvent())
		{
			isIntersitialOpen = false;
		}
		else if (e.IsVideoEvent())
		{
			isVideoOpen = false;
		}
		else if (e.IsRewardedVideoEvent())
		{
			isRewardedVideoOpen = false;
		}
	}

	public void LaunchMediationDebugger()
	{
		Tapdaq.AdManager.LaunchMediationDebugger();
	}

	void OnEnable()
	{
		TDCallbacks.RewardVideoValidated += OnRewardVideoValidated;
		TDCallbacks.TapdaqConfigLoaded += OnTapdaqConfigLoaded;
		TDCallbacks.AdClosed += OnAdClosed;
		TDCallbacks.AdNotAvailable += OnAdNotAvailable;
	}

	void OnDisable()
	{
		TDCallbacks.RewardVideoValidated -= OnRewardVideoValidated;
		TDCallbacks.TapdaqConfigLoaded -= OnTapdaqConfigLoaded;
		TDCallbacks.AdClosed -= OnAdClosed;
		TDCallbacks.AdNotAvailable -= OnAdNotAvailable;
	}

	void OnTapdaqConfigLoaded()
	{
		isConfigurationReady = true;
	}

	void OnRewardVideoValidated(TDVideoReward videoReward)
	{
		Log.Debug("OnRewardVideoValidated: {0} of {1}", videoReward.RewardAmount, videoReward.RewardName);

		// Searches newest first, so with two pending rewards of the same tag the most recent is
		// filled and removed.
		for (int i = pendingRewards.Count - 1; i >= 0; --i)
		{
			AdsReward reward = pendingRewards[i];
			if (reward.tag == videoReward.Tag)
			{
				reward.SetValues(videoReward.RewardName, videoReward.RewardAmount);

				pendingRewards.RemoveAt(i);
				return;
			}
		}
		Log.Warning("OnRewardVideoValidated: missing pending reward of tag '{0}'", videoReward.Tag);
	}

	public void LoadVideoWithTag(System.Action cb)
	{
		if (!areAdsAvailable)
		{
			cb();
			return;
		}
		StartCoroutine(LoadVideoWithTagCoroutine(cb));
	}

	public bool IsVideoReady()
	{
		if (!areAdsAvailable)
			return true;

		return AdManager.IsVideoReadyWithTag(VIDEO_TAG);
	}

	IEnumerator LoadVideoWithTagCoroutine(System.Action cb)
	{
		AdManager.LoadVideoWithTag(VIDEO_TAG);
		// There is no time limit here: the callback runs only once the SDK reports the video
		// ready.
		while (!AdManager.IsVideoReadyWithTag(VIDEO_TAG))
		{
			yield return null;
		}
		cb?.Invoke();
	}

	public void ShowVideo(System.Action cb)
	{
		// Marked both when shown and again after closing, so the forced-video interval counts from
		// the end of the video.
		MarkVideoSeen();
		if (!areAdsAvailable)
		{
			cb();
			return;
		}	
		isVideoOpen = true;
		AdManager.ShowVideo(VIDEO_TAG);

		StartCoroutine(WaitForVideoCoroutine(cb));

	}

	/// <summary>
	/// Ends when OnAdClosed clears isVideoOpen for a video event.
	/// </summary>
	IEnumerator WaitForVideoCoroutine(System.Action cb)
	{
		while (isVideoOpen)
		{
			yield return null;
		}
		MarkVideoSeen();
		cb();
	}

	public void LoadRewardedVideoWithTag(System.Action cb)
	{
		if (!areAdsAvailable)
		{
			cb();
			return;
		}
		StartCoroutine(LoadRewardedVideoWithTagCoroutine(cb));
	}

	public bool IsRewardedVideoReady()
	{
		if (!areAdsAvailable)
			return true;

		return AdManager.IsRewardedVideoReadyWithTag(REWARDED_VIDEO_TAG);
	}

	IEnumerator LoadRewardedVideoWithTagCoroutine(System.Action cb)
	{
		AdManager.LoadRewardedVideoWithTag(REWARDED_VIDEO_TAG);
		while (!AdManager.IsRewardedVideoReadyWithTag(REWARDED_VIDEO_TAG))
		{
			yield return null;
		}
		cb?.Invoke();
	}

	public void ShowRewardVideo(System.Action<AdsReward> cb)
	{
		MarkVideoSeen();
		if (!areAdsAvailable)
		{
			// Without ads the caller receives a null reward.
			cb(null);
			return;
		}

		isRewardedVideoOpen = true;
		StartCoroutine(ShowRewardVideoCoroutine(cb));
	}

	IEnumerator ShowRewardVideoCoroutine(System.Action<AdsReward> cb)
	{
		AdManager.ShowRewardVideo(REWARDED_VIDEO_TAG);

		// Registered right after the show call; OnRewardVideoValidated fills it in and removes it
		// from the list.
		AdsReward reward = new AdsReward(REWARDED_VIDEO_TAG);
		pendingRewards.Add(reward);

		while (!reward.isReady)
		{
			yield return null;
		}

		// The callback needs both steps, in this order: reward validated, then ad closed; without
		// a validation the coroutine keeps waiting.
		while (isRewardedVideoOpen)
		{
			yield return null;
		}
		if (cb != null)
		{
			cb(reward);
			MarkVideoSeen();
		}

	}

	public void ShowIntersitial()
	{
		if (!areAdsAvailable)
		{
			return;
		}
		isIntersitialOpen = true;
		AdManager.ShowInterstitial(CROSS_PROMO_TAG);
	}

	public bool IsInterstitialReady()
	{
		if (!areAdsAvailable)
			return true;

		return AdManager.IsInterstitialReadyWithTag(CROSS_PROMO_TAG);
	}


	public void LoadIntersitial(System.Action cb)
	{
		if (!areAdsAvailable)
		{
			cb();
			return;
		}
		StartCoroutine(LoadIntersitialCoroutine(cb));
	}

	void OnAdNotAvailable(TDAdEvent e)
	{
		// Only failures for the cross-promo interstitial set the flag, and
		// LoadIntersitialCoroutine clears it before each load.
		if (e.adType == "INTERSTITIAL")
		{
			if(e.tag == CROSS_PROMO_TAG)
				didInterstitialFail = true;
		}
	}

	IEnumerator LoadIntersitialCoroutine(System.Action cb)
	{
		didInterstitialFail = false;
		AdManager.LoadInterstitialWithTag(CROSS_PROMO_TAG);
		// The loop does not watch didInterstitialFail; it keeps polling until the SDK reports the
		// ad ready.
		while (!AdManager.IsInterstitialReadyWithTag(CROSS_PROMO_TAG))
		{
			yield return null;
		}
		cb();
	}

	public void MarkVideoSeen()
	{
		lastVideoSeenTime = Time.realtimeSinceStartup;
	}

	public bool CanForceVideo()
	{
		if (!forceVideoEnabled)
			return false;

		// For example, with a video seen at 300 s and 120 s required, forcing is refused until 420
		// s.
		if (Time.realtimeSinceStartup < lastVideoSeenTime + MIN_TIME_TO_FORCE_VIDEO)
			return false;
		
		return true;
	}
}
