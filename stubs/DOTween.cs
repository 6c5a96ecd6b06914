// Stand-in for DOTween (namespace DG.Tweening), the tweening package: no registry serves it, so
// this plain version moves the values the scripts tween in the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	/// <summary>
	/// Only these two eases exist in this stub; DOTween offers many more.
	/// </summary>
	public enum Ease { Linear, OutQuad }

	/// A tween: waits its delay, takes the target's value at that moment as the start and moves it
	/// to the end value over its duration (scaled time unless SetUpdate(true)); then OnComplete once.
	public class Tweener
	{
		static readonly List<Tweener> active = new List<Tweener>();

		static Tweener()
		{
			Engine.OnFrame += UpdateAll;
			Engine.OnReset += active.Clear;
		}

		readonly UnityEngine.Object target;
		readonly float duration;
		readonly Func<Action<float>> begin; // reads the start value, returns the setter for eased progress
		Action<float> set;
		Action onComplete;
		/// <summary>
		/// Linear by default in this stub, whereas DOTween's default ease is OutQuad, so a tween
		/// without SetEase moves evenly here.
		/// </summary>
		Ease ease = Ease.Linear;
		float delay, elapsed;
		bool unscaled, complete, killed;

		internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
		{
			this.target = target;
			this.duration = duration;
			this.begin = begin;
			active.Add(this);
		}

		public Tweener SetDelay(float delay) { this.delay = delay; return this; }
		public Tweener SetEase(Ease ease) { this.ease = ease; return this; }
		public Tweener SetUpdate(bool isIndependentUpdate) { unscaled = isIndependentUpdate; return this; }
		public Tweener OnComplete(Action action) { onComplete = action; return this; }
		public bool IsComplete() { return complete; }

		public void Kill()
		{
			killed = true;
			active.Remove(this);
		}

		static void UpdateAll()
		{
			foreach (Tweener t in active.ToArray())
				if (!t.killed && !t.complete)
					t.Step();
		}

		void Step()
		{
			if (target == null)
			{
				Kill();
				return;
			}
			elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
			if (elapsed < delay)
				return;
			if (set == null)
				set = begin();
			float t = duration > 0f ? Math.Min(1f, (elapsed - delay) / duration) : 1f;
			set(ease == Ease.OutQuad ? t * (2f - t) : t);
			if (t < 1f)
				return;
			complete = true;
			active.Remove(this);
			if (onComplete != null)
				onComplete();
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return new Tweener(target, duration, () => {
				float a0 = target.color.a;
				return t => { Color c = target.color; c.a = a0 + (endValue - a0) * t; target.color = c; };
			});
		}

		public static Tweener DOFade(this AudioSource target, float endValue, float duration)
		{
			return new Tweener(target, duration, () => {
				float v0 = target.volume;
				return t => target.volume = v0 + (endValue - v0) * t;
			});
		}

		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
		{
			return new Tweener(target, duration, () => {
				float x0 = target.anchoredPosition.x;
				return t => { Vector2 p = target.anchoredPosition; p.x = x0 + (endValue - x0) * t; target.anchoredPosition = p; };
			});
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
		{
			return new Tweener(target, duration, () => {
				float y0 = target.anchoredPosition.y;
				return t => { Vector2 p = target.anchoredPosition; p.y = y0 + (endValue - y0) * t; target.anchoredPosition = p; };
			});
		}

		public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
		{
			return new Tweener(target, duration, () => {
				Color c0 = target.color;
				return t => target.color = Color.Lerp(c0, endValue, t);
			});
		}

		public static Tweener DOColor(this Material target, Color endValue, float duration)
		{
			return new Tweener(target, duration, () => {
				Color c0 = target.color;
				return t => target.color = Color.Lerp(c0, endValue, t);
			});
		}
	}
}
