// Stand-in for the Unity engine (part 6: Animator playing the clips of a code-set controller and firing
// their animation events), used because no engine runs here.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
		public int intParameter;
		public float floatParameter;
		public Object objectReferenceParameter;
	}

	public class AnimationClip : Object
	{
		public float length;
		public bool legacy;
		public AnimationEvent[] events = new AnimationEvent[0];
		public void AddEvent(AnimationEvent e) { List<AnimationEvent> l = new List<AnimationEvent>(events); l.Add(e); events = l.ToArray(); }
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		internal string clip;
		internal int hash;
		public float normalizedTime;
		public float length;
		public bool IsName(string name) { return clip == name; }
		public int shortNameHash { get { return hash; } }
	}

	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public class Animator : Behaviour
	{
		[SerializeField] RuntimeAnimatorController m_Controller;
		public float speed = 1f;
		public AnimatorUpdateMode updateMode;
		[NonSerialized] AnimationClip current;
		[NonSerialized] float clipTime;
		[NonSerialized] bool[] fired;
		[NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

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

		AnimationClip ClipByName(string name)
		{
			if (m_Controller == null || m_Controller.animationClips == null) return null;
			foreach (AnimationClip c in m_Controller.animationClips) if (c != null && c.name == name) return c;
			return null;
		}

		AnimationClip ClipByHash(int hash)
		{
			if (m_Controller == null || m_Controller.animationClips == null) return null;
			foreach (AnimationClip c in m_Controller.animationClips) if (c != null && StringToHash(c.name) == hash) return c;
			return null;
		}

		public void SetTrigger(string name) { AnimationClip c = ClipByName(name); if (c != null) Begin(c); }
		public void SetTrigger(int id) { AnimationClip c = ClipByHash(id); if (c != null) Begin(c); }
		public void ResetTrigger(string name) { }
		public void ResetTrigger(int id) { }
		public void Play(string stateName) { SetTrigger(stateName); }
		public void Play(string stateName, int layer, float normalizedTime = 0f) { SetTrigger(stateName); }
		public void Play(int stateNameHash) { SetTrigger(stateNameHash); }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
		public void Rebind() { if (enabledState) PlayDefault(); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			if (current == null) return new AnimatorStateInfo();
			return new AnimatorStateInfo { clip = current.name, hash = StringToHash(current.name), length = current.length, normalizedTime = current.length > 0 ? clipTime / current.length : 1f };
		}

		internal void Step(float dt)
		{
			AnimationClip clip = current;
			if (clip == null) return;
			clipTime = Math.Min(clipTime + dt * speed, Math.Max(clip.length, 0f));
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
				if (m != null) { Engine.Invoke(m, c, null); continue; }
				m = Engine.FindMethod(c.GetType(), e.functionName, 1);
				if (m == null) continue;
				Type p = m.GetParameters()[0].ParameterType;
				object arg = p == typeof(string) ? e.stringParameter : p == typeof(int) ? e.intParameter : p == typeof(float) ? e.floatParameter
					: p == typeof(AnimationEvent) ? e : p.IsInstanceOfType(e.objectReferenceParameter) ? e.objectReferenceParameter : (object)null;
				if (arg == null && p.IsValueType) continue;
				Engine.Invoke(m, c, new[] { arg });
			}
		}
	}
}
