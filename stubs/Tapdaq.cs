// Stand-in for the Tapdaq ad mediation SDK (namespace Tapdaq): no registry serves it and no ad
// service can be reached here, so ads load, show and close on simulated (unscaled) time, and the
// callbacks arrive from the frame loop on later frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tapdaq
{
	public class TDAdEvent
	{
		public string adType;
		public string tag;

		public TDAdEvent(string adType, string tag)
		{
			this.adType = adType;
			this.tag = tag;
		}

		public bool IsInterstitialEvent() { return adType == AdManager.INTERSTITIAL; }
		public bool IsVideoEvent() { return adType == AdManager.VIDEO; }
		public bool IsRewardedVideoEvent() { return adType == AdManager.REWARD_AD; }
	}

	public class TDVideoReward
	{
		public string Tag;
		public string RewardName;
		public int RewardAmount;
	}

	public static class TDCallbacks
	{
		public static event Action TapdaqConfigLoaded;
		public static event Action<TDAdEvent> AdClosed;
		public static event Action<TDAdEvent> AdNotAvailable;
		public static event Action<TDVideoReward> RewardVideoValidated;

		// Objects that Engine.Reset destroys never unsubscribe, so their handlers go too.
		static TDCallbacks()
		{
			Engine.OnReset += () => {
				TapdaqConfigLoaded = null;
				AdClosed = null;
				AdNotAvailable = null;
				RewardVideoValidated = null;
			};
		}

		internal static void OnConfigLoaded() { if (TapdaqConfigLoaded != null) TapdaqConfigLoaded(); }
		internal static void OnAdClosed(TDAdEvent e) { if (AdClosed != null) AdClosed(e); }
		internal static void OnAdNotAvailable(TDAdEvent e) { if (AdNotAvailable != null) AdNotAvailable(e); }
		internal static void OnRewardVideoValidated(TDVideoReward r) { if (RewardVideoValidated != null) RewardVideoValidated(r); }
	}

	/// Config loads CONFIG_TIME after Init; a loaded ad is ready LOAD_TIME later; a shown ad is used
	/// up and closes SHOW_TIME later (a rewarded video is validated just before); showing an ad that
	/// is not ready raises AdNotAvailable on the next frame.
	public static class AdManager
	{
		internal const string INTERSTITIAL = "INTERSTITIAL", VIDEO = "VIDEO", REWARD_AD = "REWARD_AD";
		const float CONFIG_TIME = 0.1f, LOAD_TIME = 0.5f, SHOW_TIME = 1f;

		static readonly HashSet<string> ready = new HashSet<string>();
		static readonly LaterQueue later = new LaterQueue(ready.Clear);

		public static void Init() { later.Add(CONFIG_TIME, TDCallbacks.OnConfigLoaded); }

		public static void LaunchMediationDebugger()
		{
			Debug.Log("Tapdaq mediation debugger: ready ads: " + string.Join(", ", ready));
		}

		public static void LoadInterstitialWithTag(string tag) { Load(INTERSTITIAL, tag); }
		public static bool IsInterstitialReadyWithTag(string tag) { return ready.Contains(INTERSTITIAL + " " + tag); }
		public static void ShowInterstitial(string tag) { Show(INTERSTITIAL, tag); }

		public static void LoadVideoWithTag(string tag) { Load(VIDEO, tag); }
		public static bool IsVideoReadyWithTag(string tag) { return ready.Contains(VIDEO + " " + tag); }
		public static void ShowVideo(string tag) { Show(VIDEO, tag); }

		public static void LoadRewardedVideoWithTag(string tag) { Load(REWARD_AD, tag); }
		public static bool IsRewardedVideoReadyWithTag(string tag) { return ready.Contains(REWARD_AD + " " + tag); }
		public static void ShowRewardVideo(string tag) { Show(REWARD_AD, tag); }

		static void Load(string adType, string tag)
		{
			later.Add(LOAD_TIME, () => ready.Add(adType + " " + tag));
		}

		static void Show(string adType, string tag)
		{
			TDAdEvent e = new TDAdEvent(adType, tag);
			if (!ready.Remove(adType + " " + tag))
			{
				later.Add(0f, () => TDCallbacks.OnAdNotAvailable(e));
				return;
			}
			Debug.Log("Tapdaq: showing " + adType + " '" + tag + "'");
			if (adType == REWARD_AD)
				later.Add(SHOW_TIME, () => TDCallbacks.OnRewardVideoValidated(new TDVideoReward { Tag = tag, RewardName = tag, RewardAmount = 1 }));
			later.Add(SHOW_TIME, () => TDCallbacks.OnAdClosed(e));
		}
	}
}
