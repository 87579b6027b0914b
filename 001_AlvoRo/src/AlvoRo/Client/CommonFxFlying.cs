/*
 * Moves a UI object along a quadratic Bezier curve from its current local position to
 * `destination`, in discrete steps paced by wall-clock time. `Init` marks the object in use and
 * resets its scale and position. One of the two `ProcessFlying` overloads then picks the curve's
 * control point and hands off to the shared loop. Subclasses clear `IsUsing` when their own
 * finishing tweens end, and the pool managers rely on that flag to find free instances.
 */
using System;
using System.Collections;
using UnityEngine;
namespace AlvoRo.Client
{
	public class CommonFxFlying : MonoBehaviour
	{
		public Vector2 destination;
		public bool IsUsing
		{
			get;
			protected set;
		}
		public void Init(Vector3 startPosition)
		{
			IsUsing = true;
			base.transform.localScale = new Vector3(1f, 1f, 1f);
			base.transform.localPosition = new Vector3(startPosition.x, startPosition.y, 0f);
		}
		public IEnumerator ProcessFlying(float flyingTime, float step)
		{
			Vector3 start = base.transform.localPosition;
			Vector3 end = new Vector3(destination.x, destination.y, 0f);
			// The control point is chosen at random inside the box spanned by start and end, so
			// each flight bends differently.
			Vector3 middle = new Vector3(UnityEngine.Random.Range(start.x, end.x), UnityEngine.Random.Range(start.y, end.y), 0f);
			yield return base.StartCoroutine(ProcessFlyingLoop(flyingTime, start, middle, end, step));
		}
		public IEnumerator ProcessFlying(float flyingTime, Vector3 middle, float step)
		{
			Vector3 start = base.transform.localPosition;
			Vector3 end = new Vector3(destination.x, destination.y, 0f);
			yield return base.StartCoroutine(ProcessFlyingLoop(flyingTime, start, middle, end, step));
		}
		public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, float t)
		{
			t = Mathf.Clamp01(t);
			float inverse = 1f - t;
			// This is the quadratic Bezier: t=0 gives p0 and t=1 gives p2, while t=0.5 gives
			// 0.25*p0 + 0.5*p1 + 0.25*p2.
			return inverse * inverse * p0 + 2f * inverse * t * p1 + t * t * p2;
		}
		private IEnumerator ProcessFlyingLoop(float flyingTime, Vector3 start, Vector3 middle, Vector3 end, float step)
		{
			float elapsedTime = 0f;
			while (elapsedTime <= 1f)
			{
				base.transform.localPosition = GetPoint(start, middle, end, elapsedTime);
				elapsedTime += step;
				// Each step waits flyingTime*step seconds, polled only at fixed updates. For
				// example, step 0.06 samples t = 0, 0.06, ... 0.96, which is 17 positions, with a
				// wait of 0.006 s after each.
				float waitTime = flyingTime * step;
				DateTime startTime = DateTime.Now;
				while ((DateTime.Now - startTime).TotalSeconds <= (double)waitTime)
				{
					yield return new WaitForFixedUpdate();
				}
			}
			// The last sampled t is usually below 1 (0.96 in the example above), so the object is
			// snapped to the exact end.
			base.transform.localPosition = end;
		}
	}
}
