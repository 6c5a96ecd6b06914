// Stand-in for the Unity engine (part 6: Animator playing the clips of a code-set controller and firing
// their animation events), used because no engine runs here.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class AnimationClip : Object
	{
		public float length;
		public AnimationEvent[] events = new AnimationEvent[0];
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public enum AnimatorUpdateMode { Normal, UnscaledTime }

	public class Animator : Behaviour
	{
		[SerializeField] RuntimeAnimatorController m_Controller;
		public AnimatorUpdateMode updateMode;
		[NonSerialized] AnimationClip current;
		[NonSerialized] float clipTime;
		[NonSerialized] bool[] fired;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set { m_Controller = value; if (enabledState) PlayDefault(); }
		}

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name ?? "") h = (h ^ c) * 16777619;
				return h;
			}
		}

		internal override void EngineEnable() { PlayDefault(); }

		/// <summary>
		/// Starts the controller's first clip, whereas Unity enters the default state of the
		/// controller's state machine, which need not be its first clip.
		/// </summary>
		void PlayDefault()
		{
			AnimationClip[] clips = m_Controller != null ? m_Controller.animationClips : null;
			current = null;
			if (clips != null && clips.Length > 0) Begin(clips[0]);
		}

		void Begin(AnimationClip clip)
		{
			current = clip;
			clipTime = 0f;
			fired = new bool[clip.events == null ? 0 : clip.events.Length];
		}

		AnimationClip ClipByHash(int hash)
		{
			if (m_Controller == null || m_Controller.animationClips == null) return null;
			foreach (AnimationClip c in m_Controller.animationClips) if (c != null && StringToHash(c.name) == hash) return c;
			return null;
		}

		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		/// <summary>
		/// Jumps straight to the clip whose name hashes to the id, unlike Unity, where a trigger is
		/// a parameter that only state transitions consume.
		/// </summary>
		public void SetTrigger(int id) { AnimationClip c = ClipByHash(id); if (c != null) Begin(c); }

		internal void Step(float dt)
		{
			AnimationClip clip = current;
			if (clip == null) return;
			clipTime = Math.Min(clipTime + dt, Math.Max(clip.length, 0f));
			if (clip.events == null) return;
			for (int i = 0; i < clip.events.Length && i < fired.Length; i++)
			{
				if (current != clip || !enabledState || destroyed) return;
				AnimationEvent e = clip.events[i];
				if (fired[i] || e == null || e.time > clipTime) continue;
				fired[i] = true;
				Fire(e);
			}
		}

		void Fire(AnimationEvent e)
		{
			foreach (Component c in gameObject.comps.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = Engine.FindMethod(c.GetType(), e.functionName, 0);
				if (m != null) Engine.Invoke(m, c, null);
			}
		}
	}
}
