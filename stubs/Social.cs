// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms) and the
// sign-in service behind it, which cannot be had here: a local player signs in on a
// later frame; reported achievement progress and scores are kept and printed by the screens.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get; set; }

			public void Authenticate(Action<bool> callback)
			{
				later.Add(0f, () => { authenticated = true; callback(true); });
			}
		}

		static readonly LocalUser user = new LocalUser();
		public static readonly Dictionary<string, double> reportedProgress = new Dictionary<string, double>();
		public static readonly Dictionary<string, long> reportedScores = new Dictionary<string, long>();
		static readonly LaterQueue later = new LaterQueue(() => {
			user.authenticated = false;
			reportedProgress.Clear();
			reportedScores.Clear();
		});

		public static ILocalUser localUser { get { return user; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			reportedProgress[achievementID] = progress;
			later.Add(0f, () => callback(true));
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			reportedScores[board] = score;
			later.Add(0f, () => callback(true));
		}

		public static void ShowAchievementsUI()
		{
			Debug.Log("Achievements: " + string.Join(", ", reportedProgress.Select(p => p.Key + " " + p.Value)));
		}

		public static void ShowLeaderboardUI()
		{
			Debug.Log("Leaderboards: " + string.Join(", ", reportedScores.Select(p => p.Key + " " + p.Value)));
		}
	}

	/// Runs queued actions from Engine.OnFrame on a later frame than the one that queued them, once
	/// their delay (unscaled seconds) has passed, in due order; Engine.OnReset drops them and calls onReset.
	/// Shared by the Social, Billing and Tapdaq stand-ins.
	internal class LaterQueue
	{
		class Item { public float queued, due; public Action action; }

		readonly List<Item> items = new List<Item>();

		public LaterQueue(Action onReset)
		{
			Engine.OnFrame += Tick;
			Engine.OnReset += () => { items.Clear(); onReset(); };
		}

		public void Add(float delay, Action action)
		{
			float now = Time.realtimeSinceStartup;
			items.Add(new Item { queued = now, due = now + delay, action = action });
		}

		void Tick()
		{
			float now = Time.realtimeSinceStartup;
			foreach (Item i in items.Where(i => i.queued < now && i.due <= now).OrderBy(i => i.due).ToList())
			{
				items.Remove(i);
				i.action();
			}
		}
	}
}
