// Stand-in for the DOTween tween library (not here): settings, control and shortcut extension methods.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

		// A nested tween is driven by its sequence only.
		public static Sequence Append(this Sequence s, Tween t)
		{
			DOTween.tweens.Remove(t);
			t.nested = true;
			s.items.Add(new Sequence.Item { t = s.duration, tw = t });
			s.duration += t.Full;
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			s.duration += Math.Max(0f, interval);
			return s;
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			s.items.Add(new Sequence.Item { t = s.duration, cb = callback });
			return s;
		}
	}

	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || !t.active || t.nested) return;
			if (complete && t.loops >= 0) { t.delay = 0; t.Goto(t.Full); }
			t.Die();
		}

		// Tweens play as soon as they are made.
		public static T Play<T>(this T t) where T : Tween { return t; }
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) => DOTween.V3(() => t.position, x => t.position = x, endValue, duration, t);
		public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => DOTween.V3(() => t.localScale, x => t.localScale = x, endValue, duration, t);

		public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
		{
			return DOTween.F(() => t.localPosition.y, y => { Vector3 p = t.localPosition; p.y = y; t.localPosition = p; }, endValue, duration, t);
		}

		public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
		{
			return DOTween.V2(() => t.anchoredPosition, x => t.anchoredPosition = snapping ? new Vector2((float)Math.Round(x.x), (float)Math.Round(x.y)) : x, endValue, duration, t);
		}

		public static Tweener DOColor(this Graphic g, Color endValue, float duration) => DOTween.C(() => g.color, x => g.color = x, endValue, duration, g);

		/// <summary>
		/// DOKill returns nothing here, where DOTween's DOKill returns how many tweens it killed.
		/// Only tweens whose target is this very component are matched.
		/// </summary>
		public static void DOKill(this Component c, bool complete = false)
		{
			foreach (Tween t in DOTween.tweens.ToArray())
			{
				if (t.target == (object)c) t.Kill(complete);
			}
		}
	}
}
