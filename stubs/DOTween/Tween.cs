// Stand-in for the DOTween tween library (not here): tweens and sequences run on the frame loop through a hidden "[DOTween]" object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
	/// <summary>
	/// Only six of DOTween's ease types exist here, and Evaluate computes any value it has no case
	/// for as OutQuad. LogBehaviour likewise has only Default, where DOTween also has Verbose and
	/// ErrorsOnly.
	/// </summary>
	public enum Ease { Linear, InSine, OutSine, InQuad, OutQuad, OutCubic }
	public enum LoopType { Restart, Yoyo }
	public enum LogBehaviour { Default }

	public abstract class Tween
	{
		internal float delay, duration, time;
		internal int loops = 1, loop;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal bool relative, autoKill = true, started, done, nested, active = true, unscaled;
		internal object target;
		internal TweenCallback onStart, onUpdate, onComplete;

		internal Tween()
		{
			unscaled = DOTween.defaultTimeScaleIndependent;
			DOTween.Add(this);
		}

		internal float Full { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

		internal virtual void Startup() { }
		internal virtual void NewLoop() { }
		internal abstract void Render(float p);

		internal virtual void Rewind()
		{
			time = 0;
			loop = 0;
			done = false;
		}

		internal void Die()
		{
			active = false;
			DOTween.tweens.Remove(this);
		}

		// Moves forward to t seconds after the start (delay excluded), through loop ends; 0.1 ms slack absorbs
		// the float sum of frame times.
		internal void Goto(float t)
		{
			if (done || !active) return;
			if (target is UnityEngine.Object o && o == null) { Die(); return; }
			if (!started) { started = true; Startup(); DOTween.Call(onStart); }
			bool end = false;
			while (active)
			{
				float loopEnd = (loop + 1) * duration;
				if (t < loopEnd - 1e-4f) { time = t; Render(Math.Max(0f, t - loop * duration)); break; }
				time = loopEnd;
				Render(duration);
				if (duration <= 0 || (loops >= 0 && loop + 1 >= loops)) { end = true; break; }
				loop++;
				NewLoop();
			}
			if (!active) return;
			DOTween.Call(onUpdate);
			if (!end) return;
			done = true;
			DOTween.Call(onComplete);
			if (autoKill && !nested) Die();
		}
	}

	public class Tweener : Tween
	{
		internal Action startup;
		internal Action<float> apply;

		internal override void Startup()
		{
			startup();
		}

		internal override void Render(float p)
		{
			float e = duration > 0 ? p / duration : 1;
			if (loopType == LoopType.Yoyo && loop % 2 == 1) e = 1 - e;
			try { apply(DOTween.Evaluate(ease, e)); }
			catch (Exception x) { Debug.LogWarning("DOTween: tween killed, its target failed: " + x.Message); Die(); }
		}

		internal override void Rewind()
		{
			base.Rewind();
			if (started) Render(0);
		}
	}

	/// <summary>
	/// Sequences here can only append tweens, intervals and callbacks one after another; DOTween's
	/// Sequence can also Join, Insert and Prepend.
	/// </summary>
	public sealed class Sequence : Tween
	{
		internal sealed class Item { public float t; public Tween tw; public TweenCallback cb; public bool fired; }
		internal readonly List<Item> items = new List<Item>();

		internal override void Render(float p)
		{
			for (int i = 0; i < items.Count && active; i++)
			{
				Item it = items[i];
				if (p < it.t - 1e-4f) continue;
				if (it.tw != null) it.tw.Goto(Math.Min(p - it.t, it.tw.Full));
				else if (!it.fired) { it.fired = true; DOTween.Call(it.cb); }
			}
		}

		internal override void NewLoop()
		{
			for (int i = items.Count - 1; i >= 0; i--)
			{
				items[i].fired = false;
				if (items[i].tw != null && items[i].tw.started) items[i].tw.Rewind();
			}
		}

		internal override void Rewind()
		{
			base.Rewind();
			NewLoop();
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenComponent host;
		// As the game's DOTween settings have it: tweens run on unscaled time, so dialogs fade in and
		// out while the game is paused (Time.timeScale 0).
		public static bool defaultTimeScaleIndependent = true;

		/// <summary>
		/// Both calls ignore their arguments here. In DOTween, Init applies the recycling, safe
		/// mode and log settings and returns a settings object, and SetTweensCapacity sizes its
		/// tween pools.
		/// </summary>
		public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour) { }
		public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) { }

		public static Sequence Sequence()
		{
			return new Sequence();
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) => V3(getter, setter, endValue, duration, null);
		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) => C(getter, setter, endValue, duration, null);
		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration) => F(() => startValue, setter, endValue, duration, null);

		internal static Tweener F(DOGetter<float> g, DOSetter<float> s, float v, float d, object o) => Make(g, s, v, d, o, (a, b, e) => a + (b - a) * e, (a, b) => a + b);
		internal static Tweener V2(DOGetter<Vector2> g, DOSetter<Vector2> s, Vector2 v, float d, object o) => Make(g, s, v, d, o, (a, b, e) => a + (b - a) * e, (a, b) => a + b);
		internal static Tweener V3(DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 v, float d, object o) => Make(g, s, v, d, o, (a, b, e) => a + (b - a) * e, (a, b) => a + b);
		internal static Tweener C(DOGetter<Color> g, DOSetter<Color> s, Color v, float d, object o) => Make(g, s, v, d, o, (a, b, e) => a + (b - a) * e, (a, b) => a + b);

		// Start (and relative end) values are read when the tween starts, after its delay.
		static Tweener Make<T>(DOGetter<T> g, DOSetter<T> s, T end, float d, object o, Func<T, T, float, T> lerp, Func<T, T, T> add)
		{
			Tweener t = new Tweener { duration = Math.Max(0f, d), target = o };
			T a = default(T), b = end;
			t.startup = () => { a = g(); b = t.relative ? add(a, end) : end; };
			t.apply = e => s(e == 1 ? b : lerp(a, b, e));
			return t;
		}

		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
				case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InQuad: return t * t;
				case Ease.OutCubic: t -= 1; return t * t * t + 1;
				default: return t * (2 - t);
			}
		}

		// Safe mode: an error in a callback is logged and the tweens go on.
		internal static void Call(TweenCallback c)
		{
			if (c == null) return;
			try { c(); }
			catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween callback was caught: " + e); }
		}

		internal static void Add(Tween t)
		{
			if (host == null)
			{
				tweens.Clear();
				GameObject go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				host = go.AddComponent<DOTweenComponent>();
			}
			tweens.Add(t);
		}

		internal static void Step(float dt, float unscaledDt)
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (!t.active || t.done) continue;
				float d = t.unscaled ? unscaledDt : dt;
				if (t.delay > 0)
				{
					t.delay -= d;
					if (t.delay > 0) continue;
					d = -t.delay;
					t.delay = 0;
				}
				t.Goto(t.time + d);
			}
		}
	}

	internal sealed class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			DOTween.Step(Time.deltaTime, Time.unscaledDeltaTime);
		}
	}

	public static class DOVirtual
	{
		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
		{
			Sequence s = DOTween.Sequence().AppendInterval(delay).OnComplete(callback);
			s.unscaled = ignoreTimeScale;
			return s;
		}
	}
}
