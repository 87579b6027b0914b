// Stands in for DOTween's shortcut extensions: ShortcutExtensions (Transform, AudioSource) and the UI ones in
// ShortcutExtensions46 (the class is called by name). Each tween targets the component it animates; axis
// shortcuts change only their own axis. Punch and shake end where they started.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public enum RotateMode
	{
		Fast,
	}

	internal static class Lerps
	{
		internal static readonly Func<float, float, float, float> OfFloat = Mathf.LerpUnclamped;
		internal static readonly Func<Vector3, Vector3, float, Vector3> OfVector3 = UnityEngine.Vector3.LerpUnclamped;
		internal static readonly Func<Color, Color, float, Color> OfColor = UnityEngine.Color.LerpUnclamped;

		internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
		{
			return new ValueTweener<T>(getter, setter, endValue, duration, lerp).SetTarget(target);
		}

		// An offset that swings vibrato times and dies down to nothing at the end.
		internal static float Swing(float f, int vibrato) { return Mathf.Sin(f * vibrato * Mathf.PI) * (1f - f); }
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOFade(this AudioSource target, float endValue, float duration)
		{
			return Lerps.Make(target, () => target.volume, v => target.volume = v, endValue, duration, Lerps.OfFloat);
		}

		/// <summary>
		/// The snapping argument is ignored here and in the other move shortcuts, unlike DOTween,
		/// which rounds the values to whole numbers when snapping is true.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Lerps.Make(target, () => target.position, v => target.position = v, endValue, duration, Lerps.OfVector3);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Lerps.Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Lerps.OfVector3);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Lerps.Make(target, () => target.localPosition.x, v => { Vector3 p = target.localPosition; p.x = v; target.localPosition = p; }, endValue, duration, Lerps.OfFloat);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Lerps.Make(target, () => target.localPosition.y, v => { Vector3 p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration, Lerps.OfFloat);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Lerps.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerps.OfVector3);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScaleX(this Transform target, float endValue, float duration)
		{
			return Lerps.Make(target, () => target.localScale.x, v => { Vector3 s = target.localScale; s.x = v; target.localScale = s; }, endValue, duration, Lerps.OfFloat);
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			return Lerps.Make(target, () => target.localScale.y, v => { Vector3 s = target.localScale; s.y = v; target.localScale = s; }, endValue, duration, Lerps.OfFloat);
		}

		// Fast takes the shortest way to each angle.
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			Func<Vector3, Vector3, Vector3> adjust = (start, end) =>
				start + new Vector3(Mathf.DeltaAngle(start.x, end.x), Mathf.DeltaAngle(start.y, end.y), Mathf.DeltaAngle(start.z, end.z));
			return new ValueTweener<Vector3>(() => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, Lerps.OfVector3, adjust).SetTarget(target);
		}

		/// <summary>
		/// Elasticity is ignored in this stub, unlike DOTween, where it sets how far the punch
		/// swings back past the start.
		/// </summary>
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			return Lerps.Make(target, () => target.localScale, v => target.localScale = v, punch, duration, (s, p, f) => s + p * Lerps.Swing(f, vibrato)).SetEase(Ease.Linear);
		}

		/// <summary>
		/// Randomness and fadeOut are ignored, and the position swings back and forth along
		/// strength only, unlike DOTween, which shakes in random directions.
		/// </summary>
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			return Lerps.Make(target, () => target.position, v => target.position = v, strength, duration, (s, p, f) => s + p * Lerps.Swing(f, vibrato)).SetEase(Ease.Linear);
		}
	}

	public static class ShortcutExtensions46
	{
		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return Lerps.Make(target, () => target.alpha, v => target.alpha = v, endValue, duration, Lerps.OfFloat);
		}

		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return Lerps.Make(target, () => target.color.a, v => { Color c = target.color; c.a = v; target.color = c; }, endValue, duration, Lerps.OfFloat);
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			return Lerps.Make(target, () => target.color, v => target.color = v, endValue, duration, Lerps.OfColor);
		}

		/// <summary>
		/// Elasticity and snapping are ignored in this stub, unlike DOTween, which uses both.
		/// </summary>
		public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
		{
			return Lerps.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, punch, duration, (s, p, f) => s + p * Lerps.Swing(f, vibrato)).SetEase(Ease.Linear);
		}

	}
}
