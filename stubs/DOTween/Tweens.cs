// Stands in for DOTween (DG.Tweening): Tween, Tweener, Sequence, DOTween, DOVirtual and the settings and control
// extensions. Tweens run over game time (or unscaled time with SetUpdate(true)), are stepped once per frame by
// UnityEngine.Player.Frame, interpolate with their ease, then set their end value and call OnComplete. A tween whose
// target was destroyed stops without callbacks; an exception in a callback is logged and the tween goes on.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public enum Ease
	{
		Linear,
		OutQuad,
		InOutQuad,
		OutCubic,
		InOutElastic,
	}

	public enum LoopType
	{
		Restart,
		Yoyo,
	}

	public enum UpdateType
	{
		Normal,
		Fixed,
	}

	public abstract class Tween
	{
		internal object target;
		internal float delay;
		internal float duration;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal bool autoKill = true;
		internal bool unscaled;
		internal TweenCallback onComplete;
		internal TweenCallback onKill;
		internal TweenCallback onUpdate;
		internal TweenCallback onStepComplete;
		internal bool active = true;
		internal bool playing = true;
		internal bool complete;
		internal bool started;
		internal float elapsed;
		internal Sequence parent;

		internal Tween() { TweenManager.tweens.Add(this); }

		internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

		// Captures the start values (once, when the tween first runs after its delay).
		internal virtual void Startup() { }

		// Sets the values for a position in [0, FullDuration], the delay not counted.
		internal abstract void Render(float position);

		internal bool TargetDestroyed { get { UnityEngine.Object o = target as UnityEngine.Object; return (object)o != null && o == null; } }

		// The loop and the time within it (reversed on the odd loops of a yoyo) for a position.
		internal void Locate(float position, out int loop, out float local)
		{
			if (duration <= 0f)
			{
				loop = Math.Max(loops, 1) - 1;
				local = loopType == LoopType.Yoyo && loop % 2 == 1 ? 0f : duration;
				return;
			}
			loop = (int)Math.Floor(position / duration);
			if (loops >= 0 && loop >= loops)
			{
				loop = loops - 1;
			}
			local = Math.Min(position - loop * duration, duration);
			if (loopType == LoopType.Yoyo && loop % 2 == 1)
			{
				local = duration - local;
			}
		}

		internal void Goto(float position)
		{
			if (!started)
			{
				started = true;
				Startup();
			}
			Render(position);
		}

		internal void Advance(float dt)
		{
			if (TargetDestroyed)
			{
				active = false;
				return;
			}
			elapsed += dt;
			if (elapsed < delay)
			{
				return;
			}
			float position = elapsed - delay;
			if (loops >= 0 && position >= FullDuration)
			{
				Goto(FullDuration);
				Finish();
				return;
			}
			Goto(position);
			Call(onUpdate);
		}

		internal void Finish()
		{
			complete = true;
			Call(onStepComplete);
			Call(onComplete);
			if (autoKill)
			{
				Kill(false);
			}
		}

		internal void Kill(bool withComplete)
		{
			if (!active)
			{
				return;
			}
			if (withComplete && !complete)
			{
				Goto(loops < 0 ? duration : FullDuration);
				complete = true;
				Call(onStepComplete);
				Call(onComplete);
			}
			active = false;
			Call(onKill);
		}

		internal static void Call(TweenCallback callback)
		{
			if (callback == null)
			{
				return;
			}
			try
			{
				callback();
			}
			catch (Exception e)
			{
				Engine.Fail(e);
			}
		}

		internal static float Evaluate(Ease ease, float t)
		{
			if (t <= 0f)
			{
				return 0f;
			}
			if (t >= 1f)
			{
				return 1f;
			}
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
				case Ease.OutCubic: return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
				// Swings around the start, then around the end (period 0.45).
				case Ease.InOutElastic:
				{
					float wave = Mathf.Sin((20f * t - 11.125f) * 2f * Mathf.PI / 4.5f) / 2f;
					return t < 0.5f ? -(float)Math.Pow(2.0, 20f * t - 10f) * wave : (float)Math.Pow(2.0, 10f - 20f * t) * wave + 1f;
				}
				default: return -t * (t - 2f);
			}
		}
	}

	public abstract class Tweener : Tween
	{
		internal abstract void MakeFrom();
	}

	// A tween of one value through a getter and a setter; lerp gives the value for a fraction.
	internal sealed class ValueTweener<T> : Tweener
	{
		private readonly DOGetter<T> getter;
		private readonly DOSetter<T> setter;
		private readonly Func<T, T, float, T> lerp;
		private readonly Func<T, T, T> adjustEnd;
		internal T startValue;
		internal T endValue;
		private bool from;

		internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> adjustEnd = null)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.lerp = lerp;
			this.adjustEnd = adjustEnd;
		}

		// From(): the given value becomes the start (set at once), the current value the end.
		internal override void MakeFrom()
		{
			from = true;
			startValue = endValue;
			endValue = getter();
			setter(startValue);
		}

		internal override void Startup()
		{
			if (!from)
			{
				startValue = getter();
			}
			if (adjustEnd != null)
			{
				endValue = adjustEnd(startValue, endValue);
			}
		}

		internal override void Render(float position)
		{
			int loop;
			float local;
			Locate(position, out loop, out local);
			float f = duration > 0f ? Evaluate(ease, local / duration) : local >= duration ? 1f : 0f;
			if (duration <= 0f && loopType == LoopType.Yoyo && loop % 2 == 1)
			{
				f = 0f;
			}
			setter(lerp(startValue, endValue, f));
		}
	}

	public sealed class Sequence : Tween
	{
		private sealed class Item
		{
			internal float at;
			internal Tween tween;

			internal float Start { get { return at + tween.delay; } }
			internal float End { get { return Start + tween.FullDuration; } }
		}

		private readonly List<Item> items = new List<Item>();
		private float lastStart;
		private float position;
		private int lastLoop;

		internal Sequence() { ease = Ease.Linear; }

		// Append adds at the end, Join at the start of the last added tween, Insert at a given time.
		internal void Add(float at, Tween t)
		{
			TweenManager.tweens.Remove(t);
			t.parent = this;
			Item item = new Item { at = at, tween = t };
			items.Add(item);
			lastStart = at;
			duration = Math.Max(duration, item.End);
		}

		internal void AddInterval(float interval) { duration += interval; }

		internal float Duration { get { return duration; } }
		internal float LastStart { get { return lastStart; } }

		internal override void Render(float pos)
		{
			int loop;
			float local;
			Locate(pos, out loop, out local);
			local = duration > 0f ? Evaluate(ease, local / duration) * duration : local;
			if (loop != lastLoop)
			{
				// Finish the loop that was running, then jump back for a restart loop.
				bool wasReversed = loopType == LoopType.Yoyo && lastLoop % 2 == 1;
				RenderItems(wasReversed ? 0f : duration);
				if (loopType != LoopType.Yoyo)
				{
					RenderItems(0f);
				}
				lastLoop = loop;
			}
			RenderItems(local);
		}

		// Moves the nested tweens from the last rendered time to t: forwards in order, backwards in reverse order,
		// touching only those whose span is crossed.
		private void RenderItems(float t)
		{
			float from = position;
			position = t;
			if (t >= from)
			{
				foreach (Item item in items.ToArray())
				{
					if (item.Start <= t && item.End >= from)
					{
						RenderItem(item, t);
					}
				}
			}
			else
			{
				for (int i = items.Count - 1; i >= 0; i--)
				{
					Item item = items[i];
					if (item.Start <= from && item.End >= t && item.tween.started)
					{
						RenderItem(item, t);
					}
				}
			}
		}

		// A nested tween calls its OnComplete once each time the sequence runs past its end.
		private void RenderItem(Item item, float t)
		{
			Tween tween = item.tween;
			if (!tween.active || tween.TargetDestroyed)
			{
				return;
			}
			float local = Mathf.Clamp(t - item.Start, 0f, tween.FullDuration);
			tween.Goto(local);
			if (local >= tween.FullDuration)
			{
				if (!tween.complete)
				{
					tween.complete = true;
					Call(tween.onComplete);
				}
			}
			else
			{
				tween.complete = false;
			}
		}

		internal void Rewind()
		{
			RenderItems(0f);
			lastLoop = 0;
		}
	}

	internal static class TweenManager
	{
		internal static readonly List<Tween> tweens = new List<Tween>();

		internal static void Update()
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (t.active && t.playing && !t.complete && t.parent == null)
				{
					t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
				}
			}
			tweens.RemoveAll(t => !t.active || t.parent != null);
		}

		internal static void Clear() { tweens.Clear(); }

		internal static int Kill(Predicate<Tween> match, bool complete)
		{
			int count = 0;
			foreach (Tween t in tweens.ToArray())
			{
				if (t.active && t.parent == null && match(t))
				{
					t.Kill(complete);
					count++;
				}
			}
			tweens.RemoveAll(t => !t.active);
			return count;
		}
	}

	public static class DOTween
	{
		public static Sequence Sequence() { return new Sequence(); }

		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return new ValueTweener<int>(getter, setter, endValue, duration, (a, b, f) => (int)Math.Round(a + (b - a) * (double)f));
		}

		public static int Kill(object targetOrId, bool complete = false) { return TweenManager.Kill(t => ReferenceEquals(t.target, targetOrId), complete); }
	}

	public static class DOVirtual
	{
		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
		{
			Sequence s = new Sequence();
			s.AddInterval(delay);
			s.onStepComplete = callback;
			s.unscaled = ignoreTimeScale;
			return s;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
		public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }

		// The tween goes from the given value (set at once) to the current one.
		public static T From<T>(this T t) where T : Tweener
		{
			t.MakeFrom();
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t) { s.Add(s.Duration, t); return s; }
		public static Sequence Join(this Sequence s, Tween t) { s.Add(s.LastStart, t); return s; }
		public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t); return s; }
		public static Sequence AppendInterval(this Sequence s, float interval) { s.AddInterval(interval); return s; }
	}

	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false) { t.Kill(complete); }
		public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
		public static T Play<T>(this T t) where T : Tween { t.playing = t.active; return t; }
		public static bool IsActive(this Tween t) { return t.active; }

		// Back to the start (the delay included unless told otherwise) and playing.
		public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
		{
			if (!t.active)
			{
				return;
			}
			if (changeDelayTo >= 0f)
			{
				t.delay = changeDelayTo;
			}
			if (t.started)
			{
				Sequence s = t as Sequence;
				if (s != null)
				{
					s.Rewind();
				}
				else
				{
					t.Render(0f);
				}
			}
			t.elapsed = includeDelay ? 0f : t.delay;
			t.complete = false;
			t.playing = true;
			if (!TweenManager.tweens.Contains(t) && t.parent == null)
			{
				TweenManager.tweens.Add(t);
			}
		}

		// A wait for the coroutine runner that ends when the tween completes or is killed.
		public static YieldInstruction WaitForCompletion(this Tween t) { return new WaitForCondition(() => !t.active || t.complete); }
	}
}
