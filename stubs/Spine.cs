// Stand-in for the Spine runtime (namespaces Spine and Spine.Unity), the skeleton animation
// package: no registry serves it, so this plain version plays named animations of a given
// duration with events at given times, on tracks with queued entries, in the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class EventData
	{
		public EventData(string name) { Name = name; }
		public string Name { get; private set; }
	}

	public class Event
	{
		public Event(float time, EventData data) { Time = time; Data = data; }
		public EventData Data { get; private set; }
		public float Time { get; private set; }
	}

	public class Animation
	{
		public Animation(string name, float duration) { Name = name; Duration = duration; }
		public string Name;
		public float Duration;
		public List<Event> Events { get; } = new List<Event>();
	}

	public class Skeleton
	{
		// The tint the skeleton is drawn with; nothing is drawn here, so it is only kept.
		public Color color = Color.white;

		public void SetColor(Color _color) { color = _color; }
	}

	public class TrackEntry
	{
		public event AnimationState.TrackEntryDelegate Start, Complete;
		public float TimeScale = 1f;

		internal readonly Animation animation;
		internal readonly bool loop;
		internal TrackEntry next;
		internal float delay, trackTime;
		internal bool applied;

		internal TrackEntry(Animation animation, bool loop)
		{
			this.animation = animation;
			this.loop = loop;
		}

		internal void OnStart() { if (Start != null) Start(this); }
		internal void OnComplete() { if (Complete != null) Complete(this); }
	}

	/// One current entry per track; AddAnimation queues behind the last entry of the track and the
	/// queued entry starts once the one before has played to its end (for a loop, the end of its
	/// current loop) plus the delay. Start, Complete and Event are queued while the state updates and
	/// raised after it, as the runtime does.
	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

		public event TrackEntryEventDelegate Event;

		readonly Spine.Unity.SkeletonAnimation owner;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();
		readonly List<Action> queue = new List<Action>();
		bool draining;

		internal AnimationState(Spine.Unity.SkeletonAnimation owner) { this.owner = owner; }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = NewEntry(animationName, loop);
			if (entry == null)
				return null;
			SetCurrent(trackIndex, entry);
			Drain();
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry entry = NewEntry(animationName, loop);
			if (entry == null)
				return null;
			TrackEntry last = trackIndex < tracks.Count ? tracks[trackIndex] : null;
			if (last == null)
			{
				SetCurrent(trackIndex, entry);
				Drain();
				return entry;
			}
			while (last.next != null)
				last = last.next;
			last.next = entry;
			float d = last.animation.Duration;
			if (d <= 0f)
				entry.delay = last.trackTime + delay;
			else if (last.loop)
				entry.delay = d * (1 + (int)(last.trackTime / d)) + delay;
			else
				entry.delay = Math.Max(d, last.trackTime) + delay;
			return entry;
		}

		TrackEntry NewEntry(string animationName, bool loop)
		{
			Animation animation = owner.skeletonDataAsset == null ? null : owner.skeletonDataAsset.animations.Find(a => a.Name == animationName);
			if (animation == null)
			{
				Debug.LogError("Spine: animation not found: " + animationName);
				return null;
			}
			return new TrackEntry(animation, loop);
		}

		void SetCurrent(int trackIndex, TrackEntry entry)
		{
			while (tracks.Count <= trackIndex)
				tracks.Add(null);
			tracks[trackIndex] = entry;
			queue.Add(entry.OnStart);
		}

		internal void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				float time = delta;
				TrackEntry current = tracks[i];
				while (current != null)
				{
					float to = current.trackTime + time * current.TimeScale;
					TrackEntry next = current.next;
					if (next == null || to < next.delay)
					{
						Advance(current, to);
						break;
					}
					time = current.TimeScale > 0f ? (to - next.delay) / current.TimeScale : 0f;
					Advance(current, next.delay);
					SetCurrent(i, next);
					current = next;
				}
			}
			Drain();
		}

		/// Queues the events and loop completions of the entry's animation between its last time and 'to'.
		void Advance(TrackEntry entry, float to)
		{
			float from = entry.applied ? entry.trackTime : -1f;
			float d = entry.animation.Duration;
			int first = d > 0f && from > 0f ? (int)(from / d) : 0;
			int last = entry.loop && d > 0f ? (int)(to / d) : 0;
			for (int k = first; k <= last; k++)
			{
				foreach (Event e in entry.animation.Events)
				{
					float t = k * d + e.Time;
					if (t > from && t <= to)
						queue.Add(() => { if (Event != null) Event(entry, e); });
				}
				float end = (k + 1) * d;
				if (end > from && end <= to)
					queue.Add(entry.OnComplete);
			}
			entry.trackTime = to;
			entry.applied = true;
		}

		void Drain()
		{
			if (draining)
				return;
			draining = true;
			for (int i = 0; i < queue.Count; i++)
				queue[i]();
			queue.Clear();
			draining = false;
		}
	}
}

namespace Spine.Unity
{
	public class SkeletonDataAsset : ScriptableObject
	{
		public List<Spine.Animation> animations = new List<Spine.Animation>();
	}

	/// Advances its state by Time.deltaTime in Update while valid (false freezes it).
	public class SkeletonAnimation : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		[NonSerialized] public bool valid = true;

		Spine.AnimationState _state;
		Skeleton _skeleton;

		public Spine.AnimationState state { get { return _state ?? (_state = new Spine.AnimationState(this)); } }
		public Skeleton skeleton { get { return _skeleton ?? (_skeleton = new Skeleton()); } }

		void Update()
		{
			if (valid)
				state.Update(Time.deltaTime);
		}
	}
}
